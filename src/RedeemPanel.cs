/*
 * Lists redeemable cards. RedeemPanel instantiates one copy of m_ObjBase per TDCardsTable row
 * under m_TransParent the first time it opens, and keeps those copies for later openings. Each
 * copy's CardPrefab shows the card icon, found through the panel's FindSprite, and its ticket cost
 * with thousands separators.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
	public class CardPrefab : UListItemView
    {
        [SerializeField]
        private Image m_ImgCard;
        [SerializeField]
        private Text m_TxtCost;

        public void Init(TDCards tdCard, RedeemPanel panel)
        {
            m_ImgCard.sprite = panel.FindSprite(tdCard.icon, true);
            // "N0" formats with group separators and no decimals, so 12500 shows as "12,500" under
            // an English culture.
            m_TxtCost.text = string.Format("{0:N0}", tdCard.needTikcets);
        }
    }
    public class RedeemPanel : AbstractAnimPanel
    {
        [SerializeField]
        private Button m_BtnClose;
        [SerializeField]
        private GameObject m_ObjBase;
        [SerializeField]
        private Transform m_TransParent;

        /// <summary>
        /// Set once InitCards runs, so later openings reuse the instantiated cards instead of
        /// adding duplicates.
        /// </summary>
        private bool m_IsLoaded = false;
        private int m_CurrentId = 0;

        private int m_Count;
        public int Count { get { return m_Count; } }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_BtnClose.onClick.AddListener(() =>
            {
                HideSelfWithAnim();
            });

            // Computed once at init as the table count plus 2; the panel itself does not read it.
            m_Count = TDCardsTable.count + 2;
            m_IsLoaded = false;
        }
        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            m_CurrentId = 0;

            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);
            if (!m_IsLoaded)
            {
                InitCards();
            }
        }

        private void InitCards()
        {
            for (int i = 0; i < TDCardsTable.dataList.Count; i++)
            {
                GameObject obj = GameObject.Instantiate(m_ObjBase);
                obj.transform.SetParent(m_TransParent);
                // Reset after SetParent because by default the copy keeps its world transform,
                // which would leave its position and scale off under the new parent.
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<CardPrefab>().Init(TDCardsTable.dataList[i], this);
            }
            m_IsLoaded = true;
        }
        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();
            CloseSelfPanel();
        }
        public override BackKeyCodeResult OnBackKeyDown()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);
            HideSelfWithAnim();

            return BackKeyCodeResult.PROCESS_AND_BLOCK;
        }
    }
}
