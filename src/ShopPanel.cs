/*
 * Drives the shop panel. It sets up a resource loader, the close button and the grid cell renderer
 * once, and on each open it shows the shared mask panel and listens for purchase and managed-back
 * events. Closing goes through the hide animation, and the panel closes itself only after that
 * animation completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixberex;
using UnityEngine.Events;

namespace SydaTia.Game
{
    public class ShopPanel : AbstractAnimPanel
    {
        #region UI 事件绑定变量声明，自动生成，请勿手改
        [SerializeField] Button m_BtnClose;
        [SerializeField] Text m_TxtSubTitle;
        [SerializeField] UGridListView m_ItemListView;
        #endregion

        ResLoader m_Loader;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            // Allocates the loader only once, so a repeated init reuses the same loader instead of
            // allocating a second one.
            if (m_Loader == null)
            {
                m_Loader = ResLoader.Allocate("ShopLoader");
            }

            m_BtnClose.onClick.AddListener(CloseSlef);

            m_ItemListView.SetCellRenderer(OnCellRenderer);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            OpenDependPanel<EngineUI>(EngineUI.MaskPanel);

            // Both handlers are registered through the panel's own RegisterEvent on every open.
            RegisterEvent<EventID>(EventID.OnItemPurchased, OnItemPurchased);
            RegisterEvent<EventID>(EventID.OnManagedBack, OnBack);
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            // Every close route ends here, because CloseSelfPanel runs only after the hide
            // animation has finished.
            CloseSelfPanel();
        }

        private void OnCellRenderer(Transform root, int index)
        {
        }

        private void OnBack(int key, params object[] param)
        {
            if (param != null && param.Length > 0)
            {
                // The first argument must hold the numeric id of a panel; text that is not a
                // number throws a FormatException. Other panels' ids are ignored, so only a back
                // request aimed at this panel hides it.
                int panelID = int.Parse(param[0].ToString());
                if (panelID == this.uiID)
                {
                    HideSelfWithAnim();
                }
            }
        }

        private void CloseSlef()
        {
            AudioMgr.S.PlaySound(TDConstTable.QueryString<ConstType>(ConstType.SOUND_CANCEL));
            HideSelfWithAnim();
        }

        #region Event
        void OnItemPurchased(int key, params object[] param)
        {
        }
        #endregion
    }
}
