/*
 * A countdown that calls the virtual Create each time a jittered interval runs out, then starts
 * the next interval. Subclasses override Create and call Tick with the elapsed time.
 */
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class TimeCreater
    {
        float m_BaseTime;

        float m_CalcTimer;

        bool isInit;
        public TimeCreater(float time)
        {
            Init(time);
        }

        public void Init(float time)
        {
            m_BaseTime = time;
            Reset();
            isInit = true;
        }

        public void Tick(float dt)
        {
            if (!isInit)
            {
                return;
            }

            if (m_CalcTimer > 0)
            {
                m_CalcTimer -= dt;
                if (m_CalcTimer <= 0)
                {
                    Reset();
                    Create();
                }
            }
        }

        public void Reset()
        {
            // Jitter is ±5%: a base of 10 gives an interval from 9.5 to 10.5.
            m_CalcTimer = m_BaseTime + RandomHelper.Range(-m_BaseTime * 0.05f, m_BaseTime * 0.05f);
        }

        /// <summary>
        /// Only the base changes; the running countdown keeps its length until the next Reset.
        /// </summary>
        public void ResetCreateTime(float time)
        {
            m_BaseTime = time;
        }

        /// <summary>
        /// Makes the next Create fire after 0.1 seconds of ticks.
        /// </summary>
        public void Alloe()
        {
            m_CalcTimer = 0.1f;
        }

        public virtual void Create()
        {

        }
    }
}
