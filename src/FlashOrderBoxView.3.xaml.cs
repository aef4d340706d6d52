/*
 * Links a selected trading account and symbol to the flash order box. AcceptTradingAccount is the
 * hub: it resets the account panel, lays out the quantity area and sub-account rows for group
 * accounts, and then reloads orders, positions, reports and margin. OnAccountUpdate and the
 * symbol-info update path both feed back into this state. The state they share is
 * m_tradingAccount, SelectedAccount, accountDatas, symbolInfo and isFirstPositionTrack.
 * SubscriptionEvent attaches the quote, trade, position and UI handlers; none of the event-driven
 * methods here are called until it has run. CancelOrder sends a cancel request for each working
 * report on one side or on both sides.
 */
using Puzzle.Predefine.Domains;
using System;
using System.Windows;
using System.Windows.Controls;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Domains.Services.Order;
using FlashOrderBox.DataModels;
using System.Linq;
using Puzzle.Interfaces.Infrastructure;
using I4Framework;
using System.Threading;
using TradePreferenceSetting;
using System.ComponentModel;
using System.Windows.Media.Effects;
using System.Windows.Interop;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using Puzzle.Predefine.Interfaces.Services.Order;
using System.Diagnostics;

namespace FlashOrderBox.Views
{
    /// <summary>
    /// FlashOrderBoxView.xaml 的互動邏輯
    /// </summary>
    public partial class FlashOrderBoxView : SimpleSymbolWidget
    {

        /// <summary>
        /// Builds a new OrderData and copies the listed properties across one by one. Values are
        /// assigned as they are, so any reference-typed values are shared between the source and
        /// the copy. Properties not listed here keep the defaults of a new OrderData.
        /// </summary>
        OrderData CopyOrderData(OrderData od)
        {
            OrderData iod = new OrderData();

            iod.AccountId = od.AccountId;
            iod.AutoAdditional = od.AutoAdditional;
            iod.Breakeven = od.Breakeven;
            iod.BreakevenOffset = od.BreakevenOffset;
            iod.BrokerId = od.BrokerId;
            iod.BSType = od.BSType;
            iod.ByTickSize = od.ByTickSize;
            iod.DiscloseQty = od.DiscloseQty;
            iod.DisplayPrice = od.DisplayPrice;
            iod.Exchange = od.Exchange;
            iod.ExtCommands = od.ExtCommands;
            iod.GroupID = od.GroupID;
            iod.GroupType = od.GroupType;
            iod.Interval = od.Interval;
            iod.LeftoverAction = od.LeftoverAction;
            iod.OnErrorCallback = od.OnErrorCallback;
            iod.OpenClose = od.OpenClose;
            iod.OrderAction = od.OrderAction;
            iod.OrderQty = od.OrderQty;
            iod.OrderType = od.OrderType;
            iod.Price = od.Price;
            iod.ProtectMarket = od.ProtectMarket;
            iod.SlicedType = od.SlicedType;
            iod.StopLossPrice = od.StopLossPrice;
            iod.StopPrice = od.StopPrice;
            iod.Strategy = od.Strategy;
            iod.SubAcctOrder = od.SubAcctOrder;
            iod.Symbol = od.Symbol;
            iod.SymbolType = od.SymbolType;
            iod.Synthetic = od.Synthetic;
            iod.TakeProfitPrice = od.TakeProfitPrice;
            iod.TimeInForce = od.TimeInForce;
            iod.TouchCondition = od.TouchCondition;
            iod.TouchField = od.TouchField;
            iod.TouchPrice = od.TouchPrice;
            iod.TrailingAmount = od.TrailingAmount;
            iod.TrailingField = od.TrailingField;
            iod.TrailingType = od.TrailingType;
            iod.UserKey1 = od.UserKey1;
            iod.UserKey2 = od.UserKey2;
            iod.UserKey3 = od.UserKey3;
            iod.Variance = od.Variance;

            return iod;
        }

