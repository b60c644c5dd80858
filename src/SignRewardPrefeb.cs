/*
 * Handles one day's cell in the sign-in panel. Init stores the owning panel, SetData stores the
 * shared loader and works out which day is current, and a click on the claim button signs for
 * today, disables the button and hides the panel.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class SignRewardPrefeb : MonoBehaviour
    {
        #region UI 事件绑定变量声明，自动生成，请勿手改
        [SerializeField] Image m_BgImage;
        [SerializeField] Image m_BottomImage;
        [SerializeField] Text m_DayText;
        [SerializeField] Button m_GetButton;
        [SerializeField] Image m_MaskImage;
        [SerializeField] SpriteRenderer m_CatImage;
        [SerializeField] Image[] m_RewardImage;
        [SerializeField] Text[] m_RewardText;
        #endregion

        private ResLoader m_Loader;
        private AbstractAnimPanel m_Panel;

        public Button BgButton
        {
            get
            {
                return m_GetButton;
            }
        }

        void Start()
        {
            // The listener is added in Start, but the click depends on m_Panel, so Init must have
            // run before any click arrives.
            m_GetButton.onClick.AddListener(OnClickGet);
        }

        void OnClickGet()
        {
            // Signing comes first and the button is disabled next, so a second click during the
            // hide animation cannot sign twice.
            TSingleton<SignSystem>.S.weekSignState.Sign();
            m_GetButton.interactable = false;
            m_Panel.HideSelfWithAnim();
        }

        public void Init(SignPanel panel)
        {
            m_Panel = panel;
        }

        public void SetData(ResLoader loader)
        {
            m_Loader = loader;
            UpdateUI();
        }

        void UpdateUI()
        {
            // Works out which day to show as current. If today is still open to sign, that day is
            // signAbleIndex; otherwise it is the day after the last signed one, for example
            // lastSignIndex 2 gives 3.
            int signIndex = 0;
            if (TSingleton<SignSystem>.S.weekSignState.isSignAble) //今天可签到
            {
                signIndex = TSingleton<SignSystem>.S.weekSignState.signAbleIndex;
            }
            else//今天已签到
            {
                signIndex = TSingleton<SignSystem>.S.weekSignState.lastSignIndex + 1;
            }
        }
    }
}
