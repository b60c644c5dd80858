using System.Collections.Generic;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// Unlock progress of one ball: rewardCount rewarded ads of rewardNeed so far.
    /// </summary>
    public class BallUnlockInfo
    {
        public int id;
        public bool unlock;
        public int rewardCount;
        public int rewardNeed;
    }

    /// <summary>
    /// The selected ball and the unlock progress of every ball in the ball table.
    /// </summary>
    public class BallData
    {
        public int ballId = 0;
        public List<BallUnlockInfo> unlockInfos = new List<BallUnlockInfo>();

        /// <summary>
        /// The balls offered in the skin list, in table order: every ball that is not hidden,
        /// and hidden ones once unlocked.
        /// </summary>
        public List<BallUnlockInfo> GetShowBalls()
        {
            List<BallUnlockInfo> result = new List<BallUnlockInfo>();
            foreach (TDBall ball in TDBallTable.dataList)
            {
                BallUnlockInfo info = GetInfo(ball.id);
                if (!ball.hidden || info.unlock)
                {
                    result.Add(info);
                }
            }
            return result;
        }

        /// <summary>
        /// The first hidden ball still locked, or -1 when all are unlocked.
        /// </summary>
        public int GetHiddenBallToUnlock()
        {
            foreach (TDBall ball in TDBallTable.dataList)
            {
                if (ball.hidden && !GetInfo(ball.id).unlock)
                {
                    return ball.id;
                }
            }
            return -1;
        }

        public void UnlockHiddenBall(int id)
        {
            GetInfo(id).unlock = true;
            DataClassHandler<GameData>.data.SetDataDirty();
        }

        /// <summary>
        /// Counts one rewarded ad toward the ball; it unlocks when the count reaches rewardNeed.
        /// </summary>
        public void AddBallUnlockCount(int id)
        {
            BallUnlockInfo info = GetInfo(id);
            info.rewardCount++;
            if (info.rewardCount >= info.rewardNeed)
            {
                info.unlock = true;
            }
            DataClassHandler<GameData>.data.SetDataDirty();
        }

        /// <summary>
        /// Selects the ball. show true puts the new ball where the old one was and starts it
        /// at once (BallCtrller reads the flag from OnBallChange).
        /// </summary>
        public void SetBallId(int id, bool show)
        {
            ballId = id;
            DataClassHandler<GameData>.data.SetDataDirty();
            TSingleton<EventSystem>.S.Send(EventID.OnBallChange, show);
        }

        /// <summary>
        /// A ball's progress, made from its table row on first use: balls that are not hidden
        /// and need no ads start unlocked.
        /// </summary>
        private BallUnlockInfo GetInfo(int id)
        {
            BallUnlockInfo info = unlockInfos.Find(x => x.id == id);
            if (info == null)
            {
                TDBall ball = TDBallTable.GetData(id);
                int need = ball == null ? 0 : ball.unlockNeed;
                info = new BallUnlockInfo { id = id, rewardNeed = need, unlock = ball != null && !ball.hidden && need <= 0 };
                unlockInfos.Add(info);
            }
            return info;
        }
    }
}
