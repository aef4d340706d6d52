/*
 * Part of a WPF order-entry widget that takes group-account position and margin replies from
 * TradeAPI, keeps only those for the widget's trading account and symbol, and copies their figures
 * into SelectedAccount while switching the close-net, flat and reverse actions on or off. The
 * quantity to order is edited through preset buttons, a text box, mouse clicks and a spinner; the
 * click, typing and spinner paths write viewModel.NumberSetterControlViewModel.CurrentNumber and
 * then recompute the per-sub-account quantities through UpdateGroupAccountOrderQty. On load it
 * wires grid scroll handlers, applies a held symbol on a background task and announces the symbol
 * to other windows. The order and visibility of four grids' columns are read from
 * user_setting_file and written back whenever the user moves a column, with the change handlers
 * detached while a restore runs. Dispose unhooks the API events, and static helpers read INI files
 * through the Win32 profile functions.
 */
using Puzzle.Predefine.Domains.Services.Order;
using I4Framework;
using Puzzle.Predefine.Domains;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using I4Framework.Define;

namespace FlashOrderBox.Views
{
    public partial class FlashOrderBoxView : Puzzle.Predefine.Domains.SimpleSymbolWidget
    {
        /// <summary>
        /// The instrument last applied to the widget, as ApplySymbol received it.
        /// </summary>
        private SymbolInfoBase m_symbolInfoBase = null;

