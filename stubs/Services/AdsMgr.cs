// Stands in for the ad network SDK (banners, interstitials, rewarded videos). Nothing is shown:
// banners and interstitials only log, and a rewarded ad finishes shown and rewarded on the next
// frame unless a test sets rewardReady or rewardFails.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    public enum AdSize
    {
        Banner,
        SmartBanner,
    }

    public enum AdPosition
    {
        Top,
        Bottom,
    }

    public class AdsMgr : TSingleton<AdsMgr>
    {
        // For tests: whether a rewarded ad is ready, and whether showing one fails.
        public bool rewardReady = true;
        public bool rewardFails = false;

        private bool m_IsNoAdsMode;
        private HashSet<string> m_ShownBanners = new HashSet<string>();

        /// <summary>
        /// Turned on by the no-ads purchase; it takes down the banners and keeps new ones away.
        /// </summary>
        public bool isNoAdsMode
        {
            get { return m_IsNoAdsMode; }
            set
            {
                m_IsNoAdsMode = value;
                if (value)
                {
                    foreach (string id in new List<string>(m_ShownBanners))
                    {
                        HideBannerAd(id);
                    }
                }
            }
        }

        public void Init()
        {
        }

        public void ShowBannerAd(string id, AdSize size, AdPosition position = AdPosition.Bottom, int offsetX = 0, int offsetY = 0, bool reload = false)
        {
            if (m_IsNoAdsMode || !m_ShownBanners.Add(id))
            {
                return;
            }
            Log.i("Ad banner show {0}", id);
        }

        public void HideBannerAd(string id)
        {
            if (m_ShownBanners.Remove(id))
            {
                Log.i("Ad banner hide {0}", id);
            }
        }

        public bool IsRewardReady(string placement)
        {
            return rewardReady;
        }

        /// <summary>
        /// Placements named "...Reward..." are rewarded videos, the others interstitials.
        /// Callback: (shown, rewarded, placement).
        /// </summary>
        internal void ShowAd(string placement, string tag, Action<bool, bool, string> callback)
        {
            if (placement.Contains("Reward"))
            {
                bool success = rewardReady && !rewardFails;
                Log.i("Ad reward {0} {1}{2}", placement, tag, success ? "" : (rewardReady ? ": failed" : ": not ready"));
                TMonoSingleton<AdCallbackRunner>.S.RunNextFrame(() =>
                {
                    if (callback != null)
                    {
                        callback(success, success, placement);
                    }
                });
                return;
            }

            Log.i("Ad interstitial {0}", tag);
            if (callback != null)
            {
                callback(true, false, placement);
            }
        }
    }

    /// <summary>
    /// Builds and shows one ad: AdDisplayer.Builder().SetPlacementID(...).Show(tag).
    /// </summary>
    public class AdDisplayer
    {
        private Action<bool, bool, string> m_OnAdShowResult;
        private bool m_ForceShow;
        private string m_PlacementID = "";

        public static AdDisplayer Builder()
        {
            return new AdDisplayer();
        }

        public AdDisplayer SetOnAdShowResultCallback(Action<bool, bool, string> callback)
        {
            m_OnAdShowResult = callback;
            return this;
        }

        // Shows past the SDK's frequency cap; there is no cap here.
        public AdDisplayer SetForceShow(bool forceShow)
        {
            m_ForceShow = forceShow;
            return this;
        }

        public AdDisplayer SetPlacementID(string placementID)
        {
            m_PlacementID = placementID;
            return this;
        }

        public void Show(string tag)
        {
            TSingleton<AdsMgr>.S.ShowAd(m_PlacementID, tag, m_OnAdShowResult);
        }
    }

    /// <summary>
    /// Runs the ad results on a later frame, as the SDK reports back after the ad closes.
    /// </summary>
    public class AdCallbackRunner : TMonoSingleton<AdCallbackRunner>
    {
        private List<KeyValuePair<int, Action>> m_Pending = new List<KeyValuePair<int, Action>>();

        public void RunNextFrame(Action action)
        {
            m_Pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private void Update()
        {
            // Only what was queued before this frame runs now.
            List<KeyValuePair<int, Action>> due = m_Pending.FindAll(x => x.Key < Time.frameCount);
            m_Pending.RemoveAll(x => x.Key < Time.frameCount);
            for (int i = 0; i < due.Count; i++)
            {
                due[i].Value();
            }
        }
    }
}
