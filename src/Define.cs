/*
 * Holds shared constants: ad placement names, string keys, gameplay tuning numbers, combo
 * animation names, and the fixed opening level prefabs.
 */
namespace SydaTia.Game
{
    public class Define
    {
        public const string AD_CLOSE_PANEL_INTER = "ClosePanelInter";
        public const string AD_GAMING_BANNER = "GamingBanner";

        public const string BUZZ_STATE = "BuzzState";
        public const string START_GAME = "StartGaming";
        public const string START_WHEEL = "StartWheel";

        public const string START_LEVEL = "StartGamingLevel";
        public const string COMPLETE_LEVEL = "CompleteGamingLevel";

        public const string LEVEL_GRADE = "Level_Grade";

        /// <summary>
        /// This is static and not const, so it can be assigned while the game runs; -1 is only its
        /// starting value.
        /// </summary>
        public static int MAX_LEVEL_GRADE = -1;
        
        /// <summary>
        /// It is a float, so it is read as a distance or range.
        /// </summary>
        public const float CTRL_EXIT_RANG = 48f;

        public const int MIN_WHEEL_CHANCE = 10;
        
        /// <summary>
        /// The multiplier for sling power.
        /// </summary>
        public const float SLING_POWER_RATIO = 50f;

        /// <summary>
        /// Ball play height.
        /// </summary>
        public const float FIXED_HORIZON_Y = 0.35f;
        
        /// <summary>
        /// Five combo animation names, in order.
        /// </summary>
        public static string[] COMBO_ANIM_ARRAY = new []{ "good", "cool", "great", "excellent", "fantyastic"};
        
        public const string EVT_SIGN = "SignDay";
        public const string EVT_SHARE = "ShadeGameLink";
        public const int DEFAULT_DAILY_COIN = 50;
        public const bool DEFAULT_DAILY_DOUBLE = true;
        /// <summary>
        /// Five sub-levels make up one level.
        /// </summary>
        public const int SUBLEVELCOUNTS = 5;
        public const int LEVEL_HEALTH = 3;

        /// <summary>
        /// The fixed levels that LockLevelStart returns at grade 0.
        /// </summary>
        public const string CONST_LEVEL1 = "p_Level_1";
        /// <summary>
        /// These are prefab names that SceneCtrller loads in place of the table's choice.
        /// </summary>
        public const string CONST_LEVEL2 = "p_Level_2";
        public const string CONST_LEVEL3 = "p_Level_3";
    }
}