        /// <summary>
        /// Handles a position pushed for a group account. Replies arriving before the widget is
        /// ready are dropped, and so is any position for a different broker/account pair or a
        /// different instrument.
        /// </summary>
        private void TradeAPI_OnGrpAcctPosition(Puzzle.Predefine.Domains.Services.Order.Position position, string txid, bool isLast)
        {
            if (isNotReady) return;
            if (position.AccountID != m_tradingAccount.AccountId||position.BrokerID!=m_tradingAccount.BrokerId)return;
            string convertSymbol = ConvertFromHOT(Symbol);
            // The instrument may arrive under either spelling, so a position is accepted when its
            // symbol equals the widget's Symbol or the ConvertFromHOT form of it.
            if (position.Symbol != Symbol && position.Symbol != convertSymbol) return;
            HandlerPosition(position);

        }
        /// <summary>
        /// Copies one position's figures into SelectedAccount, then derives which closing actions
        /// may be offered. Example: long 3 and short 1 enables close-net, flat and reverse; long 2
        /// and short 2 enables only flat, since the net is zero; long 0 and short 0 disables all
        /// three.
        /// </summary>
        private void HandlerPosition(Puzzle.Predefine.Domains.Services.Order.Position position)
        {
            SelectedAccount.ShortAvgPrice = position.ShortAvgPrice;
            SelectedAccount.ShortAvgPriceString=position.ShortAvgPriceString;
            SelectedAccount.LongAvgPrice = position.LongAvgPrice;
            SelectedAccount.LongAvgPriceString=position.LongAvgPriceString;
            SelectedAccount.ShortQty = position.SumShortQty;
            SelectedAccount.LongQty = position.SumLongQty;
            SelectedAccount.LongFloatProfitByTrade = position.LongFloatProfitByTrade;
            SelectedAccount.ShortFloatProfitByTrade = position.ShortFloatProfitByTrade;
            SelectedAccount.FloatProfitByTrade = position.FloatProfitByTrade;
            SelectedAccount.LongFloatProfitByDate = position.LongFloatProfitByDate;
            SelectedAccount.ShortFloatProfitByDate = position.ShortFloatProfitByDate;
            SelectedAccount.FloatProfitByDate = position.FloatProfitByDate;
            SelectedAccount.TodayProfit = position.TodayProfit;
            SelectedAccount.TodayBuyQty = position.TodayBuyQty;
            SelectedAccount.TodaySellQty = position.TodaySellQty;
            // The view model's position quantity and SelectedAccount.SumQty both take
            // position.Quantity, so the number setter and the account row show the same total.
            viewModel.NumberSetterControlViewModel.PositionQty = position.Quantity;
            SelectedAccount.SumQty = position.Quantity;
            SelectedAccount.SumAvgPriceString = position.AveragePriceString;

            // Runs after SelectedAccount already holds the new quantities and prices.
            CheckMarginInfoVisible();
            if (SelectedAccount.LongQty > 0 || SelectedAccount.ShortQty > 0)
            {               
                // Close-net only makes sense when the two sides differ, because equal long and
                // short quantities leave nothing net to close.
                if (!(SelectedAccount.LongQty == SelectedAccount.ShortQty)) 
                    viewModel.EnableCloseNet = true;
                else 
                    viewModel.EnableCloseNet = false;
                viewModel.EnableFlat = true;
                // For symbols starting with "TC.S" reverse and close-net are always off,
                // overriding the result just computed; flat stays enabled.
                if (Symbol.StartsWith("TC.S"))
                {
                    viewModel.EnableReverse = false;
                    viewModel.EnableCloseNet = false;
                }
                else
                {
                    if (SelectedAccount.LongQty == SelectedAccount.ShortQty)
                        viewModel.EnableReverse = false;
                    else
                        viewModel.EnableReverse = true;
                }
            }
            else
            {
                viewModel.EnableCloseNet = false;
                viewModel.EnableFlat = false;
                viewModel.EnableReverse = false;
            }
        }
        /// <summary>
        /// Asks TradeAPI for margin again: once per sub-account for a group, or once for a single
        /// account. The replies come back through TradeAPI_OnBalanceMargin, which refills
        /// dict_acc_ExcessEquity.
        /// </summary>
        private void ReLoadMargin()
        {
            // Cleared before querying so that sub-accounts of a previously selected account do not
            // stay in the group total.
            dict_acc_ExcessEquity.Clear();
            if (m_tradingAccount != null)
            {
                if (m_tradingAccount.AccountGroupType == AccountGroupType.Group)
                {
                    foreach (var sub in m_tradingAccount.SubAccounts)
                    {
                        TradeAPI.QueryMargin(sub.BrokerId, sub.AccountId, string.Empty);
                    }
                }
                else
                {
                    TradeAPI.QueryMargin(m_tradingAccount.BrokerId, m_tradingAccount.AccountId, string.Empty);
                }
            }
        }
        /// <summary>
        /// Turns a margin reply into the excess-equity text shown for the account. A group sums the
        /// last parsed value of every sub-account that has replied; a single account shows its own
        /// value directly. Only the single-account branch also sets TryExcessEquity and calls
        /// CheckMarginInfoVisible.
        /// </summary>
        private void TradeAPI_OnBalanceMargin(BalanceMargin margin, string txid, bool isLast)
        {
            if (isNotReady) return;

            if (m_tradingAccount.AccountGroupType == AccountGroupType.Group)
            {
                foreach (SubAccount info in m_tradingAccount.SubAccounts)
                {
                    if (info.BrokerId == margin.BrokerID && info.AccountId == margin.AccountID)
                    {
                        // Replies quoted in a currency other than "BaseCurrency" are skipped; an
                        // empty currency is accepted. The continue moves on to the next
                        // sub-account, so such a reply is not recorded.
                        if (!string.IsNullOrEmpty(margin.CurrencyToClient) && margin.CurrencyToClient != "BaseCurrency")
                        {
                            continue;
                        }
                        var strExcessEquity = margin.ExcessEquity;
                        var val = 0m;
                        // A value that does not parse leaves the sub-account's previous entry
                        // unchanged, so the total still contains its last good figure.
                        if (decimal.TryParse(strExcessEquity, out val))
                            dict_acc_ExcessEquity[margin.BrokerID + "-" + margin.AccountID] = val;

                        break;
                    }
                }
                // Example: sub-accounts holding 250.75 and 100 give 350.75, shown as "350.75" with
                // N2 or "351" with N0.
                var totalExcessEquity = 0m;
                foreach (var key in dict_acc_ExcessEquity.Keys.ToList())
                {
                    totalExcessEquity += dict_acc_ExcessEquity[key];
                }
                var sfstr = "N2";
                if (_gobalSetting != null)
                {
                    // Only the text "Integer" switches to whole numbers; "N2" and any other value
                    // keep the default of two decimals.
                    if (_gobalSetting.MarginIsIntegerType.ToString() == "Integer")
                        sfstr = "N0";
                    else if (_gobalSetting.MarginIsIntegerType.ToString() == "N2")
                        sfstr = "N2";
                }
                SelectedAccount.ExcessEquity = totalExcessEquity.ToString(sfstr);
            }
            else
            {
                // A reply for another account is ignored here, as is one in a non-base currency.
                if (margin.AccountID != m_tradingAccount.AccountId || margin.BrokerID != m_tradingAccount.BrokerId) return;
                if (!string.IsNullOrEmpty(margin.CurrencyToClient) && margin.CurrencyToClient != "BaseCurrency")
                {
                    return;
                }
                var sfstr = "N2";
                if (_gobalSetting != null)
                {
                    if (_gobalSetting.MarginIsIntegerType.ToString() == "Integer")
                        sfstr = "N0";
                    else if (_gobalSetting.MarginIsIntegerType.ToString() == "N2")
                        sfstr = "N2";
                }
                string str = "";
                decimal val;
                // A number is formatted with the chosen pattern; text that does not parse is shown
                // exactly as received.
                if (decimal.TryParse(margin.ExcessEquity, out val))
                    str = val.ToString(sfstr);
                else
                    str = margin.ExcessEquity;
                SelectedAccount.ExcessEquity = str;
                string tryStr = "";
                decimal val1;
                // The try value follows the same rule as ExcessEquity: formatted when it parses,
                // passed through otherwise.
                if (decimal.TryParse(margin.TryExcessEquity, out val1))
                    tryStr = val1.ToString(sfstr);
                else
                    tryStr = margin.TryExcessEquity;
                SelectedAccount.TryExcessEquity = tryStr;
                CheckMarginInfoVisible();
            }
        }
        /// <summary>
        /// Depth-first search of the visual tree below dep. Returns the first Image found, checking
        /// each child before descending into it, or null when none exists.
        /// </summary>
        private static Image GetImageBtn(DependencyObject dep)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                DependencyObject obj = VisualTreeHelper.GetChild(dep, i);

