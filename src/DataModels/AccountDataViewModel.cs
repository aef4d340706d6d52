/*
 * Holds the one bindable row of the position grid: the selected account's identity, its position
 * in the widget's symbol, the option Greeks as text, the margin figures and two palette colour
 * codes. Every setter goes through NotifyObject.Set, so each assignment raises PropertyChanged for
 * the view. Fixed-point fields start at long.MinValue, which FixedPointConverter shows as an empty
 * cell, so an unfilled row reads blank rather than 0.00. AccountDataClear puts every field back to
 * these starting values, giving the same row as a new instance.
 */
namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// The selected account and its position in the widget's symbol (the one row of
    /// dataGrid_position). Prices and profits are fixed-point x 10^10; long.MinValue = none.
    /// </summary>
    public class AccountDataViewModel : NotifyObject
    {
        #region account
        /// <summary>
        /// Strings start empty, not null, so bound cells show nothing before an account is
        /// selected; AccountDataClear restores these same values.
        /// </summary>
        private string account = "";
        public string Account { get { return account; } set { Set(ref account, value); } }

        private string brokerID = "";
        public string BrokerID { get { return brokerID; } set { Set(ref brokerID, value); } }

        private string brokerName = "";
        public string BrokerName { get { return brokerName; } set { Set(ref brokerName, value); } }

        private string accountDisplay = "";
        public string AccountDisplay { get { return accountDisplay; } set { Set(ref accountDisplay, value); } }

        private string orderExchange = "";
        public string OrderExchange { get { return orderExchange; } set { Set(ref orderExchange, value); } }

        private string symbol = "";
        public string Symbol { get { return symbol; } set { Set(ref symbol, value); } }
        #endregion

        #region position
        /// <summary>
        /// Quantities have no "none" marker: their empty value is 0, both here and after
        /// AccountDataClear.
        /// </summary>
        private int longQty;
        public int LongQty { get { return longQty; } set { Set(ref longQty, value); } }

        private int shortQty;
        public int ShortQty { get { return shortQty; } set { Set(ref shortQty, value); } }

        private int sumQty;
        public int SumQty { get { return sumQty; } set { Set(ref sumQty, value); } }

        private int todayBuyQty;
        public int TodayBuyQty { get { return todayBuyQty; } set { Set(ref todayBuyQty, value); } }

        private int todaySellQty;
        public int TodaySellQty { get { return todaySellQty; } set { Set(ref todaySellQty, value); } }

        /// <summary>
        /// long.MinValue, not 0, marks a missing price, because 0 is a real fixed-point figure
        /// (0.00). FixedPointConverter turns long.MinValue into "". A price of 4995.50 is stored as
        /// 49955000000000.
        /// </summary>
        private long longAvgPrice = long.MinValue;
        public long LongAvgPrice { get { return longAvgPrice; } set { Set(ref longAvgPrice, value); } }

        private long shortAvgPrice = long.MinValue;
        public long ShortAvgPrice { get { return shortAvgPrice; } set { Set(ref shortAvgPrice, value); } }

        private long sumAvgPrice = long.MinValue;
        public long SumAvgPrice { get { return sumAvgPrice; } set { Set(ref sumAvgPrice, value); } }

        /// <summary>
        /// The String fields hold the host's own formatted text beside the fixed-point numbers.
        /// AccountDataClear resets each one together with its number.
        /// </summary>
        private string longAvgPriceString = "";
        public string LongAvgPriceString { get { return longAvgPriceString; } set { Set(ref longAvgPriceString, value); } }

        private string shortAvgPriceString = "";
        public string ShortAvgPriceString { get { return shortAvgPriceString; } set { Set(ref shortAvgPriceString, value); } }

        private string sumAvgPriceString = "";
        public string SumAvgPriceString { get { return sumAvgPriceString; } set { Set(ref sumAvgPriceString, value); } }

        /// <summary>
        /// The profits come as long, short and total figures, both by trade and by date. The totals
        /// are separate fields and are not summed from the long and short parts here.
        /// </summary>
        private long longFloatProfitByTrade = long.MinValue;
        public long LongFloatProfitByTrade { get { return longFloatProfitByTrade; } set { Set(ref longFloatProfitByTrade, value); } }

        private long shortFloatProfitByTrade = long.MinValue;
        public long ShortFloatProfitByTrade { get { return shortFloatProfitByTrade; } set { Set(ref shortFloatProfitByTrade, value); } }

        private long floatProfitByTrade = long.MinValue;
        public long FloatProfitByTrade { get { return floatProfitByTrade; } set { Set(ref floatProfitByTrade, value); } }

        private long longFloatProfitByDate = long.MinValue;
        public long LongFloatProfitByDate { get { return longFloatProfitByDate; } set { Set(ref longFloatProfitByDate, value); } }

        private long shortFloatProfitByDate = long.MinValue;
        public long ShortFloatProfitByDate { get { return shortFloatProfitByDate; } set { Set(ref shortFloatProfitByDate, value); } }

        private long floatProfitByDate = long.MinValue;
        public long FloatProfitByDate { get { return floatProfitByDate; } set { Set(ref floatProfitByDate, value); } }

        private long todayProfit = long.MinValue;
        public long TodayProfit { get { return todayProfit; } set { Set(ref todayProfit, value); } }

        /// <summary>
        /// Greeks are kept only as text. They stay empty for a symbol without Greeks, such as a
        /// future, so their cells show blank.
        /// </summary>
        private string delta = "";
        public string Delta { get { return delta; } set { Set(ref delta, value); } }

        private string gamma = "";
        public string Gamma { get { return gamma; } set { Set(ref gamma, value); } }

        private string theta = "";
        public string Theta { get { return theta; } set { Set(ref theta, value); } }

        private string vega = "";
        public string Vega { get { return vega; } set { Set(ref vega, value); } }
        #endregion

        #region margin
        /// <summary>
        /// Margin figures are the host's strings and are shown as given.
        /// </summary>
        private string excessEquity = "";
        public string ExcessEquity { get { return excessEquity; } set { Set(ref excessEquity, value); } }

        private string tryExcessEquity = "";
        public string TryExcessEquity { get { return tryExcessEquity; } set { Set(ref tryExcessEquity, value); } }
        #endregion

        #region colours (palette codes)
        // 6 / 4: the colours CheckMarginInfoVisible gives a row without position
        private int colorBackground = 6;
        /// <summary>
        /// These are keys into ColorCodeConverter's palette: 6 is White and 4 is Black.
        /// </summary>
        public int ColorBackground { get { return colorBackground; } set { Set(ref colorBackground, value); } }

        private int colorForeground = 4;
        public int ColorForeground { get { return colorForeground; } set { Set(ref colorForeground, value); } }
        #endregion

        /// <summary>
        /// Empties the row: no account, no symbol, no position, no margin, no Greeks.
        /// </summary>
        public void AccountDataClear()
        {
            // Each value is set through its property rather than its field. Since Set raises
            // PropertyChanged even when nothing changes, every bound cell is refreshed, including
            // ones already empty.
            Account = "";
            BrokerID = "";
            BrokerName = "";
            AccountDisplay = "";
            OrderExchange = "";
            Symbol = "";

            LongQty = 0;
            ShortQty = 0;
            SumQty = 0;
            TodayBuyQty = 0;
            TodaySellQty = 0;
            // Prices and profits go back to long.MinValue, so they show as blank rather than 0.00.
            LongAvgPrice = long.MinValue;
            ShortAvgPrice = long.MinValue;
            SumAvgPrice = long.MinValue;
            LongAvgPriceString = "";
            ShortAvgPriceString = "";
            SumAvgPriceString = "";
            LongFloatProfitByTrade = long.MinValue;
            ShortFloatProfitByTrade = long.MinValue;
            FloatProfitByTrade = long.MinValue;
            LongFloatProfitByDate = long.MinValue;
            ShortFloatProfitByDate = long.MinValue;
            FloatProfitByDate = long.MinValue;
            TodayProfit = long.MinValue;
            // Greeks and margin texts are cleared as well, so no values from the previous account
            // or symbol remain.
            Delta = "";
            Gamma = "";
            Theta = "";
            Vega = "";

            ExcessEquity = "";
            TryExcessEquity = "";

            // Colours return to the same 6/4 codes the fields start with.
            ColorBackground = 6;
            ColorForeground = 4;
        }
    }
}
