using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    /// <summary>
    /// Asks for a store rating. Rating records "HasRate" so LevelMgr stops asking, and opens the
    /// store page; closing only hides the panel, so it is asked again later.
    /// </summary>
    public class RatePanel : AbstractAnimPanel
    {
        // The store page that SettingPanel shares.
        private const string STORE_URL = "https://play.google.com/store/apps/details?id=com.example.app";

        [SerializeField]
        private Button m_BtnRate;
        [SerializeField]
        private Button m_BtnClose;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_BtnRate.onClick.AddListener(OnClickRate);
            m_BtnClose.onClick.AddListener(OnClickClose);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            CloseSelfPanel();
        }

        public override BackKeyCodeResult OnBackKeyDown()
        {
            OnClickClose();

            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }

        private void OnClickRate()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            PlayerPrefs.SetInt("HasRate", 1);
            Application.OpenURL(STORE_URL);
            HideSelfWithAnim();
        }

        private void OnClickClose()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            HideSelfWithAnim();
        }
    }
}
