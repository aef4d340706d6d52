// Stand-in for the host's order domain data: orders, execution reports, positions, margins and
// trading accounts, with the members the module reads and writes.
using System;
using System.Collections.Generic;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum.Services.Order;

namespace Puzzle.Predefine.Domains.Services.Order
{
    /// <summary>
    /// One order request sent through IOrderService.SendOrder.
    /// </summary>
    public class OrderData
    {
        public string UserKey1 { get; set; }
        public string UserKey2 { get; set; }
        public string UserKey3 { get; set; }
        public string Symbol { get; set; }
        public SymbolType SymbolType { get; set; }
        public string Exchange { get; set; }
        public string BrokerId { get; set; }
        public string AccountId { get; set; }
        public BSType BSType { get; set; }
        public OpenCloseType OpenClose { get; set; }
        public OrderType OrderType { get; set; }
        public TimeInForce TimeInForce { get; set; }
        /// <summary>1 = the host works the order itself (synthetic).</summary>
        public int Synthetic { get; set; }
        public int OrderQty { get; set; }
        /// <summary>Trade price, fixed-point ×10^10.</summary>
        public long Price { get; set; }
        public string DisplayPrice { get; set; }
        public string StopPrice { get; set; }
        public string TouchPrice { get; set; }
        public int TouchField { get; set; }
        public int TouchCondition { get; set; }
        public int TrailingAmount { get; set; }
        public int TrailingType { get; set; }
        public int TrailingField { get; set; }
        public string StopLossPrice { get; set; }
        public string TakeProfitPrice { get; set; }
        public bool Breakeven { get; set; }
        public int BreakevenOffset { get; set; }
        public bool ByTickSize { get; set; }
        public bool ProtectMarket { get; set; }
        public int Interval { get; set; }
        public int LeftoverAction { get; set; }
        public string Strategy { get; set; }
        public int SlicedType { get; set; }
        public int DiscloseQty { get; set; }
        public int Variance { get; set; }
        public string ExtCommands { get; set; }
        public string GroupID { get; set; }
        public int GroupType { get; set; }
        public bool AutoAdditional { get; set; }
        public List<SubAcctOrdData> SubAcctOrder { get; set; } = new List<SubAcctOrdData>();
        /// <summary>Change: ReportID names the working order and OrderQty is the reduction.</summary>
        public OrderAction OrderAction { get; set; }
        public string ReportID { get; set; }
        /// <summary>Called with the reason when the order is refused.</summary>
        public Action<string> OnErrorCallback { get; set; }
    }

    /// <summary>
    /// One sub-account's part of a group order.
    /// </summary>
    public class SubAcctOrdData
    {
        public bool SendOrder { get; set; }
        public string SubBrokerId { get; set; }
        public string SubAccount { get; set; }
        public int QtyOrMtpl { get; set; }
        public OpenCloseType OpenClose { get; set; }
    }

    /// <summary>
    /// State of one order as the host reports it.
    /// </summary>
    public class ExecutionReport
    {
        public string ReportID { get; set; }
        public string OrderID { get; set; }
        public string Symbol { get; set; }
        public string BrokerID { get; set; }
        public string Account { get; set; }
        /// <summary>1 = buy, 2 = sell.</summary>
        public int Side { get; set; }
        public BSType BSType { get; set; }
        public OrderType OrderType { get; set; }
        /// <summary>A TimeInForce value.</summary>
        public int TimeInForce { get; set; }
        /// <summary>"1" = synthetic.</summary>
        public string Synthetic { get; set; }
        /// <summary>Open/close code, as NewOrderStockFutureOption takes it.</summary>
        public int PositionEffect { get; set; }
        /// <summary>Trade price, fixed-point ×10^10.</summary>
        public long Price { get; set; }
        /// <summary>Display stop price; 0 when the order has none.</summary>
        public decimal StopPrice { get; set; }
        public int OrderQty { get; set; }
        public int LeavesQty { get; set; }
        public string ExecType { get; set; }
        public DateTime TransactDateTime { get; set; }

