/*
 * Turns each row of the "TDPurchase" table into a TDPurchase that holds only its id, caches that
 * list in a static field, and answers lookups by id from the cached list.
 */
using System.Collections.Generic;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// One store product; "p1" is the no-ads product.
    /// </summary>
    public class TDPurchase
    {
        public string id;
    }

    /// <summary>
    /// The purchase table (Config/TDPurchase.csv), loaded on first use.
    /// </summary>
    public static class TDPurchaseTable
    {
        private static List<TDPurchase> m_DataList;

        private static List<TDPurchase> dataList
        {
            get
            {
                // m_DataList stays null until the first read, so the table is loaded only once and
                // later reads return the same list.
                if (m_DataList == null)
                {
                    m_DataList = new List<TDPurchase>();
                    foreach (Dictionary<string, string> row in TDTableLoader.Load("TDPurchase"))
                    {
                        TDPurchase purchase = new TDPurchase();
                        purchase.id = row["id"];
                        m_DataList.Add(purchase);
                    }
                }
                return m_DataList;
            }
        }

        public static TDPurchase GetData(string id)
        {
            // Ids are compared by string value; the first matching row wins, and null comes back
            // when no row matches.
            return dataList.Find(x => x.id == id);
        }
    }
}
