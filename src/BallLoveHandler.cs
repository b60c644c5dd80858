/*
 * Fades a guide image, an arrow and a word label in together over 0.5 seconds, keeps them visible,
 * then fades all three out together over 0.8 seconds.
 */
using UnityEngine.UI;
using Ixberex;
using DG.Tweening;
using UnityEngine;

namespace SydaTia.Game
{
    public class BallLoveHandler : WorldUIBindPos
    {
        [SerializeField] Image m_ImgGuide;
        [SerializeField] Image m_ImgArrow;
        [SerializeField] Text m_TxtWord;

        public void Show()
        {
            Debug.Log("show-----------");

            DOTween.Sequence().Append( m_ImgGuide.DOFade(1f, 0.5f)).Join( m_ImgArrow.DOFade(1f, 0.5f)).Join( m_TxtWord.DOFade(1f, 0.5f)).OnComplete(delegate ()
            {
                // The 2-second wait starts only after the fade-in completes, so the hint stays
                // fully visible for 2 seconds.
                this.CallWithDelay(delegate ()
                {
                    DOTween.Sequence().Append( m_ImgGuide.DOFade(0f, 0.8f)).Join( m_ImgArrow.DOFade(0f, 0.8f)).Join( m_TxtWord.DOFade(0f, 0.8f));
                },2f);
            });
        }
    }
}
