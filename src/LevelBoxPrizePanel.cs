/*
 * Shows a box prize made of an optional ball skin, passed as args[0], plus an amount that is 500
 * when IsAfNonOrganic holds and 0 otherwise. Unlike the other reward panels, closing and the back
 * key only hide; the prize is granted only from the ad callback, through GetReward. GetReward adds
 * m_RewardNum through PlayerInfoMgr.AddGems, unlocks and selects the skin when its id is positive,
 * and hides the panel. A one-shot flag reset on every open limits this to one grant, and the
 * "ShowSkinPanel" event is sent with "0" when a skin is shown and "1" when it is granted.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
	public class LevelBoxPrizePanel : AbstractAnimPanel
    {
        [SerializeField]
        private Button m_BtnClose;
        [SerializeField]
        private Button m_BtnDouble;
        [SerializeField]
        private Text m_TxtReward;
        [SerializeField]
        private Image m_ImgSkin;
        [SerializeField]
        private GameObject m_ObjReward;
        [SerializeField]
        private GameObject m_ObjReward_Extra;

        /// <summary>
        /// Allocated once in OnUIInit and reused for every skin sprite lookup in
        /// "BallsSpritesData".
        /// </summary>
        private ResLoader m_Loader;

        private bool m_Rewarded = false;

        private int m_RewardNum = 0;
        /// <summary>
        /// -1 means no skin; GetReward only unlocks ids above 0.
        /// </summary>
        private int m_RewardSkin = -1;

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_Loader = ResLoader.Allocate("BoxPrize");

            m_BtnClose.onClick.AddListener(OnClickClose);
            m_BtnDouble.onClick.AddListener(OnClickDouble);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            m_Rewarded = false;
            m_RewardNum = 0;
            m_RewardSkin = -1;
            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);

            if (args != null && args.Length > 0)
            {
                // args[0] is parsed through ToString, so either an int or a numeric string works;
                // a non-numeric value makes int.Parse throw.
                m_RewardSkin = int.Parse(args[0].ToString());
                // m_ObjReward is shown only for a positive id, but the sprite below is still set
                // for any id the table returns data for.
                m_ObjReward.SetActive(m_RewardSkin > 0);

                // 获得新的球
                TDBall skinData = TDBallTable.GetData(m_RewardSkin);
                if (skinData != null)
                {
                    Debug.Log(skinData.icon);
                    m_ImgSkin.sprite = m_Loader.FindSprite("BallsSpritesData", skinData.icon);
                    m_ImgSkin.SetNativeSize();
                    TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("ShowSkinPanel", "0");
                }
            }

            bool isAfNonOrganic = GameExtensions.IsAfNonOrganic();
            m_RewardNum = isAfNonOrganic ? 500 : 0;
            m_ObjReward_Extra.SetActive(isAfNonOrganic);
            m_TxtReward.text = string.Format("+{0} Tickets", m_RewardNum);
            // Disabled rather than hidden when no rewarded ad is ready.
            m_BtnDouble.interactable = GameExtensions.IsRewardReady("Reward0");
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

        private void OnClickClose()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            HideSelfWithAnim();
        }

        private void OnClickDouble()
        {
            AdDisplayer.Builder()
                .SetOnAdShowResultCallback(OnAdFinishedEvent)
                .SetForceShow(true)
                .SetPlacementID("LackOfMoneyReward")
                .Show("LevelBoxPrizePanel");
        }

        private void OnAdFinishedEvent(bool isShowSuccess, bool isRewardSuccess, string rewardID)
        {
            if (isShowSuccess && isRewardSuccess)
            {
                GetReward();
            }
        }

        private void GetReward()
        {
            if (m_Rewarded)
            {
                return;
            }

            m_Rewarded = true;

            PlayerInfoMgr.AddGems(m_RewardNum);
            if (m_RewardSkin > 0)
            {
                DataClassHandler<GameData>.data.ballData.UnlockHiddenBall(m_RewardSkin);
                DataClassHandler<GameData>.data.ballData.SetBallId(m_RewardSkin, true);

                TMonoSingleton<DataAnalysisMgr>.S.CustomEvent("ShowSkinPanel", "1");
            }
            OnClickClose();
        }
    }
}
