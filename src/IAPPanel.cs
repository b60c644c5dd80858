/*
 * Shop panel whose behaviour here is a close button, wired on open and unwired on close, and a
 * method that selects a tab toggle by index.
 */
namespace SydaTia.Game
{
    using Ixberex;
    using UnityEngine;
    using UnityEngine.UI;

    public class IAPPanel : AbstractAnimPanel
    {
        [Header("MyFields")]
        [SerializeField]
        Button m_BtnCloseUI;

        [SerializeField]
        Toggle[] m_Toggles;

        [SerializeField]
        Text m_Title;

        [SerializeField]
        Text m_GemTabText;

        [SerializeField]
        Text m_MemberTabText;

        [SerializeField]
        Text m_ProTabText;

        protected override void OnUIInit()
        {
            base.OnUIInit();
        }
        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            
            m_BtnCloseUI.onClick.AddListener(OnClickCloseBtn);
        }

        protected override void OnClose()
        {
            base.OnClose();
            
            m_BtnCloseUI.onClick.RemoveAllListeners();
        }

        void OnClickCloseBtn()
        {
            CloseSelfPanel();
        }

        /// <summary>
        /// The index must be within m_Toggles. If the toggles share a Unity ToggleGroup, turning
        /// one on switches the others off.
        /// </summary>
        public void ChangeToggle(int index)
        {
            m_Toggles[index].isOn = true;
        }
    }
}
