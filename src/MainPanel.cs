/*
 * Main menu: it lists ball skins in a grid, switches between a game view and a skin view, holds
 * sound and vibration toggles, shares the game and starts play. On open it registers for ball
 * changes and opens the quick remove-ad panel on top. It also syncs the toggles with saved
 * settings, wires the controls and marks gameplay as not playing. It then sizes the list to the
 * shown balls, hides the ball life display and shows the game view with the current grade.
 * Starting play sets the playing flag, opens the gaming panel, starts the level and hides this
 * panel, which closes it when the animation finishes.
 */
namespace SydaTia.Game
{
    using Ixberex;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.UI;

    public class MainPanel : AbstractAnimPanel
    {
        #region MyRegion

        [SerializeField]
        Button m_BtnClassic;

        [SerializeField]
        Button m_BtnShare;

        [SerializeField]
        Toggle m_ToggleSound;

        [SerializeField]
        Toggle m_ToggleVibrate;

        [SerializeField]
        Button m_BtnStart;

        [SerializeField]
        UGridListView m_ListView;

        [SerializeField]
        GameObject m_GameModel;

        [SerializeField]
        GameObject m_SkinModel;

        [SerializeField]
        Button m_BtnSkin;

        [SerializeField]
        Button m_BtnBack;

        #endregion

        [SerializeField]
        private Text m_TxtLevel;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            // Each visible cell is rendered by OnCellRenderer, which passes the cell's index and
            // this panel to its MainItemSkin.
            m_ListView.SetCellRenderer(OnCellRenderer);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            this.RegisterEvent<EventID>(EventID.OnBallChange, OnBallChange);

            TMonoSingleton<UIMgr>.S.OpenTopPanel(UIID.QuickRemoveADPanel);

            // The sound toggle shows on only when both sound and music are enabled, and switching
            // it sets both together.
            m_ToggleSound.isOn = TMonoSingleton<AudioMgr>.S.isSoundEnable && TMonoSingleton<AudioMgr>.S.isMusicEnable;
            // Vibration counts as on (1) when no preference is saved, and any positive saved value
            // also counts as on.
            m_ToggleVibrate.isOn = PlayerPrefs.GetInt(Define.BUZZ_STATE, 1) > 0;

            m_BtnClassic.onClick.AddListener(OnClickClassic);
            m_BtnShare.onClick.AddListener(OnClickShare);
            m_ToggleSound.onValueChanged.AddListener(OnToggleSound);
            m_ToggleVibrate.onValueChanged.AddListener(OnToggleVibrate);
            // The start and classic buttons share one handler.
            m_BtnStart.onClick.AddListener(OnClickClassic);
            // The skin button opens the skin view, and the back button returns to the game view.
            m_BtnSkin.onClick.AddListener(() => { SetGameModelActive(false); });
            m_BtnBack.onClick.AddListener(() => { SetGameModelActive(true); });

            TMonoSingleton<GameplayMgr>.S.isPlaying = false;

            // The cell count equals the shown-ball list count, the same list MainItemSkin indexes
            // by cell position.
            m_ListView.SetDataCount(DataClassHandler<GameData>.data.ballData.GetShowBalls().Count);

            if(WorldUIPanel.S != null)
            {
                WorldUIPanel.S.HideBallLife(true);
            }

            SetGameModelActive(true);

            // Shows the current grade, e.g. grade 12 displays as Lvl 12.
            m_TxtLevel.text = string.Format("Lvl {0}", DataClassHandler<GameData>.data.levelData.GetCurGrade(0));
        }

        protected override void OnClose()
        {
            base.OnClose();

            m_BtnClassic.onClick.RemoveListener(OnClickClassic);
            m_BtnShare.onClick.RemoveListener(OnClickShare);
            m_BtnStart.onClick.RemoveListener(OnClickClassic);
            m_ToggleSound.onValueChanged.RemoveListener(OnToggleSound);
            m_ToggleVibrate.onValueChanged.RemoveListener(OnToggleVibrate);
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            CloseSelfPanel();
        }

        public void OnClickClassic()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            // isPlaying is set before the gaming panel opens and the level starts, undoing the
            // false set when this panel opened.
            TMonoSingleton<GameplayMgr>.S.isPlaying = true;

            TMonoSingleton<UIMgr>.S.OpenPanel(UIID.GamingPanel);

            LevelMgr.S.StartLevel();

            OnLeaveMain();
        }

        void OnToggleSound(bool isOn)
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            TMonoSingleton<AudioMgr>.S.isSoundEnable = isOn;
            TMonoSingleton<AudioMgr>.S.isMusicEnable = isOn;
        }

        void OnToggleVibrate(bool isOn)
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            PlayerPrefs.SetInt(Define.BUZZ_STATE, isOn ? 1 : 0);
            // Unity's Toggle ignores setting isOn to the value it already has, so this does not
            // re-fire onValueChanged.
            m_ToggleVibrate.isOn = isOn;
        }

        void OnClickShare()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            // The share analytics event is logged before the share call with a title, a message
            // and a store link.
            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent(Define.EVT_SHARE);

            SocialMgr.S.ShareTextWithURL(
                "Such a Game!",
                "Such a Funny Game! Let's play!",
                string.Format("https://play.google.com/store/apps/details?id=sportgame.calory.golf.whoosh")
            );
        }

        void OnLeaveMain()
        {
            HideSelfWithAnim();
        }

        void OnCellRenderer(Transform root, int index)
        {
            root.GetComponent<MainItemSkin>().Init(index, this);
        }

        void SetGameModelActive(bool gameActive)
        {
            m_GameModel.gameObject.SetActive(gameActive);
            m_SkinModel.gameObject.SetActive(!gameActive);
        }

        void OnBallChange(int key,params object[] para)
        {
            // A ball change can alter the shown list, so the count is reset to resize and redraw
            // the grid.
            m_ListView.SetDataCount(DataClassHandler<GameData>.data.ballData.GetShowBalls().Count);
        }
    }
}