                if (obj != null && obj is Image)
                    return obj as Image;
                Image result = GetImageBtn(obj);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Runs each time the control is loaded. The scroll viewers are looked up only while still
        /// null, so a second load does not attach the scroll and size handlers twice.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //绑定dataGrid_position滚动条事件
                if (scrollViewer_position == null)
                {
                    scrollViewer_position = GetScrollViewer(dataGrid_position);
                    if (scrollViewer_position != null)
                    {
                        scrollViewer_position.ScrollChanged += scrollViewer_position_ScrollChanged;
                        scrollViewer_position.SizeChanged += scrollViewer_position_SizeChanged;
                    }
                }
                if (scrollViewer_quote == null)
                {
                    scrollViewer_quote = GetScrollViewer(dataGrid_quote);
                    if (scrollViewer_quote != null)
                    {
                        scrollViewer_quote.ScrollChanged += scrollViewer_quote_ScrollChanged;
                        scrollViewer_quote.SizeChanged += scrollViewer_quote_SizeChanged;
                    }
                }
                // Settings are reapplied on every load, while font size and data reset happen only
                // on the first.
                SetSettingItem();
                if (!isFirstLoaded)
                {
                    isFirstLoaded = true;
                    SettingFontSize();
                    Image imgBtn = GetImageBtn(myDataGrid);
                    ResetData();
                }
                // Set before the symbol is applied, so code that checks isLoaded sees the control
                // as loaded.
                isLoaded = true;
                SendSetSyncSymbolMessageToSymbolSearch();
                // Symbols are applied off the UI thread. The stored symbol goes through the base
                // class first; a symbol held in temp_symbolInfoBase is then applied through this
                // class's ApplySymbol and cleared, so it is applied only once.
                Task.Run(() => {
                    if (m_symbolInfoBase != null)
                    {
                        base.ApplySymbol(m_symbolInfoBase);
                    }
                    if (temp_symbolInfoBase != null)
                    {
                        ApplySymbol(temp_symbolInfoBase);
                        temp_symbolInfoBase = null;
                    }
                });
                if (System.IO.File.Exists(user_setting_file))
                {
                    // The menu handler is called with null sender and arguments, so it must not
                    // depend on either.
                    MenuItem_Click_1(null, null);
                }
                if (m_symbolInfoBase != null)
                {
                    if (mdiWindow != null)
                    {
                        // The message group carries the hash code of the hosting window, tying the
                        // symbol change to that window.
                        Func.SendMessage(this, MessageType.Add, m_symbolInfoBase, "ChangeSymbol_" + mdiWindow.GetHashCode().ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading is logged and the control stays up.
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Only the flag is cleared; event subscriptions remain until Dispose.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            isLoaded = false;
        }
        /// <summary>
        /// Posted at ContextIdle, so publishing waits until pending layout and input work is done.
        /// The same SyncSymbol state and channel go both to the event platform and to the hosting
        /// window, each only when present.
        /// </summary>
        private void SendSetSyncSymbolMessageToSymbolSearch()
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new ThreadStart(delegate ()
            {
                SetSyncSymbolEventPlatformArgs args = new SetSyncSymbolEventPlatformArgs(this, channel) { IsSync = SyncSymbol };
                if (eventPlatform != null)
                {
                    eventPlatform.Publish(args);
                }
                if (mdiWindow != null)
                {
                    mdiWindow.SendMessage(args);
                }
            }));
        }
        /// <summary>
        /// Normalises a button's content to a number and formats it for the current mode; for
        /// example "+10" gives "10" in set mode and "+10" otherwise.
        /// </summary>
        private string CheckNumberButtonContent(bool isSet, object obj)
        {
            return GetNumberString(GetNumber(obj), isSet);
        }
        /// <summary>
        /// Returns 0 for null or unparseable content. Whitespace and then '+' signs are trimmed
        /// before parsing, so " +20 " gives 20, while "-3" keeps its sign and gives -3.
        /// </summary>
        private int GetNumber(object obj)
        {
            if (obj == null) return 0;
            int number;
            if (int.TryParse(obj.ToString().Trim().Trim('+'), out number))
            {
                return number;
            }
            else
                return 0;
        }
        /// <summary>
        /// In add mode the number carries a leading '+', so the preset buttons show that they add
        /// to the current quantity.
        /// </summary>
        private string GetNumberString(int qty, bool isSet)
        {
            if (isSet)
                return qty.ToString();
            else
                return "+" + qty.ToString();
        }

