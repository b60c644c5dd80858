/*
 * Shows the weekly sign-in panel. On init it links every reward cell back to this panel; on each
 * open it shows the mask, refreshes each cell, and leaves only today's cell clickable. Closing
 * plays the hide animation, and the mask and the panel close only once it finishes.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class SignPanel : AbstractAnimPanel
    {
        #region UI 事件绑定变量声明，自动生成，请勿手改
        [SerializeField] Button m_CloseBtn;
        [SerializeField] SignRewardPrefeb[] m_Signs;
        #endregion

        private ResLoader m_Loader;


        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_CloseBtn.onClick.AddListener(OnClickClose);
            m_Loader = ResLoader.Allocate("SignPanel");
            for (int i = 0; i < m_Signs.Length; i++)
            {
                // Each cell keeps this panel so that its claim click can hide the panel; this has
                // to happen before any cell can be clicked.
                m_Signs[i].Init(this);
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);

            for (int i = 0; i < m_Signs.Length; i++)
            {
                m_Signs[i].SetData(m_Loader);
                // Only the cell whose index equals signAbleIndex gets an active button; for
                // example, with signAbleIndex 2, cells 0, 1 and 3 onward stay locked.
                m_Signs[i].BgButton.interactable = i == TSingleton<SignSystem>.S.weekSignState.signAbleIndex;
            }
        }

        protected override void BeforDestroy()
        {
            base.BeforDestroy();

            m_CloseBtn.onClick.RemoveAllListeners();
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            // The mask is closed here, after the hide animation, so it stays in place for the
            // whole fade-out.
            CloseDependPanel<EngineUI>(EngineUI.MaskPanel);

            CloseSelfPanel();
        }

        private void OnClickClose()
        {
            AudioMgr.S.PlaySound(SoundButton.defaultClickSound);
            HideSelfWithAnim();
        }
    }
}
