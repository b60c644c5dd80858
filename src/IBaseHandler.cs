namespace SydaTia.Game
{
    /// <summary>
    /// A wheel reward handler, named by class in the wheel table and made by HandlerMgr.
    /// </summary>
    public interface IBaseHandler
    {
        void handler(int amount, params object[] param);
    }
}