        #region SimpleSymbolWidget
        /// <summary>
        /// Switches the widget to the given account, which may be null. It clears the previous
        /// account's data, fills SelectedAccount and the group layout on the UI thread, and then
        /// refreshes every dependent view. Exceptions are logged and not rethrown, so a failure
        /// partway through leaves whatever state had already been set.
        /// </summary>
        void AcceptTradingAccount(TradingAccount tradingAccount)
        {
            try
            {
                // Re-armed so that the first matching position update for this account starts the
                // position column-width timer, once.
                isFirstPositionTrack = true;

                // Close-net, flat and reverse start disabled for every account switch; nothing in
                // this method turns them back on.
                viewModel.EnableCloseNet = false;
                viewModel.EnableFlat = false;
                viewModel.EnableReverse = false;

                // Dispatcher.Invoke is synchronous, so the old account data is cleared on the UI
                // thread before m_tradingAccount is replaced.
                Dispatcher.Invoke(() =>
                {
                    SelectedAccount.AccountDataClear();
                });

                // Stored even when null; the position handlers and QueryExecutionReport then
                // return early until a real account arrives.
                m_tradingAccount = tradingAccount;

                if (tradingAccount != null)
                {
                    commonLogs.Debug(this, $"[AcceptTradingAccount] BrokerId={tradingAccount.BrokerId} AccountId={tradingAccount.AccountId} OrderExchange={tradingAccount.OrderExchange}");

                    Dispatcher.Invoke(() =>
                    {
                        SelectedAccount.Account = tradingAccount.AccountId;
                        SelectedAccount.BrokerID = tradingAccount.BrokerId;
                        SelectedAccount.BrokerName = tradingAccount.BrokerName;
                        SelectedAccount.AccountDisplay = tradingAccount.DisplayName;
                        SelectedAccount.OrderExchange = tradingAccount.OrderExchange;

                        SelectedAccount.Symbol = Symbol;

                        viewModel.QtyVisibility = Visibility.Visible;

                        // With no symbol the quantity falls back to IncrementQty. With a symbol
                        // the stored preference is loaded, and that can also change IncrementQty.
                        if (string.IsNullOrEmpty(Symbol))
                            viewModel.NumberSetterControlViewModel.CurrentNumber = IncrementQty;
                        else
                            GetTradePreferenceSetting(this.Symbol);

                        // Rows from the previous account are always dropped; they are rebuilt
                        // below only when the new account is a group account.
                        this.accountDatas.Clear();

                        // The group-setting menu item is hidden by default and shown again only
                        // for group accounts. The null check covers the case where the item was
                        // never created.
                        if (item_ShowGroupAccountSetting != null)
                            item_ShowGroupAccountSetting.Visibility = Visibility.Collapsed;

                        if (tradingAccount.AccountGroupType == AccountGroupType.GroupAccount)
                        {
                            if (item_ShowGroupAccountSetting != null)
                                item_ShowGroupAccountSetting.Visibility = Visibility.Visible;

                            // The group grid is made visible only when the setting string is
                            // exactly "1". Otherwise its visibility is left as it was.
                            if (FlashOrderBox_ShowGroupAccountSetting == "1")
                                grid_group_account.Visibility = Visibility.Visible;

                            // SingleMultiplier keeps the shared quantity input and shows the total
                            // order quantity. The first quantity column becomes auto-sized, with a
                            // minimum width of 35.
                            if (tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.SingleMultiplier)
                            {
                                viewModel.QtyVisibility = Visibility.Visible;
                                text_totalOrderQty.Visibility = Visibility.Visible;
                                grid_qty.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Auto);
                                grid_qty.ColumnDefinitions[0].MinWidth = 35;

                                // The same quantity-setting layout is used in all three group
                                // branches: the first column is auto, the second is 20 and every
                                // later column is 33.
                                for (int i = 0; i < grid_qtySetting.ColumnDefinitions.Count; i++)
                                {
                                    if (i == 0)
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Auto);
                                    else if (i == 1)
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(20);
                                    else
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(33);
                                }

                                // Column 3 is auto-sized and column 4 is headed with the
                                // multiplier resource text, falling back to the literal given when
                                // no resource is found.
                                dataGrid_account.Columns[3].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                                dataGrid_account.Columns[4].Header = Func.GetResource("FlashOrderBox.GroupAccount.Multiplier", "乘数").ToString();
                            }
                            else if (tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.MultipleMultiplier)
                            {
                                // MultipleMultiplier hides the shared quantity input and still
                                // shows the total. Column 3 is collapsed to zero width and column
                                // 4 is headed as an order quantity.
                                viewModel.QtyVisibility = Visibility.Collapsed;
                                text_totalOrderQty.Visibility = Visibility.Visible;
                                grid_qty.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Auto);
                                grid_qty.ColumnDefinitions[0].MinWidth = 35;

                                for (int i = 0; i < grid_qtySetting.ColumnDefinitions.Count; i++)
                                {
                                    if (i == 0)
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Auto);
                                    else if (i == 1)
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(20);
                                    else
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(33);
                                }

                                dataGrid_account.Columns[3].Width = new DataGridLength(0);
                                dataGrid_account.Columns[4].Header = Func.GetResource("FlashOrderBox.GroupAccount.OrderQty", "数量").ToString();
                            }
                            else if (tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.GrpCancelOnly || tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.GrpNewOrder)
                            {
                                // For these two types the total-quantity text is hidden and the
                                // first quantity column is collapsed to zero. The data grid
                                // columns are left as the previous account set them.
                                viewModel.QtyVisibility = Visibility.Visible;
                                text_totalOrderQty.Visibility = Visibility.Collapsed;
                                grid_qty.ColumnDefinitions[0].Width = new GridLength(0);
                                grid_qty.ColumnDefinitions[0].MinWidth = 0;
                                viewModel.QtyVisibility = Visibility.Visible;

                                for (int i = 0; i < grid_qtySetting.ColumnDefinitions.Count; i++)
                                {
                                    if (i == 0)
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(1, GridUnitType.Auto);
                                    else if (i == 1)
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(20);
                                    else
                                        grid_qtySetting.ColumnDefinitions[i].Width = new GridLength(33);
                                }
                            }

                            // Runs after the layout branches, so it sees the visibility and widths
                            // chosen above.
                            ChangeGridVisibleByRecord();

                            foreach (SubAccount sa in tradingAccount.SubAccounts)
                            {
                                // Each sub-account becomes one row, built from its quantity or
                                // multiplier and the group's order type. The row keeps a reference
                                // back to this view and computes its own order quantity before it
                                // is added.
                                AccountData ad = new AccountData(sa.BrokerId, sa.AccountId, sa.AccountType, sa.QtyOrMultiplier, tradingAccount.GrpAcctOrdType);
                                ad.view = this;
                                ad.CalcOrderQty();

                                // Enablement is decided here only once symbol info is loaded;
                                // otherwise the rows keep their constructor state until
                                // UpdateGroupAccountEnableStatus runs. Example: with symbol
                                // "TC.F…", a row of AccountType "SF" is enabled and a row of "S"
                                // is disabled.
                                if (symbolInfo != null)
                                {
                                    if (this.Symbol.StartsWith("TC.S") && ad.AccountType.Contains("S"))
                                    {
                                        ad.IsEnabled = true;
                                        ad.Enable = true;
                                    }
                                    else if (this.Symbol.StartsWith("TC.F") && ad.AccountType.Contains("F"))
                                    {
                                        ad.IsEnabled = true;
                                        ad.Enable = true;
                                    }
                                    else if (this.Symbol.StartsWith("TC.O") && ad.AccountType.Contains("O"))
                                    {
                                        ad.IsEnabled = true;
                                        ad.Enable = true;
                                    }
                                    else
                                    {
                                        ad.IsEnabled = false;
                                        ad.Enable = false;
                                    }
                                }

                                this.accountDatas.Add(ad);
                            }

                            // The group total is recomputed only after every row has been added.
                            UpdateGroupAccountOrderQty();
                        }
                        else
                        {
                            // A non-group account hides the group grid and the total text, and
                            // collapses the first quantity column to zero width.
                            grid_group_account.Visibility = Visibility.Collapsed;
                            text_totalOrderQty.Visibility = Visibility.Collapsed;
                            grid_qty.ColumnDefinitions[0].Width = new GridLength(0);
                            grid_qty.ColumnDefinitions[0].MinWidth = 0;
                        }
                    });
                }

                // These calls run on the calling thread after the UI block has finished. For a
                // null account they read the SelectedAccount values left after the clear.
                GetOrderTypeMatrix(SelectedAccount.Account, SelectedAccount.BrokerID);
                GetMarketTIF();
                UpdatePosition();
                ReLoadReport();
                ReLoadMargin();
                ClearBidAskQty();
                UpdateCancelButton();
                QueryExecutionReport();
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        void CheckMarginInfoVisible()
        {
            // Queued with BeginInvoke, so the colours change later on the UI thread and not during
            // this call. Example: LongQty 0 and ShortQty 5 give background 1 and foreground 6.
            // When both quantities are non-zero, neither colour is changed.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
            {
                try
                {
                    if (SelectedAccount.LongQty == 0 && SelectedAccount.ShortQty == 0)
                    {
                        SelectedAccount.ColorBackground = 6;
                        SelectedAccount.ColorForeground = 4;
                    }
                    else if (SelectedAccount.LongQty == 0)
                    {
                        SelectedAccount.ColorBackground = 1;
                        SelectedAccount.ColorForeground = 6;
                    }
                    else if (SelectedAccount.ShortQty == 0)
                    {
                        SelectedAccount.ColorBackground = 3;
                        SelectedAccount.ColorForeground = 6;
                    }
                }
                catch (Exception ex)
                {
                    commonLogs.Error(this, ex);
                }

            }));
        }

        private void btnCancelSell_Click(object sender, RoutedEventArgs e)
        {
            // Passes side code 2, which CancelOrder compares with each report's Side.
            CancelOrder(2);
        }

        private void btnCancelBuy_Click(object sender, RoutedEventArgs e)
        {
            // Passes side code 1, which CancelOrder compares with each report's Side.
            CancelOrder(1);
        }

        private void CancelAll_Click(object sender, RoutedEventArgs e)
        {
            // Side code 0 makes CancelOrder cancel every report regardless of its side.
            CancelOrder(0);
        }

        /// <summary>
        /// Sends one cancel request per working report in reportHelper, either for all reports
        /// (side 0) or only for those whose Side equals the given code. An exception thrown by one
        /// cancel stops the loop; the remaining reports are not cancelled, and the error is logged.
        /// </summary>
        private void CancelOrder(int side)
        {
            try
            {
                commonLogs.Debug(this, $"[CancelOrder] side={side}");

                if (side == 0)
                {
                    foreach (var er in reportHelper.AllExecutionReport)
                    {
                        TradeAPI.CancelOrder(er.ReportID);
                    }
                }
                else
                {
                    foreach (var er in reportHelper.AllExecutionReport)
                    {
                        if (er.Side == side)
                        {
                            TradeAPI.CancelOrder(er.ReportID);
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
        /// Only a group account is refreshed. The first account from a snapshot of TradeAPI's list
        /// that matches on both broker and account id is re-applied in full, which rebuilds its
        /// sub-account rows. If no account matches, nothing changes.
        /// </summary>
        void OnAccountUpdate()
        {
            if (m_tradingAccount != null && m_tradingAccount.AccountGroupType == AccountGroupType.GroupAccount)
            {
                foreach (var acc in TradeAPI.GetTradingAccount().ToList())
                {
                    if (acc.BrokerId == m_tradingAccount.BrokerId && acc.AccountId == m_tradingAccount.AccountId)
                    {
                        AcceptTradingAccount(acc);
                        break;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Attaches every handler with +=. Calling this method twice would attach each handler
        /// twice, so every event would then be handled twice.
        /// </summary>
        void SubscriptionEvent()
        {
            try
            {
                QuoteAPI.OnQuoteData += QuoteAPI_OnQuoteData;
                QuoteAPI.OnGreeksData += QuoteAPI_OnGreeksData;
                base.SymbolInfoService.SymbolInfoUpdate += SymbolInfoService_SymbolInfoUpdate;

                #region Order Service
                TradeAPI.OnQueryExecutionReport += TradeAPI_OnQueryExecutionReport;
                TradeAPI.OnReportReset += TradeAPI_OnReportReset;
                TradeAPI.OnExecutionReport += TradeAPI_OnExecutionReport;
                TradeAPI.OnPosition += TradeAPI_OnPosition;
                TradeAPI.OnPositionRemove += TradeAPI_OnPositionRemove;
                TradeAPI.OnGrpAcctPosition += TradeAPI_OnGrpAcctPosition;
                TradeAPI.OnGrpAcctPositionRemove += TradeAPI_OnGrpAcctPositionRemove;
                TradeAPI.OnBalanceMargin += TradeAPI_OnBalanceMargin;
                #endregion

                // Position events from the module's order service feed the Greek values shown for
                // SelectedAccount.
                FlashOrderBoxModule.OrderService.OnPosition += OnPositionTrack;
                FlashOrderBoxModule.OrderService.OnGrpAcctPosition += OnGrpAcctPositionTrack;

                TradeAPI.OnAccountUpdate += OnAccountUpdate;

                // All six quantity buttons share one left-click handler and one right-click
                // handler.
                btn_1.PreviewMouseLeftButtonDown += btnQty_PreviewMouseLeftButtonDown;
                btn_1.PreviewMouseRightButtonDown += btnQty_PreviewMouseRightButtonDown;
                btn_5.PreviewMouseLeftButtonDown += btnQty_PreviewMouseLeftButtonDown;
                btn_5.PreviewMouseRightButtonDown += btnQty_PreviewMouseRightButtonDown;
                btn_10.PreviewMouseLeftButtonDown += btnQty_PreviewMouseLeftButtonDown;
                btn_10.PreviewMouseRightButtonDown += btnQty_PreviewMouseRightButtonDown;
                btn_20.PreviewMouseLeftButtonDown += btnQty_PreviewMouseLeftButtonDown;
                btn_20.PreviewMouseRightButtonDown += btnQty_PreviewMouseRightButtonDown;
                btn_50.PreviewMouseLeftButtonDown += btnQty_PreviewMouseLeftButtonDown;
                btn_50.PreviewMouseRightButtonDown += btnQty_PreviewMouseRightButtonDown;
                btn_100.PreviewMouseLeftButtonDown += btnQty_PreviewMouseLeftButtonDown;
                btn_100.PreviewMouseRightButtonDown += btnQty_PreviewMouseRightButtonDown;

                // With the default context menu removed, a right-click on the quantity box reaches
                // only its own PreviewMouseRightButtonDown handler.
                textBox_qty.ContextMenu = null;
                textBox_qty.GotKeyboardFocus += textBox_qty_GotKeyboardFocus;
                textBox_qty.PreviewMouseLeftButtonDown += textBox_qty_PreviewMouseLeftButtonDown;
                textBox_qty.PreviewMouseRightButtonDown += textBox_qty_PreviewMouseRightButtonDown;
                textBox_qty.TextChanged += textBox_qty_TextChanged;
                // The six quantity setting boxes share one set of key and focus handlers.
                textBox_qty1.KeyDown += textBox_qty_KeyDown;
                textBox_qty2.KeyDown += textBox_qty_KeyDown;
                textBox_qty3.KeyDown += textBox_qty_KeyDown;
                textBox_qty4.KeyDown += textBox_qty_KeyDown;
                textBox_qty5.KeyDown += textBox_qty_KeyDown;
                textBox_qty6.KeyDown += textBox_qty_KeyDown;
                textBox_qty1.LostFocus += textBox_qty_LostFocus;
                textBox_qty2.LostFocus += textBox_qty_LostFocus;
                textBox_qty3.LostFocus += textBox_qty_LostFocus;
                textBox_qty4.LostFocus += textBox_qty_LostFocus;
                textBox_qty5.LostFocus += textBox_qty_LostFocus;
                textBox_qty6.LostFocus += textBox_qty_LostFocus;
                textBox_qty1.LostKeyboardFocus += textBox_qty_LostKeyboardFocus;
                textBox_qty2.LostKeyboardFocus += textBox_qty_LostKeyboardFocus;
                textBox_qty3.LostKeyboardFocus += textBox_qty_LostKeyboardFocus;
                textBox_qty4.LostKeyboardFocus += textBox_qty_LostKeyboardFocus;
                textBox_qty5.LostKeyboardFocus += textBox_qty_LostKeyboardFocus;
                textBox_qty6.LostKeyboardFocus += textBox_qty_LostKeyboardFocus;

                // Each of the four price buttons is wired to the click handler named here. That
                // handler, not the button's name, decides the side and the price used.
                btn_BuyOne.Click += btn_buy_bid_Click;
                btn_Bid.Click += btn_sell_bid_Click;
                btn_SellOne.Click += btn_sell_ask_Click;
                btn_Offer.Click += btn_buy_ask_Click;

                btn_CancelALL.Click += CancelAll_Click;
                btn_CancelBuy.Click += btnCancelBuy_Click;
                btn_CancelSell.Click += btnCancelSell_Click;

                myDataGrid.PreviewMouseWheel += myDataGrid_PreviewMouseWheel;

                // The price spinner's spin event goes to buttonSpinner_price_Spin.
                buttonSpinner_price.Spin += buttonSpinner_price_Spin;  
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }
       
        /// <summary>
        /// Handles group-account position updates. It applies the same filter and the same Greek
        /// copy as OnPositionTrack: it ignores updates when no account or symbol is set, and
        /// updates for any other symbol, broker or account.
        /// </summary>
        void OnGrpAcctPositionTrack(Position pos, string arg2, bool isLast)
        {
            if (m_tradingAccount == null)
                return;

            if (String.IsNullOrEmpty(Symbol))
                return;

            if (pos.Symbol != Symbol || pos.BrokerID != m_tradingAccount.BrokerId || pos.AccountID != m_tradingAccount.AccountId)
                return;

            SelectedAccount.Delta = pos.DDeltaString;
            SelectedAccount.Gamma = pos.DGammaString;
            SelectedAccount.Theta = pos.DThetaString;
            SelectedAccount.Vega = pos.DVegaString;

            // The column-width timer starts on the first matching update after an account switch
            // only, because the flag is cleared here until AcceptTradingAccount sets it again.
            if (isFirstPositionTrack)
            {
                isFirstPositionTrack = false;
                StartSetColumnWidthTimer(this.dataGrid_position);
            }
        }

        /// <summary>
        /// Handles single-account position updates. Only a position whose symbol, broker id and
        /// account id all match the current selection updates the Delta, Gamma, Theta and Vega
        /// strings.
        /// </summary>
        void OnPositionTrack(Position pos, string arg2, bool isLast)
        {
            if (m_tradingAccount == null)
                return;

            if (String.IsNullOrEmpty(Symbol))
                return;

            if (pos.Symbol != Symbol || pos.BrokerID != m_tradingAccount.BrokerId || pos.AccountID != m_tradingAccount.AccountId)
                return;

            SelectedAccount.Delta = pos.DDeltaString;
            SelectedAccount.Gamma = pos.DGammaString;
            SelectedAccount.Theta = pos.DThetaString;
            SelectedAccount.Vega = pos.DVegaString;

            // Shares the same flag as the group handler, so whichever handler matches first starts
            // the timer, and it starts only once.
            if (isFirstPositionTrack)
            {
                isFirstPositionTrack = false;
                StartSetColumnWidthTimer(this.dataGrid_position);
            }
        }


        /// <summary>
        /// Acts only while symbolInfo is still null and a saved layout symbol exists. Once the
        /// lookup succeeds, the symbol is applied, orders are queried and sub-account rows are
        /// re-evaluated. Later updates then do nothing. If the lookup returns null, the next update
        /// tries again.
        /// </summary>
        void OnSymbolClassificationsUpdate()
        {
            if (symbolInfo == null)
            {
                if (!String.IsNullOrEmpty(layoutSave.Symbol))
                {
                    SymbolInfoBase si = base.SymbolInfoService.GetSymbolInfo(layoutSave.Symbol);

                    symbolInfo = si;

                    if (symbolInfo != null)
                    {
                        ApplySymbol(symbolInfo);
                        QueryExecutionReport();
                        UpdateGroupAccountEnableStatus();
                    }
                }
            }
        }

        void SymbolInfoService_SymbolInfoUpdate()
        {
            // Every symbol-info update from the service is routed through the same one-time
            // resolution of the saved symbol.
            OnSymbolClassificationsUpdate();
        }

        /// <summary>
        /// Loads the symbol's trade preference: its default order quantity and the step the
        /// quantity moves by. With none stored, the quantity is one increment.
        /// </summary>
        void GetTradePreferenceSetting(string symbol)
        {
            TradePreference preference = TradePreference.GetTradePreference(symbol);
            if (preference == null)
            {
                viewModel.NumberSetterControlViewModel.CurrentNumber = IncrementQty;
                return;
            }
            // The stored increment replaces the current one, so later no-symbol defaults in
            // AcceptTradingAccount also use it.
            IncrementQty = preference.IncrementQty;
            viewModel.NumberSetterControlViewModel.CurrentNumber = preference.OrderQty;
        }

        /// <summary>
        /// Enables the sub-account rows whose AccountType holds the letter after "TC." in the
        /// symbol (S, F or O), the same rule as AcceptTradingAccount, then updates the total.
        /// </summary>
        void UpdateGroupAccountEnableStatus()
        {
            foreach (AccountData ad in this.accountDatas)
            {
                // Unlike the loop in AcceptTradingAccount, this does not check symbolInfo.
                // Example: with symbol "TC.O…", only rows whose AccountType contains "O" stay
                // enabled.
                bool fits = (this.Symbol.StartsWith("TC.S") && ad.AccountType.Contains("S"))
                    || (this.Symbol.StartsWith("TC.F") && ad.AccountType.Contains("F"))
                    || (this.Symbol.StartsWith("TC.O") && ad.AccountType.Contains("O"));
                ad.IsEnabled = fits;
                ad.Enable = fits;
            }
            UpdateGroupAccountOrderQty();
        }

        /// <summary>
        /// Asks the order service for the working orders of the account, or of each sub-account of
        /// a parent group; the answers come through TradeAPI_OnQueryExecutionReport.
        /// </summary>
        void QueryExecutionReport()
        {
            if (m_tradingAccount == null)
                return;
            // A ParentGroup is queried once per sub-account. Every other group type, including
            // GroupAccount, is queried by its own broker and account ids.
            if (m_tradingAccount.AccountGroupType == AccountGroupType.ParentGroup)
            {
                foreach (var subAccount in m_tradingAccount.SubAccounts)
                {
                    TradeAPI.QueryExecutionReport(subAccount.BrokerId, subAccount.AccountId, string.Empty);
                }
            }
            else
            {
                TradeAPI.QueryExecutionReport(m_tradingAccount.BrokerId, m_tradingAccount.AccountId, string.Empty);
            }
        }
    }
}
