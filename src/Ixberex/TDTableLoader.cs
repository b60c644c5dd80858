using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Ixberex
{
    /// <summary>
    /// Reads a CSV table from Resources/Config: the header row names the fields, one row a line,
    /// comma-separated, no quoting, blank lines skipped. The last field keeps any further commas,
    /// so a text column at the end may contain them.
    /// </summary>
    public static class TDTableLoader
    {
        public static List<Dictionary<string, string>> Load(string file)
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

            TextAsset asset = Resources.Load<TextAsset>("Config/" + file);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                Log.i("Table {0} not found", file);
                return rows;
            }

            string[] header = null;
            foreach (string rawLine in asset.text.Split('\n'))
            {
                string line = rawLine.Trim().TrimStart('\uFEFF');
                if (line.Length == 0)
                {
                    continue;
                }

                if (header == null)
                {
                    header = line.Split(',');
                    for (int i = 0; i < header.Length; i++)
                    {
                        header[i] = header[i].Trim();
                    }
                    continue;
                }

                string[] cells = line.Split(new char[] { ',' }, header.Length);
                Dictionary<string, string> row = new Dictionary<string, string>();
                for (int i = 0; i < header.Length; i++)
                {
                    row[header[i]] = i < cells.Length ? cells[i].Trim() : string.Empty;
                }
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// "1;2;3" gives 1, 2, 3; an empty cell gives an empty list.
        /// </summary>
        public static List<int> ParseIntList(string cell)
        {
            List<int> list = new List<int>();
            if (string.IsNullOrEmpty(cell))
            {
                return list;
            }

            foreach (string part in cell.Split(';'))
            {
                if (part.Trim().Length > 0)
                {
                    list.Add(int.Parse(part.Trim(), CultureInfo.InvariantCulture));
                }
            }
            return list;
        }

        /// <summary>
        /// An id,value table as a dictionary.
        /// </summary>
        public static Dictionary<string, string> LoadIdValue(string file)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (Dictionary<string, string> row in Load(file))
            {
                string value;
                row.TryGetValue("value", out value);
                values[row["id"]] = value ?? string.Empty;
            }
            return values;
        }
    }

    /// <summary>
    /// Constants from Config/TDConst.csv (id = ConstType member name). An unknown key gives "".
    /// </summary>
    public static class TDConstTable
    {
        private static Dictionary<string, string> m_Values;

        public static string QueryString(string key)
        {
            if (m_Values == null)
            {
                m_Values = TDTableLoader.LoadIdValue("TDConst");
            }

            string value;
            if (key == null || !m_Values.TryGetValue(key, out value))
            {
                return string.Empty;
            }
            return value;
        }

        public static string QueryString<T>(T key)
        {
            return QueryString(key.ToString());
        }
    }

    /// <summary>
    /// Texts from Config/TDLanguage.csv. A missing key gives the key itself.
    /// </summary>
    public static class TDLanguageTable
    {
        private static Dictionary<string, string> m_Values;

        public static string Get(string key)
        {
            if (m_Values == null)
            {
                m_Values = TDTableLoader.LoadIdValue("TDLanguage");
            }

            string value;
            if (key == null || !m_Values.TryGetValue(key, out value))
            {
                return key;
            }
            return value;
        }
    }
}
