/*
 * Runs the prize wheel. On init it builds eight slices from the wheel table and wires the buttons.
 * On each open it refreshes the gem score, the draw label and the buttons, and hides the banner
 * ad. A draw spends a free chance if there is one and otherwise needs a rewarded ad. Wheel then
 * spins to a random reward and hands it to the named handler, and m_IsWheel blocks closing and the
 * per-frame button refresh while the wheel turns. Incoming ticket-fly events add gems and animate
 * an icon to the score.
 */
using Ixberex;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;

namespace SydaTia.Game
{
    public class WheelPanel : AbstractAnimPanel
    {
        #region UI 事件绑定变量声明，自动生成，请勿手改
        [SerializeField] Image m_ImgSpin;
        [SerializeField] Button m_BtnClose;
        [SerializeField] Button m_BtnDraw;
        [SerializeField] Text m_TxtDraw;
        [SerializeField] GameObject m_ObjWheelBase;
        [SerializeField] Transform m_WheelParent;
        [SerializeField] Transform m_BgTrans;
        [SerializeField] Text m_TxtScore;
        [SerializeField] Button m_BtnTicket;
        [SerializeField] Transform m_TargetFly;
        [SerializeField] Image m_ImgFlyTickets;
        [SerializeField] Text m_TxtDes;
        #endregion

        /// <summary>
        /// True while a spin is running; it blocks Update from changing the draw button and makes
        /// the close click do nothing.
        /// </summary>
        private bool m_IsWheel = false;
        private int m_RewardCount = 8;
        /// <summary>
        /// Half of the 45-degree slice angle of an eight-slice wheel, which centres each slice on
        /// its own angle.
        /// </summary>
        private float m_Offect = 22.5f;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            InitWheelBg();

            m_BtnClose.onClick.AddListener(OnClickClose);
            m_BtnDraw.onClick.AddListener(OnClickDraw);
            m_BtnTicket.onClick.AddListener(OnClickRedeem);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            m_ImgFlyTickets.enabled = false;

            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);

            RegisterEvent<EventID>(EventID.OnTicketsFly, FylTickets);

            UpdateScore();
            EnableBtn(true);
            // Shows "FREE xN" while free chances are left and shows the spin image otherwise.
            CheckSpinFree();

