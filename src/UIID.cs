namespace SydaTia.Game
{
    /// <summary>
    /// The game's panels. Each name is also the name of the panel's prefab, and the values start
    /// at 100, clear of the framework's EngineUI values.
    /// </summary>
    public enum UIID
    {
        MainPanel = 100,
        GamingPanel,
        WorldUIPanel,
        QuickRemoveADPanel,
        WheelPanel,
        RewardPanel,
        RedeemPanel,
        SkipPanel,
        LevelBonusPanel,
        LevelBoxPrizePanel,
        RatePanel,
        SettingPanel,
        ShopPanel,
        SignPanel,
        TopPanel,
        IAPPanel,
        LoadingPanel,
        GuideWordsPanel,
    }
}
