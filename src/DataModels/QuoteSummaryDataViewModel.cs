/*
 * Holds the quote summary of one symbol for display. Each figure appears as preformatted text, and
 * the main prices also appear as fixed-point longs for arithmetic and comparison. Every property
 * writes its backing field through the inherited Set. ClearData returns each field to the value
 * its initializer gives, so a cleared summary and a fresh one hold identical data until the next
 * symbol's quotes fill it.
 */
namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// Quote summary of the widget's symbol (dataGrid_quote). The l* members are fixed-point
    /// x 10^10; long.MinValue = none.
    /// </summary>
    public class QuoteSummaryDataViewModel : NotifyObject
    {
        /// <summary>
        /// ClearData clears Symbol too, so after a reset the summary belongs to no symbol until the
        /// caller sets one.
        /// </summary>
        private string symbol = "";
        public string Symbol { get { return symbol; } set { Set(ref symbol, value); } }

        /// <summary>
        /// An option's underlying symbol; its quotes fill UnderlyingLast.
        /// </summary>
        private string underlying = "";
        public string Underlying { get { return underlying; } set { Set(ref underlying, value); } }

        /// <summary>
        /// UnderlyingLast stays blank for a symbol without an underlying, and ClearData blanks it
        /// along with Underlying.
        /// </summary>
        private string underlyingLast = "";
        public string UnderlyingLast { get { return underlyingLast; } set { Set(ref underlyingLast, value); } }

        /// <summary>
        /// The text figures are not derived from the l* values here; the two forms are filled
        /// separately, and the caller must keep them in step.
        /// </summary>
        private string last = "";
        public string Last { get { return last; } set { Set(ref last, value); } }

        private string change = "";
        public string Change { get { return change; } set { Set(ref change, value); } }

        private string spread = "";
        public string Spread { get { return spread; } set { Set(ref spread, value); } }

        private string open = "";
        public string Open { get { return open; } set { Set(ref open, value); } }

        private string high = "";
        public string High { get { return high; } set { Set(ref high, value); } }

        private string low = "";
        public string Low { get { return low; } set { Set(ref low, value); } }

        private string preClose = "";
        public string PreClose { get { return preClose; } set { Set(ref preClose, value); } }

        private string tradeVolume = "";
        public string TradeVolume { get { return tradeVolume; } set { Set(ref tradeVolume, value); } }

        private string bid = "";
        public string Bid { get { return bid; } set { Set(ref bid, value); } }

        private string ask = "";
        public string Ask { get { return ask; } set { Set(ref ask, value); } }

        /// <summary>
        /// Bid and ask volumes are plain ints, 0 when empty, unlike the other figures, which are
        /// text.
        /// </summary>
        private int bidVolume;
        public int BidVolume { get { return bidVolume; } set { Set(ref bidVolume, value); } }

        private int askVolume;
        public int AskVolume { get { return askVolume; } set { Set(ref askVolume, value); } }

        private string delta = "";
        public string Delta { get { return delta; } set { Set(ref delta, value); } }

        private string iv = "";
        public string IV { get { return iv; } set { Set(ref iv, value); } }

        private string ivChange = "";
        public string IVChange { get { return ivChange; } set { Set(ref ivChange, value); } }

        /// <summary>
        /// With the x 10^10 scale, a last price of 100.5 is held as 1005000000000, while
        /// long.MinValue marks the figure as absent.
        /// </summary>
        private long _lLast = long.MinValue;
        public long lLast { get { return _lLast; } set { Set(ref _lLast, value); } }

        private long _lOpen = long.MinValue;
        public long lOpen { get { return _lOpen; } set { Set(ref _lOpen, value); } }

        private long _lHigh = long.MinValue;
        public long lHigh { get { return _lHigh; } set { Set(ref _lHigh, value); } }

        private long _lLow = long.MinValue;
        public long lLow { get { return _lLow; } set { Set(ref _lLow, value); } }

        private long _lReference = long.MinValue;
        public long lReference { get { return _lReference; } set { Set(ref _lReference, value); } }

        private long _lUpper = long.MinValue;
        public long lUpper { get { return _lUpper; } set { Set(ref _lUpper, value); } }

        private long _lLower = long.MinValue;
        public long lLower { get { return _lLower; } set { Set(ref _lLower, value); } }

        private long _lBid = long.MinValue;
        public long lBid { get { return _lBid; } set { Set(ref _lBid, value); } }

        private long _lAsk = long.MinValue;
        public long lAsk { get { return _lAsk; } set { Set(ref _lAsk, value); } }

        /// <summary>
        /// lDelta uses the same scale and sentinel as the prices, while the Delta text is kept
        /// separately.
        /// </summary>
        private long _lDelta = long.MinValue;
        public long lDelta { get { return _lDelta; } set { Set(ref _lDelta, value); } }

        /// <summary>
        /// Empties the summary for a new symbol: every text blank, every price none.
        /// </summary>
        public void ClearData()
        {
            // Resetting through the properties rather than the fields makes Set run for each of
            // the 28 values.
            Symbol = "";
            Underlying = "";
            UnderlyingLast = "";
            Last = "";
            Change = "";
            Spread = "";
            Open = "";
            High = "";
            Low = "";
            PreClose = "";
            TradeVolume = "";
            Bid = "";
            Ask = "";
            BidVolume = 0;
            AskVolume = 0;
            Delta = "";
            IV = "";
            IVChange = "";
            // long.MinValue, not 0, is restored, because 0 would read as a real price of zero.
            lLast = long.MinValue;
            lOpen = long.MinValue;
            lHigh = long.MinValue;
            lLow = long.MinValue;
            lReference = long.MinValue;
            lUpper = long.MinValue;
            lLower = long.MinValue;
            lBid = long.MinValue;
            lAsk = long.MinValue;
            lDelta = long.MinValue;
        }
    }
}
