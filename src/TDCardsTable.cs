using System.Collections.Generic;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// One gift card of the redeem shop and the tickets it costs.
    /// </summary>
    public class TDCards
    {
        public string icon;
        public int needTikcets;
    }

    /// <summary>
    /// The cards table (Config/TDCards.csv), loaded on first use.
    /// </summary>
    public static class TDCardsTable
    {
        private static List<TDCards> m_DataList;

        public static List<TDCards> dataList
        {
            get
            {
                if (m_DataList == null)
                {
                    m_DataList = new List<TDCards>();
                    foreach (Dictionary<string, string> row in TDTableLoader.Load("TDCards"))
                    {
                        TDCards card = new TDCards();
                        card.icon = row["icon"];
                        card.needTikcets = int.Parse(row["needTikcets"]);
                        m_DataList.Add(card);
                    }
                }
                return m_DataList;
            }
        }

        public static int count
        {
            get { return dataList.Count; }
        }
    }
}
