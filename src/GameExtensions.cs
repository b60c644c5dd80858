using System;
using System.Collections;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Small game-wide helpers: install attribution, ad readiness, vibration, time stamps,
    /// reward handlers and delayed calls.
    /// </summary>
    public static class GameExtensions
    {
        /// <summary>
        /// True when the install came from a paid source, as the analytics service reports it.
        /// </summary>
        public static bool IsAfNonOrganic()
        {
            return TMonoSingleton<DataAnalysisMgr>.S.isNonOrganic;
        }

        public static bool IsRewardReady(string placement)
        {
            return TSingleton<AdsMgr>.S.IsRewardReady(placement);
        }

        /// <summary>
        /// Vibrates only while the menu's vibrate toggle ("BuzzState", on by default) is on.
        /// </summary>
        public static void DoBuzz()
        {
            if (PlayerPrefs.GetInt(Define.BUZZ_STATE, 1) > 0)
            {
                Handheld.Vibrate();
            }
        }

        /// <summary>
        /// Milliseconds since 1970 as text. Counted on the local clock, because GameplayMgr turns
        /// the stamp back into a date from 1970 and compares it with DateTime.Now.
        /// </summary>
        public static string GetTimeStamp()
        {
            return ((long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
        }

        /// <summary>
        /// Makes an instance of the class of that name in SydaTia.Game, or null when there is none.
        /// </summary>
        public static T CreateHandler<T>(string className) where T : class
        {
            Type type = typeof(GameExtensions).Assembly.GetType("SydaTia.Game." + className);
            if (type == null)
            {
                Log.i("No handler class " + className);
                return null;
            }
            return Activator.CreateInstance(type) as T;
        }

        /// <summary>
        /// Runs the action after delay seconds of game time, on a coroutine of mono.
        /// </summary>
        public static void CallWithDelay(this MonoBehaviour mono, Action action, float delay)
        {
            mono.StartCoroutine(DelayCall(action, delay));
        }

        private static IEnumerator DelayCall(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (action != null)
            {
                action();
            }
        }
    }
}
