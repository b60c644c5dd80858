/*
 * Shows a level-bonus popup that grants wheel chances once per opening. OnPanelOpen resets the
 * one-shot flag and fills both labels. The close button, the claim button and the back key all go
 * through OnClickClaim at rate 1, while the double button plays a rewarded ad whose success
 * callback grants at m_RewardRate. GetReward is the single grant point: it sets the flag, adds to
 * wheelData and hides the panel, which closes itself when the hide animation completes.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
	public class LevelBonusPanel : AbstractAnimPanel
    {
        [SerializeField]
        private Button m_BtnClose;
        [SerializeField]
        private Button m_BtnClaim;
        [SerializeField]
        private Button m_BtnDouble;
        [SerializeField]
        private Text m_TxtDouble;
        [SerializeField]
        private Text m_TxtReward;

        /// <summary>
        /// One-shot guard reset in each OnPanelOpen, so a second click during the hide animation,
        /// or an ad callback after a claim, grants nothing more.
        /// </summary>
        private bool m_Rewarded = false;

        private int m_RewardNum = 1;
        /// <summary>
        /// Multiplier for the ad path: with m_RewardNum at 1, claiming adds 1 chance and a
        /// successful ad adds 3 * 1 = 3.
        /// </summary>
        private int m_RewardRate = 3;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_BtnClose.onClick.AddListener(OnClickClaim);
            m_BtnClaim.onClick.AddListener(OnClickClaim);
            m_BtnDouble.onClick.AddListener(OnClickDouble);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            // Claim is hidden at open and shown after a delay of 1 via CallWithDelay; meanwhile
            // the close button and the back key still claim at rate 1.
            m_BtnClaim.gameObject.SetActive(false);
            m_Rewarded = false;
            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);

            m_TxtDouble.text = string.Format("x{0}", m_RewardRate);
            m_TxtReward.text = string.Format("+{0} Time", m_RewardNum);

            // Shown only while a rewarded ad is ready.
            m_BtnDouble.gameObject.SetActive(GameExtensions.IsRewardReady("Reward0"));

            this.CallWithDelay(() =>
            {
                m_BtnClaim.gameObject.SetActive(true);
            }, 1);
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            CloseSelfPanel();
        }
        public override BackKeyCodeResult OnBackKeyDown()
        {
            OnClickClaim();

            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }

        private void OnClickClose()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            HideSelfWithAnim();
        }

        private void OnClickClaim()
        {
            GetReward(1);
        }

        private void OnClickDouble()
        {
            AdDisplayer.Builder()
                .SetOnAdShowResultCallback(OnAdFinishedEvent)
                .SetForceShow(true)
                .SetPlacementID("LackOfMoneyReward")
                .Show("LevelBonusPanel");
        }

        private void OnAdFinishedEvent(bool isShowSuccess, bool isRewardSuccess, string rewardID)
        {
            if (isShowSuccess && isRewardSuccess)
            {
                GetReward(m_RewardRate);
            }
        }

        private void GetReward(int rate = 1)
        {
            if (m_Rewarded)
            {
                return;
            }

            m_Rewarded = true;
            DataClassHandler<GameData>.data.wheelData.AddChance(rate * m_RewardNum);
            OnClickClose();
        }
    }
}
