using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Repeating callbacks on real time (Time.realtimeSinceStartup), so they keep their pace when
    /// the game's time scale changes.
    /// </summary>
    [TMonoSingleton("[App]/Timer")]
    public class Timer : TMonoSingleton<Timer>
    {
        private class TimeItem
        {
            public int id;
            public Action<int> callback;
            public float interval;
            public int repeatCount;
            public int tickCount;
            public float nextTime;
        }

        private List<TimeItem> m_Items = new List<TimeItem>();
        private int m_LastId = 0;

        /// <summary>
        /// Calls back every interval seconds, repeatCount times (-1: forever), with the tick count
        /// (1 for the first call). Returns the timer's id, which is never 0.
        /// </summary>
        public int Post2Really(Action<int> callback, float interval, int repeatCount)
        {
            TimeItem item = new TimeItem();
            item.id = ++m_LastId;
            item.callback = callback;
            item.interval = interval;
            item.repeatCount = repeatCount;
            item.nextTime = Time.realtimeSinceStartup + interval;
            m_Items.Add(item);
            return item.id;
        }

        /// <summary>
        /// Stops the timer with that id; an unknown id does nothing.
        /// </summary>
        public void Cancel(int id)
        {
            m_Items.RemoveAll(x => x.id == id);
        }

        private void Update()
        {
            float now = Time.realtimeSinceStartup;
            TimeItem[] items = m_Items.ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                TimeItem item = items[i];
                // A long frame may cover several intervals; each gets its call.
                while (now >= item.nextTime && m_Items.Contains(item))
                {
                    item.tickCount++;
                    item.nextTime += item.interval;
                    if (item.repeatCount > 0 && item.tickCount >= item.repeatCount)
                    {
                        m_Items.Remove(item);
                    }
                    if (item.callback != null)
                    {
                        item.callback(item.tickCount);
                    }
                    if (item.interval <= 0)
                    {
                        break;
                    }
                }
            }
        }
    }
}
