/*
 * Shows hint bubbles by a wheel. ShowDes fades in the current hint, and when the fade-in finishes
 * it moves to the next hint and fades the bubble out after 3 seconds. A tap on the bubble cancels
 * its running fades and hides it at once. The hint index is static, so it moves forward across all
 * instances and every showing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Ixberex;

namespace SydaTia.Game
{
    public class WheelDesCtrller : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] Text m_TxtDes;
        [SerializeField] Image m_ImgBg;

        private List<string> m_PreDeses = new List<string> { "Something you might like!", "Play roulette to get gift cards!", "Redeem rewards by playing game!"};
        /// <summary>
        /// Static, so every instance shares it and it keeps its value after this object is
        /// destroyed.
        /// </summary>
        private static int m_DesIndex = 0;
        private float m_Duration = 0.3f;

        private void Awake()
        {
            m_ImgBg.gameObject.SetActive(false);
        }

        public void ShowDes()
        {
            // Both colours start fully clear so the fade-in begins from invisible.
            m_TxtDes.color = Color.clear;
            m_ImgBg.color = Color.clear;
            m_ImgBg.gameObject.SetActive(true);

            m_TxtDes.text = m_PreDeses[m_DesIndex];

            m_ImgBg.DOColor(Color.white, m_Duration);
            // The index moves forward only after the fade-in completes, and the same callback
            // schedules the delayed hide.
            m_TxtDes.DOColor(Helper.String2ColorHex("404040FF"), m_Duration).OnComplete(UpateWords);
        }

        private void HideDes(float delay = 0f)
        {
            // Killing the running tweens first cancels any delayed hide still pending, so a tap
            // fades out at once instead of waiting for it.
            m_ImgBg.DOKill();
            m_TxtDes.DOKill();

            m_ImgBg.DOColor(Color.clear, m_Duration).SetDelay(delay);
            m_TxtDes.DOColor(Color.clear, m_Duration).SetDelay(delay).OnComplete(()=> {
                // The background object is turned off only after the text fade finishes.
                m_ImgBg.gameObject.SetActive(false);
            });
        }

        private void UpateWords()
        {
            ++m_DesIndex;
            // Once the index reaches the last hint it stays there; with three hints the index goes
            // 0, 1, 2, 2 and so on.
            if (m_DesIndex > m_PreDeses.Count - 1)
            {
                m_DesIndex = m_PreDeses.Count - 1;
            }

            this.HideDes(3f);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.HideDes();
        }
    }
}
