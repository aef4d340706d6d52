/*
 * Drives the widget's secondary UI, each part reacting to user input. A tick-merge popup closes on
 * a timer after the mouse leaves it. The market time-in-force menus are built from the order-type
 * matrix. Column menus show or hide columns in the position and quote grids, save a 0/1 mask to
 * the INI file and refit widths after a one-second debounce. Other handlers cover the ATM strategy
 * toggles and check boxes, execution-report popups for merged price levels, a click that starts
 * change-price mode, closing the net position at market, and the Greeks and trade-quantity columns
 * of myDataGrid. These handlers share state through fields such as nMergeTick,
 * dict_orderTypeMatrix, the bid/ask merge dictionaries, enableChangePrice, SelectedGreeks and the
 * account-lock values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Enum.Services.Order;
using Puzzle.Predefine.Domains.Services.Order;
using I4Framework;
using I4Framework.Define;
using FlashOrderBox.DataModels;
using System.Threading;
using System.Windows.Threading;
using TCoreAPI;
using System.Security.Cryptography;


namespace FlashOrderBox.Views
{
    /// <summary>
    /// FlashOrderBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class FlashOrderBoxView : Puzzle.Predefine.Domains.SimpleSymbolWidget
    {
        /// <summary>
        /// The widget's INI file: column layout, Greeks and trade-quantity choices.
        /// </summary>
        public static string user_setting_file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlashOrderBox.ini");

        /// <summary>
        /// Syncs the combo box with the current merge setting when the popup opens. An nMergeTick
        /// of n selects index n-1, so 3 selects the third entry; zero or a negative value falls
        /// back to the first entry.
        /// </summary>
        private void FloatingTipMergeTick_Opened(object sender, EventArgs e)
        {
            try
            {
                // The handler is detached first so that this programmatic selection does not run
                // cmbTick_SelectionChanged as if the user had picked a value.
                cmbTick.SelectionChanged -= cmbTick_SelectionChanged;
                if(nMergeTick > 0)
                    cmbTick.SelectedIndex = nMergeTick - 1;
                else
                    cmbTick.SelectedIndex = 0;

                // Reattached only after the index is set, so later choices by the user are handled
                // again.
                cmbTick.SelectionChanged += cmbTick_SelectionChanged;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs once the close delay passes without the mouse coming back. Stopping the timer makes
        /// it fire only once until a mouse-leave starts it again.
        /// </summary>
        private void Close_timer_Tick(object sender, EventArgs e)
        {
            floatingTipMergeTick.IsOpen = false;
            close_timer.Stop();
        }

        /// <summary>
        /// Stop followed by Start restarts the countdown from its full interval, so each leave
        /// resets the delay instead of letting an earlier countdown end sooner.
        /// </summary>
        private void floatingTipMergeTick_MouseLeave(object sender, MouseEventArgs e)
        {            
            close_timer.Stop();
            close_timer.Start();
        }

        private void floatingTipMergeTick_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Leaving the merge icon starts the same close countdown, so the popup closes unless the
        /// pointer reaches it within the delay.
        /// </summary>
        private void image_tick_merge_MouseLeave(object sender, MouseEventArgs e)
        {
            close_timer.Stop();
            close_timer.Start();
        }

        /// <summary>
        /// Any movement over the popup cancels a pending close, so it stays open while the pointer
        /// is inside.
        /// </summary>
        private void floatingTipMergeTick_MouseMove(object sender, MouseEventArgs e)
        {
            close_timer.Stop();
        }

        private void floatingTipMergeTick_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds both market-order TIF menus with IOC, ROD and FOK items. The work is posted to
        /// the dispatcher at ContextIdle priority, so it runs on the UI thread after pending
        /// higher-priority work. Each item's Tag holds the TIF code that is matched against the
        /// order-type matrix.
        /// </summary>
        private void GetMarketTIF()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() =>
            {
                // Clearing first stops repeated calls from stacking duplicate items.
                menu_buy_market.Items.Clear();
                MenuItem Item_IOC = new MenuItem();
                Item_IOC.FontSize = 13;
                Item_IOC.IsCheckable = true;
                Item_IOC.Header = Func.GetResource("FlashOrderBox.IOC.Show", "IOC").ToString();
                Item_IOC.Tag = "IOC";
                Item_IOC.Click += new RoutedEventHandler(Item_tif_Click);
                menu_buy_market.Items.Add(Item_IOC);

                MenuItem Item_ROD = new MenuItem();
                Item_ROD.FontSize = 13;
                Item_ROD.IsCheckable = true;
                Item_ROD.Header = Func.GetResource("FlashOrderBox.ROD.Show", "ROD").ToString();
                Item_ROD.Tag = "ROD";
                Item_ROD.Click += new RoutedEventHandler(Item_tif_Click);
                menu_buy_market.Items.Add(Item_ROD);

                MenuItem Item_FOK = new MenuItem();
                Item_FOK.FontSize = 13;
                Item_FOK.IsCheckable = true;
                Item_FOK.Header = Func.GetResource("FlashOrderBox.FOK.Show", "FOK").ToString();
                Item_FOK.Tag = "FOK";
                Item_FOK.Click += new RoutedEventHandler(Item_tif_Click);
                menu_buy_market.Items.Add(Item_FOK);


                // The sell menu gets its own item instances because a WPF element can have only
                // one logical parent.
                menu_sell_market.Items.Clear();
                MenuItem Item_IOC2 = new MenuItem();
                Item_IOC2.FontSize = 13;
                Item_IOC2.IsCheckable = true;
                Item_IOC2.Header = Func.GetResource("FlashOrderBox.IOC.Show", "IOC").ToString();
                Item_IOC2.Tag = "IOC";
                Item_IOC2.Click += new RoutedEventHandler(Item_tif_Click);
                menu_sell_market.Items.Add(Item_IOC2);

                MenuItem Item_ROD2 = new MenuItem();
                Item_ROD2.FontSize = 13;
                Item_ROD2.IsCheckable = true;
                Item_ROD2.Header = Func.GetResource("FlashOrderBox.ROD.Show", "ROD").ToString();
                Item_ROD2.Tag = "ROD";
                Item_ROD2.Click += new RoutedEventHandler(Item_tif_Click);
                menu_sell_market.Items.Add(Item_ROD2);

                MenuItem Item_FOK2 = new MenuItem();
                Item_FOK2.FontSize = 13;
                Item_FOK2.IsCheckable = true;
                Item_FOK2.Header = Func.GetResource("FlashOrderBox.FOK.Show", "FOK").ToString();
                Item_FOK2.Tag = "FOK";
                Item_FOK2.Click += new RoutedEventHandler(Item_tif_Click);
                menu_sell_market.Items.Add(Item_FOK2);


                // With no MARKET entry in the matrix, every item keeps its default visible state
                // and none is checked.
                if (dict_orderTypeMatrix.ContainsKey("MARKET"))
                {
                    foreach (MenuItem mi in menu_buy_market.Items)
                    {
                        // All checks are cleared before the visibility filter, so the default
                        // chosen below is the only checked item. Items whose tag is not in the
                        // MARKET entry are collapsed.
                        mi.IsChecked = false;
                        if (dict_orderTypeMatrix["MARKET"].Contains(mi.Tag.ToString()))
                            mi.Visibility = Visibility.Visible;
                        else
                            mi.Visibility = Visibility.Collapsed;
                    }
                    foreach (MenuItem mi in menu_sell_market.Items)
                    {
                        mi.IsChecked = false;
                        if (dict_orderTypeMatrix["MARKET"].Contains(mi.Tag.ToString()))
                            mi.Visibility = Visibility.Visible;
                        else
                            mi.Visibility = Visibility.Collapsed;
                    }
                    // The first visible item in menu order becomes the default. If the MARKET
                    // entry contains FOK and IOC, then IOC is checked because it comes first. If
                    // no item is visible, nothing is checked.
                    foreach (MenuItem mi in menu_buy_market.Items)
                    {
                        if(mi.Visibility == Visibility.Visible)
                        {
                            mi.IsChecked = true;
                            break;
                        }
                    }
                    foreach (MenuItem mi in menu_sell_market.Items)
                    {
                        if (mi.Visibility == Visibility.Visible)
                        {
                            mi.IsChecked = true;
                            break;
                        }
                    }
                }
            }));
        }


        private void Item_tif_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a MenuItem whose parent is a ContextMenu; the loop below walks
            // that parent's items.
            MenuItem item = sender as MenuItem;
            // A checkable item flips its own state when clicked, so it is set back to true here.
            // Without this, clicking the selected item would leave the menu with nothing checked.
            item.IsChecked = true;
            ContextMenu parentContextMenu = item.Parent as ContextMenu;
            foreach (MenuItem mi in parentContextMenu.Items)
            {
                // Unchecks the siblings, so the items behave like radio buttons.
                if (item != mi)
                    mi.IsChecked = false;
            }
        }

        /// <summary>
        /// Attaches the buy TIF menu on the first click. Each click after that toggles the menu
        /// between open and closed.
        /// </summary>
        private void btn_BuyMarketTIF_Click(object sender, RoutedEventArgs e)
        {
            if (btn_BuyMarketTIF.ContextMenu == null)
                btn_BuyMarketTIF.ContextMenu = menu_buy_market;

            btn_BuyMarketTIF.ContextMenu.IsOpen = !btn_BuyMarketTIF.ContextMenu.IsOpen;
        }

        /// <summary>
        /// Sell-side counterpart of the buy TIF button, using menu_sell_market.
        /// </summary>
        private void btn_SellMarketTIF_Click(object sender, RoutedEventArgs e)
        {
            if (btn_SellMarketTIF.ContextMenu == null)
                btn_SellMarketTIF.ContextMenu = menu_sell_market;

            btn_SellMarketTIF.ContextMenu.IsOpen = !btn_SellMarketTIF.ContextMenu.IsOpen;
        }

        /// <summary>
        /// The item's Tag must parse as an integer column index. IsChecked already holds the new
        /// state because the checkable item toggled before Click was raised.
        /// </summary>
        private void MenuItem_Click_Position(object sender, RoutedEventArgs e)
        {
            MenuItem object_MenuItem = sender as MenuItem;
            var s = object_MenuItem.Tag.ToString();
            int i = int.Parse(s);
            SetColumnVisibility_Posotion(i, object_MenuItem.IsChecked);
        }

        /// <summary>
        /// Same flow as the position handler, applied to the quote grid.
        /// </summary>
        private void MenuItem_Click_Quote(object sender, RoutedEventArgs e)
        {
            MenuItem object_MenuItem = sender as MenuItem;
            var s = object_MenuItem.Tag.ToString();
            int i = int.Parse(s);
            SetColumnVisibility_Quote(i, object_MenuItem.IsChecked);
        }

       

        /// <summary>
        /// Shows or hides one position column, saves the visibility of every column under
        /// PositionColumnVisible, and schedules a width refit. For three columns with the middle
        /// one hidden, the saved value is 1,0,1.
        /// </summary>
        private void SetColumnVisibility_Posotion(int idx, bool val)
        {
            try
            {
                // An index outside Columns throws into the catch, so nothing is saved or refit.
                dataGrid_position.Columns[idx].Visibility = val ? Visibility.Visible : Visibility.Collapsed;
                var values = new List<int>();
                // The loop cast requires every column to be a DataGridTextColumn. The mask follows
                // Columns order, one entry per column.
                foreach (DataGridTextColumn column in dataGrid_position.Columns)
                {
                    if (column.Visibility == Visibility.Visible)
                        values.Add(1);
                    else
                        values.Add(0);
                }
                Util.WriteString(user_setting_section, "PositionColumnVisible", string.Join(",", values), user_setting_file, "utf-8");
                //调整dataGrid_position
                StartSetColumnWidthTimer(dataGrid_position);
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Debounces width refits for each grid. The first call creates a timer due in 1000 ms with
        /// period 0, so it fires once. Calls within that second push the due time back another 1000
        /// ms, so a burst of toggles produces a single refit.
        /// </summary>
        private void StartSetColumnWidthTimer(DataGrid dataGrid)
        {
            try
            {
                // Only dataGrid_position and dataGrid_quote have timers; any other grid passed in
                // is ignored.
                if (dataGrid == dataGrid_position)
                {
                    if (setColumnWidthTimer_position == null)
                        setColumnWidthTimer_position = new Timer(SetColumnWidth, dataGrid, 1000, 0);
                    else
                        setColumnWidthTimer_position.Change(1000, 0);
                }
                else if (dataGrid == dataGrid_quote)
                {
                    if (setColumnWidthTimer_quote == null)
                        setColumnWidthTimer_quote = new Timer(SetColumnWidth, dataGrid, 1000, 0);
                    else
                        setColumnWidthTimer_quote.Change(1000, 0);
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread. It disposes the grid's timer and clears the
        /// field, so the next StartSetColumnWidthTimer creates a fresh one. It then posts the
        /// layout work to the dispatcher, because the columns belong to the UI thread.
        /// </summary>
        private void SetColumnWidth(object state)
        {
            try
            {
                var dataGrid = state as DataGrid;
                if (dataGrid == dataGrid_position)
                {
                    if (setColumnWidthTimer_position != null)
                    {
                        setColumnWidthTimer_position.Dispose();
                        setColumnWidthTimer_position = null;
                    }
                }
                else if (dataGrid == dataGrid_quote)
                {
                    if (setColumnWidthTimer_quote != null)
                    {
                        setColumnWidthTimer_quote.Dispose();
                        setColumnWidthTimer_quote = null;
                    }
                }

                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() =>
                {
                    try
                    {
                        foreach (DataGridTextColumn column in dataGrid.Columns)
                        {
                            // Every column is reset to Auto so that, after the layout pass, each
                            // ActualWidth is that column's natural content width.
                            column.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                        }
                        // Forces a measure and arrange now, so the ActualWidth values read below
                        // reflect the Auto widths just set.
                        dataGrid.UpdateLayout();
                        // Holds the sum of the natural widths of all visible columns, not only the
                        // first column's width.
                        double FirstColumnWidth = 0;
                        foreach (DataGridTextColumn column in dataGrid.Columns)
                        {
                            if (column.Visibility == Visibility.Visible)
                                FirstColumnWidth += column.ActualWidth;
                        }

                        // When the content fits, each visible column gets a star weight equal to
                        // its share of the natural total. Natural widths 60 and 140 in a 400-wide
                        // grid give 0.3* and 0.7*, which fill the grid as 120 and 280. Hidden
                        // columns get a near-zero star weight.
                        if (FirstColumnWidth < dataGrid.ActualWidth)
                        {
                            foreach (DataGridTextColumn column2 in dataGrid.Columns)
                            {
                                if (column2.Visibility == Visibility.Visible)
                                    column2.Width = new DataGridLength(column2.ActualWidth / FirstColumnWidth, DataGridLengthUnitType.Star);
                                else
                                    column2.Width = new DataGridLength(0.00001, DataGridLengthUnitType.Star);
                            }

                        }
                        else
                        {
                            // When the content is as wide as the grid or wider, visible columns
                            // keep their Auto widths and hidden columns get a fixed width of zero.
                            foreach (DataGridTextColumn column2 in dataGrid.Columns)
                            {
                                column2.Width = new DataGridLength(0);
                                if (column2.Visibility == Visibility.Visible)
                                    column2.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                                else
                                    column2.Width = new DataGridLength(0);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        commonLogs.Error(this, ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Quote-grid counterpart of SetColumnVisibility_Posotion. It saves the mask under
        /// QuoteColumnVisible and debounces a refit of dataGrid_quote.
        /// </summary>
        private void SetColumnVisibility_Quote(int idx, bool val)
        {
            try
            {
                dataGrid_quote.Columns[idx].Visibility = val ? Visibility.Visible : Visibility.Collapsed;
                var values = new List<int>();
                foreach (DataGridTextColumn column in dataGrid_quote.Columns)
                {
                    if (column.Visibility == Visibility.Visible)
                        values.Add(1);
                    else
                        values.Add(0);
                }
                Util.WriteString(user_setting_section, "QuoteColumnVisible", string.Join(",", values), user_setting_file, "utf-8");
                //调整dataGrid_quote
                StartSetColumnWidthTimer(dataGrid_quote);
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// Makes the ATM strategy toggle buttons in grid_atm_strategy exclusive while still
        /// allowing the checked one to be unchecked. It then shows the settings panel that matches
        /// the checked button, and hides all three panels when none is checked.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton toggleButton = sender as ToggleButton;
            if (toggleButton.IsChecked == true)
            {
                // 遍历同级的所有控件
                foreach (object child in grid_atm_strategy.Children)
                {
                    // 判断控件是否是 ToggleButton
                    ToggleButton otherToggleButton = child as ToggleButton;
                    if (otherToggleButton != null)
                    {
                        // 排除自身
                        if (otherToggleButton != toggleButton)
                        {
                            // 取消其他 ToggleButton 的选中状态
                            otherToggleButton.IsChecked = false;
                        }
                    }
                }
            }

            // The buttons are tested in order 1, 2, 3, so the first checked one decides which
            // panel is shown.
            if(tBtn_atm1.IsChecked == true)
            {
                grid_atm_strategy_setting1.Visibility = Visibility.Visible;
                grid_atm_strategy_setting2.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting3.Visibility = Visibility.Collapsed;
            }
            else if(tBtn_atm2.IsChecked == true)
            {
                grid_atm_strategy_setting1.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting2.Visibility = Visibility.Visible;
                grid_atm_strategy_setting3.Visibility = Visibility.Collapsed;
            }
            else if(tBtn_atm3.IsChecked == true)
            {
                grid_atm_strategy_setting1.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting2.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting3.Visibility = Visibility.Visible;
            }
            else
            {
                grid_atm_strategy_setting1.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting2.Visibility = Visibility.Collapsed;
                grid_atm_strategy_setting3.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Row 2 of the first settings panel collapses to zero height for the option tagged 1 and
        /// sizes to its content for any other tag.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rd = sender as RadioButton;
            if (rd.Tag.ToString() == "1")
            {
                grid_atm_strategy_setting1.RowDefinitions[2].Height = new GridLength(0);
            }
            else
            {
                grid_atm_strategy_setting1.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Auto);
            }
        }

        /// <summary>
        /// Lets at most one ATM strategy be active. A checked box stores its Tag in ATM_Strategy,
        /// unchecks the other boxes and puts a tick before the matching toggle button's label.
        /// Unchecking a box clears ATM_Strategy.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Labels are reloaded from resources on every click, so the tick never doubles and
            // moves off the previously chosen strategy.
            tBtn_atm1.Content = Func.GetResource("FlashOrderBox.ATMStrategy1", "成交追踪").ToString();
            tBtn_atm2.Content = Func.GetResource("FlashOrderBox.ATMStrategy2", "网格策略").ToString();
            tBtn_atm3.Content = Func.GetResource("FlashOrderBox.ATMStrategy3", "铺价委托").ToString();

            CheckBox ckb = sender as CheckBox;
            if (ckb.IsChecked == true)
            {
                ATM_Strategy = ckb.Tag.ToString();

                // All three boxes are cleared and the chosen one is checked again. A tag other
                // than 1, 2 or 3 leaves every box unchecked, although ATM_Strategy still holds
                // that tag.
                checkBox_atm1.IsChecked = false;
                checkBox_atm2.IsChecked = false;
                checkBox_atm3.IsChecked = false;

                if(ATM_Strategy == "1")
                {
                    checkBox_atm1.IsChecked = true;
                    tBtn_atm1.Content = "√ " + tBtn_atm1.Content.ToString();
                }
                else if (ATM_Strategy == "2")
                {
                    checkBox_atm2.IsChecked = true;
                    tBtn_atm2.Content = "√ " + tBtn_atm2.Content.ToString();
                }
                else if (ATM_Strategy == "3")
                {
                    checkBox_atm3.IsChecked = true;
                    tBtn_atm3.Content = "√ " + tBtn_atm3.Content.ToString();
                }
            }
            else
                ATM_Strategy = "";
        }

        /// <summary>
        /// Lists the buy-side execution reports for a quote row's price in floatingTipReport. A
        /// click while the popup is open only closes it, so repeated clicks toggle the popup.
        /// </summary>
        private void border_ReportBuy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (floatingTipReport.IsOpen)
            {
                floatingTipReport.IsOpen = false;
                return;
            }

            var border = sender as Border;
            var grid = border.Parent as Grid;

            decimal price = 0;
            // If the Tag does not parse, price stays 0 and is looked up like any other price.
            decimal.TryParse(border.Tag.ToString(), out price);
            listBox.Items.Clear();
            // With ticks merged, the displayed price maps to its underlying prices in
            // dict_bid_merge_price, and reports are gathered for each of them. For example, a row
            // shown at 100 that merges 100, 101 and 102 lists reports from all three prices.
            if (dict_bid_merge_price.ContainsKey(price))
            {
                foreach (decimal p in dict_bid_merge_price[price])
                {
                    List<ExecutionReport> exeList = reportHelper.GetExecutionReportList(p);

                    foreach (ExecutionReport exe in exeList)
                    {
                        // This handler lists only Side 1 reports; the sell handler lists Side 2.
                        if (exe.Side == 1)
                        {
                            ReportListItem reportItem = new ReportListItem(exe);
                            listBox.Items.Add(reportItem);
                        }
                    }
                }
            }
            else
            {
                List<ExecutionReport> exeList = reportHelper.GetExecutionReportList(price);

                foreach (ExecutionReport exe in exeList)
                {
                    if (exe.Side == 1)
                    {
                        ReportListItem reportItem = new ReportListItem(exe);
                        listBox.Items.Add(reportItem);
                    }
                }
            }

            // The popup opens only when reports were found. It is anchored below the row's grid
            // and moved up by 20 so that it overlaps the row.
            if (listBox.Items.Count > 0)
            {
                floatingTipReport.PlacementTarget = grid;
                floatingTipReport.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                floatingTipReport.VerticalOffset = -20;
                floatingTipReport.IsOpen = true;
            }

        }

        /// <summary>
        /// Sell-side mirror of the buy report handler, using dict_ask_merge_price and Side 2
        /// reports.
        /// </summary>
        private void border_ReportSell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (floatingTipReport.IsOpen)
            {
                floatingTipReport.IsOpen = false;
                return;
            }

            var border = sender as Border;
            var grid = border.Parent as Grid;

            decimal price = 0;
            decimal.TryParse(border.Tag.ToString(), out price);
            listBox.Items.Clear();
            if (dict_ask_merge_price.ContainsKey(price))
            {
                foreach (decimal p in dict_ask_merge_price[price])
                {
                    List<ExecutionReport> exeList = reportHelper.GetExecutionReportList(p);

                    foreach (ExecutionReport exe in exeList)
                    {
                        if (exe.Side == 2)
                        {
                            ReportListItem reportItem = new ReportListItem(exe);
                            listBox.Items.Add(reportItem);
                        }
                    }
                }
            }
            else
            {
                List<ExecutionReport> exeList = reportHelper.GetExecutionReportList(price);

                foreach (ExecutionReport exe in exeList)
                {
                    if (exe.Side == 2)
                    {
                        ReportListItem reportItem = new ReportListItem(exe);
                        listBox.Items.Add(reportItem);
                    }
                }
            }

            if (listBox.Items.Count > 0)
            {
                floatingTipReport.PlacementTarget = grid;
                floatingTipReport.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                floatingTipReport.VerticalOffset = -20;
                floatingTipReport.IsOpen = true;
            }

        }

        /// <summary>
        /// Clicking a buy report price starts change-price mode. The price is stored in
        /// ChangeOrderPrice and every quote row shows a pen cursor on its buy price. While the mode
        /// is active, further clicks return early without marking the event handled. A zero or
        /// unparsable price does not start the mode.
        /// </summary>
        private void text_BuyReport_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (enableChangePrice)
                return;

            var text = sender as TextBlock;

            decimal price = 0;
            decimal.TryParse(text.Tag.ToString(), out price);
            if (price > 0)
            {
                ChangeOrderPrice = price;

                enableChangePrice = true;
                for (int i = 0; i < QuoteDataGridItemsSource.Count; i++)
                {
                    QuoteDataGridItemsSource[i].ChangeBuyPriceCursor = Cursors.Pen;
                }
            }

            // Marking the event handled stops the click from also reaching handlers on parent
            // elements.
            e.Handled = true;
        }

        /// <summary>
        /// Sell-side mirror that sets ChangeSellPriceCursor on every quote row.
        /// </summary>
        private void text_SellReport_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (enableChangePrice)
                return;

            var text = sender as TextBlock;

            decimal price = 0;
            decimal.TryParse(text.Tag.ToString(), out price);
            if (price > 0)
            {
                ChangeOrderPrice = price;

                enableChangePrice = true;
                for (int i = 0; i < QuoteDataGridItemsSource.Count; i++)
                {
                    QuoteDataGridItemsSource[i].ChangeSellPriceCursor = Cursors.Pen;
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to the nearest cell or column header.
        /// A right-click on a cell is swallowed. A right-click on a header passes through with
        /// isColumnHeader set to true. A click outside both passes through with isColumnHeader left
        /// false.
        /// </summary>
        private void myDataGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            isColumnHeader = false;
            DependencyObject obj = e.OriginalSource as DependencyObject;
            while (obj != null)
            {
                if (obj is System.Windows.Controls.DataGridCell || obj is DataGridColumnHeader)
                    break;
                obj = VisualTreeHelper.GetParent(obj);
            }
            if (obj == null)
                return;

            if (obj is DataGridColumnHeader)
            {
                isColumnHeader = true;
            }

            if (!isColumnHeader)
                e.Handled = true;
        }

        /// <summary>
        /// Closes the whole net position at market for the selected account and symbol, using the
        /// chosen TIF. Nothing is sent unless an account is selected, a symbol is set and SumQty is
        /// non-zero. For the all-accounts group, the enabled accounts are passed as
        /// BrokerID-Account strings, and the method returns if none are enabled. For other groups
        /// the list is sent empty.
        /// </summary>
        private void btn_closeNet_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedAccount != null && !string.IsNullOrEmpty(this.Symbol) && SelectedAccount.SumQty != 0)
            {
                List<string> strBrokerAccounts = new List<string>();
                if (m_tradingAccount.AccountGroupType == AccountGroupType.ACCOUNTGROUPALL)
                {
                    foreach (AccountData account in accountDatas)
                    {
                        if (account.Enable == true)
                        {
                            strBrokerAccounts.Add(account.BrokerID + "-" + account.Account);
                        }
                    }

                    if (strBrokerAccounts.Count == 0)
                        return;
                }
                

                var selectedEffect = (combobox_PositionEffect.SelectedItem as ComboBoxItem);
                // int.Parse throws if the selected position-effect item's Tag is not an integer,
                // and this handler has no catch.
                int effect = int.Parse(selectedEffect.Tag.ToString());

                var selectedTIF = (combobox_TimeInForce.SelectedItem as ComboBoxItem);
                var strTIF = selectedTIF.Tag.ToString();
                // Any TIF tag not listed in the switch falls back to DAY.
                TimeInForce timeInForce = TimeInForce.DAY;
                switch (strTIF)
                {
                    case "ROD":
                        timeInForce = TimeInForce.ROD;
                        break;
                    case "IOC":
                        timeInForce = TimeInForce.IOC;
                        break;
                    case "FOK":
                        timeInForce = TimeInForce.FOK;
                        break;
                    case "GTC":
                        timeInForce = TimeInForce.GTC;
                        break;
                    case "GTD":
                        timeInForce = TimeInForce.GTD;
                        break;
                    case "OPG":
                        timeInForce = TimeInForce.OPG;
                        break;
                    case "TFXQ":
                        timeInForce = TimeInForce.TFXQ;
                        break;
                }

                // The UserField JSON tags the order with UserKey3 set to the widget name. It is
                // serialized without indentation.
                Newtonsoft.Json.Linq.JObject UserField = new Newtonsoft.Json.Linq.JObject();
                UserField["UserKey3"] = "FlashOrderBoxView";

                TradeAPI.CloseNetPosition(SelectedAccount.BrokerID,SelectedAccount.Account,
                    this.Symbol, OrderType.MARKET, timeInForce, UserField.ToString(Newtonsoft.Json.Formatting.None), strBrokerAccounts);
            }
        }

        private void myDataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles clicks on the Greeks and trade-quantity items and saves the choice. When called
        /// with a null sender, it restores their checked state from the INI file instead. Either
        /// way, it then reloads the saved values and applies them: column5's header, visibility and
        /// style for the Greek, and column6's visibility for trade quantity.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Read before anything is written, so during initialization s holds the stored
                // trade-quantity flag.
                var s = Util.ReadString(user_setting_section, "TradeQuantity", "0",
                user_setting_file, "utf-8");

                // IV is the default Greek when the key is missing from the file.
                SelectedGreeks = Util.ReadString(user_setting_section, "SelectedGreeks", "IV",
                    user_setting_file, "utf-8");

                if (sender != null)
                {
                    // Cleared so that unchecking a Greek item writes an empty value, which later
                    // hides column5.
                    SelectedGreeks = "";
                    var selectedItem = sender as MenuItem;

                    if (selectedItem.IsChecked)
                    {
                        if (selectedItem.Tag.ToString() == "TradeQuantity")
                        {
                            Util.WriteString(user_setting_section, "TradeQuantity", "1",
                                user_setting_file, "utf-8");
                        }
                        else
                        {
                            // Greek items act as radio buttons among themselves. An item tagged
                            // TradeQuantity in the same menu is left as it is.
                            foreach (MenuItem item in menuItem_greeks.Items)
                            {
                                if (item != selectedItem && item.Tag.ToString() != "TradeQuantity")
                                {
                                    item.IsChecked = false;
                                }
                            }
                            SelectedGreeks = selectedItem.Tag.ToString();
                            Util.WriteString(user_setting_section, "SelectedGreeks", SelectedGreeks,
                               user_setting_file, "utf-8");
                        }

                    }
                    else
                    {
                        if (selectedItem.Tag.ToString() == "TradeQuantity")
                        {
                            Util.WriteString(user_setting_section, "TradeQuantity", "0",
                               user_setting_file, "utf-8");
                        }
                        else
                        {
                            Util.WriteString(user_setting_section, "SelectedGreeks", SelectedGreeks,
                               user_setting_file, "utf-8");
                        }
                    }
                }
                else //初始化
                {
                    // Checks the item whose Tag equals the stored Greek; the first match ends the
                    // search.
                    if (!string.IsNullOrEmpty(SelectedGreeks))
                    {
                        foreach (MenuItem item in menuItem_greeks.Items)
                        {
                            if (item.Tag.ToString() == SelectedGreeks)
                            {
                                item.IsChecked = true;
                                break;
                            }
                        }
                    }

                    if (s == "1")
                    {
                        // The trade-quantity item is looked up in dataGridContextMenu, not in
                        // menuItem_greeks.
                        foreach (MenuItem item in dataGridContextMenu.Items)
                        {
                            if (item.Tag.ToString() == "TradeQuantity")
                            {
                                item.IsChecked = true;
                                break;
                            }
                        }
                    }
                }

                // Re-read so that the column setup below reflects what was just written, for
                // example an empty value after a Greek was unchecked.
                SelectedGreeks = Util.ReadString(user_setting_section, "SelectedGreeks", "IV",
                    user_setting_file, "utf-8");

                if(!string.IsNullOrEmpty(SelectedGreeks))
                {
                    //设置抬头
                    UpdateGreeks();

                    column5.Visibility = Visibility.Visible;
                    column5.Header = SelectedGreeks;
                }
                else
                {
                    column5.Visibility = Visibility.Collapsed;
                }

                //设置Greeks相关的背景
                SetPriceBackground();
                //根据选择设置CellStyle
                switch (SelectedGreeks)
                {
                    // Columns[5] gets the style resource for the chosen Greek. A name with no case
                    // here leaves its current style in place.
                    case "IV":
                        myDataGrid.Columns[5].CellStyle = this.Resources["CellStyleIV"] as Style;
                        break;
                     case "Delta":
                        myDataGrid.Columns[5].CellStyle = this.Resources["CellStyleDelta"] as Style;
                        break;
                    case "Gamma":
                        myDataGrid.Columns[5].CellStyle = this.Resources["CellStyleGamma"] as Style;
                        break;
                    case "Theta":
                        myDataGrid.Columns[5].CellStyle = this.Resources["CellStyleTheta"] as Style;
                        break;
                    case "Vega":
                        myDataGrid.Columns[5].CellStyle = this.Resources["CellStyleVega"] as Style;
                        break;
                    case "Rho":
                        myDataGrid.Columns[5].CellStyle = this.Resources["CellStyleRho"] as Style;
                        break;
                }


                //交易数量
                s = Util.ReadString(user_setting_section, "TradeQuantity", "0", user_setting_file, "utf-8");
                // A stored value other than 0 or 1 leaves column6's visibility unchanged.
                if (s == "0")
                {
                    //显示区
                    column6.Visibility = Visibility.Collapsed;
                }
                else if (s == "1")
                {
                    column6.Visibility = Visibility.Visible;
                }

                //设置隐藏后调整
                SetPriceBackground();
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// The Greeks (column5) and trade-quantity (column6) columns take the price column's row
        /// background while they sit beside it among the shown columns, so the three read as one
        /// block; elsewhere, or hidden, they keep their own style. Called after their visibility
        /// or order changed.
        /// </summary>
        private void SetPriceBackground()
        {
            try
            {
                // Columns[2] is the price column; its cells show the row's Color_Price.
                List<DataGridColumn> shown = myDataGrid.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
                // priceIndex is -1 when the price column is hidden. That skips both scans, so
                // neither column gets the price background.
                int priceIndex = shown.IndexOf(myDataGrid.Columns[2]);
                List<DataGridColumn> beside = new List<DataGridColumn>();
                // Collects the unbroken run of column5 and column6 directly to the right of the
                // price column, in display order. With the shown order Price, column6, column5,
                // Volume, both join. With Price, Volume, column5, column5 does not.
                for (int i = priceIndex + 1; priceIndex >= 0 && i < shown.Count && (shown[i] == column5 || shown[i] == column6); i++)
                    beside.Add(shown[i]);
                // The same scan going left, so a Greek or quantity column placed just before the
                // price column also joins.
                for (int i = priceIndex - 1; i >= 0 && (shown[i] == column5 || shown[i] == column6); i--)
                    beside.Add(shown[i]);

                // column5 starts from the cell style resource named for the current Greek, while
                // column6 has no base style. Both are reassigned on every call, so a column moved
                // away from the price column loses the background.
                column5.CellStyle = GetPriceBackgroundStyle(this.Resources["CellStyle" + SelectedGreeks] as Style, beside.Contains(column5));
                column6.CellStyle = GetPriceBackgroundStyle(null, beside.Contains(column6));
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// The column's own style, with the row's price background added when it sits beside the
        /// price column.
        /// </summary>
        private Style GetPriceBackgroundStyle(Style style, bool besidePrice)
        {
            if (!besidePrice)
                return style;
            // Building a new style based on the given one keeps its setters and leaves the shared
            // resource unchanged. The added setter binds the cell background to the row's
            // Color_Price through the ColorCode converter.
            Style priceStyle = new Style(typeof(DataGridCell), style);
            priceStyle.Setters.Add(new Setter(DataGridCell.BackgroundProperty,
                new System.Windows.Data.Binding("Color_Price") { Converter = this.Resources["ColorCode"] as System.Windows.Data.IValueConverter }));
            return priceStyle;
        }

        /// <summary>
        /// Opens the grid's context menu with the Greeks submenu already expanded. isColumnHeader
        /// is set as it would be for a header right-click.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isColumnHeader = true;
            dataGridContextMenu.IsOpen = true;
            menuItem_greeks.IsSubmenuOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the account lock. While locked, it records the current trading account's broker
        /// and account IDs. After unlocking, or when there is no trading account, both values stay
        /// empty.
        /// </summary>
        private void grid_lock_account_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            viewModel.LockAccount = !viewModel.LockAccount;
         
            // The lock status is refreshed before lock_brokerID and lock_accountID are reset and
            // refilled below.
            UpdateLockAccountStatus();

            lock_brokerID = "";
            lock_accountID = "";
            if (viewModel.LockAccount && m_tradingAccount != null)
            {
                lock_brokerID = m_tradingAccount.BrokerId;
                lock_accountID = m_tradingAccount.AccountId;
            }
         }
    }
}
