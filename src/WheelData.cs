using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// Free wheel chances and the spin counts that WheelMgr uses to force prizes.
    /// </summary>
    public class WheelData
    {
        public int chance = 0;

        /// <summary>
        /// Which weight column of the wheel table the draw uses.
        /// </summary>
        public int weight = 0;

        public int totalWheelCount = 0;
        public int totalMaxCoinCount = 0;
        public int totalMaxScoreCount = 0;

        /// <summary>
        /// Adds count chances (negative spends them). A spend past zero changes nothing and
        /// returns false; otherwise WheelChanceChanged carries the new count.
        /// </summary>
        public bool AddChance(int count)
        {
            if (chance + count < 0)
            {
                return false;
            }
            chance += count;
            DataClassHandler<GameData>.data.SetDataDirty();
            CheckWheelChance();
            return true;
        }

        /// <summary>
        /// Announces the current count with WheelChanceChanged.
        /// </summary>
        public void CheckWheelChance()
        {
            TSingleton<EventSystem>.S.Send(EventID.WheelChanceChanged, chance);
        }

        public void AddTotalWheelCount()
        {
            totalWheelCount++;
            DataClassHandler<GameData>.data.SetDataDirty();
        }

        public void AddTotalMaxCoinCount()
        {
            totalMaxCoinCount++;
            DataClassHandler<GameData>.data.SetDataDirty();
        }

        public void AddTotalMaxScoreCount()
        {
            totalMaxScoreCount++;
            DataClassHandler<GameData>.data.SetDataDirty();
        }
    }
}
