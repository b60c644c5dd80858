using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Base of every panel. UIMgr opens it: OnUIInit once per instance, then OnOpen and
    /// OnPanelOpen(args). CloseSelfPanel: OnClose, the events taken by RegisterEvent are dropped,
    /// depend panels that no other open panel needs are closed, BeforDestroy, then the object is
    /// destroyed. The bookkeeping sits in the non-virtual code around the virtual calls, so
    /// overrides need not call base.
    /// </summary>
    public class AbstractPanel : MonoBehaviour
    {
        private int m_UIID;
        private bool m_IsTopPanel;
        private bool m_HasInit;
        private bool m_IsClosed;
        private List<int> m_DependPanels = new List<int>();
        private List<KeyValuePair<int, OnEvent>> m_Events = new List<KeyValuePair<int, OnEvent>>();

        public int uiID
        {
            get { return m_UIID; }
            internal set { m_UIID = value; }
        }

        internal bool isTopPanel
        {
            get { return m_IsTopPanel; }
            set { m_IsTopPanel = value; }
        }

        internal bool isClosed
        {
            get { return m_IsClosed; }
        }

        // True while a hide animation runs or after it has hidden the panel.
        internal virtual bool isHiding
        {
            get { return false; }
        }

        internal bool DependsOn(int id)
        {
            return m_DependPanels.Contains(id);
        }

        #region Called by UIMgr

        internal void OpenByMgr(object[] args)
        {
            if (!m_HasInit)
            {
                m_HasInit = true;
                OnUIInit();
            }

            OnOpen();
            OnPanelOpen(args);

            if (!m_IsClosed)
            {
                PlayShowAnim();
            }
        }

        internal virtual void PlayShowAnim()
        {
        }

        // Ends a running hide at once (UIMgr does this when the panel is opened again).
        internal virtual void FinishHide()
        {
        }

        internal virtual void StopAnim()
        {
        }

        #endregion

        #region Overridable

        protected virtual void OnUIInit()
        {
        }

        protected virtual void OnOpen()
        {
        }

        protected virtual void OnPanelOpen(params object[] args)
        {
        }

        protected virtual void OnClose()
        {
        }

        protected virtual void BeforDestroy()
        {
        }

        public virtual BackKeyCodeResult OnBackKeyDown()
        {
            return BackKeyCodeResult.NOT_PROCESS;
        }

        #endregion

        public void CloseSelfPanel()
        {
            if (m_IsClosed)
            {
                return;
            }

            m_IsClosed = true;
            UIMgr uiMgr = TMonoSingleton<UIMgr>.S;
            uiMgr.RemovePanel(this);
            StopAnim();

            OnClose();

            for (int i = 0; i < m_Events.Count; i++)
            {
                TSingleton<EventSystem>.S.UnRegister(m_Events[i].Key, m_Events[i].Value);
            }
            m_Events.Clear();

            List<int> depends = new List<int>(m_DependPanels);
            m_DependPanels.Clear();
            for (int i = 0; i < depends.Count; i++)
            {
                uiMgr.ReleaseDependPanel(depends[i]);
            }

            BeforDestroy();
            Destroy(gameObject);
        }

        /// <summary>
        /// Opens the panel with that id in this panel's layer, just below this panel, and keeps it
        /// open while this panel is open (e.g. the mask behind a popup).
        /// </summary>
        protected void OpenDependPanel<T>(T id) where T : IConvertible
        {
            int dependId = id.ToInt32(null);
            if (!m_DependPanels.Contains(dependId))
            {
                m_DependPanels.Add(dependId);
            }
            TMonoSingleton<UIMgr>.S.OpenDependPanel(this, dependId, id.ToString());
        }

        /// <summary>
        /// Drops the dependency; the panel closes unless another open panel depends on it.
        /// </summary>
        protected void CloseDependPanel<T>(T id) where T : IConvertible
        {
            int dependId = id.ToInt32(null);
            if (m_DependPanels.Remove(dependId))
            {
                TMonoSingleton<UIMgr>.S.ReleaseDependPanel(dependId);
            }
        }

        /// <summary>
        /// Registers the handler on the event system until this panel closes.
        /// </summary>
        protected void RegisterEvent<T>(T key, OnEvent handler) where T : IConvertible
        {
            int eventId = key.ToInt32(null);
            for (int i = 0; i < m_Events.Count; i++)
            {
                if (m_Events[i].Key == eventId && m_Events[i].Value == handler)
                {
                    return;
                }
            }

            m_Events.Add(new KeyValuePair<int, OnEvent>(eventId, handler));
            TSingleton<EventSystem>.S.Register(eventId, handler);
        }

        public Sprite FindSprite(string spriteName)
        {
            return Resources.Load<Sprite>(spriteName);
        }

        /// <summary>
        /// fromGlobal asks the shared atlases rather than the panel's own; here every sprite comes
        /// from Resources, so both look in the same place.
        /// </summary>
        public Sprite FindSprite(string spriteName, bool fromGlobal)
        {
            return FindSprite(spriteName);
        }

        /// <summary>
        /// Shows the part of the panel named elementName (a child anywhere below the panel), if
        /// the panel has one.
        /// </summary>
        protected void ShowSubElements(string elementName)
        {
            Transform element = FindChild(transform, elementName);
            if (element != null)
            {
                element.gameObject.SetActive(true);
            }
        }

        private static Transform FindChild(Transform parent, string childName)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == childName)
                {
                    return child;
                }

                Transform found = FindChild(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
