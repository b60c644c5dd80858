/*
 * Shows a red dot whose visibility comes from a caller-supplied predicate, re-evaluated whenever
 * either of two event ids fires. StartChecker converts the ids, stores the predicate, applies it
 * at once and then registers for both events. OnDestroy and every later StartChecker call
 * unregister the previous ids first.
 */
using Ixberex;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
	public class RedPoint : MonoBehaviour
    {
        public delegate bool RedPointChecker();

        [SerializeField]
        private Image m_RedPoint;
        [SerializeField]
        private Text m_TxtCount;
        private int m_EnableEventID;
        private int m_DisableEventID;
        private RedPointChecker m_Checker;

        /// <summary>
        /// Any IConvertible works, for example an enum value, converted with ToInt32; both events
        /// do the same thing, which is to re-run the checker.
        /// </summary>
        public void StartChecker<T>(T enableEvent, T disableEvent, RedPointChecker checker) where T : IConvertible
        {
            // Drops the previous registration so that calling StartChecker again does not stack
            // callbacks.
            UnRegisterEvent();

            if (m_RedPoint == null)
            {
                // Falls back to an Image on this GameObject when none was assigned.
                m_RedPoint = GetComponent<Image>();
            }

            m_EnableEventID = enableEvent.ToInt32(null);
            m_DisableEventID = disableEvent.ToInt32(null);
            m_Checker = checker;

            UpdateUI();
            TSingleton<EventSystem>.S.Register(m_EnableEventID, OnEventCallback);
            TSingleton<EventSystem>.S.Register(m_DisableEventID, OnEventCallback);
        }

        protected void OnDestroy()
        {
            UnRegisterEvent();
        }

        private void UnRegisterEvent()
        {
            // Ids of 0 or below are treated as never registered and are skipped.
            if (m_EnableEventID > 0)
            {
                TSingleton<EventSystem>.S.UnRegister(m_EnableEventID, OnEventCallback);
            }
            if (m_DisableEventID > 0)
            {
                TSingleton<EventSystem>.S.UnRegister(m_DisableEventID, OnEventCallback);
            }
        }

        private void UpdateUI()
        {
            if (m_Checker == null)
            {
                m_RedPoint.gameObject.SetActive(false);
                return;
            }

            m_RedPoint.gameObject.SetActive(m_Checker());
        }

        private void OnEventCallback(int key, params object[] args)
        {
            UpdateUI();
        }
    }
}
