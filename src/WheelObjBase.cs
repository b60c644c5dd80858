/*
 * Fills in one wheel slice with its reward amount as text and its icon, looked up by name through
 * the owning WheelPanel.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelObjBase : MonoBehaviour
    {
        #region UI 事件绑定变量声明，自动生成，请勿手改
        [SerializeField] Text m_TxtDes;
        [SerializeField] Image m_ImgIcon;
        [SerializeField] Image m_ImgTxt;
        #endregion

        public void UpdateUI(TDWheel tdWheel, WheelPanel panel)
        {
            m_TxtDes.text = string.Format("{0}", tdWheel.amount);
            // The sprite comes from the panel's FindSprite, so this needs a valid panel reference.
            m_ImgIcon.sprite = panel.FindSprite(tdWheel.desIcon);
        }
    }
}
