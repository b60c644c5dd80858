namespace SydaTia.Game
{
    /// <summary>
    /// Keys of the const table (Config/TDConst.csv); each name is a row id there.
    /// </summary>
    public enum ConstType
    {
        SOUND_DEFAULT_BUTTON,
        SOUND_GAIN_COIN,
        SOUND_CANCEL,
    }
}
