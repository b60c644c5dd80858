/*
 * Animates only the alpha of the panel's CanvasGroup with DOTween, fading 0 to 1 when opened and
 * from its current value to 0 on hide, each over 0.2 seconds. m_IsHiding records a started hide;
 * UIMgr reads it through isHiding and can call FinishHide to end that hide at once. Each new fade
 * first kills the tween before it, so a show and a hide never change alpha together.
 */
using DG.Tweening;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// A panel that fades in when opened and fades out on HideSelfWithAnim. The fade runs on the
    /// panel's CanvasGroup, so no child moves. OnPanelShowComplete follows the show and
    /// OnPanelHideComplete the hide; panels usually close themselves there.
    /// </summary>
    public class AbstractAnimPanel : AbstractPanel
    {
        private const float ANIM_DURATION = 0.2f;

        private CanvasGroup m_CanvasGroup;
        private bool m_IsHiding;

        internal override bool isHiding
        {
            get { return m_IsHiding; }
        }

        private CanvasGroup canvasGroup
        {
            get
            {
                if (m_CanvasGroup == null)
                {
                    // Added at first use when the prefab has none.
                    m_CanvasGroup = GetComponent<CanvasGroup>();
                    if (m_CanvasGroup == null)
                    {
                        m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
                    }
                }
                return m_CanvasGroup;
            }
        }

        internal override void PlayShowAnim()
        {
            m_IsHiding = false;
            // Killing a hide still in flight and starting from 0 gives a reopened panel a full
            // fade in.
            canvasGroup.DOKill();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, ANIM_DURATION).OnComplete(OnShowAnimComplete);
        }

        public void HideSelfWithAnim()
        {
            // Repeated hide calls start one fade only, and none after close.
            if (m_IsHiding || isClosed)
            {
                return;
            }

            m_IsHiding = true;
            canvasGroup.DOKill();
            canvasGroup.DOFade(0, ANIM_DURATION).OnComplete(OnHideAnimComplete);
        }

        internal override void FinishHide()
        {
            // A panel that is not hiding keeps its alpha and gets no hide callback.
            if (!m_IsHiding)
            {
                return;
            }

            canvasGroup.DOKill();
            canvasGroup.alpha = 0;
            OnPanelHideComplete();
        }

        internal override void StopAnim()
        {
            if (m_CanvasGroup != null)
            {
                m_CanvasGroup.DOKill();
            }
        }

        private void OnShowAnimComplete()
        {
            // Skips the callback if the panel closed before the tween ended.
            if (!isClosed)
            {
                OnPanelShowComplete();
            }
        }

        private void OnHideAnimComplete()
        {
            if (!isClosed)
            {
                OnPanelHideComplete();
            }
        }

        protected virtual void OnPanelShowComplete()
        {
        }

        protected virtual void OnPanelHideComplete()
        {
        }
    }
}
