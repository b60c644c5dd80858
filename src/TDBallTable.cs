using System.Collections.Generic;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// One ball: its skin prefab, the model shown in the hole (targetSkin at targetPos), its
    /// icon, whether it is hidden (won from the prize box) and the rewarded ads that unlock it.
    /// </summary>
    public class TDBall
    {
        public int id;
        public string name;
        public string icon;
        public string skin;
        public string targetSkin;
        public string targetPos;
        public bool hidden;
        public int unlockNeed;
    }

    /// <summary>
    /// The ball table (Config/TDBall.csv), loaded on first use.
    /// </summary>
    public static class TDBallTable
    {
        private static List<TDBall> m_DataList;

        public static List<TDBall> dataList
        {
            get
            {
                if (m_DataList == null)
                {
                    m_DataList = new List<TDBall>();
                    foreach (Dictionary<string, string> row in TDTableLoader.Load("TDBall"))
                    {
                        TDBall ball = new TDBall();
                        ball.id = int.Parse(row["id"]);
                        ball.name = row["name"];
                        ball.icon = row["icon"];
                        ball.skin = row["skin"];
                        ball.targetSkin = row["targetSkin"];
                        ball.targetPos = row["targetPos"];
                        ball.hidden = row["hidden"] == "1";
                        ball.unlockNeed = int.Parse(row["unlockNeed"]);
                        m_DataList.Add(ball);
                    }
                }
                return m_DataList;
            }
        }

        public static TDBall GetData(int id)
        {
            return dataList.Find(x => x.id == id);
        }
    }
}
