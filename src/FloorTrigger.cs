/*
 * Makes a floor sprite flash when a ball enters its trigger. The sprite fades to the target color
 * and back, and a flag blocks a new flash until the current one ends. SetColor supplies both
 * colors.
 */
using DG.Tweening;
using SydaTia.Game;
using UnityEngine;

namespace SydaTia.Game
{
    public class FloorTrigger : MonoBehaviour
    {
        private Color m_OriginColor;
        private Color m_TargetColor;

        private SpriteRenderer m_SpriteRenderer;

        private bool m_IsColorChanging = false;

        private void Awake()
        {
            m_SpriteRenderer = GetComponent<SpriteRenderer>();
            // Until SetColor is called, m_OriginColor is the default Color (0, 0, 0, 0), so the
            // sprite starts fully transparent.
            m_SpriteRenderer.color = m_OriginColor;
        }

        public void SetColor(Color originColor, Color targetColor)
        {
            m_OriginColor = originColor;
            m_TargetColor = targetColor;
            m_SpriteRenderer.color = m_OriginColor;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (m_IsColorChanging)
            {
                return;
            }
            
            BallBase ball = other.GetComponent<BallBase>();
            if (ball != null)
            {
                // The flash is queued on the main thread, so it starts on a later main-thread pass
                // and not inside this callback.
                Loom.QueueOnMainThread(() =>
                {
                    FireLight();
                });
            }
        }

        private void FireLight()
        {
            m_IsColorChanging = true;
            // Two yoyo loops of 0.1 s go to the target and back to the origin color, 0.2 s in all,
            // and then the flag clears.
            m_SpriteRenderer.DOColor(m_TargetColor, .1f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                m_IsColorChanging = false;
            });
        }
    }
}