        /// <summary>A copy: each report a server sends is a new message.</summary>
        internal ExecutionReport Copy()
        {
            return (ExecutionReport)MemberwiseClone();
        }
    }

    /// <summary>
    /// One account's position in one symbol. Prices and profits are fixed-point ×10^10.
    /// </summary>
    public class Position
    {
        public string Symbol { get; set; }
        public string BrokerID { get; set; }
        public string AccountID { get; set; }
        public int SumLongQty { get; set; }
        public int SumShortQty { get; set; }
        /// <summary>Net quantity, long minus short.</summary>
        public int Quantity { get; set; }
        public int TodayBuyQty { get; set; }
        public int TodaySellQty { get; set; }
        public long LongAvgPrice { get; set; }
        public long ShortAvgPrice { get; set; }
        public string LongAvgPriceString { get; set; }
        public string ShortAvgPriceString { get; set; }
        public string AveragePriceString { get; set; }
        public long LongFloatProfitByTrade { get; set; }
        public long ShortFloatProfitByTrade { get; set; }
        public long FloatProfitByTrade { get; set; }
        public long LongFloatProfitByDate { get; set; }
        public long ShortFloatProfitByDate { get; set; }
        public long FloatProfitByDate { get; set; }
        public long TodayProfit { get; set; }
        public string DDeltaString { get; set; }
        public string DGammaString { get; set; }
        public string DThetaString { get; set; }
        public string DVegaString { get; set; }
    }

    /// <summary>
    /// One account's margin figures in one currency.
    /// </summary>
    public class BalanceMargin
    {
        public string BrokerID { get; set; }
        public string AccountID { get; set; }
        public string CurrencyToClient { get; set; }
        public string ExcessEquity { get; set; }
        public string TryExcessEquity { get; set; }
    }

    /// <summary>
    /// A trading account, or a group account with its sub-accounts.
    /// </summary>
    public class TradingAccount
    {
        public string BrokerId { get; set; }
        public string AccountId { get; set; }
        public string BrokerName { get; set; }
        public string DisplayName { get; set; }
        public string OrderExchange { get; set; }
        public AccountGroupType AccountGroupType { get; set; }
        public GrpAcctOrdTypeType GrpAcctOrdType { get; set; }
        public List<SubAccount> SubAccounts { get; set; } = new List<SubAccount>();
    }

    public class SubAccount
    {
        public string BrokerId { get; set; }
        public string AccountId { get; set; }
        /// <summary>Letters of the markets the account trades: S, F, O.</summary>
        public string AccountType { get; set; }
        public int QtyOrMultiplier { get; set; }
    }

    public enum BSType
    {
        Buy = 1,
        Sell = 2
    }

    /// <summary>
    /// Values are the position-effect codes the module uses.
    /// </summary>
    public enum OpenCloseType
    {
        dctOpen = 0,
        dctClose = 1,
        dctOpenCover = 2,
        dctOpenSlide = 3,
        dctCloseTodayFirst = 4,
        dctCloseYesterdayFirst = 5
    }

    /// <summary>
    /// The default (0) is a single account. Every group spelling the module tests is the same
    /// group account.
    /// </summary>
    public enum AccountGroupType
    {
        Group = 1,
        GroupAccount = 1,
        ParentGroup = 1,
        ACCOUNTGROUPALL = 1,
        Both = 1
    }

    /// <summary>
    /// How a group account's order is shared among its sub-accounts.
    /// </summary>
    public enum GrpAcctOrdTypeType
    {
        SingleMultiplier = 1,
        MultipleMultiplier = 2,
        GrpCancelOnly = 3,
        GrpNewOrder = 4,
        AvgPrice = 5,
        PropRatio = 6,
        SameQty = 7,
        SameQtyPrice = 8,
        隔日互抵自行交易 = 9,
        隔日自行交易 = 10,
        隔日自行強制沖銷 = 11,
        隔日互抵自行強沖 = 12
    }
}
