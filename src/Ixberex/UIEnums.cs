namespace Ixberex
{
    /// <summary>
    /// Ids of the framework's own panels. The game's UIID starts at 100, so the two never share a
    /// value.
    /// </summary>
    public enum EngineUI
    {
        MaskPanel = 1,
    }

    /// <summary>
    /// A panel's answer to the back key. PROCESS_AND_BLOCK stops the panels below from being asked.
    /// </summary>
    public enum BackKeyCodeResult
    {
        NOT_PROCESS,
        PROCESS_AND_BLOCK,
    }
}
