// Stands in for the analytics and install attribution SDKs. Events are logged; the install is
// organic unless a test sets isNonOrganic.
using System;
using UnityEngine;

namespace Ixberex
{
    public class DataAnalysisMgr : TMonoSingleton<DataAnalysisMgr>
    {
        // True when the install came from a paid campaign (non-organic attribution).
        public bool isNonOrganic = false;

        public void Init()
        {
        }

        public void CustomEvent(string eventName, string value = null)
        {
            if (value == null)
            {
                Log.i("Analytics: {0}", eventName);
            }
            else
            {
                Log.i("Analytics: {0} {1}", eventName, value);
            }
        }

        // The analytics service stamps the date itself.
        public void CustomEventWithDate(string eventName, string value)
        {
            CustomEvent(eventName, value);
        }

        /// <summary>
        /// Sent at most once a day; the day of the last send is kept in PlayerPrefs.
        /// </summary>
        public void CustomEventDailySingle(string eventName)
        {
            string key = "DailyEvent_" + eventName;
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (PlayerPrefs.GetString(key, "") == today)
            {
                return;
            }

            PlayerPrefs.SetString(key, today);
            CustomEvent(eventName);
        }
    }
}
