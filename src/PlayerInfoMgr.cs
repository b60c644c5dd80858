/*
 * Gives static access to the player's saved coins and gems in the shared game data. Constructing
 * an instance loads the data and turns on auto save.
 */
using Ixberex;

namespace SydaTia.Game
{
    public class PlayerInfoMgr : DataClassHandler<GameData>
    {
        public static EventSystem itemEventSystem = new EventSystem();
        public static DataDirtyRecorder dataDirtyRecorder = new DataDirtyRecorder();

        public static BigInteger playerCoins
        {
            get
            {
                return m_Data.GetCoins();
            }
        }

        public static BigInteger playerGems
        {
            get
            {
                return m_Data.GetGems();
            }
        }

        public PlayerInfoMgr()
        {
            Load();
            // Auto save
            EnableAutoSave();
        }

        public static bool AddCoins(BigInteger count)
        {
            // When infinityMaster is set, returns true without changing coins or sending any
            // event.
            if(m_Data.infinityMaster)
            {
                return true;
            }
            // Only spending is checked. With 50 coins, a count of -80 would leave -30, so
            // MoneyNotEnough is sent with 0 for coins (gems use 1), nothing changes, and false is
            // returned.
            if (count < 0 && (playerCoins + count) < 0)
            {
                TSingleton<EventSystem>.S.Send(EventID.MoneyNotEnough, 0);
                return false;
            }

            m_Data.AddGoldCount(count);
            // The event carries true for a gain and false for a spend or zero.
            TSingleton<EventSystem>.S.Send(EventID.OnCoinsAdd, count > 0);
            return true;
        }

        public static bool AddGems(BigInteger count)
        {
            if (count < 0 && (playerGems + count) < 0)
            {
                TSingleton<EventSystem>.S.Send(EventID.MoneyNotEnough, 1);
                return false;
            }

            // Unlike coins, gems have no infinityMaster bypass, and the event carries the amount
            // as a string.
            m_Data.AddGemCount(count);
            TSingleton<EventSystem>.S.Send(EventID.OnGemAdd, count.ToString());
            return true;
        }
    }
}
