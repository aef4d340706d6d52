/*
 * Lets the user choose which columns of another DataGrid are visible, listing one checkbox row for
 * each of that grid's template or text columns. Reset copies those columns' headers and visibility
 * into two parallel lists, and ReloadColumns turns the lists into ColumnData rows bound to this
 * window's own grid, marking some rows hidden for certain group-account order types. A checkbox
 * click saves the row states as a comma-separated 1/0 string under FlashOrderBox/ColumnVisible in
 * the user settings file and posts a message-bus notice. The reset button saves all ones and
 * clears the saved column order. The window is reused: closing only hides it, and each later show
 * re-reads the grid.
 */
using Puzzle.Predefine.Domains.Services.Order;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TCoreAPI;

namespace FlashOrderBox.Views
{
    /// Interaction logic for DataGridColumnsView.xaml
    public partial class DataGridColumnsView : Window
    {
        #region Field
        /// <summary>
        /// The grid whose columns are listed; this window only reads its columns and uses it to
        /// find the owner window for positioning.
        /// </summary>
        DataGrid m_objGrid = null;

        public TradingAccount m_tradingAccount = null;

        /// <summary>
        /// Rows shown in myDataGrid; ReloadColumns clears and refills this same instance, so the
        /// ItemsSource binding set in the constructor stays valid.
        /// </summary>
        ObservableCollection<ColumnData> m_arrColumnData = new ObservableCollection<ColumnData>();
        /// <summary>
        /// Headers and visibility are kept in step by index: Reset adds to both lists in the same
        /// pass, so they always have equal length.
        /// </summary>
        List<string> m_arrColumnOrder = new List<string>();
        List<bool> m_arrColumn = new List<bool>();
        #endregion
        #region Constructor
        public DataGridColumnsView(DataGrid objGrid, TradingAccount tradingAccount)
        {
            InitializeComponent();

            this.m_objGrid = objGrid;
            this.m_tradingAccount = tradingAccount;
            this.Icon = Application.Current.MainWindow.Icon;

            // Bound once here; later reloads change the collection's contents, not the reference.
            this.myDataGrid.ItemsSource = this.m_arrColumnData;

            this.IsVisibleChanged += ColumnSettingWindow_IsVisibleChanged;
            this.Closing += ColumnSettingWindow_Closing;

            this.Reset();

            // With the dark theme setting the window takes the BlackWindow style.
            object o = I4Framework.Func.GetAppCommonProperty("AppExtendedResources", "");
            if (o.ToString() == "Dark")
                this.Style = I4Framework.Func.GetResource("BlackWindow", null) as Style;

            this.ReloadColumns();
        }
        #endregion
        #region Method
        /// <summary>
        /// 初始化
        /// </summary>
        private void Reset()
        {
            try
            {
                this.m_arrColumnOrder.Clear();
                this.m_arrColumn.Clear();

                // Only template and text columns are listed, so a row's index is its position
                // among those columns and may differ from its index in the grid's Columns.
                foreach (DataGridColumn DataGridColumn in this.m_objGrid.Columns)
                {
                    if (DataGridColumn is DataGridTemplateColumn || DataGridColumn is DataGridTextColumn)
                    {
                        this.m_arrColumnOrder.Add(DataGridColumn.Header.ToString());

                        if (DataGridColumn.Visibility == Visibility.Visible)
                            this.m_arrColumn.Add(true);
                        else
                            this.m_arrColumn.Add(false);
                    }
                }

                // Sends the same bus message that a saved visibility change sends.
                I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.MessageBus, null, "FlashOrderBox_ColumnVisible");
            }
            catch (Exception ex)
            {
                FlashOrderBoxModule.CommonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// 屬性改變
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColumnSettingWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (this.Visibility == Visibility.Visible)
                {
                    // Positioning is relative to the window that contains the grid.
                    Window objWindow = Window.GetWindow(this.m_objGrid);

                    if (objWindow.WindowState == WindowState.Maximized)
                    {
                        Util.ShowWindowInCurrentScreen(this);
                    }
                    else
                    {
                        // Centers over the owner; for example, owner Left 100, Width 800 and this
                        // Width 300 give Left = 100 + 400 - 150 = 350.
                        this.Left = objWindow.Left + (objWindow.Width / 2) - (this.Width / 2);
                        this.Top = objWindow.Top + (objWindow.Height / 2) - (this.Height / 2);
                    }

                    // Reset must run before ReloadColumns so the rows show the grid's current
                    // visibility rather than the state from the last show.
                    this.Reset();
                    this.ReloadColumns();
                }
            }
            catch (Exception ex)
            {
                FlashOrderBoxModule.CommonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// 關閉中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColumnSettingWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled and the window is only hidden, so one instance is reused. Each
            // later show raises IsVisibleChanged, which re-reads the grid and rebuilds the rows.
            this.Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// 重新加載Columns
        /// </summary>
        public void ReloadColumns()
        {
            try
            {
                this.m_arrColumnData.Clear();

                // The loop index i selects the header and its visibility from the two parallel
                // lists, and is also the row position the hide rules below test.
                for (int i = 0; i < m_arrColumnOrder.Count; i++)
                {
                    ColumnData cd = new ColumnData(this.m_arrColumnOrder[i], this.m_arrColumn[i]);
                    this.m_arrColumnData.Add(cd);

                    if (this.m_tradingAccount != null
                        && this.m_tradingAccount.AccountGroupType == AccountGroupType.GroupAccount)
                    {
                        // This order type leaves every row shown.
                        if (this.m_tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.隔日互抵自行交易)
                        {
                        }
                        else if (this.m_tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.隔日自行交易)
                        {
                            // Row 3, the fourth listed column, gets IsHide set to "1".
                            if (i == 3)
                                cd.IsHide = "1";
                        }
                        else if (m_tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.隔日自行強制沖銷
                            || m_tradingAccount.GrpAcctOrdType == GrpAcctOrdTypeType.隔日互抵自行強沖)
                        {
                            // Rows 3 and 4, the fourth and fifth listed columns, get IsHide set to
                            // "1".
                            if (i == 3 || i == 4)
                                cd.IsHide = "1";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FlashOrderBoxModule.CommonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// 點選Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cb = (sender as CheckBox);

                // Relies on each item.Visible already reflecting the click, since the check reads
                // the rows and not the clicked box.
                bool isChecked = false;
                List<int> list = new List<int>();

                foreach (ColumnData item in this.m_arrColumnData)
                {
                    if (item.Visible == true)
                    {
                        isChecked = true;
                        break;
                    }
                }

                // If the click left no row visible, the box is turned back on and nothing is
                // saved, so at least one column stays visible.
                if (!isChecked)
                {
                    cb.IsChecked = true;
                    return;
                }

                // One digit per row in row order; for example, four rows with only the second
                // unchecked give "1,0,1,1".
                foreach (ColumnData item in this.m_arrColumnData)
                {
                    if (item.Visible == true)
                        list.Add(1);
                    else
                        list.Add(0);
                }

                // Saved before the bus message, so receivers reading the settings file see the new
                // value.
                Util.WriteString("FlashOrderBox", "ColumnVisible", string.Join(",", list), FlashOrderBoxView.user_setting_file, "utf-8");
                I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.MessageBus, null, "FlashOrderBox_ColumnVisible");
            }
            catch (Exception ex)
            {
                FlashOrderBoxModule.CommonLogs.Error(this, ex);
            }
        }
        #endregion
        #region UI Event
        /// <summary>
        /// ApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                // Template parts are looked up by name; if a part is absent its handler is simply
                // not attached.
                Button btnClose = this.GetTemplateChild("PART_Close") as Button;
                if (btnClose != null)
                    btnClose.Click += Close_Click;

                Border border = this.GetTemplateChild("PART_TITLEBAR") as Border;
                if (border != null)
                    border.MouseLeftButtonDown += Border_MouseLeftButtonDown;
            }
            catch (Exception ex)
            {
                FlashOrderBoxModule.CommonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// 標題滑鼠左鍵down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by its title bar.
            this.DragMove();
        }

        /// <summary>
        /// 關閉點擊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Goes through ColumnSettingWindow_Closing, which hides the window instead of closing
            // it.
            this.Close();
        }

        /// <summary>
        /// 重置點擊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_reset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> list = new List<string>();
                // The count covers every grid column, not only the listed template and text
                // columns; for example, six grid columns give "1,1,1,1,1,1".
                for (int i = 0; i < this.m_objGrid.Columns.Count; i++)
                    list.Add("1");

                Util.WriteString("FlashOrderBox", "ColumnVisible", string.Join(",", list), FlashOrderBoxView.user_setting_file, "utf-8");
                I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.MessageBus, null, "FlashOrderBox_ColumnVisible");

                // An empty ColumnOrder value is saved and a separate bus message is sent for the
                // order.
                Util.WriteString("FlashOrderBox", "ColumnOrder", "", FlashOrderBoxView.user_setting_file, "utf-8");
                I4Framework.Func.SendMessage(this, I4Framework.Define.MessageType.MessageBus, null, "FlashOrderBox_ColumnOrder");

                // Sets the rows to match the all-ones string just saved.
                foreach (var c in this.m_arrColumnData)
                {
                    c.Visible = true;
                }

                // Hides the window through the Closing handler.
                this.Close();
            }
            catch (Exception ex)
            {
                FlashOrderBoxModule.CommonLogs.Error(this, ex);
            }
        }
        #endregion
    }
}