        /// <summary>
        /// A right click on a preset button opens the matching hidden text box, filled with the
        /// button's number without its '+'. The button's Tag, "1" to "6", selects the box; any
        /// other tag opens nothing.
        /// </summary>
        private void btnQty_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                if (button.Tag != null)
                {
                    TextBox textBox = null;
                    switch (button.Tag.ToString())
                    {
                        case "1":
                            textBox = textBox_qty1;
                            break;
                        case "2":
                            textBox = textBox_qty2;
                            break;
                        case "3":
                            textBox = textBox_qty3;
                            break;
                        case "4":
                            textBox = textBox_qty4;
                            break;
                        case "5":
                            textBox = textBox_qty5;
                            break;
                        case "6":
                            textBox = textBox_qty6;
                            break;
                    }
                    if (textBox != null)
                    {
                        textBox.Text = GetNumber(button.Content).ToString();
                        textBox.Visibility = Visibility.Visible;
                        textBox.Focus();
                        textBox.SelectAll();
                    }
                }
                // Marked handled even when no box opens, so the right click goes no further.
                e.Handled = true;
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Hides the editor as soon as keyboard focus leaves it.
        /// </summary>
        private void textBox_qty_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Commits an edited preset when the editor loses focus. The editor's Tag picks the button:
        /// "1" to "6" map to btn_1, btn_5, btn_10, btn_20, btn_50 and btn_100 in that order.
        /// Example: tag "3", text "15", add mode puts "+15" on btn_10.
        /// </summary>
        private void textBox_qty_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            try
            {
                int iqty;
                if (int.TryParse(textBox.Text, out iqty))
                {
                    bool isset = viewModel.NumberSetterControlViewModel.NumberSetterOperatingType == DataModels.NumberSetterOperatingTypeEnum.Set;
                    switch (textBox.Tag.ToString())
                    {
                        case "1":
                            btn_1.Content = GetNumberString(iqty, isset);
                            break;
                        case "2":
                            btn_5.Content = GetNumberString(iqty, isset);
                            break;
                        case "3":
                            btn_10.Content = GetNumberString(iqty, isset);
                            break;
                        case "4":
                            btn_20.Content = GetNumberString(iqty, isset);
                            break;
                        case "5":
                            btn_50.Content = GetNumberString(iqty, isset);
                            break;
                        case "6":
                            btn_100.Content = GetNumberString(iqty, isset);
                            break;
                    }
                }
                // The editor is hidden whether or not the text parsed; unparseable text leaves the
                // button's content as it was.
                textBox.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
        }

        private void textBox_qty_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Return writes the plain number to the button with no '+' prefix, whatever the
                // current mode.
                if (e.Key == Key.Return || e.Key == Key.Return)
                {
                    TextBox textBox = sender as TextBox;
                    int iqty = 0;
                    if (int.TryParse(textBox.Text, out iqty))
                    {
                        switch (textBox.Tag.ToString())
                        {
                            case "1":
                                btn_1.Content = iqty.ToString();
                                break;
                            case "2":
                                btn_5.Content = iqty.ToString();
                                break;
                            case "3":
                                btn_10.Content = iqty.ToString();
                                break;
                            case "4":
                                btn_20.Content = iqty.ToString();
                                break;
                            case "5":
                                btn_50.Content = iqty.ToString();
                                break;
                            case "6":
                                btn_100.Content = iqty.ToString();
                                break;
                        }
                    }
                    textBox.Visibility = Visibility.Collapsed;
                }
                else if (e.Key == Key.Escape)
                {
                    TextBox textBox = sender as TextBox;
                    int iqty = 0;
                    if (int.TryParse(textBox.Text, out iqty))
                    {
                        switch (textBox.Tag.ToString())
                        {
                            case "1":
                                textBox.Text = btn_1.Content.ToString();
                                break;
                            case "2":
                                textBox.Text = btn_5.Content.ToString();
                                break;
                            case "3":
                                textBox.Text = btn_10.Content.ToString();
                                break;
                            case "4":
                                textBox.Text = btn_20.Content.ToString();
                                break;
                            case "5":
                                textBox.Text = btn_50.Content.ToString();
                                break;
                            case "6":
                                textBox.Text = btn_100.Content.ToString();
                                break;
                        }
                    }
                    textBox.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// A left click on a preset either adds the preset to the typed quantity or replaces it.
        /// Example: add mode, text "10" and button "+5" give 15; set mode, or text that does not
        /// parse, gives 5.
        /// </summary>
        private void btnQty_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Button btnQty = sender as Button;
                int iqty = GetNumber(btnQty.Content);

                int icurrent;
                if (viewModel.NumberSetterControlViewModel.NumberSetterOperatingType == DataModels.NumberSetterOperatingTypeEnum.Add
                    && int.TryParse(this.textBox_qty.Text, out icurrent))
                {
                    viewModel.NumberSetterControlViewModel.CurrentNumber = icurrent + iqty;
                }
                else
                {
                    viewModel.NumberSetterControlViewModel.CurrentNumber = iqty;
                }
                // Every change to the current number is followed by a recomputation of the
                // sub-account rows so their total matches.
                UpdateGroupAccountOrderQty();
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Handled so the whole quantity stays selected when the box receives focus.
        /// </summary>
        private void textBox_qty_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            textBox_qty.SelectAll();
            e.Handled = true;
        }

