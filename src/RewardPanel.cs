/*
 * Shows a ticket reward whose amount arrives as args[0]. Claiming, closing and the back key grant
 * it at rate 1, and a successful rewarded ad grants it times m_RewardRate. GetReward grants once
 * per opening by sending OnTicketsFly with the total, then hides the panel, which closes itself
 * when the hide animation ends.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class RewardPanel : AbstractAnimPanel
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

        private bool m_Rewarded = false;

        private int m_RewardNum = 0;
        /// <summary>
        /// Overwritten on every open by the amount rule there, so this initial value is never
        /// displayed.
        /// </summary>
        private int m_RewardRate = 2;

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
            // Claim is hidden at open and shown after a delay of 1; meanwhile the close button and
            // the back key still claim at rate 1.
            m_BtnClaim.gameObject.SetActive(false);
            m_Rewarded = false;
            m_RewardNum = 0;
            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);

            if (args != null && args.Length > 0)
            {
                // A non-numeric args[0] makes int.Parse throw; with no args the amount stays 0.
                m_RewardNum = int.Parse(args[0].ToString());
            }

            // Smaller rewards get a larger multiplier: 150 gives rate 3, so the ad path sends 450,
            // and 300 gives rate 2, sending 600; exactly 200 still gets 3.
            m_RewardRate = m_RewardNum <= 200 ? 3: 2;
            m_TxtDouble.text =  string.Format("x{0}", m_RewardRate);

            // Shown only while a rewarded ad is ready.
            m_BtnDouble.gameObject.SetActive(GameExtensions.IsRewardReady("Reward0"));

            m_TxtReward.text = string.Format("+{0} Tickets", m_RewardNum);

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
                .Show("RewardPanel");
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

            // The amount travels only in the OnTicketsFly event; this panel changes no balance
            // itself.
            TSingleton<EventSystem>.S.Send(EventID.OnTicketsFly, rate * m_RewardNum);
            OnClickClose();
        }
    }
}
