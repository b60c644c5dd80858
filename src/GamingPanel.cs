/*
 * Drives the in-level HUD. On open it wires the back and wheel buttons, a touch-start hook and
 * four game events, fills the current and next grade labels and the progress toggles, fades the
 * hint in and shows a gaming banner ad. Game events then refresh the HUD: a completed level
 * redraws the level display, a passed level plays a random combo animation with a sound, and a
 * change in wheel chances may show the wheel description. Touching the screen fades the hint out.
 * Going back reopens the main panel, hides this one with its animation, clears the level and
 * broadcasts a back event.
 */
namespace SydaTia.Game
{
    using DG.Tweening;
    using HedgehogTeam.EasyTouch;
    using Ixberex;
    using Spine.Unity;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class GamingPanel : AbstractAnimPanel
    {
        [SerializeField]
        SkeletonGraphic m_AnimCombo;

        [SerializeField]
        Text m_TxtHint;

        [SerializeField]
        Text m_TxtCurLvl;

        [SerializeField]
        Text m_TxtNextLvl;

        [SerializeField]
        Button m_BtnBack;

        [SerializeField]
        Button m_BtnWheel;

        [SerializeField]
        Toggle[] m_TogglesProgress;

        [SerializeField]
        WheelDesCtrller m_WheelDes;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            if (m_AnimCombo != null)
            {
                // Stays hidden until a passed-level event turns it on in ShowHooray; nothing in
                // this class turns it off again.
                m_AnimCombo.gameObject.SetActive(false);
            }
        }
        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            m_BtnBack.onClick.AddListener(OnClickBack);
            m_BtnWheel.onClick.AddListener(OnClickWheel);
            EasyTouch.On_TouchStart += OnTouchStart;
            this.RegisterEvent<EventID>(EventID.OnLevelComplete, UpdateLevel);
            this.RegisterEvent<EventID>(EventID.OnWheelPlay, UpdateWheel);
            this.RegisterEvent<EventID>(EventID.OnPassLevel, ShowHooray);
            this.RegisterEvent<EventID>(EventID.WheelChanceChanged,OnWheelChanceChanged);

            // Called with key 0 so the labels and toggles match the saved grade and progress as
            // soon as the panel opens, before any level-complete event arrives.
            UpdateLevel(0);

            m_TxtHint.DOFade(1, 0.1f);

            AdsMgr.S.ShowBannerAd(Define.AD_GAMING_BANNER, AdSize.SmartBanner);
        }

        protected override void OnClose()
        {
            base.OnClose();
            m_BtnBack.onClick.RemoveAllListeners();
            m_BtnWheel.onClick.RemoveAllListeners();
            EasyTouch.On_TouchStart -= OnTouchStart;
            AdsMgr.S.HideBannerAd(Define.AD_GAMING_BANNER);
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            CloseSelfPanel();
        }

        void UpdateLevel(int key, params object[] param)
        {
            m_TxtCurLvl.text = DataClassHandler<GameData>.data.levelData.GetCurGrade().ToString();
            // The next grade is the current grade plus one, so grade 4 gives labels 4 and 5.
            m_TxtNextLvl.text = (DataClassHandler<GameData>.data.levelData.GetCurGrade() + 1).ToString();

            // Toggles below levelProgress are on and the rest are off; with levelProgress 3 and
            // five toggles, indices 0–2 are on and 3–4 are off.
            for (int i = 0; i < m_TogglesProgress.Length; i++)
            {
                if (i < LevelMgr.S.levelProgress)
                {
                    m_TogglesProgress[i].isOn = true;
                }
                else
                {
                    m_TogglesProgress[i].isOn = false;
                }

                // Only the newest lit toggle (index levelProgress - 1, which is 2 in the example
                // above) gets a pop: its child named Image starts at 1.7x scale and tweens to 1
                // over 0.3s. With progress 0 no index matches, so nothing pops.
                if (i == LevelMgr.S.levelProgress - 1)
                {
                    Transform anim = m_TogglesProgress[i].transform.Find("Image");
                    anim.localScale = new Vector3(1.7f,1.7f,1.7f);
                    anim.DOScale(Vector3.one, 0.3f);
                }
            }

            UpdateWheel();
        }

        void UpdateWheel(int key = 0, params object[] param)
        {
            bool isAfNonOrganic = GameExtensions.IsAfNonOrganic();
        }

        void ShowHooray(int key,params object[] param)
        {
            TMonoSingleton<AudioMgr>.S.PlaySound("sfx_levelup");

            m_AnimCombo.gameObject.SetActive(true);

            // The index comes from RandomHelper.Range over 0 to the array length, and that combo
            // then plays once on track 0 without looping.
            int rng = RandomHelper.Range(0, Define.COMBO_ANIM_ARRAY.Length);

            m_AnimCombo.AnimationState.SetAnimation(0, Define.COMBO_ANIM_ARRAY[rng], false);
        }

        void OnWheelChanceChanged(int key, params object[] param)
        {
            bool isAfNonOrganic = GameExtensions.IsAfNonOrganic();

            if(param != null && param.Length > 0)
            {
                // The first event argument is read as text and parsed as an int; the description
                // shows only for a non-organic install with a positive value and an assigned
                // WheelDes.
                int value = int.Parse(param[0].ToString());

                if(isAfNonOrganic && value > 0 && m_WheelDes != null)
                {
                    m_WheelDes.ShowDes();
                }
            }

            UpdateWheel();
        }

        void OnTouchStart(Gesture ges)
        {
            if (m_TxtHint != null)
            {
                // Any touch fades the hint to invisible over 0.5s; the hint fades back in only
                // when the panel opens again.
                m_TxtHint.DOFade(0, 0.5f);
            }
        }

        void OnClickBack()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            // The main panel opens before this one starts hiding; the level is then cleaned before
            // OnBack is sent, so listeners see it already cleared.
            TMonoSingleton<UIMgr>.S.OpenPanel(UIID.MainPanel);
            HideSelfWithAnim();

            LevelMgr.S.CleanLevel();

            EventSystem.S.Send(EventID.OnBack);
        }

        void OnClickWheel()
        {
            TMonoSingleton<AudioMgr>.S.PlaySound(SoundButton.defaultClickSound);

            TMonoSingleton<UIMgr>.S.OpenTopPanel(UIID.WheelPanel);
        }
    }
}
