namespace Zensator.DreamHistory
{
    /// <summary>
    /// The workbook's ItemType column holds these values.
    /// </summary>
    public enum eItemType
    {
        People,
        Item,
        Structure,
        ChangeImage,
        Max
    }

    public enum eGameState
    {
        Playing,
        Pause,
        Result
    }

    /// <summary>
    /// Indexes the HUD labels of DhStageGameLevel.
    /// </summary>
    public enum eHeadUpDisplayType
    {
        ODelete = 0,
        XDelete = 1
    }
}
