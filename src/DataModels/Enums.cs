namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// How a quantity preset acts on the order quantity: Set replaces it, Add adds to it.
    /// Stored as an int in the app setting FlashOrderBox_NumberSetterOperatingType ("0" = Set).
    /// </summary>
    public enum NumberSetterOperatingTypeEnum
    {
        Set = 0,
        Add = 1
    }

    /// <summary>
    /// Colour codes of a ladder row's order background (Color_OrderBack*). Empty is 0, the
    /// value the code writes raw for "no OCO order".
    /// </summary>
    public enum Color_OrderBack
    {
        Empty = 0,
        buy = 44,
        sell = 45,
        OCOOrder = 46
    }

    /// <summary>
    /// Colour codes of a ladder row's background without orders: bidask = 42 (plain row),
    /// lastbidask = 43 (row at the last traded price), as written raw elsewhere.
    /// </summary>
    public enum Canvas_OrderBack
    {
        bidask = 42,
        lastbidask = 43
    }

    /// <summary>
    /// Palette codes of the ladder's text colours; ColorIndexN is code N.
    /// </summary>
    public enum OrderBookTextColorEnum
    {
        ColorIndex0 = 0,
        ColorIndex1 = 1,
        ColorIndex3 = 3,
        ColorIndex16 = 16,
        ColorIndex18 = 18,
        ColorIndex19 = 19
    }
}
