using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// A list made of copies of one cell template. SetDataCount makes or reuses as many cells as
    /// needed, hides the extra ones and calls the cell renderer for each index.
    /// </summary>
    public class UGridListView : MonoBehaviour
    {
        // A child of the panel used only as a pattern; it is kept hidden.
        [SerializeField]
        private GameObject m_CellTemplate;

        // Where the cells go; the list's own transform when not set.
        [SerializeField]
        private Transform m_Content;

        private List<Transform> m_Cells = new List<Transform>();
        private Action<Transform, int> m_CellRenderer;
        private int m_DataCount;

        public int dataCount
        {
            get { return m_DataCount; }
        }

        public void SetCellRenderer(Action<Transform, int> renderer)
        {
            m_CellRenderer = renderer;
        }

        public void SetDataCount(int count)
        {
            m_DataCount = Mathf.Max(0, count);

            if (m_CellTemplate == null)
            {
                Log.i("UGridListView {0}: no cell template", name);
                return;
            }

            m_CellTemplate.SetActive(false);
            Transform content = m_Content != null ? m_Content : transform;

            while (m_Cells.Count < m_DataCount)
            {
                GameObject cell = Instantiate(m_CellTemplate, content);
                cell.name = string.Format("{0}_{1}", m_CellTemplate.name, m_Cells.Count);
                m_Cells.Add(cell.transform);
            }

            // Cells beyond the count are kept for later reuse, only hidden.
            for (int i = 0; i < m_Cells.Count; i++)
            {
                m_Cells[i].gameObject.SetActive(i < m_DataCount);
            }

            for (int i = 0; i < m_DataCount; i++)
            {
                UListItemView item = m_Cells[i].GetComponent<UListItemView>();
                if (item != null)
                {
                    item.index = i;
                }

                if (m_CellRenderer != null)
                {
                    m_CellRenderer(m_Cells[i], i);
                }
            }
        }
    }
}
