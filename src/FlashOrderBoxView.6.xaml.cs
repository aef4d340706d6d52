/*
 * Part of a WPF flash order box widget that keeps its order and position display in step with
 * trading callbacks. GetOrderTypeMatrix asks AccountAPI which time-in-force values each order type
 * allows and hides the disallowed entries in the time-in-force combo box. Execution reports are
 * filtered by account and symbol, collected in reportHelper, and then painted onto the quote grid
 * rows by UpdateBidAskGrid. After that, UpdateCancelButton refreshes the cancel buttons. Reports
 * that arrive before the symbol and trading account are known wait in list_all_report until
 * ReLoadReport replays them. Position callbacks update the account grid rows and the
 * SelectedAccount fields.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FlashOrderBox.DataModels;
using FlashOrderBox.ViewModels;
using I4Framework;
using Newtonsoft.Json;
using Predefine.Utilities;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Domains.Services.Order;
using TCoreAPI;


namespace FlashOrderBox.Views
{
    /// <summary>
    /// FlashOrderBoxView.xaml 的互動邏輯
    /// </summary>
    public partial class FlashOrderBoxView : SimpleSymbolWidget
    {
        /// <summary>
        /// The selected account's position and margin, the one row of the position grid.
        /// </summary>
        public AccountDataViewModel SelectedAccount = null;
        
        
        
        /// <summary>
        /// Fills two maps from order type to allowed time-in-force codes, one plain and one
        /// synthetic, using AccountAPI.GetTimeInForce for the current Symbol. It then queues a UI
        /// update that shows only the time-in-force items the LIMIT entry allows. Exceptions from
        /// the queries or the parsing are logged, not rethrown, so the method returns normally even
        /// when the maps are only partly filled.
        /// </summary>
        public void GetOrderTypeMatrix(string account, string brokerid)
        {
            try
            {
                // The return comes before the maps are cleared, so a null TradeAPI leaves the
                // previous matrix in place.
                if (TradeAPI == null)
                    return;
                dict_orderTypeMatrix.Clear();
                
                // The reply is upper-cased and then read as semicolon-separated "TYPE:code,code"
                // pairs. For example, "limit:rod,ioc;market:ioc" becomes LIMIT mapped to [ROD,
                // IOC] and MARKET mapped to [IOC].
                string result = AccountAPI.GetTimeInForce(brokerid, account, Symbol, 0).ToUpper();
                commonLogs.Debug(this,
                                 $"[GetOrderTypeMatrix] GetOrderTypeMatrix brokerid={brokerid} account={account} symbol={Symbol} result={result}");
                
                string[] orderTypeResult = result.Split(';');
                foreach (string item in orderTypeResult)
                {
                    // A trailing or doubled semicolon produces empty pieces, and these are skipped
                    // rather than parsed.
                    if(item=="")
                        continue;
                    // A piece with no colon throws on orderType[1], which the outer catch logs;
                    // the maps then keep only the pairs parsed before it. If an order type appears
                    // twice, the later list replaces the earlier one.
                    string[] orderType = item.Split(':');
                    var values = orderType[1].Split(',').ToList();
                    dict_orderTypeMatrix[orderType[0]] = values;
                }
                
                //for synthetic
                dict_orderTypeMatrix_synthetic.Clear();
                // This second query differs only in its last argument, 1, and its reply is parsed
                // the same way into dict_orderTypeMatrix_synthetic.
                string result_synthetic = AccountAPI.GetTimeInForce(brokerid, account, Symbol, 1).ToUpper();
                commonLogs.Debug(this,
                    $"[GetOrderTypeMatrix] GetOrderTypeMatrix synthetic=1 brokerid={brokerid} account={account} symbol={Symbol} result={result_synthetic}");
                
                string[] orderTypeResult_synthetic = result_synthetic.Split(';');
                foreach (string item in orderTypeResult_synthetic)
                {
                    if(item=="")
                        continue;
                    string[] orderType = item.Split(':');
                    var values = orderType[1].Split(',').ToList();
                    dict_orderTypeMatrix_synthetic[orderType[0]] = values;
                }
                // The combo box is touched only inside this dispatcher callback. It runs at
                // ContextIdle priority after this method has returned, and it reads only the plain
                // map's LIMIT list.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(()=>
                {
                    try
                    {
                        // The current selection's tag is saved before SelectedIndex is reset
                        // below, so the user's choice can be restored if it is still allowed.
                        string tag = "";
                        ComboBoxItem item_select = combobox_TimeInForce.SelectedItem as ComboBoxItem;
                        if (item_select != null)
                        {
                            tag = item_select.Tag.ToString();
                        }
                        // With no LIMIT entry, the item visibilities and the selection are all
                        // left as they were.
                        if (dict_orderTypeMatrix.ContainsKey("LIMIT"))
                        {
                            var list = dict_orderTypeMatrix["LIMIT"];
                            foreach (ComboBoxItem item in combobox_TimeInForce.Items)
                            {
                                // Items tagged AutoSlicedROD or IcebergROD keep whatever
                                // visibility they already had, whatever the LIMIT list holds.
                                if (item.Tag.ToString() == "AutoSlicedROD" ||
                                    item.Tag.ToString() == "IcebergROD")
                                    continue;
                                // The item at index 0 is never hidden, shown or selected here.
                                if (combobox_TimeInForce.Items.IndexOf(item) == 0)
                                    continue;
                                // The list holds upper-cased codes and Contains compares them
                                // exactly, so an item is shown only when its tag matches in upper
                                // case.
                                if (list.Contains(item.Tag.ToString()))
                                {
                                    item.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                            }
                            // The selection falls back to index 1 first. The loop below then moves
                            // it back to the saved item if that item is still visible.
                            combobox_TimeInForce.SelectedIndex = 1;
                            if (tag != "")
                            {
                                foreach (ComboBoxItem item in combobox_TimeInForce.Items)
                                {
                                    // Example: if IOC was selected and the LIMIT list is [ROD,
                                    // IOC], IOC stays visible and is reselected. If the list is
                                    // [ROD], IOC is now collapsed and index 1 stays selected.
                                    if (tag == item.Tag.ToString() && combobox_TimeInForce.Items.IndexOf(item) > 0)
                                    {
                                        if (item.Visibility == Visibility.Visible)
                                        {
                                            combobox_TimeInForce.SelectedItem = item;
                                        }
                                        else
                                        {
                                            combobox_TimeInForce.SelectedIndex = 1;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        commonLogs.Error(this, e);
                    }
                }));
                
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }

        /// <summary>
        /// 回報回來先放著, 等到進入條件(Tick報價有收進來, m_tradingAccount不為null),
        /// 才使用回報
        /// 避免快速關閉重啟FOB, 會出現Index錯誤
        /// </summary>
        private bool isNotReady => (symbolInfo == null || m_tradingAccount == null);
        
        /// <summary>
        /// Live execution report handler. When the widget is not ready, the report is buffered for
        /// ReLoadReport. Otherwise it is dropped unless it matches the trading account (or one of
        /// its sub-accounts) and the symbol. A matching report is added to reportHelper, and then
        /// the grid and cancel buttons are redrawn.
        /// </summary>
        private void TradeAPI_OnExecutionReport(ExecutionReport report, string strReportID, bool isLast)
        {
            if(isNotReady)
            {
                // The buffer is locked because ReLoadReport reads and clears it under the same
                // lock, possibly from another callback.
                lock (list_all_report)
                {
                    // Only reports that still have leaving quantity are buffered, or the fill or
                    // cancel of a buffered order, so that the replay drops that order again.
                    if(report.LeavesQty > 0 || list_all_report.Exists(r => r.ReportID == report.ReportID))
                        list_all_report.Add(report);
                }
                return;
            }
            
            // For a parent group, only the sub-accounts' broker-account keys are accepted. A
            // report on the parent's own key is dropped here, whereas ReLoadReport does include
            // the parent's key.
            if (m_tradingAccount.AccountGroupType == AccountGroupType.ParentGroup)
            {
                List<string> accounts = new List<string>();
                foreach (var item in m_tradingAccount.SubAccounts)
                {
                    accounts.Add(item.BrokerId + "-" + item.AccountId);
                }
                if (!accounts.Contains(report.BrokerID + "-" + report.Account))
                {
                    return;
                }
            }
            else
            {
                if (report.Account != m_tradingAccount.AccountId || report.BrokerID != m_tradingAccount.BrokerId)
                {
                    return;
                }
            }
            
            // A report is accepted under either Symbol itself or the symbol returned by
            // ConvertFromHOT.
            string hotSymbol = ConvertFromHOT(Symbol);
            if (report.Symbol != Symbol && report.Symbol != hotSymbol)
            {
                return;
            }
            // The grid and the cancel buttons both read reportHelper, so the report has to be
            // added before either one is redrawn.
            HandlerReport(report);
            UpdateBidAskGrid();
            UpdateCancelButton();
        }
       
        /// <summary>
        /// When report state is reset, everything is rebuilt through ReLoadReport, which replays
        /// any buffered reports.
        /// </summary>
        private void TradeAPI_OnReportReset()
        {
            ReLoadReport();
        }

        /// <summary>
        /// Rebuilds order state from scratch and redraws the grid and buttons. The maps are
        /// cleared before the readiness check, so while not ready they are redrawn empty.
        /// </summary>
        private void ReLoadReport()
        {
            reportMap.Clear();
            reportHelper.Clear();
            
            if(isNotReady)
            {
                UpdateBidAskGrid();
                UpdateCancelButton();
                return;
            }
            
            // The accepted keys here are the trading account's own broker-account key plus, for a
            // parent group, each sub-account's key.
            if (m_tradingAccount != null)
            {
                List<string> list = new List<string>();
                list.Add(m_tradingAccount.BrokerId + "-" + m_tradingAccount.AccountId);
                if (m_tradingAccount.AccountGroupType == AccountGroupType.ParentGroup)
                {
                    foreach (var item in m_tradingAccount.SubAccounts)
                    {
                        list.Add(item.BrokerId + "-" + item.AccountId);
                    }
                }
                lock (list_all_report)
                {
                    // Buffered reports are replayed in the order they arrived, which lets a later
                    // fill or cancel override an earlier open report for the same order. The
                    // buffer is then emptied. This is the only place in this file that clears it.
                    if (list_all_report.Count > 0)
                    {
                        foreach (var report in list_all_report)
                        {
                            if(list.Contains(report.BrokerID + "-" + report.Account))
                                HandlerReport(report);
                        }
                        list_all_report.Clear();
                    }
                }
            }
            UpdateBidAskGrid();
            UpdateCancelButton();
        }
        
        /// <summary>
        /// Replays a set of active reports from a query result. Only reports with leaving quantity,
        /// for the trading account (or its sub-accounts) and the current symbol, go into
        /// reportHelper. The grid and buttons are redrawn once at the end. Unlike the live path,
        /// the set is not locked.
        /// </summary>
        private void Temp_QueryActiveReports(HashSet<ExecutionReport> hashSet)
        {
            if(isNotReady)
            {
                return;
            }

            if (m_tradingAccount == null)
                return;
            
            foreach (var report in hashSet)
            {
                // Reports with no leaving quantity are skipped, so finished orders from the query
                // never enter reportHelper.
                if (report.LeavesQty <= 0)
                    continue;
                commonLogs.Debug(this,
                                 $"[Temp_QueryActiveReports] BrokerID={report.BrokerID} Account={report.Account} Symbol={report.Symbol} ReportID={report.ReportID} OrderID={report.OrderID} OrderQty={report.OrderQty.ToString()} LeavesQty={report.LeavesQty} ExecType={report.ExecType.ToString()}");
                // The list of accepted account keys is rebuilt for every report. A parent group's
                // list holds only its sub-accounts, not the parent.
                List<string> list = new List<string>();
                if (m_tradingAccount.AccountGroupType == AccountGroupType.ParentGroup)
                {
                    foreach (var item in m_tradingAccount.SubAccounts)
                    {
                        list.Add(item.BrokerId + "-" + item.AccountId);
                    }
                }
                else
                    list.Add(m_tradingAccount.BrokerId + "-" + m_tradingAccount.AccountId);
                
                if(!list.Contains(report.BrokerID + "-" + report.Account))
                    continue;
                string hotSymbol = ConvertFromHOT(Symbol);
                if (report.Symbol == Symbol || report.Symbol == hotSymbol)
                {
                    HandlerReport(report);
                }
            }
            // The redraw runs even when the set held no matching reports.
            UpdateBidAskGrid();
            UpdateCancelButton();
        }

        /// <summary>
        /// Handles one queried execution report. It applies the same account and symbol filters as
        /// the live handler, but it has no buffering: a report that arrives before the widget is
        /// ready is dropped.
        /// </summary>
        private void TradeAPI_OnQueryExecutionReport(ExecutionReport report, string txId, bool isLast)
        {
            if(isNotReady)
            {
                return;
            }
            if (m_tradingAccount == null)
                return;
            List<string> list = new List<string>();
            if (m_tradingAccount.AccountGroupType == AccountGroupType.ParentGroup)
            {
                foreach (var item in m_tradingAccount.SubAccounts)
                {
                    list.Add(item.BrokerId + "-" + item.AccountId);
                }
            }
            else
                list.Add(m_tradingAccount.BrokerId + "-" + m_tradingAccount.AccountId);
            if(!list.Contains(report.BrokerID + "-" + report.Account))
                return;
            string hotSymbol = ConvertFromHOT(Symbol);
            if (report.Symbol != Symbol && report.Symbol != hotSymbol)
                return;
            // Only reports with leaving quantity are added, and each accepted report redraws the
            // grid and buttons right away, not once per batch.
            if (report.LeavesQty > 0)
            {
                HandlerReport(report);
                UpdateBidAskGrid();
                UpdateCancelButton();
                // tempReportList is emptied after every accepted report, not just at the end of
                // the query.
                tempReportList.Clear();
            }
        }

        /// <summary>
        /// Sets the enable state and label of the cancel-sell, cancel-buy and cancel-all buttons
        /// from the quantities reportHelper holds. Each label is the resource text, followed by a
        /// space and the quantity when that quantity is positive.
        /// </summary>
        private void UpdateCancelButton()
        {
            try
            {
                // When there are no reports at all, all three buttons are disabled and show their
                // plain labels, without running UpdateQty.
                if (reportHelper.Count == 0)
                {
                    viewModel.CancelSellEnable = false;
                    viewModel.CancelSellText = Func.GetResource("FastOrderBox.k004", null).ToString(); //賣
                    
                    viewModel.CancelBuyEnable = false;
                    viewModel.CancelBuyText = Func.GetResource("FastOrderBox.k001", null).ToString(); //買
                    
                    viewModel.CancelAllEnable = false;
                    viewModel.CancelAllText = Func.GetResource("FastOrderBox.k002", null).ToString(); //全撤

                    return;
                }
                
                // UpdateQty runs first, so that BidQty and AskQty reflect the reports added since
                // the last call.
                reportHelper.UpdateQty();
                int buyQty = reportHelper.BidQty;
                int sellQty = reportHelper.AskQty;

                if (sellQty > 0)
                {
                    viewModel.CancelSellEnable = true;
                    viewModel.CancelSellText = Func.GetResource("FastOrderBox.k004", null).ToString() + " " + sellQty.ToString();
                }
                else
                {
                    viewModel.CancelSellEnable = false;
                    viewModel.CancelSellText = Func.GetResource("FastOrderBox.k004", null).ToString();
                }
                if (buyQty > 0)
                {
                    viewModel.CancelBuyEnable = true;
                    viewModel.CancelBuyText = Func.GetResource("FastOrderBox.k001", null).ToString() + " " + buyQty.ToString();
                }
                else
                {
                    viewModel.CancelBuyEnable = false;
                    viewModel.CancelBuyText = Func.GetResource("FastOrderBox.k001", null).ToString();
                }
                // Example: with buyQty 3 and sellQty 2, cancel-buy shows its label plus " 3",
                // cancel-sell shows its label plus " 2", and cancel-all shows its label plus " 5".
                if (buyQty > 0 || sellQty > 0)
                {
                    viewModel.CancelAllEnable = true;
                    viewModel.CancelAllText = Func.GetResource("FastOrderBox.k002", null).ToString() + " " + (buyQty+sellQty).ToString();
                }
                else
                {
                    viewModel.CancelAllEnable = false;
                    viewModel.CancelAllText = Func.GetResource("FastOrderBox.k002", null).ToString(); //全撤
                }
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }
        }
        
        /// <summary>
        /// Writes order quantities, column widths, cursors and background colour codes into each
        /// row of QuoteDataGridItemsSource. When compressLevel is 0 and nMergeTick is 1, each row
        /// counts only orders at exactly its own price. Otherwise each row gathers the orders whose
        /// prices fall between it and its neighbouring rows. OCO quantities come from dict_oco_buy
        /// and dict_oco_sell, looked up under the selected account's key.
        /// </summary>
        private void UpdateBidAskGrid()
        {
            try
            {
                // The OCO maps are keyed as "Account,BrokerID,Symbol". With no selected account,
                // the key stays empty.
                string account_key = "";
                if (SelectedAccount != null)
                    account_key = SelectedAccount.Account + "," + SelectedAccount.BrokerID + "," + Symbol;
                // The merge maps are emptied on every call but are refilled only by the merged
                // branch below, so after an exact-price redraw they stay empty.
                dict_bid_merge_price.Clear();
                dict_ask_merge_price.Clear();
                
                // Exact-price mode: each row looks up quantities at its own price only.
                if (compressLevel == 0 && nMergeTick==1)
                {
                    for (int i = 0; i < this.QuoteDataGridItemsSource.Count; i++)
                    {
                        QuoteDataViewModel bidaskVM = this.QuoteDataGridItemsSource[i];
                        decimal price = bidaskVM.Price.ToDecimal();
                        // Rows with a non-positive price are skipped entirely, so whatever they
                        // showed before stays unchanged in this mode.
                        if (price <= 0)
                            continue;

                        long price_long = bidaskVM.PriceLong;

                        // Four reportHelper lookups at the row's exact price, for the bid and ask
                        // sides with the L and S getters.
                        int bidPrice_orderQty_L = reportHelper.GetBidQtyL(price);
                        int askPrice_orderQty_L = reportHelper.GetAskQtyL(price);
                        int bidPrice_orderQty_S = reportHelper.GetBidQtyS(price);
                        int askPrice_orderQty_S = reportHelper.GetAskQtyS(price);

                        int bidPrice_orderQty_OCO = 0;
                        int askPrice_orderQty_OCO = 0;
                        Dictionary<decimal, int> dict_price_qty;
                        // The OCO quantity counts only when the selected account has an OCO entry
                        // at exactly this price. Otherwise it stays 0.
                        if (dict_oco_buy.TryGetValue(account_key, out dict_price_qty))
                        {
                            if (dict_price_qty.ContainsKey(price))
                                bidPrice_orderQty_OCO = dict_price_qty[price];
                        }

                        if (dict_oco_sell.TryGetValue(account_key, out dict_price_qty))
                        {
                            if (dict_price_qty.ContainsKey(price))
                                askPrice_orderQty_OCO = dict_price_qty[price];
                        }

                        // In this mode, OCO quantities are part of the totals, so a row with only
                        // OCO orders still shows a number and widens its column.
                        int for_buy = bidPrice_orderQty_S + bidPrice_orderQty_L + bidPrice_orderQty_OCO;
                        int for_sell = askPrice_orderQty_S + askPrice_orderQty_L + askPrice_orderQty_OCO;

                        // A side with orders gets a star-sized report column, and a side without
                        // orders collapses it to zero width.
                        if (for_buy > 0)
                            this.QuoteDataGridItemsSource[i].ReportBuyWidth = new GridLength(1, GridUnitType.Star);
                        else
                            this.QuoteDataGridItemsSource[i].ReportBuyWidth = new GridLength(0);
                        if (for_sell > 0)
                            this.QuoteDataGridItemsSource[i].ReportSellWidth = new GridLength(1, GridUnitType.Star);
                        else
                            this.QuoteDataGridItemsSource[i].ReportSellWidth = new GridLength(0);
                        
                        //有掛單畫面上色
                        if (for_buy > 0)
                        {
                            // The hand cursor marks a clickable order cell. When both sides have
                            // orders, Color_OrderBack ends up with the sell value because the sell
                            // block writes it last.
                            this.QuoteDataGridItemsSource[i].Buy = 
                                for_buy.ToString();
                            this.QuoteDataGridItemsSource[i].BuyCursor = Cursors.Hand;
                            this.QuoteDataGridItemsSource[i].Color_OrderBack = (int) Color_OrderBack.buy;
                            this.QuoteDataGridItemsSource[i].Color_OrderBackBid = (int) Color_OrderBack.buy;
                        }
                        else
                            this.QuoteDataGridItemsSource[i].Buy = "";
                        if (for_sell > 0)
                        {
                            this.QuoteDataGridItemsSource[i].Sell =
                                for_sell.ToString();
                            this.QuoteDataGridItemsSource[i].SellCursor = Cursors.Hand;
                            this.QuoteDataGridItemsSource[i].Color_OrderBack = (int) Color_OrderBack.sell;
                            this.QuoteDataGridItemsSource[i].Color_OrderBackAsk = (int) Color_OrderBack.sell;
                        }
                        else
                            this.QuoteDataGridItemsSource[i].Sell = "";
                        
                        // The OCO background for each side depends only on that side's OCO
                        // quantity, separate from the totals.
                        if(bidPrice_orderQty_OCO>0)
                            this.QuoteDataGridItemsSource[i].Color_OrderBackOCOBid = (int)Color_OrderBack.OCOOrder;
                        else 
                            this.QuoteDataGridItemsSource[i].Color_OrderBackOCOBid = (int)Color_OrderBack.Empty;
                        if(askPrice_orderQty_OCO>0)
                            this.QuoteDataGridItemsSource[i].Color_OrderBackOCOAsk = (int)Color_OrderBack.OCOOrder;
                        else 
                            this.QuoteDataGridItemsSource[i].Color_OrderBackOCOAsk = (int)Color_OrderBack.Empty;
                        

                        // A row with no orders on either side gets arrow cursors. Its background
                        // uses lastbidask when its PriceLong equals tradingPrice and bidask
                        // otherwise, so the traded price row stays marked.
                        if (for_buy == 0 && for_sell==0)
                        {
                            this.QuoteDataGridItemsSource[i].BuyCursor = System.Windows.Input.Cursors.Arrow;
                            this.QuoteDataGridItemsSource[i].SellCursor = System.Windows.Input.Cursors.Arrow;
                            if (price_long == tradingPrice)
                            {
                                this.QuoteDataGridItemsSource[i].Color_OrderBack = (int) Canvas_OrderBack.lastbidask;
                                this.QuoteDataGridItemsSource[i].Color_OrderBackBid =
                                    (int) Canvas_OrderBack.lastbidask;
                                this.QuoteDataGridItemsSource[i].Color_OrderBackAsk =
                                    (int) Canvas_OrderBack.lastbidask;
                            }
                            else
                            {
                                this.QuoteDataGridItemsSource[i].Color_OrderBack = (int) Canvas_OrderBack.bidask;
                                this.QuoteDataGridItemsSource[i].Color_OrderBackBid = (int) Canvas_OrderBack.bidask;
                                this.QuoteDataGridItemsSource[i].Color_OrderBackAsk = (int) Canvas_OrderBack.bidask;
                            }
                        }
                        else if (for_buy == 0)
                        {
                            // Only the empty side is reset here. The side that has orders keeps
                            // the colours and cursor set above.
                            this.QuoteDataGridItemsSource[i].BuyCursor = System.Windows.Input.Cursors.Arrow;
                            if (price_long == tradingPrice)
                                this.QuoteDataGridItemsSource[i].Color_OrderBackBid = (int) Canvas_OrderBack.lastbidask;
                            else
                                this.QuoteDataGridItemsSource[i].Color_OrderBackBid = (int) Canvas_OrderBack.bidask;
                        }
                        else if (for_sell == 0)
                        {
                            this.QuoteDataGridItemsSource[i].SellCursor = Cursors.Arrow;
                            if (price_long == tradingPrice)
                                this.QuoteDataGridItemsSource[i].Color_OrderBackAsk = (int) Canvas_OrderBack.lastbidask;
                            else
                                this.QuoteDataGridItemsSource[i].Color_OrderBackAsk = (int) Canvas_OrderBack.bidask;
                        }
                        
                    }
                }
                else
                {
                    // Merged mode: each row gathers orders from a price band bounded by the prices
                    // of its previous and next rows, and it records which order prices were folded
                    // into it in the merge maps.
                    for (int i = 0; i < this.QuoteDataGridItemsSource.Count; i++)
                    {
                        QuoteDataViewModel bidaskVM = this.QuoteDataGridItemsSource[i];
                        
                        QuoteDataViewModel bidaskVM_last=null;
                        if(i>0)
                            bidaskVM_last = this.QuoteDataGridItemsSource[i-1];
                        QuoteDataViewModel bidaskVM_next = null;
                        if(i<this.QuoteDataGridItemsSource.Count-1)
                            bidaskVM_next = this.QuoteDataGridItemsSource[i+1];
                        
                        // Cells and widths are cleared before the price check, so rows skipped
                        // below are left blank instead of keeping stale values.
                        this.QuoteDataGridItemsSource[i].Buy = "";
                        this.QuoteDataGridItemsSource[i].Sell = "";
                        this.QuoteDataGridItemsSource[i].ReportBuyWidth = new GridLength(0);
                        this.QuoteDataGridItemsSource[i].ReportSellWidth = new GridLength(0);
                        
                        
                        long price_long = bidaskVM.PriceLong;
                        
                        decimal bidaskVM_price = bidaskVM.Price.ToDecimal();
                        decimal price_last = bidaskVM_price;
                        decimal price_next = bidaskVM_price;
                        if (bidaskVM_last != null)
                            price_last = bidaskVM_last.Price.ToDecimal();
                        if (bidaskVM_next != null)
                            price_next = bidaskVM_next.Price.ToDecimal();
                        // The first row has no previous row, so its upper bound is the largest
                        // value a decimal can hold. The last row's lower neighbour is 0. Together
                        // these let the end rows take every price beyond them.
                        if (i == 0)
                            price_last = new decimal(-1, -1, -1, false, 0);
                        if (i == this.QuoteDataGridItemsSource.Count - 1)
                            price_next = 0;
                        
                        // Rows with non-positive prices are skipped after being cleared.
                        if (bidaskVM_price <= 0)
                            continue;

                        int for_buy = 0;
                        int for_sell = 0;

                        int for_oco_buy = 0;
                        int for_oco_sell = 0;

                        //buy
                        int forward_compress_qty = 0;
                        // The buy band's lower limit comes from GetPriceByTick for this row's
                        // price with a tick count of 0.
                        decimal forward_price = TCoreAPI.Util.GetPriceByTick(Symbol, bidaskVM_price, forward_compress_qty);
                        foreach (var key in reportHelper.priceMap.Keys.ToList())
                        {
                            decimal forward_temp_price = key;
                            // Buy band: keys at or above forward_price and below the previous
                            // row's price. Example: if forward_price is 100 and the previous row
                            // is 102, keys 100, 101 and 101.5 land in this row, while 102 belongs
                            // to the row above.
                            if (forward_price <= forward_temp_price && forward_temp_price < price_last)
                            {
                                int qty = reportHelper.GetBidQtyL(forward_temp_price);
                                for_buy += qty;
                                // The key is recorded whenever its price is in the band, even if
                                // its bid quantity is 0, because only the price is tested. The
                                // same applies to the stop-price and OCO loops below.
                                if (!dict_bid_merge_price.ContainsKey(bidaskVM_price))
                                    dict_bid_merge_price[bidaskVM_price] = new List<decimal>();
                                dict_bid_merge_price[bidaskVM_price].Add(forward_temp_price);
                            }
                        }
                        // The same band is applied to stopPriceMap keys, whose quantities come
                        // from GetBidQtyS.
                        foreach (var key in reportHelper.stopPriceMap.Keys.ToList())
                        {
                            decimal forward_temp_price = key;
                            if (forward_price <= forward_temp_price && forward_temp_price < price_last)
                            {
                                int qty = reportHelper.GetBidQtyS(forward_temp_price);
                                for_buy += qty;
                                if (!dict_bid_merge_price.ContainsKey(bidaskVM_price))
                                    dict_bid_merge_price[bidaskVM_price] = new List<decimal>();
                                dict_bid_merge_price[bidaskVM_price].Add(forward_temp_price);
                            }
                        }
                        // In this mode, OCO buy quantities go into a separate count and are never
                        // added to for_buy.
                        Dictionary<decimal,int> dict = null;
                        if (dict_oco_buy.TryGetValue(account_key, out dict))
                        {
                            foreach (var key in dict.Keys.ToList())
                            {
                                decimal forward_temp_price = key;
                                if (forward_price <= forward_temp_price && forward_temp_price < price_last)
                                {
                                    int qty = dict[forward_temp_price];
                                    for_oco_buy += qty;
                                    if (!dict_bid_merge_price.ContainsKey(bidaskVM_price))
                                        dict_bid_merge_price[bidaskVM_price] = new List<decimal>();
                                    dict_bid_merge_price[bidaskVM_price].Add(forward_temp_price);
                                }
                            }
                        }

                        //sell
                        int forward_compress_qty_sell = 0;
                        // The sell band's upper limit comes from the same GetPriceByTick call with
                        // a tick count of 0.
                        decimal forward_price_sell = TCoreAPI.Util.GetPriceByTick(Symbol, bidaskVM_price, forward_compress_qty_sell);
                        foreach (var key in reportHelper.priceMap.Keys.ToList())
                        {
                            decimal forward_temp_price = key;
                            // Sell band: keys above the next row's price and at or below
                            // forward_price_sell. Example: with forward_price_sell 101 and the
                            // next row at 100, keys 100.5 and 101 land here, while 100 belongs to
                            // the row below.
                            if (forward_price_sell >= forward_temp_price && forward_temp_price > price_next)
                            {
                                int qty = reportHelper.GetAskQtyL(forward_temp_price);
                                for_sell += qty;
                                if (!dict_ask_merge_price.ContainsKey(bidaskVM_price))
                                    dict_ask_merge_price[bidaskVM_price] = new List<decimal>();
                                dict_ask_merge_price[bidaskVM_price].Add(forward_temp_price);
                            }
                        }
                        foreach (var key in reportHelper.stopPriceMap.Keys.ToList())
                        {
                            decimal forward_temp_price = key;
                            if (forward_price_sell >= forward_temp_price && forward_temp_price > price_next)
                            {
                                int qty = reportHelper.GetAskQtyS(forward_temp_price);
                                for_sell += qty;
                                if (!dict_ask_merge_price.ContainsKey(bidaskVM_price))
                                    dict_ask_merge_price[bidaskVM_price] = new List<decimal>();
                                dict_ask_merge_price[bidaskVM_price].Add(forward_temp_price);
                            }
                        }
                        dict = null;
                        if (dict_oco_sell.TryGetValue(account_key, out dict))
                        {
                            foreach (var key in dict.Keys.ToList())
                            {
                                decimal forward_temp_price = key;
                                if (forward_price_sell >= forward_temp_price && forward_temp_price > price_next)
                                {
                                    int qty = dict[forward_temp_price];
                                    for_oco_sell += qty;
                                    if (!dict_ask_merge_price.ContainsKey(bidaskVM_price))
                                        dict_ask_merge_price[bidaskVM_price] = new List<decimal>();
                                    dict_ask_merge_price[bidaskVM_price].Add(forward_temp_price);
                                }
                            }
                        }

                        // Widths and numbers come from for_buy and for_sell alone. A row holding
                        // only OCO orders in this mode shows the OCO colour but no quantity and a
                        // zero-width column.
                        if (for_buy > 0)
                            this.QuoteDataGridItemsSource[i].ReportBuyWidth = new GridLength(1, GridUnitType.Star);
                        else
                            this.QuoteDataGridItemsSource[i].ReportBuyWidth = new GridLength(0);
                        if (for_sell > 0)
                            this.QuoteDataGridItemsSource[i].ReportSellWidth = new GridLength(1, GridUnitType.Star);
                        else
                            this.QuoteDataGridItemsSource[i].ReportSellWidth = new GridLength(0);
                        
                        //有掛單畫面上色
                        if (for_buy > 0)
                        {
                            this.QuoteDataGridItemsSource[i].Buy = 
                                for_buy.ToString();
                            this.QuoteDataGridItemsSource[i].BuyCursor = Cursors.Hand;
                            this.QuoteDataGridItemsSource[i].Color_OrderBack = (int) Color_OrderBack.buy;
                            this.QuoteDataGridItemsSource[i].Color_OrderBackBid = (int) Color_OrderBack.buy;
                        }
                        else
                            this.QuoteDataGridItemsSource[i].Buy = "";
                        if (for_sell > 0)
                        {
                            this.QuoteDataGridItemsSource[i].Sell =for_sell.ToString();
                            this.QuoteDataGridItemsSource[i].SellCursor = Cursors.Hand;
                            this.QuoteDataGridItemsSource[i].Color_OrderBack = (int) Color_OrderBack.sell;
                            this.QuoteDataGridItemsSource[i].Color_OrderBackAsk = (int) Color_OrderBack.sell;
                        }
                        else
                            this.QuoteDataGridItemsSource[i].Sell = "";
                        
                        // The OCO colour for each side is set from the separate OCO counts
                        // gathered above.
                        if(for_oco_buy>0)
                            this.QuoteDataGridItemsSource[i].Color_OrderBackOCOBid = (int)Color_OrderBack.OCOOrder;
                        else 
                            this.QuoteDataGridItemsSource[i].Color_OrderBackOCOBid = (int)Color_OrderBack.Empty;
                        if(for_oco_sell>0)
                            this.QuoteDataGridItemsSource[i].Color_OrderBackOCOAsk = (int)Color_OrderBack.OCOOrder;
                        else 
                            this.QuoteDataGridItemsSource[i].Color_OrderBackOCOAsk = (int)Color_OrderBack.Empty;
                        

                        // The rules for cursors and backgrounds on empty sides are the same as in
                        // exact-price mode.
                        if (for_buy == 0 && for_sell==0)
                        {
                            this.QuoteDataGridItemsSource[i].BuyCursor = System.Windows.Input.Cursors.Arrow;
                            this.QuoteDataGridItemsSource[i].SellCursor = System.Windows.Input.Cursors.Arrow;
                            if (price_long == tradingPrice)
                            {
                                this.QuoteDataGridItemsSource[i].Color_OrderBack = (int) Canvas_OrderBack.lastbidask;
                                this.QuoteDataGridItemsSource[i].Color_OrderBackBid =
                                    (int) Canvas_OrderBack.lastbidask;
                                this.QuoteDataGridItemsSource[i].Color_OrderBackAsk =
                                    (int) Canvas_OrderBack.lastbidask;
                            }
                            else
                            {
                                this.QuoteDataGridItemsSource[i].Color_OrderBack = (int) Canvas_OrderBack.bidask;
                                this.QuoteDataGridItemsSource[i].Color_OrderBackBid = (int) Canvas_OrderBack.bidask;
                                this.QuoteDataGridItemsSource[i].Color_OrderBackAsk = (int) Canvas_OrderBack.bidask;
                            }
                        }
                        else if (for_buy == 0)
                        {
                            this.QuoteDataGridItemsSource[i].BuyCursor = System.Windows.Input.Cursors.Arrow;
                            if (price_long == tradingPrice)
                                this.QuoteDataGridItemsSource[i].Color_OrderBackBid = (int) Canvas_OrderBack.lastbidask;
                            else
                                this.QuoteDataGridItemsSource[i].Color_OrderBackBid = (int) Canvas_OrderBack.bidask;
                        }
                        else if (for_sell == 0)
                        {
                            this.QuoteDataGridItemsSource[i].SellCursor = Cursors.Arrow;
                            if (price_long == tradingPrice)
                                this.QuoteDataGridItemsSource[i].Color_OrderBackAsk = (int) Canvas_OrderBack.lastbidask;
                            else
                                this.QuoteDataGridItemsSource[i].Color_OrderBackAsk = (int) Canvas_OrderBack.bidask;
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {
                commonLogs.Error(this, e);
            }

        }

        /// <summary>
        /// This is the single path into reportHelper. It repeats the symbol check, so a caller that
        /// skipped the filter still cannot add another symbol's report.
        /// </summary>
        private void HandlerReport(ExecutionReport executionReport)
        {
            string hotSymbol = ConvertFromHOT(Symbol);
            if (executionReport.Symbol == Symbol || executionReport.Symbol == hotSymbol)
                reportHelper.Add(executionReport);
        }
        
        /// <summary>
        /// Clears the shown position quantity and disables close-net, flat and reverse, then sends
        /// position queries. Nothing happens unless both symbolInfo and m_tradingAccount are set.
        /// The results are not read here.
        /// </summary>
        private void UpdatePosition()
        {
            if (symbolInfo != null && m_tradingAccount != null)
            {
                viewModel.NumberSetterControlViewModel.PositionQty = 0;
                viewModel.EnableCloseNet = false;
                viewModel.EnableFlat = false;
                viewModel.EnableReverse = false;

                // The product ID is the third dot-separated part of Symbol. For example, "A.B.C.D"
                // gives "C". A symbol with fewer than three parts throws here.
                string productID = Symbol.Split('.')[2];
                // A parent group sends one group query for its own key and one QueryPosition for
                // each sub-account. Any other account sends a single QueryPosition.
                if (m_tradingAccount.AccountGroupType == AccountGroupType.ParentGroup)
                {
                    TradeAPI.QueryGrpAcctPosition(productID, m_tradingAccount.BrokerId,
                                                  m_tradingAccount.AccountId, new HashSet<string>(){Symbol}, string.Empty);
                    foreach (var subAccount in m_tradingAccount.SubAccounts)
                    {
                        TradeAPI.QueryPosition(productID, subAccount.BrokerId, subAccount.AccountId, new HashSet<string>(){Symbol}, string.Empty);
                    }
                }
                else
                {
                    TradeAPI.QueryPosition(productID, m_tradingAccount.BrokerId, m_tradingAccount.AccountId, new HashSet<string>(){Symbol}, string.Empty);
                }
            }
        }
        
        /// <summary>
        /// Handles removal of group positions. When the broker and account match the trading
        /// account and the removed symbols include Symbol or its ConvertFromHOT form, the selected
        /// account's position fields are reset.
        /// </summary>
        private void TradeAPI_OnGrpAcctPositionRemove(string Exchange, string BrokerID, string AccountID,
                                                      List<string> Symbols)
        {
            if(isNotReady)
            {
                return;
            }

            if (AccountID != m_tradingAccount.AccountId || BrokerID != m_tradingAccount.BrokerId)
                return;
            // A null symbol list does nothing here, whereas TradeAPI_OnPositionRemove treats a
            // null or empty list as removing everything.
            if (Symbols != null)
            {
                foreach (var symbol in Symbols)
                {
                    string hotSymbol = ConvertFromHOT(Symbol);
                    if (Symbol == symbol || hotSymbol == symbol)
                    {
                        // Price, profit and average fields are set to long.MinValue, while the
                        // quantity fields are set to 0.
                        SelectedAccount.ShortAvgPrice = long.MinValue;
                        SelectedAccount.LongAvgPrice = long.MinValue;
                        SelectedAccount.ShortQty = 0;
                        SelectedAccount.LongQty = 0;

                        SelectedAccount.LongFloatProfitByTrade = long.MinValue;
                        SelectedAccount.ShortFloatProfitByTrade = long.MinValue;
                        SelectedAccount.FloatProfitByTrade = long.MinValue;
                        SelectedAccount.LongFloatProfitByDate = long.MinValue;
                        SelectedAccount.ShortFloatProfitByDate = long.MinValue;
                        SelectedAccount.FloatProfitByDate = long.MinValue;
                        SelectedAccount.TodayProfit = long.MinValue;

                        SelectedAccount.TodayBuyQty = 0;
                        SelectedAccount.TodaySellQty = 0;

                        SelectedAccount.SumQty = 0;
                        SelectedAccount.SumAvgPrice = long.MinValue;
                    }
                }
            }
        }
        
        /// <summary>
        /// Handles removal of single-account positions for the trading account, resetting
        /// SelectedAccount's position fields the same way as the group handler.
        /// </summary>
        private void TradeAPI_OnPositionRemove(string Exchange, string BrokerID, string AccountID, List<string> Symbols)
        {
            if(isNotReady)
            {
                return;
            }

            if (AccountID != m_tradingAccount.AccountId || BrokerID != m_tradingAccount.BrokerId)
                return;
            // A null or empty symbol list resets the fields unconditionally.
            if (Symbols == null || Symbols.Count == 0)
            {
                SelectedAccount.ShortAvgPrice = long.MinValue;
                SelectedAccount.LongAvgPrice = long.MinValue;
                SelectedAccount.ShortQty = 0;
                SelectedAccount.LongQty = 0;

                SelectedAccount.LongFloatProfitByTrade = long.MinValue;
                SelectedAccount.ShortFloatProfitByTrade = long.MinValue;
                SelectedAccount.FloatProfitByTrade = long.MinValue;
                SelectedAccount.LongFloatProfitByDate = long.MinValue;
                SelectedAccount.ShortFloatProfitByDate = long.MinValue;
                SelectedAccount.FloatProfitByDate = long.MinValue;
                SelectedAccount.TodayProfit = long.MinValue;

                SelectedAccount.TodayBuyQty = 0;
                SelectedAccount.TodaySellQty = 0;

                SelectedAccount.SumQty = 0;
                SelectedAccount.SumAvgPrice = long.MinValue;
            }
            else
            {
                foreach(var symbol in Symbols)
                {
                    string hotSymbol = ConvertFromHOT(Symbol);
                    if (Symbol == symbol || hotSymbol == symbol)
                    {
                        SelectedAccount.ShortAvgPrice = long.MinValue;
                        SelectedAccount.LongAvgPrice = long.MinValue;
                        SelectedAccount.ShortQty = 0;
                        SelectedAccount.LongQty = 0;

                        SelectedAccount.LongFloatProfitByTrade = long.MinValue;
                        SelectedAccount.ShortFloatProfitByTrade = long.MinValue;
                        SelectedAccount.FloatProfitByTrade = long.MinValue;
                        SelectedAccount.LongFloatProfitByDate = long.MinValue;
                        SelectedAccount.ShortFloatProfitByDate = long.MinValue;
                        SelectedAccount.FloatProfitByDate = long.MinValue;
                        SelectedAccount.TodayProfit = long.MinValue;

                        SelectedAccount.TodayBuyQty = 0;
                        SelectedAccount.TodaySellQty = 0;

                        SelectedAccount.SumQty = 0;
                        SelectedAccount.SumAvgPrice = long.MinValue;
                        // Once the matching symbol has reset the fields, the loop stops, so the
                        // reset runs at most once.
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Handles a position update for Symbol or its ConvertFromHOT form. It first refreshes the
        /// matching account grid row, which can be any account shown there. Only positions for the
        /// trading account itself then go on to HandlerPosition.
        /// </summary>
        private void TradeAPI_OnPosition(Position position, string txid,
                                         bool isLast)
        {
            
            if(isNotReady)
            {
                return;
            }

            string hotSymbol = ConvertFromHOT(Symbol);
            if (position.Symbol != Symbol && position.Symbol != hotSymbol)
                return;
            
            // Only the first row matching both broker and account is updated.
            foreach (var item in accountDatas)//for dataGridAccount
            {
                if (item.BrokerID == position.BrokerID && item.Account == position.AccountID)
                {
                    // NetPos is total long minus total short, and NetQty is today's buys minus
                    // today's sells. For example, long 5 and short 2 give NetPos 3.
                    item.NetPos = position.SumLongQty - position.SumShortQty;
                    item.NetQty = position.TodayBuyQty - position.TodaySellQty;
                    break;
                }
            }
            // This filter comes after the grid update, so sub-account positions refresh their rows
            // but never reach HandlerPosition.
            if (position.AccountID != m_tradingAccount.AccountId || position.BrokerID != m_tradingAccount.BrokerId)
                return;
            
            HandlerPosition(position);
        }
    }
}
