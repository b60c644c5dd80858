using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Text to vector and colour. Reads Vector3.ToString() output such as "(1.0, 2.0, 3.0)" as well
    /// as plain "1,2,3"; ';' and '|' also separate components. Missing components are 0.
    /// </summary>
    public static class Helper
    {
        private static readonly char[] SEPARATORS = new char[] { ',', ';', '|' };

        public static Vector3 String2Vector3(string text)
        {
            float[] v = ParseFloats(text, 3);
            return new Vector3(v[0], v[1], v[2]);
        }

        public static Vector2 String2Vector2(string text)
        {
            float[] v = ParseFloats(text, 2);
            return new Vector2(v[0], v[1]);
        }

        /// <summary>
        /// "RRGGBBAA" or "RRGGBB" (opaque), with or without '#'. Unreadable text gives white.
        /// </summary>
        public static Color String2ColorHex(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return Color.white;
            }

            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 6)
            {
                hex += "FF";
            }

            uint rgba;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
            {
                return Color.white;
            }

            return new Color(((rgba >> 24) & 0xFF) / 255f, ((rgba >> 16) & 0xFF) / 255f,
                ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f);
        }

        private static float[] ParseFloats(string text, int count)
        {
            float[] values = new float[count];
            if (string.IsNullOrEmpty(text))
            {
                return values;
            }

            string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(SEPARATORS);
            for (int i = 0; i < count && i < parts.Length; i++)
            {
                float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
            }
            return values;
        }
    }

    public static class RandomHelper
    {
        private static System.Random m_Random = new System.Random();

        /// <summary>
        /// min included, max excluded; an empty range gives min.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return m_Random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)m_Random.NextDouble() * (max - min);
        }
    }

    /// <summary>
    /// Big numbers in short text: 999 stays "999", 1500 is "1.5K", 12000000 is "12M". The tenth is
    /// cut, not rounded, so the text never shows more than the real amount.
    /// </summary>
    public static class BigIntToShortHelper
    {
        private static readonly string[] UNITS = new string[] { "", "K", "M", "B", "T" };

        public static string BigToShortString(BigInteger value)
        {
            if (value < 0)
            {
                return "-" + BigToShortString(-value);
            }

            int unit = 0;
            BigInteger divisor = 1;
            while (unit < UNITS.Length - 1 && value >= divisor * 1000)
            {
                divisor *= 1000;
                unit++;
            }

            BigInteger whole = value / divisor;
            BigInteger tenth = value % divisor * 10 / divisor;
            if (tenth == 0)
            {
                return whole.ToString() + UNITS[unit];
            }
            return whole.ToString() + "." + tenth.ToString() + UNITS[unit];
        }
    }

    public static class CollectionExtension
    {
        /// <summary>
        /// A random item of a list or array; default (null) when it is empty.
        /// </summary>
        public static T GetRandomItem<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            return list[RandomHelper.Range(0, list.Count)];
        }
    }

    public static class GameObjectExtension
    {
        /// <summary>
        /// The object's T, added first when it has none.
        /// </summary>
        public static T AddMissingComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }

        public static T AddMissingComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.AddMissingComponent<T>();
        }
    }
}
