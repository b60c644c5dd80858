using System.Collections.Generic;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// One level: its chapter and the prefab that holds its layout.
    /// </summary>
    public class TDLevel
    {
        public int id;
        public int chapter;
        public string prefabName;
    }

    /// <summary>
    /// The level table (Config/TDLevel.csv), loaded on first use. Chapters are numbered from 0
    /// and hold five levels each; the last chapter number becomes Define.MAX_LEVEL_GRADE.
    /// </summary>
    public static class TDLevelTable
    {
        private static List<TDLevel> m_DataList;

        private static List<TDLevel> dataList
        {
            get
            {
                if (m_DataList == null)
                {
                    m_DataList = new List<TDLevel>();
                    foreach (Dictionary<string, string> row in TDTableLoader.Load("TDLevel"))
                    {
                        TDLevel level = new TDLevel();
                        level.id = int.Parse(row["id"]);
                        level.chapter = int.Parse(row["chapter"]);
                        level.prefabName = row["prefabName"];
                        m_DataList.Add(level);

                        if (level.chapter > Define.MAX_LEVEL_GRADE)
                        {
                            Define.MAX_LEVEL_GRADE = level.chapter;
                        }
                    }
                }
                return m_DataList;
            }
        }

        public static TDLevel GetData(int id)
        {
            return dataList.Find(x => x.id == id);
        }

        /// <summary>
        /// The level ids of the current grade's chapter; grades past the table's end replay its
        /// last chapter.
        /// </summary>
        public static List<int> GetLevelsByChapter()
        {
            List<TDLevel> levels = dataList;
            int chapter = System.Math.Min(DataClassHandler<GameData>.data.levelData.GetCurGrade(), Define.MAX_LEVEL_GRADE);

            List<int> ids = new List<int>();
            foreach (TDLevel level in levels)
            {
                if (level.chapter == chapter)
                {
                    ids.Add(level.id);
                }
            }
            return ids;
        }
    }
}
