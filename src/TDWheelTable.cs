using System.Collections.Generic;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// One wheel slice: the amount paid through the handler class handlerName, its icon, and
    /// how WheelMgr may force it (checkMethod, rewardCount, LstWheelCount) or draw it (one
    /// weight per column of LstWheelWeights).
    /// </summary>
    public class TDWheel
    {
        public int id;
        public int amount;
        public string desIcon;
        public string handlerName;
        public string checkMethod;
        public int rewardCount;
        public List<int> LstWheelCount;
        public List<int> LstWheelWeights;
    }

    /// <summary>
    /// The wheel table (Config/TDWheel.csv), loaded on first use: eight slices, ids 0 to 7 in
    /// the order WheelPanel lays them out.
    /// </summary>
    public static class TDWheelTable
    {
        private static List<TDWheel> m_DataList;

        public static List<TDWheel> dataList
        {
            get
            {
                if (m_DataList == null)
                {
                    m_DataList = new List<TDWheel>();
                    foreach (Dictionary<string, string> row in TDTableLoader.Load("TDWheel"))
                    {
                        TDWheel wheel = new TDWheel();
                        wheel.id = int.Parse(row["id"]);
                        wheel.amount = int.Parse(row["amount"]);
                        wheel.desIcon = row["desIcon"];
                        wheel.handlerName = row["handlerName"];
                        wheel.checkMethod = row["checkMethod"];
                        wheel.rewardCount = int.Parse(row["rewardCount"]);
                        wheel.LstWheelCount = TDTableLoader.ParseIntList(row["LstWheelCount"]);
                        wheel.LstWheelWeights = TDTableLoader.ParseIntList(row["LstWheelWeights"]);
                        m_DataList.Add(wheel);
                    }
                }
                return m_DataList;
            }
        }

        public static int count
        {
            get { return dataList.Count; }
        }

        public static TDWheel GetData(int id)
        {
            return dataList.Find(x => x.id == id);
        }
    }
}
