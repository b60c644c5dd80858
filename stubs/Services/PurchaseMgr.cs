// Stands in for the app store billing. Every purchase answers unpaid; only a test's own call to
// SetPaidForTest makes purchases succeed.
using System;
using SydaTia.Game;

namespace Ixberex
{
    public class PurchaseMgr : TMonoSingleton<PurchaseMgr>
    {
        private bool m_Paid = false;

        /// <summary>
        /// For tests only: later purchases are paid. Nothing in the game calls it.
        /// </summary>
        public void SetPaidForTest(bool paid)
        {
            m_Paid = paid;
        }

        /// <summary>
        /// A paid purchase turns no-ads mode on and sends OnItemPurchased with the product id.
        /// </summary>
        public void DoPurchase(TDPurchase purchase, Action<bool> callback = null)
        {
            if (!m_Paid)
            {
                Log.i("Purchase {0}: unpaid", purchase.id);
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            Log.i("Purchase {0}: paid", purchase.id);
            TSingleton<AdsMgr>.S.isNoAdsMode = true;
            TSingleton<EventSystem>.S.Send(EventID.OnItemPurchased, purchase.id);
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}
