/*
 * Acts as the event side of a symbol widget that holds a price-ladder grid, a position grid and a
 * quote grid, and is driven by platform messages on this widget's channel. A symbol-change message
 * either replaces the symbol shown here or opens further tabs or MDI children. An
 * account-selection message clears and reloads account data, and a sync message turns the
 * symbol-follow subscription on or off. ApplySymbol stores the new symbol and queues a column and
 * menu layout keyed on the symbol's prefix. Once the first load is done, it also unsubscribes the
 * old symbol, may reset all cached quote state through ResetData, subscribes the new one and
 * reloads account-dependent data. The greeks handler copies values only for the symbol held in
 * SubedSymbol.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Interfaces.Services.Order;
using Puzzle.Predefine.Domains.Services.Order;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Interfaces.Services.Quote;

using Puzzle.Interfaces.Infrastructure;
using Prism.Ioc;

using System.Windows.Threading;
using System.Threading;

using FlashOrderBox.DataModels;

namespace FlashOrderBox.Views {
    public partial class FlashOrderBoxView : Puzzle.Predefine.Domains.SimpleSymbolWidget {

        #region Event
        /// <summary>
        /// Messages whose Guid differs from this widget's channel are ignored after the base call.
        /// Every branch runs inside one try, so an exception is logged and not rethrown, and any
        /// later steps of that message are skipped.
        /// </summary>
        protected override void OnEventPlatformMessage(object obj) {
            try {
                base.OnEventPlatformMessage(obj);
                EventPlatformArgs eventPlatformArgs = obj as EventPlatformArgs;
                if (eventPlatformArgs != null && eventPlatformArgs.Guid == this.channel) {
                    switch (eventPlatformArgs.EventPlatformChannel) {
                        case EventPlatformChannelEnum.ChangeSymbol:
                            // The ChangeSymbol case acts only when the args object is an
                            // AddNewTabEventPlatformArgs. Any other args type on this channel
                            // falls through to the break and does nothing here.
                            AddNewTabEventPlatformArgs addNewTabEventPlatformArgs = eventPlatformArgs as AddNewTabEventPlatformArgs;
                            if (addNewTabEventPlatformArgs != null) {
                                commonLogs.Debug(this, "[OnEventPlatformMessage] ............1");
                                //新增Tab 還是 更換數據
                                int _AddType = addNewTabEventPlatformArgs.AddType;
                                //新增Tab 還是 直接帶入
                                Boolean _IsAddNewTab = addNewTabEventPlatformArgs.IsAddNewTab;
                                commonLogs.Debug(this, "[OnEventPlatformMessage] ............2");
                                // AddType 0 works with tabs and AddType 1 with MDI children. Any
                                // other AddType value is ignored.
                                if (_AddType == 0) {
                                    commonLogs.Debug(this, "[OnEventPlatformMessage] ............3");
                                    if (_IsAddNewTab) {
                                        // Args may hold a single SymbolInfoBase or a List of them,
                                        // and they are tested in that order. The third AddTab
                                        // argument is true for a single symbol, and for a list it
                                        // is true only at index 0. For example, [A,B,C] gives
                                        // AddTab(A,…,true), AddTab(B,…,false), AddTab(C,…,false).
                                        SymbolInfoBase newSymbolInfoBase = eventPlatformArgs.Args as SymbolInfoBase;
                                        if (newSymbolInfoBase != null) {
                                            commonLogs.Debug(this, "[OnEventPlatformMessage] ............3-1 " + newSymbolInfoBase.Symbol);
                                            this.mdiWindow.AddTab(newSymbolInfoBase, newSymbolInfoBase.Name, true);
                                        } else {
                                            List<SymbolInfoBase> newsymbolInfoBaseData = eventPlatformArgs.Args as List<SymbolInfoBase>;
                                            if (newsymbolInfoBaseData != null) {
                                                commonLogs.Debug(this, "[OnEventPlatformMessage] ............3-2 " + newsymbolInfoBaseData.Count.ToString());
                                                for (int i1 = 0; i1 < newsymbolInfoBaseData.Count; i1++) {
                                                    this.mdiWindow.AddTab(newsymbolInfoBaseData[i1], newsymbolInfoBaseData[i1].Name, i1 == 0);
                                                }
                                            }

                                        }
                                    } else {
                                        commonLogs.Debug(this, "[OnEventPlatformMessage] ............4");
                                        // Replaces the symbol shown in this widget instead of
                                        // opening a tab. After ApplySymbol, the current
                                        // m_tradingAccount is republished through ApplyAccount so
                                        // listeners on this channel see the account again.
                                        SymbolInfoBase symbolInfoBase = eventPlatformArgs.Args as SymbolInfoBase;
                                        //直接換
                                        if (symbolInfoBase != null) {
                                            commonLogs.Debug(this, "[OnEventPlatformMessage] ............4-1 " + symbolInfoBase.Symbol);
                                            // Cleared before ApplySymbol. ResetData sets it back
                                            // to true, but only if ApplySymbol reaches its reset
                                            // path, which needs a symbol to have been subscribed
                                            // already.
                                            this.isResetData = false;
                                            this.ApplySymbol(symbolInfoBase);
                                            // Queued on the UI thread, so the lambda reads the
                                            // symbolInfo field when it runs, after ApplySymbol has
                                            // returned, and not at the moment it is queued.
                                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                                                this.Tag = symbolInfo.Name;
                                            }));
                                            ApplyAccount(m_tradingAccount);
                                        } else {
                                            //全部切換
                                            List<SymbolInfoBase> symbolInfoBaseData = eventPlatformArgs.Args as List<SymbolInfoBase>;
                                            // With a list, index 0 replaces this widget's symbol
                                            // and each later item opens a tab. In the else branch
                                            // i1 is never 0, so every extra tab gets false. For
                                            // example, [A,B,C] shows A here and adds tabs B and C,
                                            // both with false.
                                            if (symbolInfoBaseData != null) {
                                                commonLogs.Debug(this, "[OnEventPlatformMessage] ............4-2 " + symbolInfoBaseData.Count.ToString());
                                                for (int i1 = 0; i1 < symbolInfoBaseData.Count; i1++) {
                                                    SymbolInfoBase i2 = symbolInfoBaseData[i1];
                                                    if (i1 == 0) {
                                                        this.isResetData = false;
                                                        this.ApplySymbol(i2);
                                                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                                                            this.Tag = symbolInfo.Name;
                                                        }));
                                                        ApplyAccount(m_tradingAccount);
                                                    } else {

                                                        this.mdiWindow.AddTab(symbolInfoBaseData[i1], symbolInfoBaseData[i1].Name, i1 == 0);
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                                //新增 MDI
                                else if (_AddType == 1) {
                                    // AddType 1 uses this widget itself only while its symbolInfo
                                    // is still null. Otherwise each symbol goes to a new MDI child
                                    // through AddMdiChild.
                                    commonLogs.Debug(this, "[OnEventPlatformMessage] ............5");
                                    SymbolInfoBase newSymbolInfoBase = eventPlatformArgs.Args as SymbolInfoBase;
                                    if (newSymbolInfoBase != null) {
                                        commonLogs.Debug(this, "[OnEventPlatformMessage] ............5-1 " + newSymbolInfoBase.Symbol);
                                        if (symbolInfo == null) {
                                            this.isResetData = false;
                                            this.ApplySymbol(newSymbolInfoBase);
                                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                                                this.Tag = symbolInfo.Name;
                                            }));
                                            ApplyAccount(m_tradingAccount);
                                        } else {
                                            this.mdiWindow.AddMdiChild(newSymbolInfoBase, newSymbolInfoBase.Name);
                                        }

                                    } else {
                                        List<SymbolInfoBase> newsymbolInfoBaseData = eventPlatformArgs.Args as List<SymbolInfoBase>;
                                        if (newsymbolInfoBaseData != null) {
                                            commonLogs.Debug(this, "[OnEventPlatformMessage] ............5-2 " + newsymbolInfoBaseData.Count.ToString());
                                            for (int i1 = 0; i1 < newsymbolInfoBaseData.Count; i1++) {
                                                // Only index 0 can fill this widget, and only while
                                                // symbolInfo is null when that iteration runs. For
                                                // example, with symbolInfo null and [A,B], A is
                                                // applied here and B becomes an MDI child; with
                                                // symbolInfo already set, both A and B become MDI
                                                // children.
                                                if (i1 == 0 && symbolInfo == null) {
                                                    this.isResetData = false;
                                                    this.ApplySymbol(newsymbolInfoBaseData[0]);
                                                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                                                        this.Tag = symbolInfo.Name;
                                                    }));
                                                    ApplyAccount(m_tradingAccount);
                                                } else {
                                                    this.mdiWindow.AddMdiChild(newsymbolInfoBaseData[i1], newsymbolInfoBaseData[i1].Name);
                                                }
                                            }
                                        }

                                    }


                                }
                            }
                            break;
                        case EventPlatformChannelEnum.TradingAccountSelected:
                            // Dispatcher.Invoke is synchronous, so the lock status update and the
                            // clearing of account data finish on the UI thread before the account
                            // matching below starts.
                            this.Dispatcher.Invoke(new Action(() => {
                                UpdateLockAccountStatus();
                            }));
                            this.Dispatcher.Invoke(new Action(() => {
                                this.SelectedAccount.AccountDataClear();
                            }));
                            // When both m_broker and m_account are set, the first account from
                            // TradeAPI whose BrokerId and AccountId both match is applied. The
                            // pair is then emptied whether or not a match was found, so it is used
                            // for one selection only.
                            if (!string.IsNullOrEmpty(this.m_broker) && !string.IsNullOrEmpty(this.m_account)) {
                                List<TradingAccount> accounts = TradeAPI.GetTradingAccount();
                                foreach (TradingAccount account in accounts) {
                                    if (account.BrokerId == this.m_broker && account.AccountId == this.m_account) {
                                        // ApplyAccount runs before AcceptTradingAccount for
                                        // the matched account; keep that order.
                                        ApplyAccount(account);
                                        commonLogs.Debug(this, "[OnEventPlatformMessage] TradingAccountSelected " + account.BrokerId + " " + account.AccountId);
                                        AcceptTradingAccount(account);
                                        break;
                                    }
                                }

                                this.m_broker = "";
                                this.m_account = "";
                            } else {
                                // With no stored pair, the account comes from the message args.
                                // When Args is not a TradingAccount, AcceptTradingAccount is still
                                // called, with null.
                                TradingAccount tradingAccount = eventPlatformArgs.Args as TradingAccount;
                                if (tradingAccount == null)
                                    commonLogs.Debug(this, "[OnEventPlatformMessage] TradingAccountSelected tradingAccount is null");

                                if (tradingAccount != null)
                                    commonLogs.Debug(this, "[OnEventPlatformMessage] TradingAccountSelected " + tradingAccount.BrokerId + " " + tradingAccount.AccountId);
                                AcceptTradingAccount(eventPlatformArgs.Args as TradingAccount);
                            }

                            break;
                        case EventPlatformChannelEnum.SetSyncSymbol:
                            // The sync flag changes only once the widget is loaded; before that
                            // the message is dropped. OnChangeSymbol is always unsubscribed first
                            // and then subscribed again only when SyncSymbol is true, so it is
                            // removed before it can be added again.
                            SetSyncSymbolEventPlatformArgs syncSymbolEventPlatformArgs = (eventPlatformArgs as SetSyncSymbolEventPlatformArgs);
                            if (syncSymbolEventPlatformArgs != null) {
                                if (isLoaded) {
                                    this.SyncSymbol = syncSymbolEventPlatformArgs.IsSync;
                                    if (this.changeSymbolPlatform != null) {
                                        this.changeSymbolPlatform.Unsubscribe(this.OnChangeSymbol);
                                        if (this.SyncSymbol)
                                            this.changeSymbolPlatform.Subscribe(this.OnChangeSymbol);
                                    }
                                }
                            }
                            break;
                    }
                }
            } catch (Exception ex) {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// The obj payload is unused. The order-type matrix is reloaded for the currently selected
        /// account and broker, then GetMarketTIF runs. A failure in the first call skips the second
        /// and is logged.
        /// </summary>
        private void OnOrderTypeMatrixUpdate(object obj) {
            try {
                GetOrderTypeMatrix(SelectedAccount.Account, SelectedAccount.BrokerID);
                GetMarketTIF();
            } catch (Exception ex) {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Subscribed only while SyncSymbol is true (see SetSyncSymbol). Unlike the channel path,
        /// it checks no Guid, and it does not update Tag or republish the account; it only clears
        /// isResetData and applies the symbol.
        /// </summary>
        private void OnChangeSymbol(object obj) {
            try {
                EventPlatformArgs eventPlatformArgs = obj as EventPlatformArgs;
                if (eventPlatformArgs != null) {

                    SymbolInfoBase symbolInfoBase = eventPlatformArgs.Args as SymbolInfoBase;
                    if (symbolInfoBase != null) {
                        this.isResetData = false;
                        this.ApplySymbol(symbolInfoBase);
                    }
                }
            } catch (Exception ex) {
                commonLogs.Error(this, ex);
            }
        }
        #endregion

        /// <summary>
        /// Publishes the account tagged with this widget and its channel. A null account is
        /// published as it is.
        /// </summary>
        private void ApplyAccount(TradingAccount tradingAccount) {
            AccountApplyEventPlatformArgs eventPlatformArgs = new AccountApplyEventPlatformArgs(this, channel);
            eventPlatformArgs.TradingAccount = tradingAccount;
            this.eventPlatform.Publish(eventPlatformArgs);
        }

        /// <summary>
        /// Runs in two phases. The first phase always runs: it hides the search mask, stores
        /// m_symbolInfoBase, sends the change message and queues the column layout. The second
        /// phase, which does the subscription swap and account reload, runs only after
        /// isFirstLoaded. Before that, the symbol is only parked in temp_symbolInfoBase.
        /// </summary>
        protected override void ApplySymbol(SymbolInfoBase symbolInfoBase) {
            if (mdiWindow != null)
                mdiWindow.HideSearchMask();

            m_symbolInfoBase = symbolInfoBase;
            if (m_symbolInfoBase != null) {

                if (mdiWindow != null) {
                    // The message name ends with this mdiWindow's hash code, which ties it to that
                    // window instance. It is sent only when both mdiWindow and the symbol are
                    // non-null.
                    I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.SendMessage,
                            m_symbolInfoBase, "ChangeSymbol_" + mdiWindow.GetHashCode());
                }

                //修改Column
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() => {
                    // Queued at ContextIdle, so it runs after pending higher-priority UI work and
                    // reads m_symbolInfoBase at that time. If another ApplySymbol ran in between,
                    // the later symbol's layout is applied. An exception, such as a column index
                    // that is out of range, is logged and stops the rest of the layout.
                    try {
                        // The "TC.O" prefix chooses between two fixed column sets. For these
                        // symbols, myDataGrid column 5 is shown only when SelectedGreeks is
                        // non-empty, and SetPriceBackground runs only in that case.
                        if (m_symbolInfoBase.Symbol.StartsWith("TC.O")) {
                            if (!string.IsNullOrEmpty(SelectedGreeks)) {
                                myDataGrid.Columns[5].Visibility = Visibility.Visible;
                                SetPriceBackground();
                            }

                            //顯示隱藏Order成交明細
                            foreach (MenuItem menuItem in contextMenu_position.Items) {
                                // Position menu tags "3" to "6" map to the dataGrid_position
                                // column with the same index. The item is always shown, and its
                                // column is shown when checked. An unchecked item leaves its
                                // column's visibility as it was.
                                if (menuItem.Tag.ToString() == "3") {
                                    menuItem.Visibility = Visibility.Visible;
                                    if (menuItem.IsChecked) {
                                        dataGrid_position.Columns[3].Visibility = Visibility.Visible;
                                    }
                                } else if (menuItem.Tag.ToString() == "4") {
                                    menuItem.Visibility = Visibility.Visible;
                                    if (menuItem.IsChecked) {
                                        dataGrid_position.Columns[4].Visibility = Visibility.Visible;
                                    }
                                } else if (menuItem.Tag.ToString() == "5") {
                                    menuItem.Visibility = Visibility.Visible;
                                    if (menuItem.IsChecked) {
                                        dataGrid_position.Columns[5].Visibility = Visibility.Visible;
                                    }
                                } else if (menuItem.Tag.ToString() == "6") {
                                    menuItem.Visibility = Visibility.Visible;
                                    if (menuItem.IsChecked) {
                                        dataGrid_position.Columns[6].Visibility = Visibility.Visible;
                                    }
                                }
                            }
                            // Restarts column sizing after visibility changes, because hidden or
                            // shown columns change the widths the grid needs.
                            StartSetColumnWidthTimer(dataGrid_position);

                            //顯示隱藏Quote列
                            foreach (MenuItem menuItem in contextMenu_quote.Items) {
                                // Every quote menu item's tag is parsed as a column index. Items
                                // "0" and "1" are hidden from the menu, and their columns are
                                // forced visible after the loop whatever their check state. A tag
                                // that is not numeric makes Int32.Parse throw, which ends the
                                // layout.
                                menuItem.Visibility = Visibility.Visible;
                                if (menuItem.Tag.ToString() == "0" || menuItem.Tag.ToString() == "1") {
                                    menuItem.Visibility = Visibility.Hidden;
                                    continue;
                                } else {
                                    int columnIndex = Int32.Parse(menuItem.Tag.ToString());
                                    if (menuItem.IsChecked) {
                                        dataGrid_quote.Columns[columnIndex].Visibility = Visibility.Visible;
                                    } else {
                                        dataGrid_quote.Columns[columnIndex].Visibility = Visibility.Hidden;
                                    }
                                }
                            }
                            dataGrid_quote.Columns[0].Visibility = Visibility.Visible;
                            dataGrid_quote.Columns[1].Visibility = Visibility.Visible;
                            StartSetColumnWidthTimer(dataGrid_quote);

                            menuItem_greeks.Visibility = Visibility.Visible;
                        } else {
                            // For other symbols, the greeks column is hidden and
                            // SetPriceBackground runs with no SelectedGreeks condition.
                            myDataGrid.Columns[5].Visibility = Visibility.Hidden;
                            SetPriceBackground();
                            //顯示隱藏Order成交明細
                            foreach (MenuItem menuItem in contextMenu_position.Items) {
                                // Menu items "3" to "6" are hidden, and their columns are hidden
                                // below whatever their check state, so the checked states stay on
                                // the items for the next matching symbol.
                                if (menuItem.Tag.ToString() == "3") {
                                    menuItem.Visibility = Visibility.Hidden;
                                } else if (menuItem.Tag.ToString() == "4") {
                                    menuItem.Visibility = Visibility.Hidden;
                                } else if (menuItem.Tag.ToString() == "5") {
                                    menuItem.Visibility = Visibility.Hidden;
                                } else if (menuItem.Tag.ToString() == "6") {
                                    menuItem.Visibility = Visibility.Hidden;
                                }
                            }
                            dataGrid_position.Columns[3].Visibility = Visibility.Hidden;
                            dataGrid_position.Columns[4].Visibility = Visibility.Hidden;
                            dataGrid_position.Columns[5].Visibility = Visibility.Hidden;
                            dataGrid_position.Columns[6].Visibility = Visibility.Hidden;
                            StartSetColumnWidthTimer(dataGrid_position);

                            //顯示隱藏Quote列
                            foreach (MenuItem menuItem in contextMenu_quote.Items) {
                                // Tags "4" and "10" are hidden from the menu but their columns are
                                // forced visible. Tags "0", "1", "3" and "5" are hidden in both
                                // the menu and the grid. Every other tag follows its check state.
                                // For example, a checked "7" shows column 7, while a checked "3"
                                // stays hidden.
                                menuItem.Visibility = Visibility.Visible;
                                if (menuItem.Tag.ToString() == "4" || menuItem.Tag.ToString() == "10") {
                                    menuItem.Visibility = Visibility.Hidden;
                                    continue;
                                } else if (menuItem.Tag.ToString() == "0" || menuItem.Tag.ToString() == "1" ||
                                        menuItem.Tag.ToString() == "3" || menuItem.Tag.ToString() == "5") {
                                    menuItem.Visibility = Visibility.Hidden;
                                    continue;
                                } else {
                                    int columnIndex = Int32.Parse(menuItem.Tag.ToString());
                                    if (menuItem.IsChecked) {
                                        dataGrid_quote.Columns[columnIndex].Visibility = Visibility.Visible;
                                    } else {
                                        dataGrid_quote.Columns[columnIndex].Visibility = Visibility.Hidden;
                                    }
                                }
                            }
                            dataGrid_quote.Columns[4].Visibility = Visibility.Visible;
                            dataGrid_quote.Columns[10].Visibility = Visibility.Visible;

                            dataGrid_quote.Columns[0].Visibility = Visibility.Hidden;
                            dataGrid_quote.Columns[1].Visibility = Visibility.Hidden;
                            dataGrid_quote.Columns[3].Visibility = Visibility.Hidden;
                            dataGrid_quote.Columns[5].Visibility = Visibility.Hidden;
                            StartSetColumnWidthTimer(dataGrid_quote);

                            menuItem_greeks.Visibility = Visibility.Hidden;
                        }

                    } catch (Exception ex) {
                        commonLogs.Error(this, ex);
                    }
                }));
            }

            // Re-arms the first-event flags, so the first greeks, quote and position updates after
            // a symbol switch repeat their one-time work, such as the column-width timer in
            // QuoteAPI_OnGreeksData.
            isQuoteSummaryFirstOnGreeksData = true;
            isQuoteSummaryFirstOnQuoteData = true;
            isFirstPositionTrack = true;

            // Before the first load completes, nothing is subscribed; the symbol is only kept in
            // temp_symbolInfoBase.
            if (!isFirstLoaded) {
                //程序啟動時設定
                temp_symbolInfoBase = symbolInfoBase;
            } else {
                // A VirtualSettlementSymbolInfo is unwrapped to its inner SymbolInfo for the rest
                // of this method. m_symbolInfoBase, set above, keeps the wrapper as it was passed
                // in.
                VirtualSettlementSymbolInfo virtualSymbol = symbolInfoBase as VirtualSettlementSymbolInfo;
                if (virtualSymbol != null) {
                    symbolInfoBase = virtualSymbol.SymbolInfo;
                }

                // OrderQty is reset to 0 when the second dot-separated segment differs between the
                // old and new symbol. For example, "A.B.C" to "A.D.C" compares "B" with "D" and
                // resets it, while "A.B.C" to "A.B.E" keeps it. A symbol with no dot throws on
                // index 1 and also resets it.
                if (!String.IsNullOrEmpty(SubedSymbol)) {
                    try {
                        string[] newSymbol_array = symbolInfoBase.Symbol.Split('.');
                        string[] oldSymbol_array = SubedSymbol.Split('.');
                        if (oldSymbol_array[1] != newSymbol_array[1])
                            layoutSave.OrderQty = 0;

                    } catch (Exception) {
                        layoutSave.OrderQty = 0;
                    }
                }
                // The reset path runs only when a symbol was subscribed before. It then clears all
                // quote state and subscribes at once. For a first subscription, no reset is done
                // and DoSubSymbol is queued at ContextIdle instead.
                bool _isResetWidget = true;
                if (String.IsNullOrEmpty(SubedSymbol))
                    _isResetWidget = false;

                // Runs before base.ApplySymbol, so it is passed the Symbol value held before that
                // call.
                DoUnSubSymbol(this.Symbol);
                // base.ApplySymbol and the group-account enable update are skipped while the
                // widget is not loaded. Unsubscribing and subscribing still happen.
                if (isLoaded) {
                    base.ApplySymbol(symbolInfoBase);
                    UpdateGroupAccountEnableStatus();
                }

                if (_isResetWidget) {
                    ResetData();
                    DoSubSymbol(symbolInfoBase.Symbol);
                } else {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() => {
                        DoSubSymbol(symbolInfoBase.Symbol);
                    }));
                }
                // The flat button reads "AllSell" for symbols with the "TC.S." prefix and "Flat"
                // for all others. The text is set on the UI thread at ContextIdle.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() => {
                    if (symbolInfoBase.Symbol.StartsWith("TC.S.")) {
                        btn_flat.Content = I4Framework.Func.GetResource("AllSell", "全卖").ToString();
                    } else {
                        btn_flat.Content = I4Framework.Func.GetResource("Flat", "全平").ToString();
                    }
                }));

                ChangeWindowTitle();

                // A null symbol returns here and skips the account-dependent reloads below.
                if (symbolInfoBase == null) {
              
                    return;
                }

                // Reloads data tied to the account and the new symbol in this order: accept the
                // current account, then report, position and margin.
                AcceptTradingAccount(this.m_tradingAccount);
                ReLoadReport();
                UpdatePosition();
                ReLoadMargin();
            }
        }

        #region 行情實時 Clear
        /// <summary>
        /// Clears saveQuoteData and blanks every ladder row in place. The row objects are kept, so
        /// the row count and the grid binding stay the same. Any exception is logged and leaves the
        /// reset partly done, with isResetData not set.
        /// </summary>
        private void ResetData() {
            try {
                saveQuoteData.Clear();

                if (QuoteDataGridItemsSource != null) {
                    for (int i1 = 0; i1 < QuoteDataGridItemsSource.Count; i1++) {
                        this.QuoteDataGridItemsSource[i1].PriceF = "";
                        this.QuoteDataGridItemsSource[i1].Price = "";
                        this.QuoteDataGridItemsSource[i1].PriceB = "";
                        this.QuoteDataGridItemsSource[i1].PriceLong = long.MinValue;

                        this.QuoteDataGridItemsSource[i1].BidSnapShot = "";
                        this.QuoteDataGridItemsSource[i1].AskSnapShot = "";

                        this.QuoteDataGridItemsSource[i1].PricebyVol = "";
                        this.QuoteDataGridItemsSource[i1].PriceVolBid = "";
                        this.QuoteDataGridItemsSource[i1].PriceVolAsk = "";

                        this.QuoteDataGridItemsSource[i1].Bid = "";
                        this.QuoteDataGridItemsSource[i1].Ask = "";
                        this.QuoteDataGridItemsSource[i1].Buy = "";
                        this.QuoteDataGridItemsSource[i1].Sell = "";

                        this.QuoteDataGridItemsSource[i1].TradeQuantityString = "";

                        this.QuoteDataGridItemsSource[i1].ReportBuyWidth = new GridLength(0);
                        this.QuoteDataGridItemsSource[i1].ReportSellWidth = new GridLength(0);

                        this.QuoteDataGridItemsSource[i1].Color_CenterLine = 0;
                        this.QuoteDataGridItemsSource[i1].BuyWork = "";
                        this.QuoteDataGridItemsSource[i1].BuyWork2 = "";
                        this.QuoteDataGridItemsSource[i1].BuyMatch = "";
                        this.QuoteDataGridItemsSource[i1].BuyMatch2 = "";

                        this.QuoteDataGridItemsSource[i1].Alert = "";

                        this.QuoteDataGridItemsSource[i1].BidMarketRatio = 0;
                        this.QuoteDataGridItemsSource[i1].AskMarketRatio = 0;
                        this.QuoteDataGridItemsSource[i1].BidMarketRatio2 = 0;
                        this.QuoteDataGridItemsSource[i1].AskMarketRatio2 = 0;
                        this.QuoteDataGridItemsSource[i1].MarketMax = 0;

                        this.QuoteDataGridItemsSource[i1].TradeQuantity = 0;
                        QuoteDataGridItemsSource[i1].FlagOfBuySell = 0;

                        this.QuoteDataGridItemsSource[i1].Color_OrderBack = 42;
                        this.QuoteDataGridItemsSource[i1].Color_OrderBackBid = 42;
                        this.QuoteDataGridItemsSource[i1].Color_OrderBackAsk = 42;
                        this.QuoteDataGridItemsSource[i1].Color_OrderBackOCOBid = 0;
                        this.QuoteDataGridItemsSource[i1].Color_OrderBackOCOAsk = 0;

                        this.QuoteDataGridItemsSource[i1].TradeVolume = "";
                    }
                }

                // Price levels are set to Int64.MinValue instead of 0. With the first-quote flags
                // re-armed and the price-time dictionaries emptied, the next quote is handled as
                // the first for the new symbol.
                isFirstQuote = true;
                isFirstSetPrice = true;
                dict_price_time_ask.Clear();
                dict_price_time_bid.Clear();

                bestAsk = Int64.MinValue;
                bestBid = Int64.MinValue;
                tradingPrice = Int64.MinValue;
                midPrice = Int64.MinValue;
                simPrice = Int64.MinValue;
                highPrice = Int64.MinValue;
                lowPrice = Int64.MinValue;

                nCenterPrice = Int64.MinValue;
                m_bidQuantity = 0;
                m_askQuantity = 0;

                centerLinePrice = Int64.MinValue;
                last_centerLinePrice = Int64.MinValue;

                tradeVolume = 0;
                m_PriceVolMax = 0;
                m_PricebyVolMax = 0;
                m_MarketMax = 0;

                yesterdayDate = new DateTime(2000, 1, 1);
                m_tradeVolume = 0;
                m_flagOfBuySell = 0;
                tradingQuantity = 0;

                iv = "";
                biv = "";
                siv = "";
                miv = "";

                delta = "";
                gamma = "";
                theta = "";
                vega = "";
                rho = "";

                // The quote summary and the greek strings are cleared together, so values from the
                // old symbol cannot show until QuoteAPI_OnGreeksData fills them again.
                QuoteSummary.ClearData();

                // Marks the reset done; ChangeSize rebuilds the rows only after it.
                isResetData = true;
                alreadyResetData = true;
            } catch (Exception ex) {
                commonLogs.Error(this, ex);
            }
        }
        #endregion

        #region ON QUOTE

        /// <summary>
        /// The filter compares greeks.Symbol with SubedSymbol, and the symbol parameter is not
        /// used. Values are copied into QuoteSummary and the fields that ResetData clears, and then
        /// UpdateGreeks runs. The column-width timer starts only on the first greeks update after
        /// each ApplySymbol, because ApplySymbol sets the flag back to true.
        /// </summary>
        private void QuoteAPI_OnGreeksData(string symbol, GreeksData greeks) {
            if (greeks.Symbol != this.SubedSymbol)
                return;

            QuoteSummary.Delta = greeks.DeltaString;
            QuoteSummary.lDelta = greeks.Delta;
            QuoteSummary.IV = greeks.ImpVolString;
            QuoteSummary.IVChange = greeks.ImpVolChangeString;

            iv = greeks.ImpVolString;
            biv = greeks.BIVString;
            siv = greeks.SIVString;
            miv = greeks.MIVString;
            delta = greeks.DeltaString;
            gamma = greeks.GammaString;
            theta = greeks.ThetaString;
            vega = greeks.VegaString;
            rho = greeks.RhoString;

            UpdateGreeks();
            if (isQuoteSummaryFirstOnGreeksData) {
                isQuoteSummaryFirstOnGreeksData = false;
                StartSetColumnWidthTimer(dataGrid_quote);
            }
        }
        #endregion
    }
}