        /// <summary>
        /// Clamps typed text before storing it: unparseable or below 1 becomes 1, anything from
        /// 99999999 up becomes 99999999, then anything below IncrementQty is raised to it. Example:
        /// "0" with IncrementQty 100 becomes 1 and then 100.
        /// </summary>
        private void textBox_qty_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int iqty = 0;
                int.TryParse(textBox_qty.Text, out iqty);
                if (iqty < 1)
                    iqty = 1;
                if (iqty >= 99999999)
                    iqty = 99999999;
                if (iqty < this.IncrementQty)
                {
                    iqty = this.IncrementQty;
                }
                // The clamped value goes to the view model only; the text box keeps what was
                // typed.
                viewModel.btn_ShowQty = iqty.ToString();
                viewModel.NumberSetterControlViewModel.CurrentNumber = iqty;
                // Moves a caret left at the start to the end of the text.
                if (textBox_qty.CaretIndex == 0)
                    textBox_qty.CaretIndex = textBox_qty.Text.Length;
                UpdateGroupAccountOrderQty();
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// The first left click only focuses the box and selects its text; a left click while it is
        /// already focused raises the quantity by one increment.
        /// </summary>
        private void textBox_qty_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (textBox_qty.IsFocused)
                {
                    SetQty(0);
                    textBox_qty.Focus();
                    textBox_qty.SelectAll();
                }
                else
                {
                    textBox_qty.Focus();
                    textBox_qty.SelectAll();
                }
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
            // Handled so the click does not move the caret or clear the selection.
            e.Handled = true;

        }

