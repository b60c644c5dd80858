/*
 * Settings popup with music and sound toggles, a share button and a close path. OnOpen attaches
 * the listeners and loads the toggle states from AudioMgr, and OnClose removes them all, so each
 * opening starts with one handler per control. The close button, the mask, the back key and a
 * matching OnManagedBack event all go through HideSelfWithAnim, and the panel closes itself once
 * that animation completes.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
	public class SettingPanel : AbstractAnimPanel
    {
        [SerializeField]
        private Button m_BtnCloseMask;
        [SerializeField]
        private Button m_BtnClose;

        [SerializeField]
        private Toggle m_ToggleBGM;
        [SerializeField]
        private Toggle m_ToggleSound;
        [SerializeField]
        private Toggle m_ToggleNotify;

        [SerializeField]
        private Button m_BtnSupport;
        [SerializeField]
        private Button m_BtnShare;
        [SerializeField]
        private Button m_BtnCheat;
        [SerializeField]
        private Button m_BtnLogin;
        [SerializeField]
        private Button m_BtnPortrait;
        [SerializeField]
        private Image m_ImgTest;

        [SerializeField]
        private Text m_TxtDesc;

        protected override void OnUIInit()
        {
            base.OnUIInit();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);

            // Added on every open; the matching RemoveAllListeners calls in OnClose keep handlers
            // from piling up across openings.
            m_BtnCloseMask.onClick.AddListener(OnClickClose);
            m_BtnClose.onClick.AddListener(OnClickClose);
            m_ToggleBGM.onValueChanged.AddListener(OnToggleBGM);
            m_ToggleSound.onValueChanged.AddListener(OnToggleSound);
            m_ToggleNotify.onValueChanged.AddListener(OnToggleNotify);
            m_BtnShare.onClick.AddListener(OnClickShare);

            // Set after the listeners exist, so when the stored value differs, Unity fires
            // onValueChanged, which writes the same value back to AudioMgr and plays the click
            // sound.
            m_ToggleBGM.isOn = TMonoSingleton<AudioMgr>.S.isMusicEnable;
            m_ToggleSound.isOn = TMonoSingleton<AudioMgr>.S.isSoundEnable;
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            // OnBack filters by panel id, so back events aimed at other panels are ignored.
            RegisterEvent(EventID.OnManagedBack, OnBack);
        }
        protected override void OnClose()
        {
            m_BtnCloseMask.onClick.RemoveAllListeners();
            m_BtnClose.onClick.RemoveAllListeners();
            m_ToggleBGM.onValueChanged.RemoveAllListeners();
            m_ToggleSound.onValueChanged.RemoveAllListeners();
            m_ToggleNotify.onValueChanged.RemoveAllListeners();
            m_BtnShare.onClick.RemoveAllListeners();
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            CloseSelfPanel();
        }

        private void OnClickClose()
        {
            // Plays the cancel sound from the const table rather than the default click used by
            // the other controls.
            TMonoSingleton<AudioMgr>.S.PlaySound(TDConstTable.QueryString(ConstType.SOUND_CANCEL));
            HideSelfWithAnim();
        }

        private void OnToggleBGM(bool isOn)
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            TMonoSingleton<AudioMgr>.S.isMusicEnable = isOn;
        }

        private void OnToggleSound(bool isOn)
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            TMonoSingleton<AudioMgr>.S.isSoundEnable = isOn;
        }

        private void OnToggleNotify(bool isOn)
        {
            // The notify toggle only logs its new value; nothing is stored.
            Log.i("notify " + isOn);
        }

        private void OnClickShare()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent(Define.EVT_SHARE);
            TSingleton<SocialMgr>.S.ShareTextWithURL("Such a Game!", "Such a Funny Game! Let's play!",
                "https://play.google.com/store/apps/details?id=com.example.app");
        }

        private void OnBack(int key, params object[] param)
        {
            if (param != null && param.Length > 0)
            {
                // param[0] is parsed through ToString, so either an int or a numeric string can
                // match; a non-numeric value makes int.Parse throw.
                int panelID = int.Parse(param[0].ToString());
                if(panelID == uiID)
                {
                    HideSelfWithAnim();
                }
            }
        }

        public override BackKeyCodeResult OnBackKeyDown()
        {
            // The back key hides without playing a sound, unlike the close buttons.
            HideSelfWithAnim();

            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
