using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// The player's saved data, kept by DataClassHandler as JSON of its public fields. Coins and
    /// gems are kept as text, since the save format has no big integers.
    /// </summary>
    public class GameData : IDataClass
    {
        public string coins = "0";
        public string gems = "0";
        public bool infinityMaster = false;
        public int boxShowCount = 0;

        /// <summary>
        /// The last play time stamp from GameExtensions.GetTimeStamp; "0" means none yet.
        /// </summary>
        public string lastPlayTimeString = "0";

        // Made here, so they are never null; a loaded file replaces them.
        public LevelData levelData = new LevelData();
        public BallData ballData = new BallData();
        public WheelData wheelData = new WheelData();

        public BigInteger GetCoins()
        {
            return BigInteger.Parse(coins);
        }

        public BigInteger GetGems()
        {
            return BigInteger.Parse(gems);
        }

        /// <summary>
        /// Adds without checks; PlayerInfoMgr.AddCoins refuses spends past the balance.
        /// </summary>
        public void AddGoldCount(BigInteger count)
        {
            coins = (GetCoins() + count).ToString();
            SetDataDirty();
        }

        public void AddGemCount(BigInteger count)
        {
            gems = (GetGems() + count).ToString();
            SetDataDirty();
        }

        public void SetLastPlayTime(string timeStamp)
        {
            lastPlayTimeString = timeStamp;
            SetDataDirty();
        }
    }
}
