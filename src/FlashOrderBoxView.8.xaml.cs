/*
 * Handles UI events for the order-box widget. It switches the account lock controls and publishes
 * the lock state on the event platform, and opens a column chooser for the account grid. It keeps
 * the position and quote grids from holding a row selection, and rebuilds the price ladder when
 * the tick-merge choice changes. It reads and writes class state such as viewModel, nMergeTick,
 * tradingPrice and isColumnHeader. Most handlers log exceptions instead of rethrowing them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using FlashOrderBox.DataModels;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Domains.Services.Order;
using I4Framework;
using I4Framework.Define;
using System.Windows.Threading;
using System.Threading;
using Puzzle.Interfaces.Infrastructure;
using Color = System.Windows.Media.Color;
using System.Media;

namespace FlashOrderBox.Views
{
    /// <summary>
    /// FlashOrderBoxView.xaml 的互動邏輯
    /// </summary>
    public partial class FlashOrderBoxView : SimpleSymbolWidget
    {
        /// <summary>
        /// The account grid's column chooser, kept to be shown again.
        /// </summary>
        private DataGridColumnsView setting_win = null;

        /// <summary>
        /// When the account is locked, account search is disabled and the lock icon replaces the
        /// unlock icon. When it is unlocked, the reverse applies.
        /// </summary>
        public void UpdateLockAccountStatus()
        {            
            if (viewModel.LockAccount)
            {
                accountSearch.IsEnabled = false;
                img_unlock_acc.Visibility = Visibility.Collapsed;
                img_lock_acc.Visibility = Visibility.Visible;
            }
            else
            {
                accountSearch.IsEnabled = true;
                img_unlock_acc.Visibility = Visibility.Visible;
                img_lock_acc.Visibility = Visibility.Collapsed;
            }

            // The publish is queued at ContextIdle priority, so it runs after pending
            // higher-priority dispatcher work. It reads viewModel.LockAccount when the delegate
            // runs, not when this method is called.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate
            {
                var evnet = new AccountLockEventPlatformArgs(this, this.channel);
                evnet.LockAccount = viewModel.LockAccount;
                evnet.LockBrokerID = lock_brokerID;
                evnet.LockAccountID = lock_accountID;
                eventPlatform.Publish(evnet);
            }));
        }

        private void ColumnsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new chooser is built when none exists or the previous one is no longer loaded.
                // Otherwise the existing chooser is given the current trading account and reloads
                // its columns.
                if (setting_win == null || setting_win.IsLoaded == false)
                    setting_win = new DataGridColumnsView(this.dataGrid_account, m_tradingAccount);
                else
                {
                    setting_win.m_tradingAccount = m_tradingAccount;
                    setting_win.ReloadColumns();
                }

                // The dialog's owner is set to the window hosting this widget before it is shown
                // modally. ShowDialog blocks until the dialog closes.
                Window window = Window.GetWindow(this);
                setting_win.Owner = window;
                setting_win.ShowDialog();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.SelectLog, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void dataGrid_position_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting to -1 clears every selection, so rows never stay highlighted. The
            // SelectionChanged this raises finds nothing selected and sets -1 again without
            // further change.
            dataGrid_position.SelectedIndex = -1;
        }

        private void dataGrid_quote_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dataGrid_quote.SelectedIndex = -1;
        }

        private void grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A nonzero net quantity on the selected account is copied, as its absolute value,
                // into the quantity setter. For example, SumQty -3 sets 3. A zero quantity leaves
                // the current number as it is.
                if (SelectedAccount.SumQty != 0)
                {
                    viewModel.NumberSetterControlViewModel.CurrentNumber = Math.Abs(SelectedAccount.SumQty);
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        private void dataGrid_position_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

        }       

        private void floatingTipMergeTick_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void dataGrid_quote_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        private void myDataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var myDataGrid = sender as DataGrid;
            var contextMenu = myDataGrid.ContextMenu;
            // The header menu opens only if isColumnHeader was set before this event. The flag is
            // cleared after every attempt, so each right-click must set it again.
            if (isColumnHeader == false)
            {
                contextMenu.IsOpen = false;
                e.Handled = true;
            }
            isColumnHeader = false;
        }

        private void myDataGrid_PreviewMouseRightButtonUp_1(object sender, MouseButtonEventArgs e)
        {

        }
       
        private void cmbTick_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The merge factor is the selected index plus one. Index 0 gives 1, shown in
                // white. Index 2 gives 3, shown in red. With no selection, index -1 gives 0, which
                // is also shown in red.
                nMergeTick = cmbTick.SelectedIndex + 1;
                if (nMergeTick == 1)
                    viewModel.MergeTickColor = Brushes.White;
                else
                    viewModel.MergeTickColor = Brushes.Red;

                MergeTick();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.SelectLog, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }        

        private void MergeTick()
        {
            try
            {
                // The ladder is recentred on the last trading price, then rebuilt in order: price
                // units, quantities, bid/ask volumes, greeks, colours and finally the grid.
                nCenterPrice = tradingPrice;
                UpdateListPriceUnit(nCenterPrice, Symbol);
                UpdateListQty();
                UpdateBidAskList(Symbol, AskPriceVolume, BidPriceVolume);
                UpdateGreeks();
                UpdateListColor(false);
                UpdateBidAskGrid();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.SelectLog, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Depth-first search that returns the first ScrollViewer among the element's descendants.
        /// The element itself is not tested. A null element, or a child that is not a UIElement,
        /// yields null. The loop stops as soon as a match is found.
        /// </summary>
        private ScrollViewer GetScrollViewer(UIElement element)
        {
            if (element == null) return null;

            ScrollViewer retour = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element) && retour == null; i++)
            {
                if (VisualTreeHelper.GetChild(element, i) is ScrollViewer)
                {
                    retour = (ScrollViewer)(VisualTreeHelper.GetChild(element, i));
                }
                else
                {
                    retour = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement);
                }
            }
            return retour;
        }
    
    }
}
