/*
 * Full-screen loading mask that fades in when opened. Through CloseSelf it fades out and then runs
 * the hide animation, which closes the panel when done.
 */
namespace SydaTia.Game
{
    using DG.Tweening;
    using Ixberex;
    using UnityEngine;
    using UnityEngine.UI;

    public class LoadingPanel : AbstractAnimPanel
    {
        [SerializeField]
        Image m_ImgMask;

        protected override void OnUIInit()
        {
            base.OnUIInit();
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            // Running tweens are killed and the mask starts from transparent, so a reopen during a
            // fade-out doesn't conflict with it. args[0], if given, is the fade-in length as a
            // float string; the default is 1 second.
            m_ImgMask.DOKill();
            m_ImgMask.color = Color.clear;
            float duration = 1;
            if (args != null && args.Length > 0)
            {
                duration = float.Parse(args[0].ToString());
            }
            m_ImgMask.DOFade(1, duration);
        }

        public void CloseSelf(float duration)
        {
            m_ImgMask.DOKill();

            // The panel starts hiding only after the fade-out completes.
            m_ImgMask.DOFade(0, duration).OnComplete(() => 
            {
                HideSelfWithAnim();
            });
        }

        protected override void OnPanelShowComplete()
        {
            base.OnPanelShowComplete();
        }

        protected override void OnPanelHideComplete()
        {
            base.OnPanelHideComplete();

            CloseSelfPanel();
        }
    }
}
