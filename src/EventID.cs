namespace SydaTia.Game
{
    /// <summary>
    /// The game's event keys. They start at 1000, clear of the framework's EngineEventID values.
    /// </summary>
    public enum EventID
    {
        OnBoxShow = 1000,
        OnLevelComplete,
        OnResetInterTime,
        LevelOver,
        MoneyNotEnough,
        OnCoinsAdd,
        OnGemAdd,
        OnBallChange,
        OnPassLevel,
        OnWheelPlay,
        WheelChanceChanged,
        OnBack,
        OnManagedBack,
        OnCoinsFly,
        OnItemPurchased,
        OnTicketsFly,
    }
}
