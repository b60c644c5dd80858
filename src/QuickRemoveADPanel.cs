/*
 * Drives a top panel that holds a remove-ads purchase button and a bonus-wheel button with a
 * chance counter. The static S accessor opens and finds the panel on first use. OnOpen records the
 * instance, wires the buttons, subscribes to wheel plays and snapshots both buttons' anchored
 * positions into the static m_OriginPos. HideBtn and ShowBtn slide the buttons off and back
 * relative to those snapshots with DOTween, sharing m_Tween so that a new slide is refused while
 * one is playing. Update polls the ads manager and hides the no-ads button once no-ads mode turns
 * on.
 */
using DG.Tweening;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
	public class QuickRemoveADPanel : AbstractAnimPanel
    {
        [SerializeField]
        private Button m_NoADBtn;
        [SerializeField]
        private Button m_BonusBtn;
        [SerializeField]
        private Text m_TxtChance;
        [SerializeField]
        WheelDesCtrller m_WheelDes;

        private Sequence m_Tween;

        private static QuickRemoveADPanel m_Current;
        /// <summary>
        /// Lazy accessor: when no instance has been recorded, it asks UIMgr to open the panel as a
        /// top panel and then looks it up; OnOpen also sets m_Current.
        /// </summary>
        public static QuickRemoveADPanel S
        {
            get
            {
                if (m_Current == null)
                {
                    TMonoSingleton<UIMgr>.S.OpenTopPanel(UIID.QuickRemoveADPanel);
                    m_Current = TMonoSingleton<UIMgr>.S.FindPanel(UIID.QuickRemoveADPanel) as QuickRemoveADPanel;
                }  
                return m_Current;
            }
        }
        /// <summary>
        /// Static, so the positions snapshotted in OnOpen are shared by all instances, and HideBtn
        /// and ShowBtn depend on OnOpen having run first.
        /// </summary>
        private static Vector2[] m_OriginPos = new Vector2[2];

        protected override void OnUIInit()
        {
            base.OnUIInit();
        }

        void Update()
        {
            // Polls only while the button is still active, so the check stops once the button is
            // hidden.
            if(m_NoADBtn != null && m_NoADBtn.gameObject.activeSelf)
            {
                if(TSingleton<AdsMgr>.S.isNoAdsMode)
                {
                    m_NoADBtn.gameObject.SetActive(false);
                }
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            m_Current = this;
            RegisterEvent(EventID.OnWheelPlay, UpdateWheel);
            m_OriginPos[0] = m_NoADBtn.GetComponent<RectTransform>().anchoredPosition;
            m_OriginPos[1] = m_BonusBtn.GetComponent<RectTransform>().anchoredPosition;
            m_BonusBtn.onClick.AddListener(OnClickWheel);
            m_NoADBtn.onClick.AddListener(OnNoADBtnClick);
            // Fills the counter at once; later refreshes come from OnWheelPlay events.
            UpdateWheel(0);

            ShowWheelHint();
        }

        private void ShowWheelHint()
        {
            bool isAfNonOrganic = GameExtensions.IsAfNonOrganic();
            // The wheel button appears only when IsAfNonOrganic holds, and ShowBtn re-applies this
            // rule on each call.
            m_BonusBtn.gameObject.SetActive(isAfNonOrganic);

            if (isAfNonOrganic && m_WheelDes != null)
            {
                m_WheelDes.ShowDes();
            }
        }
        private void OnNoADBtnClick()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);
            // Looks up purchase "p1"; when the table has no such entry, the click only plays the
            // sound.
            var purchase = TDPurchaseTable.GetData("p1");
            if (purchase != null)
            {
                TMonoSingleton<PurchaseMgr>.S.DoPurchase(purchase);
            }
        }
        protected override void OnClose()
        {
            base.OnClose();
            // Listeners are added in OnOpen, so clearing them here keeps a reopened panel from
            // firing each handler twice.
            m_BonusBtn.onClick.RemoveAllListeners();
            m_NoADBtn.onClick.RemoveAllListeners();
        }

        private void OnClickWheel()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);
            TMonoSingleton<UIMgr>.S.OpenTopPanel(UIID.WheelPanel);
        }

        private void UpdateWheel(int key, params object[] param)
        {
            // The OnWheelPlay payload is ignored; the count is always read from wheelData.chance.
            m_TxtChance.text = string.Format("x{0}", DataClassHandler<GameData>.data.wheelData.chance.ToString());
        }

        /// <summary>
        /// Moves the no-ads button to 200 units left of m_OriginPos[0].x and the bonus button to
        /// 200 right of its own, m_OriginPos[1].x, over 0.3 s. Calls are ignored while a tween plays.
        /// </summary>
        public void HideBtn()
        {
            if (m_Tween != null && m_Tween.IsPlaying())
            {
                return;
            }

            m_Tween = DOTween.Sequence()
                     .Join(m_NoADBtn.GetComponent<RectTransform>().DOAnchorPosX(m_OriginPos[0].x - 200, .3f))
                     .Join(m_BonusBtn.GetComponent<RectTransform>().DOAnchorPosX(m_OriginPos[1].x + 200, .3f));
        }

        public void ShowBtn()
        {
            ShowWheelHint();
            // ShowWheelHint runs even when the slide is refused, so the wheel button's visibility
            // still updates.
            if (m_Tween != null && m_Tween.IsPlaying())
            {
                return;
            }

            m_Tween = DOTween.Sequence()
                     .Join(m_NoADBtn.GetComponent<RectTransform>().DOAnchorPos(m_OriginPos[0], .3f))
                     .Join(m_BonusBtn.GetComponent<RectTransform>().DOAnchorPos(m_OriginPos[1], .3f));
        }
    }
}
