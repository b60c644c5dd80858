using System;
using System.Globalization;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Daily sign-in. Kept in PlayerPrefs, so it lasts across restarts.
    /// </summary>
    public class SignSystem : TSingleton<SignSystem>
    {
        private WeekSignState m_WeekSignState = new WeekSignState();

        public WeekSignState weekSignState
        {
            get { return m_WeekSignState; }
        }
    }

    /// <summary>
    /// A week of 7 slots signed in turn, one a day: slot 0 on the first day, then the slot after the
    /// last signed one; after slot 6 the week starts again at 0. Once today is signed no slot is
    /// signable (signAbleIndex is -1) until tomorrow.
    /// </summary>
    public class WeekSignState
    {
        public const int DAY_COUNT = 7;

        private const string KEY_LAST_INDEX = "WeekSign_LastIndex";
        private const string KEY_LAST_DATE = "WeekSign_LastDate";

        /// <summary>
        /// -1 before the first sign-in.
        /// </summary>
        public int lastSignIndex
        {
            get { return PlayerPrefs.GetInt(KEY_LAST_INDEX, -1); }
        }

        public bool isSignAble
        {
            get { return PlayerPrefs.GetString(KEY_LAST_DATE, string.Empty) != Today(); }
        }

        public int signAbleIndex
        {
            get { return isSignAble ? (lastSignIndex + 1) % DAY_COUNT : -1; }
        }

        /// <summary>
        /// Signs today's slot; does nothing when today is already signed.
        /// </summary>
        public void Sign()
        {
            if (!isSignAble)
            {
                return;
            }

            int index = signAbleIndex;
            PlayerPrefs.SetInt(KEY_LAST_INDEX, index);
            PlayerPrefs.SetString(KEY_LAST_DATE, Today());
            PlayerPrefs.Save();
            Log.i("Sign day {0}", index + 1);
        }

        private static string Today()
        {
            return DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
