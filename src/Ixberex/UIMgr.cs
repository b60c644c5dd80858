using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Opens and closes panels. A panel's prefab is named after its id's enum name
    /// (Resources.Load). Panels live under the "UIRoot" object in two layers: "Normal", then
    /// "Top" above it for OpenTopPanel. A new panel goes last (in front) in its layer. Each frame
    /// the back key is offered to the open panels from the front down, until one blocks it.
    /// </summary>
    public class UIMgr : TMonoSingleton<UIMgr>
    {
        private Transform m_Root;
        private Transform m_NormalLayer;
        private Transform m_TopLayer;

        // Open panels of each layer, back to front.
        private List<AbstractPanel> m_NormalPanels = new List<AbstractPanel>();
        private List<AbstractPanel> m_TopPanels = new List<AbstractPanel>();

        public Transform uiRoot
        {
            get
            {
                CheckRoot();
                return m_Root;
            }
        }

        public AbstractPanel OpenPanel<T>(T uiID, Action<AbstractPanel> listener = null, params object[] args) where T : IConvertible
        {
            return OpenPanel(uiID.ToInt32(null), uiID.ToString(), false, listener, args);
        }

        public AbstractPanel OpenTopPanel<T>(T uiID, Action<AbstractPanel> listener = null, params object[] args) where T : IConvertible
        {
            return OpenPanel(uiID.ToInt32(null), uiID.ToString(), true, listener, args);
        }

        public AbstractPanel FindPanel<T>(T uiID) where T : IConvertible
        {
            return FindPanel(uiID.ToInt32(null));
        }

        public AbstractPanel FindPanel(int uiID)
        {
            List<AbstractPanel> panels = GetOpenPanels();
            for (int i = panels.Count - 1; i >= 0; i--)
            {
                if (panels[i].uiID == uiID)
                {
                    return panels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The front-most open panel of the normal layer that is not hiding, or null.
        /// </summary>
        public AbstractPanel GetTopPanel()
        {
            RemoveDestroyed();
            for (int i = m_NormalPanels.Count - 1; i >= 0; i--)
            {
                if (!m_NormalPanels[i].isHiding)
                {
                    return m_NormalPanels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// All open panels, back to front: the normal layer, then the top layer.
        /// </summary>
        public List<AbstractPanel> GetOpenPanels()
        {
            RemoveDestroyed();
            List<AbstractPanel> panels = new List<AbstractPanel>(m_NormalPanels);
            panels.AddRange(m_TopPanels);
            return panels;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackKeyDown();
            }
        }

        private void OnBackKeyDown()
        {
            List<AbstractPanel> panels = GetOpenPanels();
            for (int i = panels.Count - 1; i >= 0; i--)
            {
                AbstractPanel panel = panels[i];
                // A handler above may have closed it; a hiding panel is on its way out.
                if (panel == null || panel.isClosed || panel.isHiding)
                {
                    continue;
                }

                if (panel.OnBackKeyDown() == BackKeyCodeResult.PROCESS_AND_BLOCK)
                {
                    break;
                }
            }
        }

        private AbstractPanel OpenPanel(int uiID, string panelName, bool isTop, Action<AbstractPanel> listener, object[] args)
        {
            CheckRoot();

            AbstractPanel panel = FindPanel(uiID);
            if (panel != null && panel.isHiding)
            {
                // A panel still hiding ends its hide first, which usually closes it.
                panel.FinishHide();
                panel = FindPanel(uiID);
            }

            if (panel != null)
            {
                // Already open: only brought to the front of its layer.
                List<AbstractPanel> layer = GetLayerList(panel);
                layer.Remove(panel);
                layer.Add(panel);
                SyncOrder(layer);

                if (panel.isHiding)
                {
                    panel.PlayShowAnim();
                }
            }
            else
            {
                panel = CreatePanel(uiID, panelName, isTop);
                if (panel == null)
                {
                    return null;
                }

                panel.OpenByMgr(args != null ? args : new object[0]);
            }

            if (listener != null)
            {
                listener(panel);
            }
            return panel;
        }

        private AbstractPanel CreatePanel(int uiID, string panelName, bool isTop)
        {
            GameObject prefab = Resources.Load<GameObject>(panelName);
            if (prefab == null)
            {
                Log.i("Panel prefab not found: {0}", panelName);
                return null;
            }

            GameObject obj = Instantiate(prefab, isTop ? m_TopLayer : m_NormalLayer);
            obj.name = panelName;

            AbstractPanel panel = obj.GetComponent<AbstractPanel>();
            if (panel == null)
            {
                Log.i("Panel prefab has no panel component: {0}", panelName);
                Destroy(obj);
                return null;
            }

            panel.uiID = uiID;
            panel.isTopPanel = isTop;

            List<AbstractPanel> layer = isTop ? m_TopPanels : m_NormalPanels;
            layer.Add(panel);
            SyncOrder(layer);
            return panel;
        }

        #region Depend panels

        internal void OpenDependPanel(AbstractPanel owner, int uiID, string panelName)
        {
            AbstractPanel panel = OpenPanel(uiID, panelName, owner.isTopPanel, null, null);
            if (panel != null && panel != owner && !owner.isClosed)
            {
                PlaceBelow(panel, owner);
            }
        }

        /// <summary>
        /// Closes the panel unless an open panel still depends on it; then it moves just below
        /// the front-most of those.
        /// </summary>
        internal void ReleaseDependPanel(int uiID)
        {
            AbstractPanel panel = FindPanel(uiID);
            if (panel == null)
            {
                return;
            }

            AbstractPanel owner = null;
            List<AbstractPanel> panels = GetOpenPanels();
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i] != panel && panels[i].DependsOn(uiID))
                {
                    owner = panels[i];
                }
            }

            if (owner == null)
            {
                panel.CloseSelfPanel();
            }
            else
            {
                PlaceBelow(panel, owner);
            }
        }

        private void PlaceBelow(AbstractPanel panel, AbstractPanel owner)
        {
            m_NormalPanels.Remove(panel);
            m_TopPanels.Remove(panel);

            List<AbstractPanel> layer = GetLayerList(owner);
            int index = layer.IndexOf(owner);
            layer.Insert(index < 0 ? layer.Count : index, panel);

            panel.isTopPanel = owner.isTopPanel;
            panel.transform.SetParent(owner.isTopPanel ? m_TopLayer : m_NormalLayer, false);
            SyncOrder(layer);
        }

        #endregion

        internal void RemovePanel(AbstractPanel panel)
        {
            m_NormalPanels.Remove(panel);
            m_TopPanels.Remove(panel);
        }

        private List<AbstractPanel> GetLayerList(AbstractPanel panel)
        {
            return panel.isTopPanel ? m_TopPanels : m_NormalPanels;
        }

        // The layer's children follow the list order, so the hierarchy shows the same order.
        private void SyncOrder(List<AbstractPanel> layer)
        {
            for (int i = 0; i < layer.Count; i++)
            {
                if (layer[i] != null)
                {
                    layer[i].transform.SetAsLastSibling();
                }
            }
        }

        private void RemoveDestroyed()
        {
            m_NormalPanels.RemoveAll(x => x == null);
            m_TopPanels.RemoveAll(x => x == null);
        }

        private void CheckRoot()
        {
            if (m_Root != null)
            {
                return;
            }

            GameObject root = GameObject.Find("UIRoot");
            if (root == null)
            {
                root = new GameObject("UIRoot");
            }

            m_Root = root.transform;
            m_NormalLayer = GetLayer("Normal");
            m_TopLayer = GetLayer("Top");
            m_TopLayer.SetAsLastSibling();
        }

        private Transform GetLayer(string layerName)
        {
            Transform layer = m_Root.Find(layerName);
            if (layer == null)
            {
                layer = new GameObject(layerName).transform;
                layer.SetParent(m_Root, false);
            }
            return layer;
        }
    }
}