            // 隐藏banner条
            TSingleton<AdsMgr>.S.HideBannerAd(Define.AD_GAMING_BANNER);
        }

        void CheckSpinFree()
        {
            if (DataClassHandler<GameData>.data.wheelData.chance > 0)
            {
                m_TxtDraw.text = string.Format("FREE x{0}", DataClassHandler<GameData>.data.wheelData.chance);
                m_TxtDraw.gameObject.SetActive(true);
                m_ImgSpin.gameObject.SetActive(false);
            }
            else
            {
                m_TxtDraw.gameObject.SetActive(false);
                m_ImgSpin.gameObject.SetActive(true);
            }
        }

        private void UpdateScore()
        {
            m_TxtScore.text = string.Format("x{0}", DataClassHandler<GameData>.data.GetGems().ToString());
        }

        private void FylTickets(int key, params object[] param)
        {
            if (param != null && param.Length > 0)
            {
                // The first argument is the gem count and the optional second is the delay; the
                // delay is parsed but not used in this method.
                int num = int.Parse(param[0].ToString());

                float delayTime = 0.5f;

                if (param.Length > 1)
                {
                    delayTime = float.Parse(param[1].ToString());
                }

                if (num > 0)
                {
                    // Gems are added at once, but the score text changes only when the fly
                    // animation completes.
                    PlayerInfoMgr.AddGems(num);

                    m_ImgFlyTickets.enabled = true;
                    // The icon grows from zero at a fixed local spot, then moves to m_TargetFly's
                    // world position.
                    m_ImgFlyTickets.transform.localPosition = new Vector3(0f, 120f, 0f);
                    m_ImgFlyTickets.transform.localScale = Vector3.zero;

                    DOTween.Sequence().Append(m_ImgFlyTickets.transform.DOScale(Vector3.one, 0.3f))
                        .Append(m_ImgFlyTickets.transform.DOMove(m_TargetFly.position, 0.4f, false))
                        .OnComplete(delegate ()
                        {
                            AudioMgr.S.PlaySound("Effect_ticket");
                            UpdateScore();
                        });
                }
            }
        }

        private void Update()
        {
            if (!m_IsWheel)
            {
                // The draw button stays usable while a rewarded ad is ready or a free chance is
                // left, and this is checked every frame.
                m_BtnDraw.interactable = GameExtensions.IsRewardReady("Reward0") || DataClassHandler<GameData>.data.wheelData.chance > 0;
            }
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            CloseSelfPanel();
        }

        private void OnClickClose()
        {
            if (!m_IsWheel)
            {
                AudioMgr.S.PlaySound(SoundButton.defaultClickSound);
                HideSelfWithAnim();

                // The bottom banner comes back only while a game is running, since opening the
                // panel hid it.
                if (TMonoSingleton<GameplayMgr>.S.isPlaying)
                {
                    TSingleton<AdsMgr>.S.ShowBannerAd(Define.AD_GAMING_BANNER, AdSize.SmartBanner, AdPosition.Bottom, 0, 0, false);
                }
            }
        }

        private void OnClickDraw()
        {
            AudioMgr.S.PlaySound(SoundButton.defaultClickSound);

            // A spin is free only when AddChance(-1) succeeds; otherwise a rewarded ad must finish
            // before the wheel turns.
            if (DataClassHandler<GameData>.data.wheelData.AddChance(-1))
            {
                CheckWheel();
            }
            else
            {
                AdDisplayer.Builder().SetOnAdShowResultCallback(OnAdFinishedEvent).SetForceShow(true).SetPlacementID("LevelReward").Show("WheelPanel");
            }
        }

        void OnClickRedeem()
        {
            AudioMgr.S.PlaySound(SoundButton.defaultClickSound);
            TMonoSingleton<UIMgr>.S.OpenTopPanel<UIID>(UIID.RedeemPanel, null);
        }

        void CheckWheel()
        {
            Wheel();

            // 抽积分轮盘次数
            TMonoSingleton<DataAnalysisMgr>.S.CustomEvent(Define.START_WHEEL);

            TSingleton<EventSystem>.S.Send<EventID>(EventID.OnWheelPlay);

            // Runs after the spin starts, so the draw label shows the chances left.
            CheckSpinFree();
        }

        void OnAdFinishedEvent(bool isShowSuccess, bool isRewardSuccess, string rewardID)
        {
            if (isShowSuccess && isRewardSuccess)
            {
                CheckWheel();
            }
        }

        private void InitWheelBg()
        {
            // With eight rewards each slice spans 45 degrees.
            var angle = 360f / m_RewardCount;

            for (int i = 0; i < m_RewardCount; i++)
            {
                GameObject copyObj = Instantiate(m_ObjWheelBase, m_WheelParent);
                copyObj.transform.localPosition = Vector3.zero;
                // Slice i sits at 45 × i + 22.5 degrees; for example slice 2 sits at 112.5.
                copyObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle * i + m_Offect));

                // Slice i uses wheel table row i, so the row index and the reward id must match
                // for the spin to land on the right slice.
                TDWheel data = TDWheelTable.GetData(i);

                copyObj.GetComponent<WheelObjBase>().UpdateUI(data, this);
            }
        }

        /// <summary>
        /// Disables the draw and close buttons first, so no second spin or close can start during
        /// the 4.5-second turn.
        /// </summary>
        void Wheel()
        {
            // 积分转盘抽取
            EnableBtn(false);

            AudioMgr.S.PlaySound("Effect_wheel");

            var angle = 360f / m_RewardCount;

            int rewardId = TMonoSingleton<WheelMgr>.S.GetRandamRewardId();

            // 2160 degrees is six full turns; taking away rewardId × 45 + 22.5 lines the chosen
            // slice up with the pointer. For example, id 3 gives 2160 − 135 − 22.5 = 2002.5.
            // FastBeyond360 keeps all the extra turns instead of taking the shortest path.
            m_BgTrans.DORotate(new Vector3(0f, 0f, 2160 - rewardId * angle - m_Offect), 4.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutCubic).OnComplete(delegate () {
                TDWheel data = TDWheelTable.GetData(rewardId);
                // The reward is paid through the handler named in the table row, with its amount,
                // and only after the spin ends.
                TSingleton<HandlerMgr>.S.GetHandlerByName(data.handlerName).handler(data.amount);

                EnableBtn(true);
            });
        }

        private void EnableBtn(bool enable)
        {
            // m_IsWheel is always the opposite of enable, so the buttons and the spin flag change
            // together.
            m_IsWheel = !enable;

            m_BtnDraw.interactable = enable;
            m_BtnClose.interactable = enable;
        }
    }
}