        /// <summary>
        /// The same as the left-click handler, except that a click while focused lowers the
        /// quantity by one increment.
        /// </summary>
        private void textBox_qty_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (textBox_qty.IsFocused)
                {
                    SetQty(1);
                    textBox_qty.Focus();
                    textBox_qty.SelectAll();
                }
                else
                {
                    textBox_qty.Focus();
                    textBox_qty.SelectAll();
                }
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
            e.Handled = true;

        }

        /// <summary>
        /// Direction 0 adds IncrementQty and any other value subtracts it, with IncrementQty as the
        /// floor. Example: increment 100, text "300", direction 1 gives 200; text "100" gives 0,
        /// which is raised to 100.
        /// </summary>
        private void SetQty(int direction)
        {
            try
            {
                int iqty = 0;
                int.TryParse(textBox_qty.Text, out iqty);
                if (direction == 0)
                    iqty += IncrementQty;
                else
                    iqty -= IncrementQty;
                if (iqty < IncrementQty)
                    iqty = IncrementQty;
                viewModel.NumberSetterControlViewModel.CurrentNumber = iqty;
                UpdateGroupAccountOrderQty();
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
        }
        /// <summary>
        /// Spinner increase maps to SetQty(0), and any other direction to SetQty(1).
        /// </summary>
        private void spinner_qty_Spin(object sender, Xceed.Wpf.Toolkit.SpinEventArgs e)
        {
            try
            {
                if (e.Direction == SpinDirection.Increase)
                    SetQty(0);
                else
                    SetQty(1);
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex);
            }
        }



        /// <summary>
        /// The resize is deferred to ContextIdle so ChangeSize runs after layout has the new size.
        /// The try block covers only queuing the work; an exception inside ChangeSize is not caught
        /// here.
        /// </summary>
        private void myDataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new ThreadStart(delegate ()
                {
                    ChangeSize();
                }));
            }
            catch (Exception ex)
            {

                commonLogs.Error(this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Recomputes each sub-account row's order quantity from the widget's quantity and shows
        /// the total of the enabled rows in text_totalOrderQty. Invoked on the UI thread, as
        /// ApplySymbol may call it from another thread.
        /// </summary>
        private void UpdateGroupAccountOrderQty()
        {
            // Invoke blocks the caller until the UI thread finishes, so the total is current when
            // this method returns.
            Dispatcher.Invoke(() =>
            {
                int total = 0;
                foreach (DataModels.AccountData ad in accountDatas)
                {
                    // Each row recalculates its quantity, even disabled rows, so re-enabling a row
                    // shows a current value.
                    ad.CalcOrderQty();
                    if (ad.Enable)
                        total += ad.OrderQty;
                }
                text_totalOrderQty.Text = total.ToString();
            });
        }

        /// <summary>
        /// The control's Tag serves as the title. The symbol's Name is preferred, then Symbol, then
        /// NoSymbolString when there is neither a symbol nor a name. Invoke at Background priority
        /// blocks the caller until it has run.
        /// </summary>
        private void ChangeWindowTitle()
        {
            Dispatcher.Invoke(() =>
            {
                if (m_symbolInfoBase == null)
                {
                    Tag = NoSymbolString;
                }
                else
                {
                    if (string.IsNullOrEmpty(m_symbolInfoBase.Name))
                        Tag = (string.IsNullOrEmpty(Symbol)) ? NoSymbolString : Symbol;
                    else
                        Tag = m_symbolInfoBase.Name;
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Buffer size of the INI readers below; they double it when a result does not fit.
        /// </summary>
        private static int capacity = 1024;
        /// <summary>
        /// 表示ini文件中所有的section,以string数组形式返回
        /// </summary>
        /// <param name="filePath">INI文件名</param>
        /// <returns></returns>
        public static string[] ReadSections(string filePath)
        {
            // With both section and key null, the call writes every section name, each followed by
            // '\0'. A return value of capacity-2 or more means the list did not fit, so the shared
            // buffer size is doubled and the call retried; a return of 0 gives null.
            while (true)
            {
                char[] c = new char[capacity];
                int retval = GetPrivateProfileString(null, null, "", c, capacity, filePath);
                if (retval == 0)
                {
                    return null;
                }
                else if (retval < (capacity - 2))
                {
                    string section = new string(c, 0, retval);

                    string[] sArray = section.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    return sArray;
                }
                else
                {
                    // Doubling changes the static field, so later calls from any instance start
                    // with the larger buffer. Example: 1024 becomes 2048 after a list of 1022
                    // characters.
                    capacity *= 2;
                }
            }
        }
        /// <summary>
        /// Without a CharSet this import uses the ANSI form of the function, so text passes through
        /// the system code page.
        /// </summary>
        [DllImport("kernel32.dll")]//读INI文件
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,
          int size, string filePath);
        /// <summary>
        /// 读INI文件
        /// </summary>
        public static string ReadValue(string section, string key, string filePath, string defaultValue = "")
        {
            // Reads one value; a missing key returns defaultValue. There is no retry loop, so a
            // value longer than the buffer comes back cut short.
            StringBuilder temp = new StringBuilder(capacity);
            GetPrivateProfileString(section, key, defaultValue, temp, temp.Capacity, filePath);
            return temp.ToString();
        }

        /// <summary>
        /// A char array is used where results hold several names separated by '\0'; a StringBuilder
        /// would stop at the first null.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, [Out] char[] lprReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// 表示ini文件中指定section节点下所有的key,以string数组形式返回
        /// </summary>
        /// <param name="section">INI文件中的段落名称</param>
        /// <param name="filePath">INI文件名</param>
        /// <returns></returns>
        public static string[] ReadKeys(string section, string filePath)
        {
            // The same pattern as ReadSections, but with a section and a null key, so the result
            // is that section's key names; 0 again gives null.
            while (true)
            {
                char[] c = new char[capacity];
                int retval = GetPrivateProfileString(section, null, "", c, capacity, filePath);
                if (retval == 0)
                {
                    return null;
                }
                else if (retval < (capacity - 2))
                {
                    string keys = new string(c, 0, retval);

                    string[] sArray = keys.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    return sArray;
                }
                else
                {
                    capacity *= 2;
                }
            }
        }
        #region FX 数量集合弹窗控件
        /// <summary>
        /// 数量围起按钮点击，弹出选择控件
        /// </summary>
        private void Change_Click(object sender,RoutedEventArgs e)
        {
            // Each click toggles the quantity popup between open and closed.
            PART_NumberSetterControlPopup.IsOpen = !PART_NumberSetterControlPopup.IsOpen;
        }
        /// <summary>
        /// 弹窗控件关闭完成后，关闭弹窗
        /// </summary>
        private void PART_NumberSetterControl_Closed(NumberSetterControl arg1)
        {
            PART_NumberSetterControlPopup.IsOpen = false;
        }
        #endregion
        /// <summary>
        /// Runs once; a second call returns at the guard. The flag is set before unsubscribing from
        /// the symbol, and base.Dispose comes last, after every handler this class attached has
        /// been removed.
        /// </summary>
        public override void Dispose()
        {
            if (isDisposed) return;
            Func.UnRegisterMessage(this, "FlashOrderBox_ColumnVisible");
            Func.UnRegisterMessage(this, "FlashOrderBox_ColumnOrder");
            isDisposed = true;
            DoUnSubSymbol(Symbol);
            QuoteAPI.OnQuoteData -= QuoteAPI_OnQuoteData;
            QuoteAPI.OnGreeksData -= QuoteAPI_OnGreeksData;
            TradeAPI.OnPosition -= TradeAPI_OnPosition;
            TradeAPI.OnPositionRemove -= TradeAPI_OnPositionRemove;
            TradeAPI.OnGrpAcctPosition -= TradeAPI_OnGrpAcctPosition;
            TradeAPI.OnGrpAcctPositionRemove -= TradeAPI_OnGrpAcctPositionRemove;
            TradeAPI.OnExecutionReport -= TradeAPI_OnExecutionReport;
            TradeAPI.OnQueryExecutionReport -= TradeAPI_OnQueryExecutionReport;
            TradeAPI.OnBalanceMargin -= TradeAPI_OnBalanceMargin;
            TradeAPI.OnAccountUpdate -= OnAccountUpdate;
            viewModel.NumberSetterControlViewModel.PropertyChanged -= ViewModel_PropertyChanged;

            FlashOrderBoxModule.OrderService.OnPosition -= OnPositionTrack;
            if (changeSymbolPlatform != null) changeSymbolPlatform.Unsubscribe(OnChangeSymbol);
            base.Dispose();
        }

        /// <summary>
        /// Routes framework messages by group text; groups other than the two shown are ignored.
        /// </summary>
        public void OnFrameworkMessageEx(object sender, MessageType MsgType, object MsgData, object Group)
        {
            if (Group.ToString() == "FlashOrderBox_ColumnVisible")
            {
                ChangeGridVisibleByRecord();
            }
            else if (Group.ToString() == "FlashOrderBox_ColumnOrder")
            {
                RestoreColumnSetting();
            }
        }

        #region 设置页面前保存的隐藏列设置

        /// <summary>
        /// 根据表格数据源改变表格显示
        /// </summary>
        public void ChangeGridVisibleByRecord()
        {
            // Reads the saved visibility flags, one per column position: "1" shows a column and
            // anything else hides it. Example: "1,0,1" shows columns 0 and 2 and hides column 1.
            // Entries beyond the grid's column count are skipped.
            try
            {
                string columnVisibleStr = TCoreAPI.Util.ReadString("FlashOrderBox", "ColumnVisible", "",
                    user_setting_file, "utf-8", 1024);
                if (columnVisibleStr != "")
                {
                    string[] tag_innames = columnVisibleStr.Split(',');
                    for (int i = 0; i < tag_innames.Length; i++)
                    {
                        if (dataGrid_account.Columns.Count > i)
                        {
                            dataGrid_account.Columns[i].Visibility = tag_innames[i] == "1"
                                ? Visibility.Visible
                                : Visibility.Collapsed;
                        }
                    }
                }

                // The group order type is applied after the saved flags, so a saved "1" cannot
                // reopen columns this mode does not use. PropRatio hides column 3, SameQty and
                // SameQtyPrice hide columns 3 and 4, and AvgPrice or a non-group account keep the
                // saved state.
                if (m_tradingAccount != null)
                {
                    if (m_tradingAccount.AccountGroupType == AccountGroupType.Group &&
                        m_tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.AvgPrice)
                    {
                    }
                    else if (m_tradingAccount.AccountGroupType == AccountGroupType.Group &&
                             m_tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.PropRatio)
                    {
                        dataGrid_account.Columns[3].Visibility = Visibility.Collapsed;
                    }
                    else if (m_tradingAccount.AccountGroupType == AccountGroupType.Group &&
                             (m_tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.SameQty ||
                              m_tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.SameQtyPrice))
                    {
                        dataGrid_account.Columns[3].Visibility = Visibility.Collapsed;
                        dataGrid_account.Columns[4].Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }
        #endregion
        #region 设置页面前保存的列顺序
        /// <summary>
        /// 设置页面前保存的列顺序
        /// </summary>
        private void RestoreColumnSetting()
        {
            // The change handler is detached while display indexes are set; otherwise each
            // assignment would save a half-restored order back to the file. It is reattached after
            // the try block, so it returns even when restoring fails.
            dataGrid_account.ColumnDisplayIndexChanged -= DataGrid_account_ColumnDisplayIndexChanged;
            try
            {
                string columnOrderStr = TCoreAPI.Util.ReadString("FlashOrderBox", "ColumnOrder", "", user_setting_file, "utf-8", 1024);
                if (columnOrderStr != "")
                {
                    string[] tag_innames = columnOrderStr.Split(',');
                    Dictionary<int, int> columnOrder = new Dictionary<int, int>();
                    // Inverts the saved list, where entry i is column i's display position, into
                    // display position to column. Example: "1,0,2" gives {1:0, 0:1, 2:2}, so
                    // column 1 is shown first. A repeated entry makes Add throw, which is logged.
                    for (int i = 0; i < tag_innames.Length; i++)
                        columnOrder.Add(int.Parse(tag_innames[i]), i);
                    for (int i = 0; i < columnOrder.Count; i++)
                    {
                        if (dataGrid_account.Columns.Count > i)
                            dataGrid_account.Columns[columnOrder[i]].DisplayIndex = i;
                    }
                }
                else
                {
                    // With nothing saved, the account grid goes back to its natural column order.
                    for (int i = 0; i < dataGrid_account.Columns.Count; i++)
                    {
                        dataGrid_account.Columns[i].DisplayIndex = i;
                    }
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
            dataGrid_account.ColumnDisplayIndexChanged += DataGrid_account_ColumnDisplayIndexChanged;

            dataGrid_position.ColumnDisplayIndexChanged -= DataGrid_position_ColumnDisplayIndexChanged;
            // The position grid uses the same inversion through an array indexed by display
            // position. Errors from here on are not caught inside this method and reach the
            // caller.
            string strIdxs = TCoreAPI.Util.ReadString("FlashOrderBox", "PositionColumnIndex", "",
                                user_setting_file, "utf-8", 1024).ToString();
            if (strIdxs != "")
            {
                string[] idxs = strIdxs.Split(',');
                int[] tmpIdObj = new int[idxs.Length];
                for (int i = 0; i < idxs.Length; i++)
                    tmpIdObj[int.Parse(idxs[i])] = i;
                for (int i = 0; i < tmpIdObj.Length; i++)
                {
                    // Saved positions naming a column the grid does not have are skipped.
                    if (dataGrid_position.Columns.Count > tmpIdObj[i])
                        dataGrid_position.Columns[tmpIdObj[i]].DisplayIndex = i;
                }
            }
            string strVisis = TCoreAPI.Util.ReadString("FlashOrderBox", "PositionColumnVisible", "",
                            user_setting_file, "utf-8", 1024).ToString();
            if (strVisis != "")
            {
                string[] visis = strVisis.Split(',');
                for (int i = 0; i < visis.Length; i++)
                {
                    // Each visibility flag also sets the check mark of the context-menu item whose
                    // Tag equals the column index, so the menu matches the grid.
                    dataGrid_position.Columns[i].Visibility = visis[i] == "1" ? Visibility.Visible : Visibility.Collapsed;
                    foreach (MenuItem obj in contextMenu_position.Items)
                    {
                        if (obj.Tag.ToString() == i.ToString())
                            obj.IsChecked = visis[i] == "1" ? true : false;
                    }
                }
            }
            dataGrid_position.ColumnDisplayIndexChanged += DataGrid_position_ColumnDisplayIndexChanged;
            // Runs after order and visibility are restored.
            StartSetColumnWidthTimer(dataGrid_position);

            dataGrid_quote.ColumnDisplayIndexChanged -= DataGrid_quote_ColumnDisplayIndexChanged;
            // The quote grid follows the same order and visibility steps as the position grid,
            // under its own keys.
            string strIdxs1 = TCoreAPI.Util.ReadString("FlashOrderBox", "QuoteColumnIndex", "",
                user_setting_file, "utf-8", 1024).ToString();
            if (strIdxs1 != "")
            {
                string[] idxs = strIdxs1.Split(',');
                int[] tmpIdObj = new int[idxs.Length];
                for (int i = 0; i < idxs.Length; i++)
                    tmpIdObj[int.Parse(idxs[i])] = i;
                for (int i = 0; i < tmpIdObj.Length; i++)
                {
                    if (dataGrid_quote.Columns.Count > tmpIdObj[i])
                        dataGrid_quote.Columns[tmpIdObj[i]].DisplayIndex = i;
                }
            }
            string strVisis1 = TCoreAPI.Util.ReadString("FlashOrderBox", "QuoteColumnVisible", "",
                user_setting_file, "utf-8", 1024).ToString();
            if (strVisis1 != "")
            {
                string[] visis = strVisis1.Split(',');

                for (int i = 0; i < visis.Length; i++)
                {
                    dataGrid_quote.Columns[i].Visibility = visis[i] == "1" ? Visibility.Visible : Visibility.Collapsed;
                    foreach (MenuItem obj in contextMenu_quote.Items)
                    {
                        if (obj.Tag.ToString() == i.ToString())
                            obj.IsChecked = visis[i] == "1" ? true : false;
                    }
                }
            }
            dataGrid_quote.ColumnDisplayIndexChanged += DataGrid_quote_ColumnDisplayIndexChanged;
            StartSetColumnWidthTimer(dataGrid_quote);

            myDataGrid.ColumnDisplayIndexChanged -= MyDataGrid_ColumnDisplayIndexChanged;
            // The price grid restores only column order, with no visibility flags.
            string strIdxs2 = TCoreAPI.Util.ReadString("FlashOrderBox", "PriceColumnIndex", "",
                user_setting_file, "utf-8", 1024).ToString();
            if (strIdxs2 != "")
            {
                string[] idxs = strIdxs2.Split(',');
                int[] tmpIdObj = new int[idxs.Length];
                for (int i = 0; i < idxs.Length; i++)
                    tmpIdObj[int.Parse(idxs[i])] = i;
                for (int i = 0; i < tmpIdObj.Length; i++)
                {
                    if (myDataGrid.Columns.Count > tmpIdObj[i])
                        myDataGrid.Columns[tmpIdObj[i]].DisplayIndex = i;
                }
                // Called after the columns have moved, since SetPriceBackground depends on their
                // order.
                SetPriceBackground();
            }
            myDataGrid.ColumnDisplayIndexChanged += MyDataGrid_ColumnDisplayIndexChanged;
        }

        // A column moved by the user: the new order is saved under the key RestoreColumnSetting
        // reads it from.
        private void DataGrid_account_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            SaveColumnDisplayIndex("ColumnOrder", dataGrid_account);
        }

        private void DataGrid_position_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            SaveColumnDisplayIndex("PositionColumnIndex", dataGrid_position);
        }

        private void DataGrid_quote_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            SaveColumnDisplayIndex("QuoteColumnIndex", dataGrid_quote);
        }

        private void MyDataGrid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            SaveColumnDisplayIndex("PriceColumnIndex", myDataGrid);
            // The columns beside the price column may have changed.
            SetPriceBackground();
        }

        /// <summary>
        /// Saves one entry per column, in column order, holding that column's DisplayIndex; for
        /// example "1,0,2" shows column 1 first. RestoreColumnSetting reads it back the same way.
        /// </summary>
        private void SaveColumnDisplayIndex(string key, DataGrid dataGrid)
        {
            try
            {
                var values = new List<int>();
                foreach (DataGridColumn column in dataGrid.Columns)
                {
                    values.Add(column.DisplayIndex);
                }
                // Written as comma-separated integers. Any failure is logged and not rethrown, so
                // moving a column never ends in an exception.
                TCoreAPI.Util.WriteString(user_setting_section, key, string.Join(",", values), user_setting_file, "utf-8");
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }
        #endregion
    }
}
