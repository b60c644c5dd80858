/*
 * Dims the screen behind panels: on open the raw image's alpha is reset to 0 and fades to 0.8 over
 * 0.4s, and on close it fades back to 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixberex
{
    public class MyMaskPanel : AbstractPanel
    {
        [SerializeField]
        private RawImage m_BgImage;

        protected override void OnOpen()
        {
            m_BgImage.color = new Color(m_BgImage.color.r, m_BgImage.color.g, m_BgImage.color.b, 0);
            m_BgImage.DOFade(0.8f, 0.4f);
        }

        protected override void OnClose()
        {
            m_BgImage.DOFade(0, 0.4f);
        }
    }
}
