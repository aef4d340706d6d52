/*
 * Handles each incoming quote for a price-ladder order widget and turns it into both a one-row
 * quote summary and a depth ladder. QuoteAPI_OnQuoteData drops quotes for other symbols, except
 * the underlying of a subscribed symbol that starts with "TC.O". It copies the quote into
 * QuoteSummary, then takes an Index, Future or Option path. Each path rebuilds the depth maps, the
 * volume scale, the best bid and ask, the centre line, the last-trade side and the display
 * strings, then redraws the ladder. All prices are fixed-point longs scaled by 10^10, with
 * long.MinValue meaning absent, and they are kept in fields that persist between calls. When the
 * auto-centre setting is "1", ToMidPrice runs after midPrice and nCenterPrice have been set for
 * the quote, and it may redraw the whole grid in place of the usual refresh.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Domains.Services.Quote;
using TCoreAPI;
using System.Net.NetworkInformation;
using Newtonsoft.Json;

# endregion

namespace FlashOrderBox.Views {
    public partial class FlashOrderBoxView : SimpleSymbolWidget {

        /// <summary>
        /// Quote summary of the subscribed symbol, the one row of the quote grid.
        /// </summary>
        public DataModels.QuoteSummaryDataViewModel QuoteSummary = null;

        /// <summary>
        /// m_MarketMax is the largest depth volume times this, so the largest volume bar does not
        /// fill its cell.
        /// </summary>
        private double max_multiplier = 1.2;

        /// <summary>
        /// Auto-centre: when the mid price has left the centre row, the ladder is centred on it
        /// again and redrawn. Returns true when it redrew, so the caller skips its own redraw.
        /// </summary>
        private bool ToMidPrice() {
            // long.MinValue means the value has not been set yet. Until both the mid price and the
            // centre are known there is nothing to compare, so the caller does its normal refresh.
            if (midPrice == long.MinValue || nCenterPrice == long.MinValue)
                return false;
            // The centre row covers nMergeTick ticks upward from nCenterPrice.
            if (midPrice >= nCenterPrice && midPrice < GetUpPrice(Symbol, nCenterPrice, nMergeTick))
                return false;
            // The new centre is the tick the mid price falls on or above, so the rows stay on ticks.
            long tick = (long)(ticksize * 10000000000M);
            // Rounds the mid price down to a whole tick. For example, with a raw tick of 5 and a
            // midPrice of 1237, 1237 % 5 is 2, so the centre becomes 1235. A tick size that
            // converts to 0 would make the modulo throw, so the mid price is used as it is.
            nCenterPrice = tick > 0 ? midPrice - midPrice % tick : midPrice;
            // The result of ResetDatagrid is passed straight back. If it reports false, the caller
            // still redraws the ladder itself.
            return ResetDatagrid();
        }

        /// <summary>
        /// Quote callback for the subscribed symbol. It runs every time a quote arrives, so all
        /// state it leaves in fields carries over to the next quote. The whole body is wrapped in a
        /// try, so one bad quote only drops that update.
        /// </summary>
        private void QuoteAPI_OnQuoteData(string symbol, QuoteData quote) {
            try {
                // Quotes for other symbols are ignored. For a subscribed symbol starting with
                // "TC.O", a quote for the underlying recorded in QuoteSummary is also let through,
                // and the check below consumes it.
                if (quote.Symbol != SubedSymbol) {
                    if (SubedSymbol.StartsWith("TC.O")) {
                        // If no underlying has been recorded yet, every quote for another symbol
                        // is dropped, even one for a "TC.O" symbol.
                        if (string.IsNullOrEmpty(QuoteSummary.Underlying) ||
                            quote.Symbol != QuoteSummary.Underlying)
                            return;
                    } else
                        return;
                }

                // The summary row is updated only from quotes for its own symbol, so an underlying
                // quote never overwrites these fields. Both the display string and the raw long
                // are stored for each price.
                if (QuoteSummary.Symbol == quote.Symbol) {
                    QuoteSummary.Last = quote.TradingPriceString;
                    QuoteSummary.lLast = quote.TradingPrice;
                    if (!string.IsNullOrEmpty(quote.ChangeString))
                        QuoteSummary.Change = quote.ChangeString + " (" + quote.ChangePercentString + ")";
                    else
                        QuoteSummary.Change = "";

                    // Prices are fixed-point longs, and long.MinValue marks an absent side.
                    // Dividing by 10^10 turns the raw difference into a decimal. For example, a
                    // raw Ask - Bid of 5000000000 gives "0.5".
                    if (quote.Bid != long.MinValue && quote.Ask != long.MinValue)
                        QuoteSummary.Spread = ((decimal)(quote.Ask - quote.Bid) / 10000000000M).ToString();
                    else
                        QuoteSummary.Spread = "-";
                    // The remaining fields are copied as they are, including long.MinValue for
                    // absent raw prices. Any formatting of absent values is left to the strings
                    // the quote already supplies.
                    QuoteSummary.Open = quote.OpeningPriceString;
                    QuoteSummary.lOpen = quote.OpeningPrice;
                    QuoteSummary.High = quote.HighPriceString;
                    QuoteSummary.lHigh = quote.HighPrice;
                    QuoteSummary.Low = quote.LowPriceString;
                    QuoteSummary.lLow = quote.LowPrice;
                    QuoteSummary.PreClose = quote.YClosedPriceString;
                    QuoteSummary.TradeVolume = quote.TradeVolumeString;
                    QuoteSummary.lReference = quote.ReferencePrice;
                    QuoteSummary.lUpper = quote.UpperLimitPrice;
                    QuoteSummary.lLower = quote.LowerLimitPrice;
                    QuoteSummary.Bid = quote.BidString;
                    QuoteSummary.Ask = quote.AskString;
                    QuoteSummary.lBid = quote.Bid;
                    QuoteSummary.lAsk = quote.Ask;
                    QuoteSummary.BidVolume = quote.BidVolume;
                    QuoteSummary.AskVolume = quote.AskVolume;

                    // The column-width timer is started only once, on the first summary update,
                    // because the flag is cleared before the call. Later quotes leave the column
                    // widths alone.
                    if (isQuoteSummaryFirstOnQuoteData) {
                        isQuoteSummaryFirstOnQuoteData = false;
                        StartSetColumnWidthTimer(dataGrid_quote);
                    }
                }

                // An underlying quote only refreshes UnderlyingLast and then returns. This keeps
                // its prices from reaching the ladder code below, which is meant for the
                // subscribed symbol only.
                if (SubedSymbol.StartsWith("TC.O")) {
                    if (!string.IsNullOrEmpty(QuoteSummary.Underlying) && QuoteSummary.Underlying == quote.Symbol) {
                        QuoteSummary.UnderlyingLast = quote.TradingPriceString;
                        return;
                    }
                }
                // The three cases share most of their steps. They differ in how the best bid and
                // ask are chosen, in how the ladder is recentred, and in when isFirstQuote gets
                // cleared.
                switch (quote.SymbolType) {
                    // Index path. Its best bid and ask are always the top-of-book Bid and Ask, and
                    // it builds the ladder only on the first quote.
                    case SymbolType.Index:
                        // Trading price falls back in three steps: the trade price, then the
                        // simulated price, then the previous close. Zero and long.MinValue both
                        // count as missing. For example, TradingPrice 0 with SimPrice 1500 gives
                        // tradingPrice 1500.
                        tradingPrice = quote.TradingPrice;
                        midPrice = quote.MidPrice;
                        simPrice = 0;

                        if (tradingPrice == long.MinValue || tradingPrice == 0) {
                            simPrice = quote.SimPrice;
                            tradingPrice = simPrice;
                        }

                        // If the simulated price is also missing, the previous close is used, so
                        // the ladder still has a price to centre on before the first trade.
                        if (tradingPrice == long.MinValue || tradingPrice == 0) {
                            tradingPrice = quote.YClosedPrice;
                        }

                        // Without a mid price, the resolved trading price stands in for it, so
                        // ToMidPrice has a value to centre on.
                        if (midPrice == long.MinValue || midPrice == 0) midPrice = tradingPrice;


                        // simPrice stays 0 unless the simulated fallback ran. A real trade price
                        // therefore picks TradeVolume, while a price taken from the simulation
                        // picks SimVolume to match it.
                        if (tradingPrice == simPrice) {
                            tradeVolume = (int)quote.SimVolume;
                        } else {
                            tradeVolume = (int)quote.TradeVolume;
                        }

                        tradingQuantity = quote.TradeQuantity;
                        // All ten levels are kept in order, index 0 being the top of the book, and
                        // long.MinValue is kept for empty levels. Later code reads AskPrice[0] and
                        // BidPrice[0] as the top.
                        AskPrice = new long[] { quote.Ask, quote.Ask1, quote.Ask2, quote.Ask3, quote.Ask4, quote.Ask5, quote.Ask6, quote.Ask7, quote.Ask8, quote.Ask9 };
                        BidPrice = new long[] { quote.Bid, quote.Bid1, quote.Bid2, quote.Bid3, quote.Bid4, quote.Bid5, quote.Bid6, quote.Bid7, quote.Bid8, quote.Bid9 };
                        // The maps are emptied on every quote, so levels missing from this quote
                        // do not linger from the last one. The count maps are only cleared here
                        // and are not refilled by this method.
                        AskPriceVolume.Clear();
                        BidPriceVolume.Clear();
                        AskPriceCount.Clear();
                        BidPriceCount.Clear();
                        // Only present levels are keyed by price. If two levels carry the same
                        // price, the later level's volume overwrites the earlier one.
                        if (quote.Ask != long.MinValue) AskPriceVolume[quote.Ask] = quote.AskVolume;
                        if (quote.Ask1 != long.MinValue) AskPriceVolume[quote.Ask1] = quote.AskVolume1;
                        if (quote.Ask2 != long.MinValue) AskPriceVolume[quote.Ask2] = quote.AskVolume2;
                        if (quote.Ask3 != long.MinValue) AskPriceVolume[quote.Ask3] = quote.AskVolume3;
                        if (quote.Ask4 != long.MinValue) AskPriceVolume[quote.Ask4] = quote.AskVolume4;
                        if (quote.Ask5 != long.MinValue) AskPriceVolume[quote.Ask5] = quote.AskVolume5;
                        if (quote.Ask6 != long.MinValue) AskPriceVolume[quote.Ask6] = quote.AskVolume6;
                        if (quote.Ask7 != long.MinValue) AskPriceVolume[quote.Ask7] = quote.AskVolume7;
                        if (quote.Ask8 != long.MinValue) AskPriceVolume[quote.Ask8] = quote.AskVolume8;
                        if (quote.Ask9 != long.MinValue) AskPriceVolume[quote.Ask9] = quote.AskVolume9;
                        if (quote.Bid != long.MinValue) BidPriceVolume[quote.Bid] = quote.BidVolume;
                        if (quote.Bid1 != long.MinValue) BidPriceVolume[quote.Bid1] = quote.BidVolume1;
                        if (quote.Bid2 != long.MinValue) BidPriceVolume[quote.Bid2] = quote.BidVolume2;
                        if (quote.Bid3 != long.MinValue) BidPriceVolume[quote.Bid3] = quote.BidVolume3;
                        if (quote.Bid4 != long.MinValue) BidPriceVolume[quote.Bid4] = quote.BidVolume4;
                        if (quote.Bid5 != long.MinValue) BidPriceVolume[quote.Bid5] = quote.BidVolume5;
                        if (quote.Bid6 != long.MinValue) BidPriceVolume[quote.Bid6] = quote.BidVolume6;
                        if (quote.Bid7 != long.MinValue) BidPriceVolume[quote.Bid7] = quote.BidVolume7;
                        if (quote.Bid8 != long.MinValue) BidPriceVolume[quote.Bid8] = quote.BidVolume8;
                        if (quote.Bid9 != long.MinValue) BidPriceVolume[quote.Bid9] = quote.BidVolume9;
                        // The scale for the volume bars. For example, if the largest bid volume is
                        // 400 and the largest ask volume is 250, the scale is (int)(400 * 1.2) =
                        // 480. If either side of the book is empty, the scale is 0.
                        if (BidPriceVolume.Values.ToList().Count > 0 && AskPriceVolume.Values.ToList().Count > 0)
                            m_MarketMax = (int)(Math.Max(BidPriceVolume.Values.ToList().Max(), AskPriceVolume.Values.ToList().Max()) * max_multiplier);
                        else
                            m_MarketMax = 0;
                        // The session high, low, open and previous close are mirrored into fields
                        // on every quote. They feed the display strings and the limit fallback
                        // below.
                        if (highPrice != quote.HighPrice) {
                            highPrice = quote.HighPrice;
                        }
                        if (lowPrice != quote.LowPrice) {
                            lowPrice = quote.LowPrice;
                        }
                        if (openingPrice != quote.OpeningPrice) {
                            openingPrice = quote.OpeningPrice;
                        }
                        if (yClosedPrice != quote.YClosedPrice) {
                            yClosedPrice = quote.YClosedPrice;
                        }
                        // Unlike the future and option paths, an index takes Ask and Bid straight
                        // from the quote and does not use BestAsk or BestBid.
                        bestAsk = quote.Ask;
                        bestBid = quote.Bid;
                        // For an index the centre is the midpoint of top-of-book Ask and Bid,
                        // using integer division. For example, 105 and 100 give 102. If either
                        // side is long.MinValue there is no centre, and it stays long.MinValue.
                        centerLinePrice = (bestAsk == long.MinValue || bestBid == long.MinValue) ? long.MinValue : (bestAsk + bestBid) / 2;
                        // Both quantities start at 0 on every quote, so the side that did not
                        // trade is reset to 0 in the fields below.
                        int bidQuantity = 0;
                        int askQuantity = 0;
                        // The trade side is recorded only when the cumulative volume grows, so a
                        // repeated quote does not count the same trade twice. Flag 1 puts the
                        // quantity on the bid side and flag 2 on the ask side; any other flag
                        // leaves both at 0. For example, volume going from 1000 to 1005 with flag
                        // 2 and quantity 5 gives askQuantity 5 and bidQuantity 0.
                        if (m_tradeVolume < quote.TradeVolume) {
                            m_tradeVolume = quote.TradeVolume;
                            m_flagOfBuySell = quote.FlagOfBuySell;
                            if (quote.FlagOfBuySell == 1) bidQuantity = quote.TradeQuantity;
                            else if (quote.FlagOfBuySell == 2) askQuantity = quote.TradeQuantity;
                            if (m_bidQuantity != bidQuantity) {
                                m_bidQuantity = bidQuantity;
                            }
                            if (m_askQuantity != askQuantity) {
                                m_askQuantity = askQuantity;
                            }
                            // The latest trade side is also stored per symbol, next to the
                            // per-view fields.
                            dict_symbol_flagOfBuySell[quote.Symbol] = quote.FlagOfBuySell;
                        }
                        // Converts the raw prices to display strings for the symbol with
                        // Util.ConvertToDisplay2.
                        string strPriceTest = Util.ConvertToDisplay2(quote.Symbol, tradingPrice, true);
                        strTradePrice = Util.ConvertToDisplay2(quote.Symbol, tradingPrice, true);
                        strHighPrice = Util.ConvertToDisplay2(quote.Symbol, highPrice, true);
                        strLowPrice = Util.ConvertToDisplay2(quote.Symbol, lowPrice, true);
                        // When the feed gives no lower limit, one is estimated from the tick size.
                        // The step count is a tenth of lowPrice measured in ticks. For example, a
                        // tick size of "0.5" gives a raw tick of 5000000000, and a raw low of
                        // 1000000000000 gives 1000000000000 / 10 / 5000000000 = 20 ticks below the
                        // low.
                        if (quote.LowerLimitPrice != long.MinValue) strLowerLimitPrice = Util.ConvertToDisplay2(quote.Symbol, quote.LowerLimitPrice, true);
                        else {
                            Util.InstrumentInfo ii1 = Util.GetInstrumentInfo(Symbol);
                            decimal decLong1 = 0;
                            // If the tick size does not parse, the previous limit string is kept.
                            // A tick size that converts to 0 makes the division throw, and the
                            // catch at the end logs it.
                            if (decimal.TryParse(ii1.TickSize, out decLong1)) {
                                long lotSize1 = (long)(decLong1 * 10000000000);
                                strLowerLimitPrice = Util.ConvertToDisplay2(quote.Symbol, GetDownPrice(Symbol, lowPrice, (int)(lowPrice / 10 / lotSize1)), true);
                            }
                        }
                        // The upper limit works the same way: a tenth of highPrice measured in
                        // ticks, counted upward from the high.
                        if (quote.UpperLimitPrice != long.MinValue) strUpperLimitPrice = Util.ConvertToDisplay2(quote.Symbol, quote.UpperLimitPrice, true);
                        else {
                            Util.InstrumentInfo ii1 = Util.GetInstrumentInfo(Symbol);
                            decimal decLong1 = 0;
                            if (decimal.TryParse(ii1.TickSize, out decLong1)) {
                                long lotSize1 = (long)(decLong1 * 10000000000);
                                strUpperLimitPrice = Util.ConvertToDisplay2(quote.Symbol, GetUpPrice(Symbol, highPrice, (int)(highPrice / 10 / lotSize1)), true);
                            }
                        }
                        // The ladder centre is set from the trading price only the first time.
                        // After that it moves only through recentring.
                        if (nCenterPrice == long.MinValue)
                            nCenterPrice = tradingPrice;
                        // bSetScoll is cleared whenever a quote is handled, with no other effect
                        // here.
                        if (bSetScoll) {
                            bSetScoll = false;
                        }
                        // On the first quote the ladder is laid out. isFirstSetPrice chooses
                        // between building price rows around the centre together with quantities,
                        // or laying out from the trade price.
                        if (isFirstQuote) {
                            isFirstQuote = false;
                            if (isFirstSetPrice) {
                                UpdateListPriceUnit(nCenterPrice, quote.Symbol);
                                UpdateListQty();
                            } else UpdateListTradePrice();
                        }
                        // With auto-centre on ("1"), a true result from ToMidPrice means the grid
                        // was already rebuilt, so the incremental refresh is skipped. A false
                        // result, including the case where the mid price is still inside the
                        // centre row, falls through to the refresh.
                        if (FlashOrderBox_AutoCenterPrice == "1") {
                            if (!ToMidPrice()) {
                                UpdateBidAskList(quote.Symbol, AskPriceVolume, BidPriceVolume);
                                UpdateGreeks();
                                UpdateListColor();
                                // The grid-level refresh runs only when compression is on.
                                if (compressLevel > 0)
                                    UpdateBidAskGrid();
                            }
                        } else {
                            // With auto-centre off, the ladder keeps its current centre and only
                            // the depth, greeks and colours are refreshed.
                            UpdateBidAskList(quote.Symbol, AskPriceVolume, BidPriceVolume);
                            UpdateGreeks();
                            UpdateListColor();
                            if (compressLevel > 0)
                                UpdateBidAskGrid();
                        }

                        break;
                    // Future path. It is the same as the index path except for where the best
                    // prices come from and for the compressed ladder being rebuilt on every quote.
                    case SymbolType.Future:
                        tradingPrice = quote.TradingPrice;
                        midPrice = quote.MidPrice;
                        simPrice = 0;

                        // The same three-step fallback as for an index: trade price, simulated
                        // price, then previous close.
                        if (tradingPrice == long.MinValue || tradingPrice == 0) {
                            simPrice = quote.SimPrice;
                            tradingPrice = simPrice;
                        }

                        if (tradingPrice == long.MinValue || tradingPrice == 0) {
                            tradingPrice = quote.YClosedPrice;
                        }

                        if (midPrice == long.MinValue || midPrice == 0) midPrice = tradingPrice;

                        // As above, SimVolume is used only when the trading price came from the
                        // simulated fallback.
                        if (tradingPrice == simPrice) {
                            tradeVolume = (int)quote.SimVolume;
                        } else {
                            tradeVolume = (int)quote.TradeVolume;
                        }

                        tradingQuantity = quote.TradeQuantity;
                        // Ten levels per side, in book order, with long.MinValue kept for empty
                        // slots.
                        AskPrice = new long[] { quote.Ask, quote.Ask1, quote.Ask2, quote.Ask3, quote.Ask4, quote.Ask5, quote.Ask6, quote.Ask7, quote.Ask8, quote.Ask9 };
                        BidPrice = new long[] { quote.Bid, quote.Bid1, quote.Bid2, quote.Bid3, quote.Bid4, quote.Bid5, quote.Bid6, quote.Bid7, quote.Bid8, quote.Bid9 };
                        // Clearing the maps before refilling them means only this quote's levels
                        // remain.
                        AskPriceVolume.Clear();
                        BidPriceVolume.Clear();
                        AskPriceCount.Clear();
                        BidPriceCount.Clear();

                        if (quote.Ask != long.MinValue) AskPriceVolume[quote.Ask] = quote.AskVolume;
                        if (quote.Ask1 != long.MinValue) AskPriceVolume[quote.Ask1] = quote.AskVolume1;
                        if (quote.Ask2 != long.MinValue) AskPriceVolume[quote.Ask2] = quote.AskVolume2;
                        if (quote.Ask3 != long.MinValue) AskPriceVolume[quote.Ask3] = quote.AskVolume3;
                        if (quote.Ask4 != long.MinValue) AskPriceVolume[quote.Ask4] = quote.AskVolume4;
                        if (quote.Ask5 != long.MinValue) AskPriceVolume[quote.Ask5] = quote.AskVolume5;
                        if (quote.Ask6 != long.MinValue) AskPriceVolume[quote.Ask6] = quote.AskVolume6;
                        if (quote.Ask7 != long.MinValue) AskPriceVolume[quote.Ask7] = quote.AskVolume7;
                        if (quote.Ask8 != long.MinValue) AskPriceVolume[quote.Ask8] = quote.AskVolume8;
                        if (quote.Ask9 != long.MinValue) AskPriceVolume[quote.Ask9] = quote.AskVolume9;
                        if (quote.Bid != long.MinValue) BidPriceVolume[quote.Bid] = quote.BidVolume;
                        if (quote.Bid1 != long.MinValue) BidPriceVolume[quote.Bid1] = quote.BidVolume1;
                        if (quote.Bid2 != long.MinValue) BidPriceVolume[quote.Bid2] = quote.BidVolume2;
                        if (quote.Bid3 != long.MinValue) BidPriceVolume[quote.Bid3] = quote.BidVolume3;
                        if (quote.Bid4 != long.MinValue) BidPriceVolume[quote.Bid4] = quote.BidVolume4;
                        if (quote.Bid5 != long.MinValue) BidPriceVolume[quote.Bid5] = quote.BidVolume5;
                        if (quote.Bid6 != long.MinValue) BidPriceVolume[quote.Bid6] = quote.BidVolume6;
                        if (quote.Bid7 != long.MinValue) BidPriceVolume[quote.Bid7] = quote.BidVolume7;
                        if (quote.Bid8 != long.MinValue) BidPriceVolume[quote.Bid8] = quote.BidVolume8;
                        if (quote.Bid9 != long.MinValue) BidPriceVolume[quote.Bid9] = quote.BidVolume9;
                        // The same volume scale as the index path: the larger side maximum times
                        // 1.2, or 0 when a side is empty.
                        if (BidPriceVolume.Values.ToList().Count > 0 && AskPriceVolume.Values.ToList().Count > 0)
                            m_MarketMax = (int)(Math.Max(BidPriceVolume.Values.ToList().Max(), AskPriceVolume.Values.ToList().Max()) * max_multiplier);
                        else
                            m_MarketMax = 0;
                        if (highPrice != quote.HighPrice) {
                            highPrice = quote.HighPrice;
                        }
                        if (lowPrice != quote.LowPrice) {
                            lowPrice = quote.LowPrice;
                        }
                        if (openingPrice != quote.OpeningPrice) {
                            openingPrice = quote.OpeningPrice;
                        }
                        if (yClosedPrice != quote.YClosedPrice) {
                            yClosedPrice = quote.YClosedPrice;
                        }

                        // The feed's BestBid and BestAsk are preferred. Each one falls back to the
                        // top-of-book level on its own side when it is long.MinValue.
                        bestBid = quote.BestBid;
                        bestAsk = quote.BestAsk;
                        if (bestBid == long.MinValue) bestBid = quote.Bid;
                        if (bestAsk == long.MinValue) bestAsk = quote.Ask;
                        // For example, a best ask of 105 and a best bid of 100 give a centre of
                        // 102 through integer division.
                        centerLinePrice = (bestAsk == long.MinValue || bestBid == long.MinValue) ? long.MinValue : (bestAsk + bestBid) / 2;
                        // These locals were declared in the index section. Switch sections share
                        // one scope in C#, so here they are only reassigned.
                        bidQuantity = 0;
                        askQuantity = 0;
                        // The same rule as the index path: only growing cumulative volume updates
                        // the trade side and the per-symbol flag.
                        if (m_tradeVolume < quote.TradeVolume) {
                            m_tradeVolume = quote.TradeVolume;
                            m_flagOfBuySell = quote.FlagOfBuySell;

                            if (quote.FlagOfBuySell == 1) bidQuantity = quote.TradeQuantity;
                            else if (quote.FlagOfBuySell == 2) askQuantity = quote.TradeQuantity;
                            
                            if (m_bidQuantity != bidQuantity) {
                                m_bidQuantity = bidQuantity;
                            }
                            if (m_askQuantity != askQuantity) {
                                m_askQuantity = askQuantity;
                            }
                            dict_symbol_flagOfBuySell[quote.Symbol] = quote.FlagOfBuySell;
                        }

                        var dateTimeNow = DateTime.Now;
                        strPriceTest = Util.ConvertToDisplay2(quote.Symbol, tradingPrice, true);
                        strTradePrice = Util.ConvertToDisplay2(quote.Symbol, tradingPrice, true);
                        strHighPrice = Util.ConvertToDisplay2(quote.Symbol, highPrice, true);
                        strLowPrice = Util.ConvertToDisplay2(quote.Symbol, lowPrice, true);
                        // The instrument info is looked up once, for both limit fallbacks below.
                        var InstrumentInfo = Util.GetInstrumentInfo(Symbol);
                        // Missing limits are estimated as a tenth of the low or high price counted
                        // in ticks, as in the index path.
                        if (quote.LowerLimitPrice != long.MinValue) strLowerLimitPrice = Util.ConvertToDisplay2(quote.Symbol, quote.LowerLimitPrice, true);
                        else {
                            decimal decLong1 = 0;
                            if (decimal.TryParse(InstrumentInfo.TickSize, out decLong1)) {
                                long lotSize1 = (long)(decLong1 * 10000000000);
                                strLowerLimitPrice = Util.ConvertToDisplay2(quote.Symbol, GetDownPrice(Symbol, lowPrice, (int)(lowPrice / 10 / lotSize1)), true);
                            }
                        }
                        if (quote.UpperLimitPrice != long.MinValue) strUpperLimitPrice = Util.ConvertToDisplay2(quote.Symbol, quote.UpperLimitPrice, true);
                        else {
                            decimal decLong1 = 0;
                            if (decimal.TryParse(InstrumentInfo.TickSize, out decLong1)) {
                                long lotSize1 = (long)(decLong1 * 10000000000);
                                strUpperLimitPrice = Util.ConvertToDisplay2(quote.Symbol, GetUpPrice(Symbol, highPrice, (int)(highPrice / 10 / lotSize1)), true);
                            }
                        }
                        // The centre is first taken from the trading price, and later changes only
                        // through recentring.
                        if (nCenterPrice == long.MinValue)
                            nCenterPrice = tradingPrice;
                        if (bSetScoll) {
                            bSetScoll = false;
                        }
                        // With compression on, the price rows are rebuilt around the centre on
                        // every quote, and isFirstQuote is left as it is. Without compression, the
                        // layout happens once, on the first quote.
                        if (compressLevel > 0) {
                            UpdateListPriceUnit(nCenterPrice, quote.Symbol);
                        } else
                        if (isFirstQuote) {
                            isFirstQuote = false;
                            if (isFirstSetPrice) {
                                UpdateListPriceUnit(nCenterPrice, quote.Symbol);
                                UpdateListQty();
                            } else UpdateListTradePrice();
                        }

                        // Auto-centre follows the same rule as the index path: if ToMidPrice
                        // redraws, the refresh below is skipped.
                        if (FlashOrderBox_AutoCenterPrice == "1") {

                            if (!ToMidPrice()) {
                                UpdateBidAskList(quote.Symbol, AskPriceVolume, BidPriceVolume);
                                UpdateGreeks();
                                UpdateListColor();
                                if (compressLevel > 0)
                                    UpdateBidAskGrid();
                            }
                        } else {
                            UpdateBidAskList(quote.Symbol, AskPriceVolume, BidPriceVolume);
                            UpdateGreeks();
                            UpdateListColor();
                            if (compressLevel > 0)
                                UpdateBidAskGrid();
                        }
                        break;

                    // Option path. It adds a step for compression level 2 or more, which pulls the
                    // centre down toward the book before the rows are rebuilt.
                    case SymbolType.Option:

                        tradingPrice = quote.TradingPrice;

                        midPrice = quote.MidPrice;
                        simPrice = 0;

                        // The same fallback chain as the other paths: trade price, simulated
                        // price, then previous close.
                        if (tradingPrice == long.MinValue || tradingPrice == 0) {
                            simPrice = quote.SimPrice;
                            tradingPrice = simPrice;
                        }

                        if (tradingPrice == long.MinValue || tradingPrice == 0) {
                            tradingPrice = quote.YClosedPrice;
                        }

                        if (midPrice == long.MinValue || midPrice == 0) midPrice = tradingPrice;


                        // SimVolume is chosen only when the price came from the simulation.
                        if (tradingPrice == simPrice) {
                            tradeVolume = (int)quote.SimVolume;
                        } else {
                            tradeVolume = (int)quote.TradeVolume;
                        }

                        tradingQuantity = quote.TradeQuantity;
                        // The top levels at index 0 are read by the compression step below.
                        AskPrice = new long[] { quote.Ask, quote.Ask1, quote.Ask2, quote.Ask3, quote.Ask4, quote.Ask5, quote.Ask6, quote.Ask7, quote.Ask8, quote.Ask9 };
                        BidPrice = new long[] { quote.Bid, quote.Bid1, quote.Bid2, quote.Bid3, quote.Bid4, quote.Bid5, quote.Bid6, quote.Bid7, quote.Bid8, quote.Bid9 };

                        // The depth maps are rebuilt from this quote alone.
                        AskPriceVolume.Clear();
                        BidPriceVolume.Clear();
                        AskPriceCount.Clear();
                        BidPriceCount.Clear();

                        if (quote.Ask != long.MinValue) AskPriceVolume[quote.Ask] = quote.AskVolume;
                        if (quote.Ask1 != long.MinValue) AskPriceVolume[quote.Ask1] = quote.AskVolume1;
                        if (quote.Ask2 != long.MinValue) AskPriceVolume[quote.Ask2] = quote.AskVolume2;
                        if (quote.Ask3 != long.MinValue) AskPriceVolume[quote.Ask3] = quote.AskVolume3;
                        if (quote.Ask4 != long.MinValue) AskPriceVolume[quote.Ask4] = quote.AskVolume4;
                        if (quote.Ask5 != long.MinValue) AskPriceVolume[quote.Ask5] = quote.AskVolume5;
                        if (quote.Ask6 != long.MinValue) AskPriceVolume[quote.Ask6] = quote.AskVolume6;
                        if (quote.Ask7 != long.MinValue) AskPriceVolume[quote.Ask7] = quote.AskVolume7;
                        if (quote.Ask8 != long.MinValue) AskPriceVolume[quote.Ask8] = quote.AskVolume8;
                        if (quote.Ask9 != long.MinValue) AskPriceVolume[quote.Ask9] = quote.AskVolume9;
                        if (quote.Bid != long.MinValue) BidPriceVolume[quote.Bid] = quote.BidVolume;
                        if (quote.Bid1 != long.MinValue) BidPriceVolume[quote.Bid1] = quote.BidVolume1;
                        if (quote.Bid2 != long.MinValue) BidPriceVolume[quote.Bid2] = quote.BidVolume2;
                        if (quote.Bid3 != long.MinValue) BidPriceVolume[quote.Bid3] = quote.BidVolume3;
                        if (quote.Bid4 != long.MinValue) BidPriceVolume[quote.Bid4] = quote.BidVolume4;
                        if (quote.Bid5 != long.MinValue) BidPriceVolume[quote.Bid5] = quote.BidVolume5;
                        if (quote.Bid6 != long.MinValue) BidPriceVolume[quote.Bid6] = quote.BidVolume6;
                        if (quote.Bid7 != long.MinValue) BidPriceVolume[quote.Bid7] = quote.BidVolume7;
                        if (quote.Bid8 != long.MinValue) BidPriceVolume[quote.Bid8] = quote.BidVolume8;
                        if (quote.Bid9 != long.MinValue) BidPriceVolume[quote.Bid9] = quote.BidVolume9;
                        // The bar scale is the larger side maximum times 1.2, or 0 if either side
                        // is empty.
                        if (BidPriceVolume.Values.ToList().Count > 0 && AskPriceVolume.Values.ToList().Count > 0)
                            m_MarketMax = (int)(Math.Max(BidPriceVolume.Values.ToList().Max(), AskPriceVolume.Values.ToList().Max()) * max_multiplier);
                        else
                            m_MarketMax = 0;
                        if (highPrice != quote.HighPrice) {
                            highPrice = quote.HighPrice;
                        }
                        if (lowPrice != quote.LowPrice) {
                            lowPrice = quote.LowPrice;
                        }
                        if (openingPrice != quote.OpeningPrice) {
                            openingPrice = quote.OpeningPrice;
                        }
                        if (yClosedPrice != quote.YClosedPrice) {
                            yClosedPrice = quote.YClosedPrice;
                        }
                        // BestBid and BestAsk are preferred, each with a fallback to the top level
                        // of the book.
                        bestBid = quote.BestBid;
                        bestAsk = quote.BestAsk;
                        if (bestBid == long.MinValue) bestBid = quote.Bid;
                        if (bestAsk == long.MinValue) bestAsk = quote.Ask;
                        centerLinePrice = (bestAsk == long.MinValue || bestBid == long.MinValue) ? long.MinValue : (bestAsk + bestBid) / 2;
                        bidQuantity = 0;
                        askQuantity = 0;
                        // The trade side is updated only when cumulative volume grows.
                        if (m_tradeVolume < quote.TradeVolume) {
                            m_tradeVolume = quote.TradeVolume;
                            m_flagOfBuySell = quote.FlagOfBuySell;

                            if (quote.FlagOfBuySell == 1) bidQuantity = quote.TradeQuantity;
                            else if (quote.FlagOfBuySell == 2) askQuantity = quote.TradeQuantity;
                            if (m_bidQuantity != bidQuantity) {
                                m_bidQuantity = bidQuantity;
                            }
                            if (m_askQuantity != askQuantity) {
                                m_askQuantity = askQuantity;
                            }
                            dict_symbol_flagOfBuySell[quote.Symbol] = quote.FlagOfBuySell;
                        }
                        dateTimeNow = DateTime.Now;
                        strPriceTest = Util.ConvertToDisplay2(quote.Symbol, tradingPrice, true);
                        strTradePrice = Util.ConvertToDisplay2(quote.Symbol, tradingPrice, true);
                        strHighPrice = Util.ConvertToDisplay2(quote.Symbol, highPrice, true);
                        strLowPrice = Util.ConvertToDisplay2(quote.Symbol, lowPrice, true);
                        string strBidPrice = Util.ConvertToDisplay2(quote.Symbol, quote.Bid, true);
                        string strAskPrice = Util.ConvertToDisplay2(quote.Symbol, quote.Ask, true);
                        string strTradingPricePrice = Util.ConvertToDisplay2(quote.Symbol, quote.TradingPrice, true);
                        // Missing limits are estimated from the tick size, as in the other paths.
                        if (quote.LowerLimitPrice != long.MinValue) strLowerLimitPrice = Util.ConvertToDisplay2(quote.Symbol, quote.LowerLimitPrice, true);
                        else {
                            Util.InstrumentInfo ii1 = Util.GetInstrumentInfo(Symbol);
                            decimal decLong1 = 0;
                            if (decimal.TryParse(ii1.TickSize, out decLong1)) {
                                long lotSize1 = (long)(decLong1 * 10000000000);
                                strLowerLimitPrice = Util.ConvertToDisplay2(quote.Symbol, GetDownPrice(Symbol, lowPrice, (int)(lowPrice / 10 / lotSize1)), true);
                            }
                        }
                        if (quote.UpperLimitPrice != long.MinValue) strUpperLimitPrice = Util.ConvertToDisplay2(quote.Symbol, quote.UpperLimitPrice, true);
                        else {
                            Util.InstrumentInfo ii1 = Util.GetInstrumentInfo(Symbol);
                            decimal decLong1 = 0;
                            if (decimal.TryParse(ii1.TickSize, out decLong1)) {
                                long lotSize1 = (long)(decLong1 * 10000000000);
                                strUpperLimitPrice = Util.ConvertToDisplay2(quote.Symbol, GetUpPrice(Symbol, highPrice, (int)(highPrice / 10 / lotSize1)), true);
                            }
                        }
                        // The centre is first seeded from the trading price.
                        if (nCenterPrice == long.MinValue)
                            nCenterPrice = tradingPrice;
                        if (bSetScoll) {
                            bSetScoll = false;
                        }
                        // With compression, the rows are rebuilt on every quote. Below compression
                        // level 2 the centre is not moved here.
                        if (compressLevel > 0) {
                            if (compressLevel >= 2) {
                                // A long.MinValue top level is negative, so this check skips the
                                // step when either side of the book is empty.
                                if (AskPrice[0] > 0 && BidPrice[0] > 0) {
                                    // While the centre lies strictly inside the spread and differs
                                    // from the trade price, it moves down one tick. For example,
                                    // with a tick of 1, a bid of 100, an ask of 103, a centre of
                                    // 102 and a trade of 99, the centre goes 102, 101, 100 and
                                    // stops at the bid.
                                    while (AskPrice[0] > nCenterPrice
                                        && BidPrice[0] < nCenterPrice
                                        && nCenterPrice != tradingPrice) {
                                        nCenterPrice = GetDownPrice(symbol, nCenterPrice, 1);
                                    }
                                }
                            }
                            // The rows are then rebuilt around the centre, which may have moved.
                            UpdateListPriceUnit(nCenterPrice, quote.Symbol);
                        } else if (isFirstQuote) {
                            isFirstQuote = false;
                            if (isFirstSetPrice) {
                                UpdateListPriceUnit(nCenterPrice, quote.Symbol);
                                UpdateListQty();
                            } else UpdateListTradePrice();
                        }

                        // Auto-centre after the compression step: a true result from ToMidPrice
                        // replaces the refresh.
                        if (FlashOrderBox_AutoCenterPrice == "1") {
                            if (!ToMidPrice()) {
                                UpdateBidAskList(quote.Symbol, AskPriceVolume, BidPriceVolume);
                                UpdateGreeks();
                                UpdateListColor();
                                if (compressLevel > 0)
                                    UpdateBidAskGrid();
                            }
                        } else {
                            UpdateBidAskList(quote.Symbol, AskPriceVolume, BidPriceVolume);
                            UpdateGreeks();
                            UpdateListColor();
                            if (compressLevel > 0)
                                UpdateBidAskGrid();
                        }
                        break;
                    // Other symbol types are only written to debug output, and the ladder and its
                    // fields are left unchanged.
                    default:
                        Debug.WriteLine("[UserControl1 OnCommandMsg]: QuoteData:" + quote.ToString());
                        break;
                }
            } catch (Exception ex) {
                #region Log support

                // The exception is logged and not rethrown, so the quote stream keeps flowing.
                // Fields set before the failure keep their new values.
                commonLogs.Error(this, ex);
                #endregion
            }
        }
    }
}
