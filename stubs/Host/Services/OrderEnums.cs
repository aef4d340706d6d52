// Stand-in for the host's order enums (order type, time in force, order action).
namespace Puzzle.Predefine.Enum.Services.Order
{
    /// <summary>
    /// The module casts the codes 1 market, 2 limit, 3 stop, 4 stop limit (and 5, 6, 9, 11) to
    /// this type; both spellings of market are the same value.
    /// </summary>
    public enum OrderType
    {
        Market = 1,
        MARKET = 1,
        limit = 2,
        STP = 3,
        STL = 4
    }

    /// <summary>
    /// ROD is 1, the module's default time-in-force code.
    /// </summary>
    public enum TimeInForce
    {
        ROD = 1,
        IOC = 2,
        FOK = 3,
        GTC = 4,
        GTD = 5,
        OPG = 6,
        TFXQ = 7,
        DAY = 8,
        weekTrade = 9
    }

    /// <summary>
    /// The default (0) is a new order.
    /// </summary>
    public enum OrderAction
    {
        Change = 1
    }
}
