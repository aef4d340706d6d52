/*
 * Holds the bindable state of one price-ladder row: prices, depth, working orders, trade figures,
 * Greeks, colour codes, font and cursors. Each property keeps a private backing field and assigns
 * it through the inherited Set with a reference to that field. Whatever Set does on a change
 * therefore happens only when code writes through the property, not the field. The view fills the
 * row field by field, and ini returns it to an empty row between uses while leaving the caller's
 * per-row settings in place.
 */
using System.Windows;
using System.Windows.Input;

namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// One row of the price ladder (myDataGrid). Colours are integer palette codes, except
    /// Color_Up, Color_Down and Color_CenterLine, which the view sets both as codes (int) and as
    /// System.Windows.Media.Color values, so they hold either.
    /// </summary>
    public class QuoteDataViewModel : NotifyObject
    {
        /// <summary>
        /// ini leaves Symbol alone, so a row keeps its symbol through a reset; new rows start with
        /// an empty string rather than null, as do all the text fields here.
        /// </summary>
        private string symbol = "";
        public string Symbol { get { return symbol; } set { Set(ref symbol, value); } }

        #region price
        /// <summary>
        /// The three price strings are independent display texts; nothing here derives one from
        /// another or from PriceLong, so whoever fills the row must keep them in step with
        /// PriceLong.
        /// </summary>
        private string price = "";
        public string Price { get { return price; } set { Set(ref price, value); } }

        private string priceF = "";
        public string PriceF { get { return priceF; } set { Set(ref priceF, value); } }

        private string priceB = "";
        public string PriceB { get { return priceB; } set { Set(ref priceB, value); } }

        /// <summary>
        /// Row price in trade units (x 10^10); long.MinValue = no price.
        /// </summary>
        private long priceLong = long.MinValue;
        /// <summary>
        /// The fixed-point form carries the exact price for comparisons: 100.5 is stored as
        /// 1005000000000. ini and the initializer both leave long.MinValue, so an empty row is
        /// recognised by that value.
        /// </summary>
        public long PriceLong { get { return priceLong; } set { Set(ref priceLong, value); } }
        #endregion

        #region depth
        /// <summary>
        /// Depth figures are kept as preformatted text; an empty string means nothing to show at
        /// this level, and ini returns each of them to it.
        /// </summary>
        private string bid = "";
        public string Bid { get { return bid; } set { Set(ref bid, value); } }

        private string ask = "";
        public string Ask { get { return ask; } set { Set(ref ask, value); } }

        private string bidCount = "";
        public string BidCount { get { return bidCount; } set { Set(ref bidCount, value); } }

        private string askCount = "";
        public string AskCount { get { return askCount; } set { Set(ref askCount, value); } }

        private string bidSnapShot = "";
        public string BidSnapShot { get { return bidSnapShot; } set { Set(ref bidSnapShot, value); } }

        private string askSnapShot = "";
        public string AskSnapShot { get { return askSnapShot; } set { Set(ref askSnapShot, value); } }

        private string pricebyVol = "";
        public string PricebyVol { get { return pricebyVol; } set { Set(ref pricebyVol, value); } }

        private string priceVolBid = "";
        public string PriceVolBid { get { return priceVolBid; } set { Set(ref priceVolBid, value); } }

        private string priceVolAsk = "";
        public string PriceVolAsk { get { return priceVolAsk; } set { Set(ref priceVolAsk, value); } }

        /// <summary>
        /// MarketMax and the four ratio fields are the numeric companions of the depth text; they
        /// start at 0, and ini resets them to 0.
        /// </summary>
        private int marketMax;
        public int MarketMax { get { return marketMax; } set { Set(ref marketMax, value); } }

        private double bidMarketRatio;
        public double BidMarketRatio { get { return bidMarketRatio; } set { Set(ref bidMarketRatio, value); } }

        private double askMarketRatio;
        public double AskMarketRatio { get { return askMarketRatio; } set { Set(ref askMarketRatio, value); } }

        private double bidMarketRatio2;
        public double BidMarketRatio2 { get { return bidMarketRatio2; } set { Set(ref bidMarketRatio2, value); } }

        private double askMarketRatio2;
        public double AskMarketRatio2 { get { return askMarketRatio2; } set { Set(ref askMarketRatio2, value); } }
        #endregion

        #region working orders
        /// <summary>
        /// Working-order texts start empty, and ini clears each one, including Alert.
        /// </summary>
        private string buy = "";
        public string Buy { get { return buy; } set { Set(ref buy, value); } }

        private string sell = "";
        public string Sell { get { return sell; } set { Set(ref sell, value); } }

        private string buyMatch = "";
        public string BuyMatch { get { return buyMatch; } set { Set(ref buyMatch, value); } }

        private string buyWork = "";
        public string BuyWork { get { return buyWork; } set { Set(ref buyWork, value); } }

        private string buyMatch2 = "";
        public string BuyMatch2 { get { return buyMatch2; } set { Set(ref buyMatch2, value); } }

        private string buyWork2 = "";
        public string BuyWork2 { get { return buyWork2; } set { Set(ref buyWork2, value); } }

        private string alert = "";
        public string Alert { get { return alert; } set { Set(ref alert, value); } }

        /// <summary>
        /// new GridLength(0) is a zero-pixel width, so the report columns bound to these take no
        /// room until a caller gives them a width; ini collapses them again.
        /// </summary>
        private GridLength reportBuyWidth = new GridLength(0);
        public GridLength ReportBuyWidth { get { return reportBuyWidth; } set { Set(ref reportBuyWidth, value); } }

        private GridLength reportSellWidth = new GridLength(0);
        public GridLength ReportSellWidth { get { return reportSellWidth; } set { Set(ref reportSellWidth, value); } }
        #endregion

        #region trade and greeks
        /// <summary>
        /// The traded quantity exists both as display text and as a number; the two are set
        /// independently, so neither is computed from the other here, and ini zeroes both.
        /// </summary>
        private string tradeQuantityString = "";
        public string TradeQuantityString { get { return tradeQuantityString; } set { Set(ref tradeQuantityString, value); } }

        private long tradeQuantity;
        public long TradeQuantity { get { return tradeQuantity; } set { Set(ref tradeQuantity, value); } }

        /// <summary>
        /// FlagOfBuySell is a plain int whose values this class does not interpret; new rows and
        /// ini both leave it at 0.
        /// </summary>
        private int flagOfBuySell;
        public int FlagOfBuySell { get { return flagOfBuySell; } set { Set(ref flagOfBuySell, value); } }

        private string tradeVolume = "";
        public string TradeVolume { get { return tradeVolume; } set { Set(ref tradeVolume, value); } }

        /// <summary>
        /// Greek and IV values arrive as preformatted text, and ini blanks them.
        /// </summary>
        private string iv = "";
        public string IV { get { return iv; } set { Set(ref iv, value); } }

        private string delta = "";
        public string Delta { get { return delta; } set { Set(ref delta, value); } }

        private string gamma = "";
        public string Gamma { get { return gamma; } set { Set(ref gamma, value); } }

        private string theta = "";
        public string Theta { get { return theta; } set { Set(ref theta, value); } }

        private string vega = "";
        public string Vega { get { return vega; } set { Set(ref vega, value); } }

        private string rho = "";
        public string Rho { get { return rho; } set { Set(ref rho, value); } }
        #endregion

        #region colours (palette codes)
        /// <summary>
        /// ini never touches the six bid, ask and price colour codes, so they carry over from one
        /// use of the row to the next; they start at 0.
        /// </summary>
        private int color_Bid;
        public int Color_Bid { get { return color_Bid; } set { Set(ref color_Bid, value); } }

        private int color_Ask;
        public int Color_Ask { get { return color_Ask; } set { Set(ref color_Ask, value); } }

        private int color_TBid;
        public int Color_TBid { get { return color_TBid; } set { Set(ref color_TBid, value); } }

        private int color_TAsk;
        public int Color_TAsk { get { return color_TAsk; } set { Set(ref color_TAsk, value); } }

        private int color_Price;
        public int Color_Price { get { return color_Price; } set { Set(ref color_Price, value); } }

        private int color_TPrice;
        public int Color_TPrice { get { return color_TPrice; } set { Set(ref color_TPrice, value); } }

        /// <summary>
        /// ini resets Color_Report, Color_Report2, Color_Up2 and Color_Down2 to 0, unlike the codes
        /// above.
        /// </summary>
        private int color_Report;
        public int Color_Report { get { return color_Report; } set { Set(ref color_Report, value); } }

        private int color_Report2;
        public int Color_Report2 { get { return color_Report2; } set { Set(ref color_Report2, value); } }

        private int color_Up2;
        public int Color_Up2 { get { return color_Up2; } set { Set(ref color_Up2, value); } }

        private int color_Down2;
        public int Color_Down2 { get { return color_Down2; } set { Set(ref color_Down2, value); } }

        /// <summary>
        /// The three order-background codes start at the literal 42, while ini sets them from
        /// Canvas_OrderBack.bidask; the two OCO codes start at 0 and are reset to 0.
        /// </summary>
        private int color_OrderBack = 42;
        public int Color_OrderBack { get { return color_OrderBack; } set { Set(ref color_OrderBack, value); } }

        private int color_OrderBackBid = 42;
        public int Color_OrderBackBid { get { return color_OrderBackBid; } set { Set(ref color_OrderBackBid, value); } }

        private int color_OrderBackAsk = 42;
        public int Color_OrderBackAsk { get { return color_OrderBackAsk; } set { Set(ref color_OrderBackAsk, value); } }

        private int color_OrderBackOCOBid;
        public int Color_OrderBackOCOBid { get { return color_OrderBackOCOBid; } set { Set(ref color_OrderBackOCOBid, value); } }

        private int color_OrderBackOCOAsk;
        public int Color_OrderBackOCOAsk { get { return color_OrderBackOCOAsk; } set { Set(ref color_OrderBackOCOAsk, value); } }

        // int code or System.Windows.Media.Color
        private object color_Up = 0;
        /// <summary>
        /// Because the field is typed object, a reader has to test whether it holds an int or a
        /// Color before using it; after ini it holds a boxed int 0, not a Color.
        /// </summary>
        public object Color_Up { get { return color_Up; } set { Set(ref color_Up, value); } }

        // int code or System.Windows.Media.Color
        private object color_Down = 0;
        public object Color_Down { get { return color_Down; } set { Set(ref color_Down, value); } }

        // int code or System.Windows.Media.Color
        private object color_CenterLine = 0;
        public object Color_CenterLine { get { return color_CenterLine; } set { Set(ref color_CenterLine, value); } }
        #endregion

        #region look
        /// <summary>
        /// Font size starts at 12 and, like Highlightdigit, is kept through ini.
        /// </summary>
        private double font_Size = 12;
        public double Font_Size { get { return font_Size; } set { Set(ref font_Size, value); } }

        private int highlightdigit;
        public int Highlightdigit { get { return highlightdigit; } set { Set(ref highlightdigit, value); } }

        /// <summary>
        /// Cursor fields start null; the two Cursor_Type* cursors stay null until the caller sets
        /// them, because ini never assigns them.
        /// </summary>
        private Cursor cursor_TypeR;
        public Cursor Cursor_TypeR { get { return cursor_TypeR; } set { Set(ref cursor_TypeR, value); } }

        private Cursor cursor_TypeG;
        public Cursor Cursor_TypeG { get { return cursor_TypeG; } set { Set(ref cursor_TypeG, value); } }

        /// <summary>
        /// The five action cursors are null on a new row and become Cursors.Arrow only once ini
        /// runs.
        /// </summary>
        private Cursor buyCursor;
        public Cursor BuyCursor { get { return buyCursor; } set { Set(ref buyCursor, value); } }

        private Cursor sellCursor;
        public Cursor SellCursor { get { return sellCursor; } set { Set(ref sellCursor, value); } }

        private Cursor changeBuyPriceCursor;
        public Cursor ChangeBuyPriceCursor { get { return changeBuyPriceCursor; } set { Set(ref changeBuyPriceCursor, value); } }

        private Cursor changeSellPriceCursor;
        public Cursor ChangeSellPriceCursor { get { return changeSellPriceCursor; } set { Set(ref changeSellPriceCursor, value); } }

        private Cursor centerCursor;
        public Cursor CenterCursor { get { return centerCursor; } set { Set(ref centerCursor, value); } }
        #endregion

        /// <summary>
        /// Resets the row to an empty one: no price, no depth, no orders, no trade, no Greeks, plain
        /// backgrounds and arrow cursors. Symbol, text colours, font size, highlight digits and the
        /// Cursor_Type* cursors, which the caller sets before, are kept.
        /// </summary>
        public void ini()
        {
            // Each assignment goes through its property rather than the field, so Set runs once
            // for every value reset here.
            Price = "";
            PriceF = "";
            PriceB = "";
            // Restoring long.MinValue rather than 0 keeps the row marked as having no price; 0
            // would read as a real price of zero.
            PriceLong = long.MinValue;

            Bid = "";
            Ask = "";
            BidCount = "";
            AskCount = "";
            BidSnapShot = "";
            AskSnapShot = "";
            PricebyVol = "";
            PriceVolBid = "";
            PriceVolAsk = "";
            // The numeric depth values go back to 0, which matches their initial values.
            MarketMax = 0;
            BidMarketRatio = 0;
            AskMarketRatio = 0;
            BidMarketRatio2 = 0;
            AskMarketRatio2 = 0;

            Buy = "";
            Sell = "";
            BuyMatch = "";
            BuyWork = "";
            BuyMatch2 = "";
            BuyWork2 = "";
            Alert = "";
            // GridLength is a struct, so each of these lines simply writes a fresh zero width.
            ReportBuyWidth = new GridLength(0);
            ReportSellWidth = new GridLength(0);

            TradeQuantityString = "";
            TradeQuantity = 0;
            FlagOfBuySell = 0;
            TradeVolume = "";
            IV = "";
            Delta = "";
            Gamma = "";
            Theta = "";
            Vega = "";
            Rho = "";

            // Only the report codes and the second up and down codes are cleared here; the other
            // integer text colours keep their current values.
            Color_Report = 0;
            Color_Report2 = 0;
            Color_Up2 = 0;
            Color_Down2 = 0;
            // The three order backgrounds take the enum value cast to int, so they can be compared
            // with Canvas_OrderBack members; the OCO backgrounds go to 0 instead.
            Color_OrderBack = (int)Canvas_OrderBack.bidask;
            Color_OrderBackBid = (int)Canvas_OrderBack.bidask;
            Color_OrderBackAsk = (int)Canvas_OrderBack.bidask;
            Color_OrderBackOCOBid = 0;
            Color_OrderBackOCOAsk = 0;
            // Assigning 0 here boxes an int, so after a reset these three hold int codes even if
            // the view had stored Color values in them.
            Color_Up = 0;
            Color_Down = 0;
            Color_CenterLine = 0;

            // Only the five action cursors are reset, each to the arrow.
            BuyCursor = Cursors.Arrow;
            SellCursor = Cursors.Arrow;
            ChangeBuyPriceCursor = Cursors.Arrow;
            ChangeSellPriceCursor = Cursors.Arrow;
            CenterCursor = Cursors.Arrow;
        }
    }
}
