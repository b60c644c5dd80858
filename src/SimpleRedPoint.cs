/*
 * Shows a red dot and an optional count label driven directly by a number, with no events.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
	public class SimpleRedPoint : MonoBehaviour
    {
        [SerializeField]
        private Image m_RedPoint;
        [SerializeField]
        private Text m_TxtCount;

        public void SetState(int count = 0)
        {
            // Zero or a negative count hides both the dot and the label, but the label text is
            // still written; SetState(3) shows "3".
            m_RedPoint.gameObject.SetActive(count > 0);
            if (m_TxtCount != null)
            {
                m_TxtCount.gameObject.SetActive(count > 0);
                m_TxtCount.text = count.ToString();
            }
        }
    }
}
