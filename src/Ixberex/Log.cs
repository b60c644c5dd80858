using System.Globalization;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// One line to the engine's log per call.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// With no args the text is logged as it is, so braces in it are safe.
        /// </summary>
        public static void i(string format, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                Debug.Log(format);
                return;
            }
            Debug.Log(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void i(object msg)
        {
            Debug.Log(msg);
        }
    }
}
