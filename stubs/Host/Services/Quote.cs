// Stand-in for the host's quote domain data: one symbol's quote and Greeks.
namespace Puzzle.Predefine.Domains.Services.Quote
{
    /// <summary>
    /// One quote snapshot. Prices are fixed-point ×10^10; long.MinValue marks an absent price.
    /// </summary>
    public class QuoteData
    {
        public string Symbol { get; set; }
        public SymbolType SymbolType { get; set; }

        public long TradingPrice { get; set; }
        public string TradingPriceString { get; set; }
        public string ChangeString { get; set; }
        public string ChangePercentString { get; set; }
        public long MidPrice { get; set; }
        public long SimPrice { get; set; }
        public long SimVolume { get; set; }
        public long TradeVolume { get; set; }
        public string TradeVolumeString { get; set; }
        public int TradeQuantity { get; set; }
        /// <summary>Side of the last trade: 1 at the bid, 2 at the ask.</summary>
        public int FlagOfBuySell { get; set; }

        public long Bid { get; set; }
        public long Ask { get; set; }
        public string BidString { get; set; }
        public string AskString { get; set; }
        public int BidVolume { get; set; }
        public int AskVolume { get; set; }
        public long BestBid { get; set; }
        public long BestAsk { get; set; }

        public long Bid1 { get; set; }
        public long Bid2 { get; set; }
        public long Bid3 { get; set; }
        public long Bid4 { get; set; }
        public long Bid5 { get; set; }
        public long Bid6 { get; set; }
        public long Bid7 { get; set; }
        public long Bid8 { get; set; }
        public long Bid9 { get; set; }
        public long Ask1 { get; set; }
        public long Ask2 { get; set; }
        public long Ask3 { get; set; }
        public long Ask4 { get; set; }
        public long Ask5 { get; set; }
        public long Ask6 { get; set; }
        public long Ask7 { get; set; }
        public long Ask8 { get; set; }
        public long Ask9 { get; set; }
        public int BidVolume1 { get; set; }
        public int BidVolume2 { get; set; }
        public int BidVolume3 { get; set; }
        public int BidVolume4 { get; set; }
        public int BidVolume5 { get; set; }
        public int BidVolume6 { get; set; }
        public int BidVolume7 { get; set; }
        public int BidVolume8 { get; set; }
        public int BidVolume9 { get; set; }
        public int AskVolume1 { get; set; }
        public int AskVolume2 { get; set; }
        public int AskVolume3 { get; set; }
        public int AskVolume4 { get; set; }
        public int AskVolume5 { get; set; }
        public int AskVolume6 { get; set; }
        public int AskVolume7 { get; set; }
        public int AskVolume8 { get; set; }
        public int AskVolume9 { get; set; }

        public long OpeningPrice { get; set; }
        public string OpeningPriceString { get; set; }
        public long HighPrice { get; set; }
        public string HighPriceString { get; set; }
        public long LowPrice { get; set; }
        public string LowPriceString { get; set; }
        public long YClosedPrice { get; set; }
        public string YClosedPriceString { get; set; }

        public long ReferencePrice { get; set; }
        public long UpperLimitPrice { get; set; }
        public long LowerLimitPrice { get; set; }
    }

    /// <summary>
    /// One option's Greeks and implied volatilities, with display strings.
    /// </summary>
    public class GreeksData
    {
        public string Symbol { get; set; }
        /// <summary>Fixed-point ×10^10, like prices.</summary>
        public long Delta { get; set; }
        public string DeltaString { get; set; }
        public string GammaString { get; set; }
        public string ThetaString { get; set; }
        public string VegaString { get; set; }
        public string RhoString { get; set; }
        public string ImpVolString { get; set; }
        public string ImpVolChangeString { get; set; }
        public string BIVString { get; set; }
        public string SIVString { get; set; }
        public string MIVString { get; set; }
    }

    /// <summary>
    /// The default (0) is any other kind, e.g. a stock.
    /// </summary>
    public enum SymbolType
    {
        Future = 1,
        Option = 2,
        Index = 3
    }
}
