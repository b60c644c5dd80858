using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Base of a list cell. UGridListView sets the index the cell shows before rendering it.
    /// </summary>
    public class UListItemView : MonoBehaviour
    {
        private int m_Index;

        public int index
        {
            get { return m_Index; }
            internal set { m_Index = value; }
        }
    }
}
