/*
 * Keeps the price-ladder rows in QuoteDataGridItemsSource in step with market depth, trades and
 * Greeks, and turns clicks on the order-report cells into order replace, cancel and
 * change-quantity actions. Prices are longs scaled by 10^10, and GetUpPrice and GetDownPrice step
 * them by ticks. UpdateBidAskList uses those steps to fold depth levels into rows that are
 * nMergeTick ticks wide. The mouse handlers share state: once enableChangePrice is set, a left
 * button down on a report cell moves orders and sets changePriceEnded, which the next mouse-up
 * reads. Grid_MouseMove_Report keeps strRpWinPrice current for that mouse-up. DoSubSymbol and
 * DoUnSubSymbol keep SubedSymbol as the one subscribed contract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FlashOrderBox.DataModels;
using Puzzle.Interfaces.Infrastructure;
using Puzzle.Predefine.Interfaces.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Order;
using System.Threading;
using System.Windows.Threading;
using Puzzle.Predefine.Domains;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Puzzle.Predefine.Domains.Services.Quote;
using TCoreAPI;
using I4Framework;

namespace FlashOrderBox.Views
{
    /// <summary>
    /// FlashOrderBoxView.xaml 的互動邏輯
    /// </summary>
    public partial class FlashOrderBoxView : SimpleSymbolWidget
    {
        /// <summary>
        /// Stores the highest and lowest key of AskPriceVolume in ask_p_max and ask_p_min, and the
        /// same for BidPriceVolume in bid_p_max and bid_p_min. An empty side gives 0 for both of
        /// its bounds, which avoids the exception that Max or Min would throw on an empty list.
        /// </summary>
        private void GetBidAskMaxMinPrice()
        {
            try
            {
                var ask_paras = AskPriceVolume.Keys.ToList();
                ask_p_max = ask_paras.Count > 0 ? ask_paras.Max() : 0;
                ask_p_min = ask_paras.Count > 0 ? ask_paras.Min() : 0;
                var bid_paras = BidPriceVolume.Keys.ToList();
                bid_p_max = bid_paras.Count > 0 ? bid_paras.Max() : 0;
                bid_p_min = bid_paras.Count > 0 ? bid_paras.Min() : 0;
            }
            catch (Exception e)
            {
                // If an exception is thrown here, the fields assigned before it keep their new
                // values, so the ask bounds can be updated while the bid bounds are not.
                commonLogs.Error(this, e);
            }
        }
        /// <summary>
        /// Rewrites the Bid, Ask, count, colour and trade columns of every ladder row from the
        /// depth dictionaries. Each row owns a band nMergeTick ticks wide: bids with tag_price
        /// &lt;= price &lt; up, and asks with down &lt; price &lt;= tag_price. Example in tick
        /// units with nMergeTick 5 and a row price of 100: bids at 100 to 104 and asks at 96 to 100
        /// fold into that row. Bids of 3 at 101 and 4 at 103 therefore show Bid "7".
        /// </summary>
        private void UpdateBidAskList(string symbol, Dictionary<long, int> askPriceVolume, Dictionary<long, int> bidPriceVolume)
        {
            try
            {
                String qtyString = "";
                String qtyCountString = "";
                // Returns before any row is touched when either dictionary is null, so the grid
                // keeps its previous depth.
                if (askPriceVolume == null || bidPriceVolume == null) return;
                int qty = 0;

                // Both bounds are worked out again for every row, the first and last included.
                long next_lvl_up_price = 0;
                long next_lvl_dp_price = 100000000000000;
                long tag_price = 0;
                for (var j = 0; j < QuoteDataGridItemsSource.Count; j++)
                {
                    // Blanking Bid and Ask first makes each row's sum start at 0, because TryParse
                    // on "" fails and sets qty to 0 before the volume is added.
                    QuoteDataGridItemsSource[j].Bid = "";
                    QuoteDataGridItemsSource[j].Ask = "";
                    tag_price = QuoteDataGridItemsSource[j].PriceLong;
                    // The bands are measured from the row's own PriceLong, so a row is only as
                    // wide as nMergeTick tick steps counted from its price.
                    next_lvl_up_price = GetUpPrice(Symbol, tag_price, nMergeTick);
                    next_lvl_dp_price = GetDownPrice(Symbol, tag_price, nMergeTick);

                    String temp = QuoteDataGridItemsSource[j].Price;
                    bool tryAsk = true;
                    bool tryBid = true;
                    try
                    {
                        // Bid prices are walked from highest to lowest. BidCount is overwritten by
                        // each match, not summed, so the row ends up showing the count of the
                        // matched level nearest its own price.
                        var order_by_lst = BidPriceVolume.Keys.ToList();
                        order_by_lst.Sort();
                        order_by_lst.Reverse();

                        for (int i = 0; i < order_by_lst.Count; ++i)
                        {
                            long price = order_by_lst[i];
                            var my_indx = BidPrice.ToList().IndexOf(price);
                            var volume = BidPriceVolume[price];
                            int bidcount = 0;
                            if (BidPriceCount.ContainsKey(price))
                                bidcount = BidPriceCount[price];

                            // Levels with zero or negative volume are skipped, so they neither add
                            // to the sum nor mark the row as matched.
                            if (volume > 0)
                            {
                                qtyString = TCoreAPI.Util.ConvertToDisplay2(symbol, price, true);

                                if (price < next_lvl_up_price && price >= tag_price)
                                {
                                    int.TryParse(QuoteDataGridItemsSource[j].Bid, out qty);
                                    qty += volume;
                                    QuoteDataGridItemsSource[j].Bid = qty.ToString();
                                    QuoteDataGridItemsSource[j].MarketMax = m_MarketMax;
                                    QuoteDataGridItemsSource[j].BidMarketRatio = 0;
                                    // Clearing tryBid records that at least one bid level fell
                                    // into this row's band; further down, the flag decides whether
                                    // the bid columns are blanked.
                                    tryBid = false;
                                    if (bidcount > 0) QuoteDataGridItemsSource[j].BidCount = (bidcount.ToString());
                                    else QuoteDataGridItemsSource[j].BidCount = "";
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        commonLogs.Error(this, e);
                    }

                    try
                    {
                        // Ask prices are walked from lowest to highest. The last match is again
                        // the level nearest the row price, and its AskCount is the one left
                        // showing.
                        var order_by_lst = AskPriceVolume.Keys.ToList();
                        order_by_lst.Sort();
                        foreach (var price in order_by_lst)
                        {
                            var my_indx = AskPrice.ToList().IndexOf(price);
                            var volume = AskPriceVolume[price];
                            int askcount = 0;
                            if (AskPriceCount.ContainsKey(price))
                                askcount = AskPriceCount[price];

                            if (volume > 0)
                            {
                                qtyString = TCoreAPI.Util.ConvertToDisplay2(symbol, price, true);

                                // The ask band is open at the bottom and closed at the row price:
                                // next_lvl_dp_price itself belongs to the row below.
                                if (price <= tag_price && price > next_lvl_dp_price)
                                {
                                    int.TryParse(QuoteDataGridItemsSource[j].Ask, out qty);
                                    qty += volume;
                                    QuoteDataGridItemsSource[j].Ask = qty.ToString();
                                    QuoteDataGridItemsSource[j].MarketMax = m_MarketMax;
                                    QuoteDataGridItemsSource[j].AskMarketRatio = 0;
                                    tryAsk = false;
                                    if (askcount > 0) QuoteDataGridItemsSource[j].AskCount = (askcount.ToString());
                                    else QuoteDataGridItemsSource[j].AskCount = "";
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        commonLogs.Error(this, e);
                    }
                    // A snapshot column is cleared only when the row price is missing from the
                    // current AskPrice or BidPrice array; rows whose price is present keep their
                    // existing snapshot text.
                    long pval = QuoteDataGridItemsSource[j].PriceLong;
                    if (AskPrice != null)
                    {
                        if (!AskPrice.Contains(pval)) QuoteDataGridItemsSource[j].AskSnapShot = "";
                    }

                    if (BidPrice != null)
                    {
                        if (!BidPrice.Contains(pval)) QuoteDataGridItemsSource[j].BidSnapShot = "";
                    }

                    // Rows with no matching level have the side's quantity and count blanked and
                    // both ratios zeroed. MarketMax is zeroed only when neither side matched, so a
                    // row with depth on one side still shows m_MarketMax.
                    if (tryAsk)
                    {
                        QuoteDataGridItemsSource[j].Ask = "";
                        QuoteDataGridItemsSource[j].AskCount = "";
                        QuoteDataGridItemsSource[j].Color_Ask = 1;
                        //走價範圍
                        QuoteDataGridItemsSource[j].AskMarketRatio = 0;
                        QuoteDataGridItemsSource[j].AskMarketRatio2 = 0;
                    }
                    if (tryBid)
                    {
                        QuoteDataGridItemsSource[j].Bid = "";
                        QuoteDataGridItemsSource[j].BidCount = "";
                        QuoteDataGridItemsSource[j].Color_Bid = 3;
                        //走價範圍
                        QuoteDataGridItemsSource[j].BidMarketRatio = 0;
                        QuoteDataGridItemsSource[j].BidMarketRatio2 = 0;
                    }
                    if (tryAsk & tryBid)
                    {
                        QuoteDataGridItemsSource[j].MarketMax = 0;
                    }

                    long pL = QuoteDataGridItemsSource[j].PriceLong;
                    // Background code 43 goes to the row at tradingPrice and 42 to every other
                    // row, but only where both Buy and Sell are empty. After UpdateListQty has put
                    // "X" in them this step changes nothing; after ClearBidAskQty it applies.
                    if (pL == tradingPrice)
                    {
                        if (string.IsNullOrEmpty(QuoteDataGridItemsSource[j].Buy)
                               && string.IsNullOrEmpty(QuoteDataGridItemsSource[j].Sell))
                            QuoteDataGridItemsSource[j].Color_OrderBack = 43;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(QuoteDataGridItemsSource[j].Buy)
                            && string.IsNullOrEmpty(QuoteDataGridItemsSource[j].Sell))
                            QuoteDataGridItemsSource[j].Color_OrderBack = 42;
                    }
                    // These assignments come after the unmatched-side branches above. The final
                    // Color_Bid and Color_Ask therefore depend only on whether the row equals
                    // bestBid or bestAsk.
                    if (bestBid == pL)
                    {
                        QuoteDataGridItemsSource[j].Color_Bid = 12;
                    }
                    else
                        QuoteDataGridItemsSource[j].Color_Bid = 3;

                    if (bestAsk == pL) QuoteDataGridItemsSource[j].Color_Ask = 11;
                    else QuoteDataGridItemsSource[j].Color_Ask = 1;

                    QuoteDataGridItemsSource[j].Color_TAsk = 18;
                    QuoteDataGridItemsSource[j].Color_TBid = 19;
                }

                // This pass covers every row too, for the trade quantity and IV.
                for (int j = 0; j < QuoteDataGridItemsSource.Count; j++)
                {
                    // Only the row at tradingPrice shows tradingQuantity and iv; every other row
                    // is blanked. A trade at a price that has no row therefore leaves the column
                    // empty on all rows.
                    if (QuoteDataGridItemsSource[j].PriceLong == tradingPrice)//上個價格
                    {
                        QuoteDataGridItemsSource[j].TradeQuantityString = tradingQuantity.ToString();
                        QuoteDataGridItemsSource[j].IV = iv;
                    }
                    else
                    {
                        QuoteDataGridItemsSource[j].TradeQuantityString = "";
                        QuoteDataGridItemsSource[j].IV = "";
                    }
                }
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }
        /// <summary>
        /// Does nothing while SelectedGreeks is null or empty. Otherwise the row at tradingPrice
        /// gets iv and the five Greek strings, and all other rows are blanked. IV is then
        /// overridden: the row at AskPrice[0] gets siv, otherwise the row at BidPrice[0] gets biv,
        /// otherwise the row at midPrice gets miv. Because of this order, a row matching both the
        /// traded price and a quote shows the quote's IV, and the ask takes precedence over the
        /// bid.
        /// </summary>
        public void UpdateGreeks()
        {
            try
            {
                if (string.IsNullOrEmpty(SelectedGreeks)) return;
                for (int j = 0; j < QuoteDataGridItemsSource.Count; j++)
                {
                    // A tradingPrice of long.MinValue means no trade, so in that case no row
                    // receives Greeks.
                    if (tradingPrice != long.MinValue && QuoteDataGridItemsSource[j].PriceLong == tradingPrice)
                    {
                        QuoteDataGridItemsSource[j].IV = iv;
                        QuoteDataGridItemsSource[j].Delta = delta;
                        QuoteDataGridItemsSource[j].Gamma = gamma;
                        QuoteDataGridItemsSource[j].Theta = theta;
                        QuoteDataGridItemsSource[j].Vega = vega;
                        QuoteDataGridItemsSource[j].Rho = rho;
                    }
                    else
                    {
                        QuoteDataGridItemsSource[j].IV = "";
                        QuoteDataGridItemsSource[j].Delta = "";
                        QuoteDataGridItemsSource[j].Gamma = "";
                        QuoteDataGridItemsSource[j].Theta = "";
                        QuoteDataGridItemsSource[j].Vega = "";
                        QuoteDataGridItemsSource[j].Rho = "";
                    }


                    if (AskPrice.Length > 0 && QuoteDataGridItemsSource[j].PriceLong == AskPrice[0])
                    {
                        QuoteDataGridItemsSource[j].IV = siv;
                    }

                    else if (BidPrice.Length > 0 && QuoteDataGridItemsSource[j].PriceLong == BidPrice[0])
                    {
                        QuoteDataGridItemsSource[j].IV = biv;
                    }

                    else if (midPrice != long.MinValue && QuoteDataGridItemsSource[j].PriceLong == midPrice)
                    {
                        QuoteDataGridItemsSource[j].IV = miv;
                    }
                }
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }
        /// <summary>
        /// Puts every row's order and report columns back to their empty state, with Buy and Sell
        /// set to "X". It calls UpdateBidAskGrid once, after all rows have been reset.
        /// </summary>
        public void UpdateListQty()
        {
            try
            {
                for (int j = 0; j <= QuoteDataGridItemsSource.Count - 1; j++)
                {
                    QuoteDataGridItemsSource[j].Buy = "X";
                    QuoteDataGridItemsSource[j].Sell = "X";
                    QuoteDataGridItemsSource[j].BuyMatch = "";
                    QuoteDataGridItemsSource[j].BuyWork = "";
                    QuoteDataGridItemsSource[j].BuyMatch2 = "";
                    QuoteDataGridItemsSource[j].BuyWork2 = "";
                    QuoteDataGridItemsSource[j].Color_Report = 0;
                    QuoteDataGridItemsSource[j].Color_Report2 = 0;
                    QuoteDataGridItemsSource[j].Color_OrderBack = 42;
                    QuoteDataGridItemsSource[j].Color_OrderBackAsk = 42;
                    QuoteDataGridItemsSource[j].Color_OrderBackBid = 42;
                    QuoteDataGridItemsSource[j].Color_OrderBackOCOBid = 0;
                    QuoteDataGridItemsSource[j].Color_OrderBackOCOAsk = 0;
                    QuoteDataGridItemsSource[j].ReportBuyWidth = new GridLength(0);
                    QuoteDataGridItemsSource[j].ReportSellWidth = new GridLength(0);
                }
                UpdateBidAskGrid();
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }
        /// <summary>
        /// Performs the same per-row reset as UpdateListQty, except that Buy and Sell become empty
        /// strings and UpdateBidAskGrid is not called; nothing is redrawn from order data here.
        /// </summary>
        private void ClearBidAskQty()
        {
            for (int j = 0; j <= QuoteDataGridItemsSource.Count - 1; j++)
            {
                QuoteDataGridItemsSource[j].BuyMatch = "";
                QuoteDataGridItemsSource[j].BuyWork = "";
                QuoteDataGridItemsSource[j].BuyMatch2 = "";
                QuoteDataGridItemsSource[j].BuyWork2 = "";
                QuoteDataGridItemsSource[j].Color_Report = 0;
                QuoteDataGridItemsSource[j].Color_Report2 = 0;
                QuoteDataGridItemsSource[j].Color_OrderBack = 42;
                QuoteDataGridItemsSource[j].Color_OrderBackAsk = 42;
                QuoteDataGridItemsSource[j].Color_OrderBackBid = 42;
                QuoteDataGridItemsSource[j].Color_OrderBackOCOBid = 0;
                QuoteDataGridItemsSource[j].Color_OrderBackOCOAsk = 0;
                QuoteDataGridItemsSource[j].Buy = "";
                QuoteDataGridItemsSource[j].Sell = "";
                QuoteDataGridItemsSource[j].ReportBuyWidth = new GridLength(0);
                QuoteDataGridItemsSource[j].ReportSellWidth = new GridLength(0);
            }
        }

        /// <summary>
        /// Switches the widget's single quote subscription to symbol. The steps are: convert the
        /// symbol with ConvertFromHOT, retag the rows, stop if the contract is unchanged, read the
        /// tick size, record SubedSymbol, reset the summary, and subscribe to quotes and Greeks. It
        /// then queues the position-effect UI changes and loads the trade preferences.
        /// </summary>
        private void DoSubSymbol(string symbol)
        {
            try
            {
                if (string.IsNullOrEmpty(symbol)) return;

                symbol = ConvertFromHOT(symbol);
                // Every row model gets this widget's Symbol property, not the converted argument.
                // This retagging runs even when the early return just below leaves the
                // subscription as it is.
                lock (QuoteDataGridItemsSource)
                {
                    foreach (var dataModel in QuoteDataGridItemsSource.Cast<QuoteDataViewModel>().ToList())
                    {
                        dataModel.Symbol = Symbol;
                    }
                }

                // Returns when the converted symbol is already subscribed, so repeated calls
                // neither resubscribe nor reset the tick size.
                if (!string.IsNullOrEmpty(SubedSymbol) && SubedSymbol == symbol) return;

                string instrument_info = TCoreAPI.Util.GetSingleInstrumentInfo("2", symbol);
                digit_len = -1;
                ticksize = 0;
                // digit_len counts the digits after the decimal point in the tick size text.
                // "0.05" gives 4 - 1 - 1 = 2 and "5" gives 0; because decimal keeps the scale it
                // was parsed with, "0.050" gives 3. When the instrument info does not parse,
                // digit_len stays -1 and ticksize is 0.
                if (decimal.TryParse(instrument_info, out ticksize))
                {
                    string ticksize_string = ticksize.ToString();
                    if (ticksize_string.IndexOf('.') > 0) digit_len = ticksize_string.Length - ticksize_string.IndexOf('.') - 1;
                    else digit_len = 0;
                }
                // SubedSymbol is recorded before the subscribe calls, and DoUnSubSymbol compares
                // its argument against this stored value.
                SubedSymbol = symbol;

                //訂閱報價、清空畫面資訊
                QuoteSummary.ClearData();
                QuoteSummary.Symbol = SubedSymbol;
                SelectedAccount.Symbol = SubedSymbol;
                QuoteAPI.SubSymbol(symbol);
                QuoteAPI.SubGreeks(symbol, "");
                // For symbols starting with "TC.O", the contract in QuoteSummary.Underlying is
                // also subscribed when that property is non-empty. DoUnSubSymbol reads the same
                // property, so the underlying it releases is whatever the property holds at that
                // later time.
                if (symbol.StartsWith("TC.O") && !string.IsNullOrEmpty(QuoteSummary.Underlying))
                    QuoteAPI.SubSymbol(QuoteSummary.Underlying);
                bSetScoll = true;

                // The UI changes are queued on the dispatcher at ContextIdle priority and are not
                // awaited, so GetTradePreferenceSetting below can run before they do. The lambda
                // captures the converted symbol, so a later call cannot change what this one
                // applies.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() =>
                {
                    // Symbols starting with "TC.S" hide the position-effect combo box and give the
                    // first settings column zero width; all other symbols restore that column to
                    // one star share.
                    if (symbol.StartsWith("TC.S"))
                    {
                        combobox_PositionEffect.Visibility = Visibility.Collapsed;
                        grid_order_setting.ColumnDefinitions[0].Width = new GridLength(0);
                    }
                    else
                    {
                        combobox_PositionEffect.Visibility = Visibility.Visible;
                        grid_order_setting.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    }

                    // Items tagged "2" and "3" are shown and the item tagged "1" is hidden for
                    // symbols containing ".SHFE." or ".INE."; every other symbol gets the reverse.
                    // Items with any other tag are left as they are.
                    if (symbol.Contains(".SHFE.") || symbol.Contains(".INE."))
                    {
                        foreach (ComboBoxItem item in combobox_PositionEffect.Items)
                        {
                            if (item.Tag.ToString() == "2" || item.Tag.ToString() == "3")
                                item.Visibility = Visibility.Visible;
                            else if (item.Tag.ToString() == "1")
                                item.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        foreach (ComboBoxItem item in combobox_PositionEffect.Items)
                        {
                            if (item.Tag.ToString() == "2" || item.Tag.ToString() == "3")
                                item.Visibility = Visibility.Collapsed;
                            else if (item.Tag.ToString() == "1")
                                item.Visibility = Visibility.Visible;
                        }
                    }

                    // This pass runs after the previous one and touches only the item tagged
                    // "401". That item is shown only for symbols starting with "TC.O.SSE" or
                    // "TC.O.SZSE".
                    if (symbol.StartsWith("TC.O.SSE") || symbol.StartsWith("TC.O.SZSE"))
                    {
                        foreach (ComboBoxItem item in combobox_PositionEffect.Items)
                        {
                            if (item.Tag.ToString() == "401")
                                item.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        foreach (ComboBoxItem item in combobox_PositionEffect.Items)
                        {
                            if (item.Tag.ToString() == "401")
                                item.Visibility = Visibility.Collapsed;
                        }
                    }
                }));

                GetTradePreferenceSetting(symbol);

            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }
        /// <summary>
        /// Releases the subscription only when the converted symbol equals SubedSymbol; any other
        /// symbol, or a call when nothing is subscribed, is ignored.
        /// </summary>
        private void DoUnSubSymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol)) return;
            try
            {
                // SubedSymbol holds the converted contract, as DoSubSymbol subscribed it.
                symbol = ConvertFromHOT(symbol);
                if (string.IsNullOrEmpty(SubedSymbol) || SubedSymbol != symbol) return;

                // The stored symbol and the summary and account symbols are cleared before the
                // unsubscribe calls, so a later DoSubSymbol with the same contract subscribes it
                // again.
                SubedSymbol = "";
                QuoteSummary.Symbol = SubedSymbol;
                SelectedAccount.Symbol = SubedSymbol;

                QuoteAPI.UnSubSymbol(symbol);
                QuoteAPI.UnSubGreeks(symbol, "");
                if (symbol.StartsWith("TC.O") && !string.IsNullOrEmpty(QuoteSummary.Underlying))
                    QuoteAPI.UnSubSymbol(QuoteSummary.Underlying);
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }
        /// <summary>
        /// Converts the scaled long to a decimal and calls GetPriceByTick with step +1, jump times,
        /// feeding each result into the next call. The result is scaled back and the cast truncates
        /// any fraction. Example: 1005000000000 becomes 100.5 before the calls, and with jump 2
        /// GetPriceByTick is called twice.
        /// </summary>
        public long GetUpPrice(string symbol, long price, int jump = 1)
        {
            try
            {
                // long.MinValue is the no-price marker and maps to 0. A jump of 0 or less skips
                // the loop and returns the input unchanged, and an exception is logged and also
                // returns the original price.
                if (price == long.MinValue) return 0;

                decimal trueval = price / 10000000000.0M;
                decimal tickery = trueval;
                for (int _ = 1; _ <= jump; _++)
                {
                    tickery = TCoreAPI.Util.GetPriceByTick(symbol, tickery, 1);
                }
                long traded_stp = (long)(tickery * 10000000000.0M);
                return traded_stp;
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
            return price;
        }
        /// <summary>
        /// The downward mirror of GetUpPrice, with step -1 on each call. UpdateBidAskList uses its
        /// result as the excluded lower edge of a row's ask band.
        /// </summary>
        public long GetDownPrice(string symbol, long price, int jump = 1)
        {
            try
            {
                if (price == long.MinValue) return 0;

                decimal trueval = price / 10000000000.0M;
                decimal tickery = trueval;
                for (int _ = 1; _ <= jump; _++)
                {
                    tickery = TCoreAPI.Util.GetPriceByTick(symbol, tickery, -1);
                }
                long traded_stp = (long)(tickery * 10000000000.0M);
                return traded_stp;
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
            return price;
        }
        /// <summary>
        /// While enableChangePrice is set, clicking a buy report cell moves every Side 1 order at
        /// ChangeOrderPrice to the cell's price. When ChangeOrderPrice is a key of
        /// dict_bid_merge_price, orders are gathered from every price listed under it instead.
        /// Clicking the same price sends nothing but still ends the move. When the mode is not set,
        /// the click only marks the event handled.
        /// </summary>
        private void Grid_MouseLeftButtonDown_ReportBuy(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Grid tag = sender as Grid;
                if (tag == null) return;

                decimal price = 0;
                decimal.TryParse(tag.Tag.ToString(), out price);

                if (enableChangePrice)
                {
                    if (price != ChangeOrderPrice) //更改委託價格
                    {
                        List<Puzzle.Predefine.Domains.Services.Order.ExecutionReport> temp = new List<Puzzle.Predefine.Domains.Services.Order.ExecutionReport>();
                        // The buy side looks up the bid merge map; the sell handler below the ask map.
                        if (dict_bid_merge_price.ContainsKey(ChangeOrderPrice))
                        {
                            foreach (decimal p in dict_bid_merge_price[ChangeOrderPrice])//下單價格多筆
                            {
                                var tt = reportHelper.GetExecutionReportList(p);
                                foreach (var t in tt) //一筆p有多筆ORDER
                                {
                                    if (t.Side == 1)
                                        temp.Add(t);
                                }
                            }
                        }
                        else
                        {
                            var tt = reportHelper.GetExecutionReportList(ChangeOrderPrice);
                            foreach (var t in tt) //一筆p有多筆ORDER
                            {
                                if (t.Side == 1)
                                    temp.Add(t);
                            }
                        }


                        foreach (var t in temp)
                        {
                            decimal newPrice = 0;
                            decimal newStopPrice = 0;
                            // An order with StopPrice > 0 gets the clicked price as its new stop
                            // price and 0 as its limit; any other order gets it as the limit and 0
                            // as the stop.
                            if (t.StopPrice > 0)
                            {
                                newStopPrice = price;
                            }
                            else
                            {
                                newPrice = price;
                            }

                            TradeAPI.ReplaceOrder(0,
                                                  t.ReportID,
                                                  0,
                                                  t.Symbol,
                                                  newPrice,
                                                  newStopPrice);
                        }
                    }
                    // The move ends here whether or not any order was replaced. changePriceEnded
                    // tells the following Grid_MouseLeftButtonUp_Report that this click finished a
                    // move, so that handler does not open the quantity popup.
                    ChangeOrderPrice = 0;
                    enableChangePrice = false;
                    changePriceEnded = true;

                    //恢復滑鼠圖標
                    for (int j = 0; j <= QuoteDataGridItemsSource.Count - 1; j++)
                    {
                        QuoteDataGridItemsSource[j].ChangeBuyPriceCursor = QuoteDataGridItemsSource[j].BuyCursor;
                        QuoteDataGridItemsSource[j].ChangeSellPriceCursor = QuoteDataGridItemsSource[j].SellCursor;
                    }
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }

            // e.Handled is set after the catch, so it is set even when a replace throws; it is not
            // set when sender is not a Grid, because that return leaves the method earlier.
            e.Handled = true;
        }
        /// <summary>
        /// Works the same way as the buy handler, but selects Side 2 orders and looks them up
        /// through dict_ask_merge_price.
        /// </summary>
        private void Grid_MouseLeftButtonDown_ReportSell(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Grid tag = sender as Grid;
                if (tag == null) return;

                decimal price = 0;
                decimal.TryParse(tag.Tag.ToString(), out price);

                if (enableChangePrice)
                {
                    if (price != ChangeOrderPrice) //更改委託價格
                    {
                        List<Puzzle.Predefine.Domains.Services.Order.ExecutionReport> temp = new List<Puzzle.Predefine.Domains.Services.Order.ExecutionReport>();
                        if (dict_ask_merge_price.ContainsKey(ChangeOrderPrice))
                        {
                            foreach (decimal p in dict_ask_merge_price[ChangeOrderPrice])
                            {
                                var tt = reportHelper.GetExecutionReportList(p);
                                foreach (var t in tt) //一筆p有多筆ORDER
                                {
                                    if (t.Side == 2)
                                        temp.Add(t);
                                }
                            }
                        }
                        else
                        {
                            var tt = reportHelper.GetExecutionReportList(ChangeOrderPrice);
                            foreach (var t in tt) //一筆p有多筆ORDER
                            {
                                if (t.Side == 2)
                                    temp.Add(t);
                            }
                        }

                        foreach (var t in temp)
                        {
                            decimal newPrice = 0;
                            decimal newStopPrice = 0;
                            if (t.StopPrice > 0)
                            {
                                newStopPrice = price;
                            }
                            else
                            {
                                newPrice = price;
                            }

                            TradeAPI.ReplaceOrder(0,
                                                  t.ReportID,
                                                  0,
                                                  t.Symbol,
                                                  newPrice,
                                                  newStopPrice);
                        }
                    }
                    ChangeOrderPrice = 0;
                    enableChangePrice = false;
                    changePriceEnded = true;

                    //恢復滑鼠圖標
                    for (int j = 0; j <= QuoteDataGridItemsSource.Count - 1; j++)
                    {
                        QuoteDataGridItemsSource[j].ChangeBuyPriceCursor = QuoteDataGridItemsSource[j].BuyCursor;
                        QuoteDataGridItemsSource[j].ChangeSellPriceCursor = QuoteDataGridItemsSource[j].SellCursor;
                    }
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }

            e.Handled = true;
        }
        /// <summary>
        /// Cancels every bsType order with LeavesQty &gt; 0 at the clicked row's price. If that
        /// price is a key in the side's merge map, it also cancels at each price listed under that
        /// key. A tag that does not parse as a decimal returns without cancelling anything.
        /// </summary>
        private void MouseRightButtonDown_Report(object sender, MouseButtonEventArgs e, Puzzle.Predefine.Domains.Services.Order.BSType bsType)
        {
            try
            {
                Grid tag = sender as Grid;
                String numPriceColumn = "";//Grid的Tag塞值為委託報價
                if (tag.Tag != null)
                    numPriceColumn = tag.Tag.ToString();

                commonLogs.Debug(this, "[MouseRightButtonDown_Report] Price = " + numPriceColumn.ToString());
                decimal price = 0;
                if (!decimal.TryParse(numPriceColumn, out price))
                {
                    return;
                }

                var temp = reportHelper.GetExecutionReportList(price);
                foreach (var t in temp)
                {
                    if (t.BSType == bsType && t.LeavesQty > 0)
                    {
                        CancelReport(t.ReportID);
                    }
                }


                if (bsType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy)
                {
                    if (dict_bid_merge_price.ContainsKey(price))
                    {
                        foreach (decimal p in dict_bid_merge_price[price])//一個price中有多個bid報價
                        {
                            temp = reportHelper.GetExecutionReportList(p);
                            foreach (var t in temp)
                            {
                                if (t.BSType == bsType && t.LeavesQty > 0)
                                {
                                    CancelReport(t.ReportID);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (dict_ask_merge_price.ContainsKey(price))
                    {
                        foreach (decimal p in dict_ask_merge_price[price])//一個price中有多個ask報價
                        {
                            temp = reportHelper.GetExecutionReportList(p);
                            foreach (var t in temp)
                            {
                                if (t.BSType == bsType && t.LeavesQty > 0)
                                {
                                    CancelReport(t.ReportID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }
        /// <summary>
        /// Sends the cancel only when TradeAPI exists, and it logs exceptions itself, so one failed
        /// cancel does not stop the loops in MouseRightButtonDown_Report.
        /// </summary>
        public void CancelReport(string reportID)
        {
            try
            {
                if (TradeAPI != null)
                {
                    TradeAPI.CancelOrder(reportID);
                }
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }
        private void Grid_MouseRightButtonDown_ReportBuy(object sender, MouseButtonEventArgs e)
        {
            MouseRightButtonDown_Report(sender, e, Puzzle.Predefine.Domains.Services.Order.BSType.Buy);
        }
        private void Grid_MouseRightButtonDown_ReportSell(object sender, MouseButtonEventArgs e)
        {
            MouseRightButtonDown_Report(sender, e, Puzzle.Predefine.Domains.Services.Order.BSType.Sell);
        }
        /// <summary>
        /// changePriceEnded is read and cleared first, so the flag affects only the first mouse-up
        /// after a move and is cleared even when a return below is taken.
        /// </summary>
        private void Grid_MouseLeftButtonUp_Report(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Grid tag = sender as Grid;
                string priceStr = "";
                bool endedMove = changePriceEnded;
                changePriceEnded = false;

                if (tag.Tag != null)
                {
                    decimal price = 0;
                    // A tag that is not numeric ends the handler here; a blank tag or one of two
                    // spaces ends it at the next check.
                    if (!decimal.TryParse(tag.Tag.ToString(), out price)) return;
                    priceStr = tag.Tag.ToString();
                }
                if (tag == null || tag.Tag.ToString() == "" || tag.Tag.ToString() == "  ") return;

                string strPrice = tag.Tag.ToString();
                commonLogs.Debug(this, "[Grid_MouseLeftButtonUp_Report] strPrice = " + strPrice.ToString());

                // Opens the change-quantity popup for this cell's side at the row's price, except
                // while a move-orders click is armed or when this click ended a move.
                if (!enableChangePrice && !endedMove)
                {
                    // Side is 2 for the cell named "grid_ReportSell" and 1 for any other. The
                    // popup price comes from strRpWinPrice, the last cell recorded by
                    // Grid_MouseMove_Report, not from strPrice.
                    int side = tag.Name == "grid_ReportSell" ? 2 : 1;
                    changeVolumePrice = strRpWinPrice;
                    enableChangeBuyVolume = side == 1;
                    enableChangeSellVolume = side == 2;
                    changeOrderWin = new ChangeOrderWindow(this, side, 0);
                    // Making this widget's window the owner keeps the popup above that window and
                    // closes it together with that window.
                    changeOrderWin.Owner = Window.GetWindow(this);
                    // Right under the cell, so the pointer reaches the popup crossing no other
                    // report cell (their MouseMove would rewrite strRpWinPrice, read again on OK).
                    Point corner = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice
                        .Transform(tag.PointToScreen(new Point(0, tag.ActualHeight)));
                    // PointToScreen returns device pixels, and TransformFromDevice converts them
                    // to the device-independent units used by Left and Top. For example, at 150%
                    // scaling the screen point (300, 450) becomes (200, 300).
                    changeOrderWin.Left = corner.X;
                    changeOrderWin.Top = corner.Y;
                    changeOrderWin.Show();
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }
        /// <summary>
        /// Records the price text of the report cell under the pointer. A cell with a null Tag
        /// leaves the previous value in place.
        /// </summary>
        private void Grid_MouseMove_Report(object sender, MouseEventArgs e)
        {
            try
            {
                Grid tag = sender as Grid;
                if (tag.Tag == null) return;

                strRpWinPrice = tag.Tag.ToString();

            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }
        /// <summary>
        /// Recomputes the price column colours for every row. The default codes are 16 and 14; the
        /// traded row gets 2 and 13; otherwise the row matching the high price gets Up2 code 91, or
        /// the row matching the low price gets Down2 code 92. Rows at the long or short average
        /// price are then overridden, and ShowCenterLine(false) runs after all rows are done.
        /// </summary>
        public void UpdateListColor(bool needReset = false)
        {
            try
            {
                for (int j = 0; j < QuoteDataGridItemsSource.Count(); j++)
                {
                    if (needReset)
                    {
                        QuoteDataGridItemsSource[j].Color_Price = -1;
                        QuoteDataGridItemsSource[j].Color_TPrice = 6;
                    }
                    QuoteDataGridItemsSource[j].Color_Price = 16;
                    QuoteDataGridItemsSource[j].Color_TPrice = 14;
                    QuoteDataGridItemsSource[j].Color_Up2 = 0;
                    QuoteDataGridItemsSource[j].Color_Down2 = 0;

                    // The traded-row test excludes the long.MinValue marker. High and low are
                    // matched on the row's Price text, so strHighPrice must be formatted the same
                    // way as that text; empty strings never match.
                    if (QuoteDataGridItemsSource[j].PriceLong == tradingPrice && QuoteDataGridItemsSource[j].PriceLong != long.MinValue)
                    {
                        QuoteDataGridItemsSource[j].Color_Price = 2;
                        QuoteDataGridItemsSource[j].Color_TPrice = 13;
                    }

                    else if (QuoteDataGridItemsSource[j].Price == strHighPrice && QuoteDataGridItemsSource[j].Price != "")
                    {
                        QuoteDataGridItemsSource[j].Color_Up2 = 91;
                    }
                    else if (QuoteDataGridItemsSource[j].Price == strLowPrice && QuoteDataGridItemsSource[j].Price != "")
                    {
                        QuoteDataGridItemsSource[j].Color_Down2 = 92;
                    }

                    decimal ls = 0;
                    // Average prices are parsed from the account strings for each row; text that
                    // does not parse gives 0. The value is scaled by 10^10 to compare with
                    // PriceLong: "100.5" becomes 1005000000000.
                    decimal.TryParse(SelectedAccount.LongAvgPriceString, out ls);
                    decimal ss = 0;
                    decimal.TryParse(SelectedAccount.ShortAvgPriceString, out ss);
                    if (QuoteDataGridItemsSource[j].PriceLong == (ls * 10000000000M))
                    {
                        QuoteDataGridItemsSource[j].Color_Price = 3;
                        QuoteDataGridItemsSource[j].Color_TPrice = 6;
                    }

                    // The short average is checked after the long one, so when both averages fall
                    // on the same row the short colours win.
                    if (QuoteDataGridItemsSource[j].PriceLong == (ss * 10000000000M))
                    {
                        QuoteDataGridItemsSource[j].Color_Price = 1;
                        QuoteDataGridItemsSource[j].Color_TPrice = 6;
                    }
                }
                ShowCenterLine(false);
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }
        /// <summary>
        /// Returns the parsed decimal, or long.MinValue as a decimal when the text does not parse,
        /// which is the same no-price marker the ladder code uses.
        /// </summary>
        private decimal GetRealDecimalPrice(String str)
        {
            decimal temp;
            if(decimal.TryParse(str, out temp)){
                return temp;
            }
            return long.MinValue;
        }
    }
}
