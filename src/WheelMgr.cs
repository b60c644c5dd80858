/*
 * Picks the reward id for each wheel spin from the wheel table. A spin first counts itself. Rows
 * with checkMethod "0" or "1" can then force their own id when the total spin count reaches one of
 * their listed counts, capped by the row's rewardCount. Otherwise each row gets a half-open range
 * sized by its weight in the column given by the player's weight index, and a random draw picks
 * the row whose range holds it.
 */
using UnityEngine;
using Ixberex;
using System.Collections.Generic;

namespace SydaTia.Game
{
    [TMonoSingleton("GamePlay/WheelMgr")]
    public class WheelMgr : TMonoSingleton<WheelMgr>
    {
        /// <summary>
        /// Filled from the wheel table by InitWheelIds and empty until then.
        /// </summary>
        private List<TDWheel> lstWheelIds;
        private Dictionary<int, List<int>> m_DicRandomWheel;

        private WheelData m_WheelData;
        private TDWheel m_RewardWheel;

        public override void OnSingletonInit()
        {
            base.OnSingletonInit();
            m_RewardWheel = null;
            m_WheelData = DataClassHandler<GameData>.data.wheelData;
            lstWheelIds = new List<TDWheel>();
            m_DicRandomWheel = new Dictionary<int, List<int>>();
        }

        public void InitWheelIds()
        {
            lstWheelIds.Clear();
            for (int i = 0; i < TDWheelTable.count; i++)
            {
                lstWheelIds.Add(TDWheelTable.dataList[i]);
            }
        }

        public void CheckMaxCoinWheelCount(TDWheel tdWheel)
        {
            // Example with LstWheelCount [5, 20] and rewardCount 2: spin 5 with no grants yet
            // forces this row and records one grant; spin 20 with one grant forces it again; after
            // that this early return applies.
            if (m_WheelData.totalMaxCoinCount >= tdWheel.rewardCount) return;

            for (int i = 0; i < tdWheel.LstWheelCount.Count; i++)
            {
                if (m_WheelData.totalWheelCount == tdWheel.LstWheelCount[i] && m_WheelData.totalMaxCoinCount < i + 1)
                {
                    m_RewardWheel = tdWheel;
                    m_WheelData.AddTotalMaxCoinCount();
                    break;
                }
            }
        }

        public void CheckMaxScoreWheelCount(TDWheel tdWheel)
        {
            // Same rule as the coin check, but kept by a separate grant counter.
            if (m_WheelData.totalMaxScoreCount >= tdWheel.rewardCount) return;
            for (int i = 0; i < tdWheel.LstWheelCount.Count; i++)
            {
                if (m_WheelData.totalWheelCount == tdWheel.LstWheelCount[i] && m_WheelData.totalMaxScoreCount < i + 1)
                {
                    m_RewardWheel = tdWheel;
                    m_WheelData.AddTotalMaxScoreCount();
                    break;
                }
            }
        }

        public int GetRandamRewardId()
        {
            // The spin is counted before the forced checks, so they compare against a total that
            // includes this spin.
            m_WheelData.AddTotalWheelCount();

            m_RewardWheel = null;
            GetAvaliableWheel();
            // A forced row beats the weighted draw; if several rows match, the last one checked is
            // kept.
            if (m_RewardWheel != null) return m_RewardWheel.id;

            int totalWeight = 0;
            m_DicRandomWheel.Clear();
            // Column index into each row's LstWheelWeights; every row needs an entry at this
            // index.
            int index = DataClassHandler<GameData>.data.wheelData.weight;

            for (int i = 0; i < lstWheelIds.Count; i++)
            {
                List<int> randomRange = new List<int>();
                if (i == 0)
                {
                    randomRange.Add(0);
                    randomRange.Add(totalWeight + lstWheelIds[i].LstWheelWeights[index]);
                }
                else
                {
                    randomRange.Add(totalWeight);
                    randomRange.Add(totalWeight + lstWheelIds[i].LstWheelWeights[index]);
                }
                // Weights 10, 30 and 60 give ranges [0,10), [10,40) and [40,100) and a total of
                // 100; a draw of 25 lands in the second row's range.
                totalWeight += lstWheelIds[i].LstWheelWeights[index];

                // Dictionary.Add throws on a repeated key, so row ids must be unique.
                m_DicRandomWheel.Add(lstWheelIds[i].id, randomRange);
            }

            int resultRandom = RandomHelper.Range(0, totalWeight);

            foreach (int id in m_DicRandomWheel.Keys)
            {
                if (resultRandom >= m_DicRandomWheel[id][0] && resultRandom < m_DicRandomWheel[id][1])
                {
                    return id;
                }
            }

            // Reached only when the draw falls in no range.
            return 0;
        }

        private void GetAvaliableWheel()
        {
            for (int i = 0; i < lstWheelIds.Count; i++)
            {
                // Only checkMethod "0" (coin grant counter) and "1" (score grant counter) are
                // acted on; other values are skipped.
                if (lstWheelIds[i].checkMethod != null && !string.IsNullOrEmpty(lstWheelIds[i].checkMethod))
                {
                    switch (lstWheelIds[i].checkMethod)
                    {
                        case "0":
                            CheckMaxCoinWheelCount(lstWheelIds[i]);
                            break;
                        case "1":
                            CheckMaxScoreWheelCount(lstWheelIds[i]);
                            break;
                    }
                }
            }
        }
    }
}
