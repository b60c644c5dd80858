/*
 * Shows a row of life icons above a ball: Show turns on the first count icons, turns off the rest,
 * and pops the widget up from zero scale with an overshoot, while Hide shrinks it back either
 * animated or at once.
 */
using Ixberex;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace SydaTia.Game
{
    public class BallLifeHandler : WorldUIBindPos
    {
        [SerializeField] List<GameObject> m_ObjLifes;

        private void Awake()
        {
            // Starts hidden at zero scale, so nothing is visible until Show runs.
            transform.localScale = Vector3.zero;
        }

        public void Show(int count)
        {
            for (int i = 0; i < m_ObjLifes.Count; i++)
            {
                // If count is at least the list size, every icon is on; if count is zero or
                // negative, every icon is off, yet the widget still scales up.
                if (i < count)
                {
                    m_ObjLifes[i].SetActive(true);
                }
                else
                {
                    m_ObjLifes[i].SetActive(false);
                }
            }

            transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        }

        public void Hide(bool instance = false)
        {
            if (instance)
            {
                transform.localScale = Vector3.zero;
            }
            else
            {
                transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
            }
        }
    }
}
