namespace FlashOrderBox.Views {
    /// <summary>
    /// FlashOrderBoxView
    /// </summary>
    public partial class FlashOrderBoxView : Puzzle.Predefine.Domains.SimpleSymbolWidget, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        private void btn_reverse_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (SelectedAccount != null && !string.IsNullOrEmpty(Symbol) && SelectedAccount.SumQty != 0) {
                //反向全倉
                System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
                if (m_tradingAccount.AccountGroupType == Puzzle.Predefine.Domains.Services.Order.AccountGroupType.Both)
                {
                    foreach (FlashOrderBox.DataModels.AccountData dr0 in accountDatas)
                    {
                        if (dr0.Enable)
                            list.Add(dr0.BrokerID + "-" + dr0.Account);
                    }
                    if (list.Count == 0)
                        return;
                }

                System.Windows.Controls.ComboBoxItem cbxitem_tp = combobox_PositionEffect.SelectedItem as System.Windows.Controls.ComboBoxItem;
                int intPosEff = int.Parse(cbxitem_tp.Tag.ToString());

                System.Windows.Controls.ComboBoxItem cbxitem_tif = combobox_TimeInForce.SelectedItem as System.Windows.Controls.ComboBoxItem;
                string strTif = cbxitem_tif.Tag.ToString();
                Puzzle.Predefine.Enum.Services.Order.TimeInForce tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.weekTrade;
                switch (strTif) {
                    case "ROD": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD; break;
                    case "IOC": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC; break;
                    case "FOK": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK; break;
                    case "GTC": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTC; break;
                    case "GTD": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTD; break;
                    case "OPG": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.OPG; break;
                    case "TFXQ": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.TFXQ; break;
                }

                Newtonsoft.Json.Linq.JObject raw = new Newtonsoft.Json.Linq.JObject();
                raw["UserKey3"] = "FlashOrderBoxView";

                TradeAPI.ReverseNetPosition(SelectedAccount.BrokerID, SelectedAccount.Account, Symbol,
                    Puzzle.Predefine.Enum.Services.Order.OrderType.limit,
                    tif, raw.ToString(Newtonsoft.Json.Formatting.None), list);
            }
        }
        
        private void btn_flat_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (SelectedAccount != null && !string.IsNullOrEmpty(Symbol) && (SelectedAccount.LongQty != 0 || SelectedAccount.ShortQty != 0)) {
                //全平倉
                System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
                if (m_tradingAccount.AccountGroupType == Puzzle.Predefine.Domains.Services.Order.AccountGroupType.Both)
                {
                    foreach (FlashOrderBox.DataModels.AccountData dr0 in accountDatas)
                    {
                        if (dr0.Enable)
                            list.Add(dr0.BrokerID + "-" + dr0.Account);
                    }
                    if (list.Count == 0)
                        return;
                }

                System.Windows.Controls.ComboBoxItem cbxitem_tp = combobox_PositionEffect.SelectedItem as System.Windows.Controls.ComboBoxItem;
                int intPosEff = int.Parse(cbxitem_tp.Tag.ToString());

                System.Windows.Controls.ComboBoxItem cbxitem_tif = combobox_TimeInForce.SelectedItem as System.Windows.Controls.ComboBoxItem;
                string strTif = cbxitem_tif.Tag.ToString();
                Puzzle.Predefine.Enum.Services.Order.TimeInForce tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.weekTrade;
                switch (strTif) {
                    case "ROD": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD; break;
                    case "IOC": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC; break;
                    case "FOK": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK; break;
                    case "GTC": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTC; break;
                    case "GTD": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTD; break;
                    case "OPG": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.OPG; break;
                    case "TFXQ": tif = Puzzle.Predefine.Enum.Services.Order.TimeInForce.TFXQ; break;
                }

                Newtonsoft.Json.Linq.JObject raw = new Newtonsoft.Json.Linq.JObject();
                raw["UserKey3"] = "FlashOrderBoxView";

                TradeAPI.CloseAllPosition(SelectedAccount.BrokerID, SelectedAccount.Account, Symbol,
                    Puzzle.Predefine.Enum.Services.Order.OrderType.limit,
                    tif, raw.ToString(Newtonsoft.Json.Formatting.None), list);
            }
        }
        
        ///<summary>
        ///[Border事件]滑鼠移入預估帶
        ///</summary>
        ///<param name="sender">item</param>
        ///<param name="e"></param>
        private void grid_buy_sell_button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            btn_buy_temp.Visibility = System.Windows.Visibility.Collapsed;
            btn_sell_temp.Visibility = System.Windows.Visibility.Collapsed;

            if (myDataGrid.SelectedIndex != -1) {
                //當前價格不為空值
                FlashOrderBox.DataModels.QuoteDataViewModel item = myDataGrid.SelectedItem as FlashOrderBox.DataModels.QuoteDataViewModel;
                if (item != null) {
                    grid_buy_bid.Visibility = System.Windows.Visibility.Collapsed;
                    grid_sell_ask.Visibility = System.Windows.Visibility.Collapsed;

                    decimal dc_price;
                    decimal.TryParse(item.Price, out dc_price);

                    decimal dc_ask;
                    decimal dc_bid;
                    decimal.TryParse(QuoteSummary.Ask, out dc_ask);
                    decimal.TryParse(QuoteSummary.Bid, out dc_bid);

                    if (dc_price < dc_bid) {
                        btn_sell_limit.Visibility = System.Windows.Visibility.Collapsed;
                        grid_sell_limit.Visibility = System.Windows.Visibility.Visible;
                    }
                    else {
                        btn_sell_limit.Visibility = System.Windows.Visibility.Visible;
                        grid_sell_limit.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    if (dc_price > dc_ask) {
                        btn_buy_limit.Visibility = System.Windows.Visibility.Collapsed;
                        grid_buy_limit.Visibility = System.Windows.Visibility.Visible;
                    }
                    else {
                        btn_buy_limit.Visibility = System.Windows.Visibility.Visible;
                        grid_buy_limit.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            else {
                grid_buy_bid.Visibility = System.Windows.Visibility.Visible;
                btn_buy_limit.Visibility = System.Windows.Visibility.Collapsed;
                grid_buy_limit.Visibility = System.Windows.Visibility.Collapsed;
                grid_sell_ask.Visibility = System.Windows.Visibility.Visible;
                btn_sell_limit.Visibility = System.Windows.Visibility.Collapsed;
                grid_sell_limit.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        
        ///<summary>
        ///[Border事件]滑鼠移出預估帶
        ///</summary>
        ///<param name="sender">item</param>
        ///<param name="e"></param>
        private void grid_buy_sell_button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            btn_buy_temp.Visibility = System.Windows.Visibility.Visible;
            btn_sell_temp.Visibility = System.Windows.Visibility.Visible;
        }
        
        ///<summary>
        ///價格表選取的物件更新
        ///</summary>
        ///<param name="sender">praent sender</param>
        ///<param name="e">Selection Changed Event</param>
        private void myDataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (myDataGrid.SelectedItem != null) {
                m_data = myDataGrid.SelectedItem as FlashOrderBox.DataModels.QuoteDataViewModel;
                grid_buy_limit.DataContext = m_data;
                grid_sell_limit.DataContext = m_data;
                btn_buy_limit.DataContext = m_data;
                btn_sell_limit.DataContext = m_data;
            }
            else {
                m_data = null;
                grid_buy_limit.DataContext = null;
                grid_sell_limit.DataContext = null;
                btn_buy_limit.DataContext = null;
                btn_sell_limit.DataContext = null;
            }
        }
        
        ///<summary>
        ///下單設定更新 - TIF
        ///</summary>
        ///<param name="sender">Combo Selection Changed Event</param>
        ///<param name="e"></param>
        private void combobox_TimeInForce_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (combobox_TimeInForce.SelectedIndex == 0)
                return;

            if (combobox_TimeInForce.SelectedItem != null) {
                System.Windows.Controls.ComboBoxItem selectedItem = combobox_TimeInForce.SelectedItem as System.Windows.Controls.ComboBoxItem;
                System.Windows.Controls.ComboBoxItem fitstItem = combobox_TimeInForce.Items[0] as System.Windows.Controls.ComboBoxItem;
                fitstItem.Tag = selectedItem.Tag.ToString();
                fitstItem.Content = I4Framework.Func.GetResource("FlashOrderBox." + selectedItem.Tag.ToString(), "").ToString();

                if (combobox_TimeInForce.SelectedIndex != 0)
                    combobox_TimeInForce.SelectedIndex = 0;
            }
        }
        
        ///<summary>
        ///下單設定更新 - Stop
        ///</summary>
        ///<param name="sender">Combo Selection Changed Event</param>
        ///<param name="e"></param>
        private void combobox_Stop_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (combobox_Stop.SelectedIndex == 0)
                return;

            if (combobox_Stop.SelectedItem != null) {
                System.Windows.Controls.ComboBoxItem selectedItem = combobox_Stop.SelectedItem as System.Windows.Controls.ComboBoxItem;
                OrderSetting.Stop = selectedItem.Tag.ToString();
                if (selectedItem.Tag.ToString() == "STL")
                    stackPanel_stl_tick.Visibility = System.Windows.Visibility.Visible;
                else
                    stackPanel_stl_tick.Visibility = System.Windows.Visibility.Collapsed;

                System.Windows.Controls.ComboBoxItem fitstItem = combobox_Stop.Items[0] as System.Windows.Controls.ComboBoxItem;
                fitstItem.Tag = selectedItem.Tag.ToString();
                fitstItem.Content = I4Framework.Func.GetResource("FlashOrderBox." + selectedItem.Tag.ToString(), "").ToString();

                if (combobox_Stop.SelectedIndex != 0)
                    combobox_Stop.SelectedIndex = 0;
            }
        }
        
        ///<summary>
        ///下單設定更新 - Trailing
        ///</summary>
        ///<param name="sender">Combo Selection Changed Event</param>
        ///<param name="e"></param>
        private void combobox_trailing_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (combobox_trailing.SelectedIndex == 0)
                return;

            if (combobox_trailing.SelectedItem != null) {
                System.Windows.Controls.ComboBoxItem selectedItem = combobox_trailing.SelectedItem as System.Windows.Controls.ComboBoxItem;
                int trailingType = 0;
                if (int.TryParse(selectedItem.Tag.ToString(), out trailingType))
                    OrderSetting.TrailingType = trailingType;

                System.Windows.Controls.ComboBoxItem fitstItem = combobox_trailing.Items[0] as System.Windows.Controls.ComboBoxItem;
                fitstItem.Tag = selectedItem.Tag.ToString();

                if (selectedItem.Tag.ToString() == "0") {
                    if (OrderSetting.Stop == "STP")
                        fitstItem.Content = I4Framework.Func.GetResource("FlashOrderBox.TrailingSTP", "TSTP").ToString();
                    else if (OrderSetting.Stop == "STL")
                        fitstItem.Content = I4Framework.Func.GetResource("FlashOrderBox.TrailingSTL", "TSTL").ToString();
                }
                else if (selectedItem.Tag.ToString() == "1") {
                    fitstItem.Content = I4Framework.Func.GetResource("FlashOrderBox.TrailingLimit", "TLMT").ToString();
                }
                else if (selectedItem.Tag.ToString() == "2") {
                    if (OrderSetting.Stop == "STP")
                        fitstItem.Content = I4Framework.Func.GetResource("FlashOrderBox.TrailingAndTrailingSTP", "TLMT & TSTP").ToString();
                    else if (OrderSetting.Stop == "STL")
                        fitstItem.Content = I4Framework.Func.GetResource("FlashOrderBox.TrailingAndTrailingSTL", "TLMT & TSTL").ToString();
                }

                if (combobox_trailing.SelectedIndex != 0)
                    combobox_trailing.SelectedIndex = 0;
            }
        }
        
        ///<summary>
        ///掛買
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_buy_bid_Click(object sender, System.Windows.RoutedEventArgs e) {
            string strPrice = QuoteSummary.Bid;
            commonLogs.Debug(this, "[btn_buy_bid_Click] strPrice = " + strPrice);
            NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.limit, 1, strPrice);
        }

        ///<summary>
        ///掛賣
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_sell_bid_Click(object sender, System.Windows.RoutedEventArgs e) {
            string strPrice = QuoteSummary.Bid;
            commonLogs.Debug(this, "[btn_sell_bid_Click] strPrice = " + strPrice);
            NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.limit, 2, strPrice);
        }

        ///<summary>
        ///[Button事件]掛限價單買
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_buy_limit_Click(object sender, System.Windows.RoutedEventArgs e) {
            string strPrice = m_data.Price;
            commonLogs.Debug(this, "[btn_buy_limit_Click] strPrice = " + strPrice);
            NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.limit, 1, strPrice);
        }
        
        ///<summary>
        ///[Button事件]掛停損單買
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_buy_stop_Click(object sender, System.Windows.RoutedEventArgs e) {
            string strPrice = m_data.Price;
            commonLogs.Debug(this, "[btn_buy_stop_Click] strPrice = " + strPrice);
            if (OrderSetting.Stop == "STP")
                NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.STP, 1, strPrice);
            else if (OrderSetting.Stop == "STL")
                NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.STL, 1, strPrice);
        }

        ///<summary>
        ///掛買
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_buy_ask_Click(object sender, System.Windows.RoutedEventArgs e) {
            string strPrice = QuoteSummary.Ask;
            commonLogs.Debug(this, "[btn_buy_ask_Click] strPrice = " + strPrice);
            NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.limit, 1, strPrice);
        }
        
        ///<summary>
        ///掛賣
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_sell_ask_Click(object sender, System.Windows.RoutedEventArgs e) {
            string strPrice = QuoteSummary.Ask;
            commonLogs.Debug(this, "[btn_sell_ask_Click] strPrice = " + strPrice);
            NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.limit, 2, strPrice);
        }
        
        ///<summary>
        ///[Button事件]掛限價單賣
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_sell_limit_Click(object sender, System.Windows.RoutedEventArgs e) {
            string strPrice = m_data.Price;
            commonLogs.Debug(this, "[btn_sell_limit_Click] strPrice = " + strPrice);
            NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.limit, 2, strPrice);
        }
        
        ///<summary>
        ///[Button事件]掛停損單賣
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_sell_stop_Click(object sender, System.Windows.RoutedEventArgs e) {
            string strPrice = m_data.Price;
            commonLogs.Debug(this, "[btn_sell_stop_Click] strPrice = " + strPrice);
            if (OrderSetting.Stop == "STP")
                NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.STP, 2, strPrice);
            else if (OrderSetting.Stop == "STL")
                NewOrder((int)Puzzle.Predefine.Enum.Services.Order.OrderType.STL, 2, strPrice);
        }
        
        ///<summary>
        ///[floatingTip事件]滑鼠離開
        ///</summary>
        ///<param name="sender">floatingTip</param>
        ///<param name="e"></param>
        private void floatingTipReport_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            floatingTipReport.IsOpen = false;
        }
        
        ///<summary>
        ///[border事件] OCO確認鍵
        ///</summary>
        ///<param name="sender">image</param>
        ///<param name="e"></param>
        private void border_oco_ok_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            SendOCO();
        }
        
        ///<summary>
        ///[border事件] OCO取消鍵
        ///</summary>
        ///<param name="sender">image</param>
        ///<param name="e"></param>
        private void border_oco_cancel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            CancelOCO();
        }
        
        ///<summary>
        ///送出OCO訂單
        ///</summary>
        private void SendOCO() {
            try {
                string oco_key = "";
                if (SelectedAccount != null)
                {
                    oco_key = SelectedAccount.Account + "," + SelectedAccount.BrokerID + "," + Symbol;
                    int nBuyCount = 0;
                    int nSellCount = 0;
                    int nTotal = 0;
                    if (dict_oco_order.ContainsKey(oco_key))
                    {
                        foreach (var d in dict_oco_order[oco_key])
                        {
                            nTotal++;
                            if (d.OrderType == Puzzle.Predefine.Enum.Services.Order.OrderType.limit)
                            {
                                long price = TCoreAPI.Util.ConvertToTrade(Symbol, d.DisplayPrice);
                                if (d.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy)
                                {
                                    if (QuoteSummary.lBid != long.MinValue && price >= QuoteSummary.lBid)
                                        nBuyCount++;
                                }
                                else if (d.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Sell)
                                {
                                    if (QuoteSummary.lAsk != long.MinValue && price <= QuoteSummary.lAsk)
                                        nSellCount++;
                                }
                            }
                        }
                    }
                    if (nTotal <= 1)
                    {
                        TCoreAPI.DialogWindow dw = new TCoreAPI.DialogWindow(false);
                        System.Windows.Window window = System.Windows.Window.GetWindow(this);
                        if (window != null)
                            dw.Owner = window;
                        else
                            dw.Owner = System.Windows.Application.Current.MainWindow;
                        dw.txtBlock1.Text = I4Framework.Func.GetResource("FlashOrderBox.DialogWindow.k002", "").ToString().Replace("\\n", System.Environment.NewLine);
                        dw.checkBox.Visibility = System.Windows.Visibility.Collapsed;
                        dw.btn_ok.Visibility = System.Windows.Visibility.Visible;
                        dw.btn_no.Visibility = System.Windows.Visibility.Collapsed;
                        dw.ShowDialog();
                        return;
                    }
                    else if (nBuyCount > 1 || nSellCount > 1)
                    {
                        TCoreAPI.DialogWindow dw = new TCoreAPI.DialogWindow(false);
                        System.Windows.Window window = System.Windows.Window.GetWindow(this);
                        if (window != null)
                            dw.Owner = window;
                        else
                            dw.Owner = System.Windows.Application.Current.MainWindow;
                        dw.txtBlock1.Text = I4Framework.Func.GetResource("FlashOrderBox.DialogWindow.k001", "").ToString().Replace("\\n", System.Environment.NewLine);
                        dw.checkBox.Visibility = System.Windows.Visibility.Collapsed;
                        dw.btn_ok.Visibility = System.Windows.Visibility.Visible;
                        dw.btn_no.Visibility = System.Windows.Visibility.Visible;
                        dw.ShowDialog();
                        if (dw.DialogResult == false)
                            return;
                    }
                    if (dict_oco_buy.ContainsKey(oco_key))
                        dict_oco_buy.Remove(oco_key);
                    if (dict_oco_sell.ContainsKey(oco_key))
                        dict_oco_sell.Remove(oco_key);
                }

                //清空OCO紀錄
                OrderSetting.EnableOCO = false;
                uid = "";
                UpdateListQty();

                if (oco_key != "")
                    NewOrderOCO(oco_key);

            }
            catch (System.Exception ex) {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.error, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
        }

        private string GetGUID()
        {
            string strGUID = System.Guid.NewGuid().ToString("N");
            return strGUID;
        }
        
        ///<summary>
        ///掛OCO訂單
        ///</summary>
        ///<param name="oco_key">account key</param>
        private void NewOrderOCO(string oco_key) {
            try {
                if (dict_oco_order.ContainsKey(oco_key)) {
                    foreach (Puzzle.Predefine.Domains.Services.Order.OrderData od in dict_oco_order[oco_key])
                    {
                        TradeAPI.SendOrder(od);
                    }
                    dict_oco_order.Remove(oco_key);
                }
            }
            catch (System.Exception ex) {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.error, null, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
        }
        
        ///<summary>
        ///取消使用OCO模式
        ///</summary>
        private void CancelOCO() {
            try {
                //清空OCO紀錄
                ClearOCOSetting();

            }
            catch (System.Exception ex) {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.error, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
        }
        
        ///<summary>
        ///清空OCO設定
        ///</summary>
        private void ClearOCOSetting() {
            try {
                if (SelectedAccount != null) {
                    string oco_key = SelectedAccount.Account + "," + SelectedAccount.BrokerID + "," + Symbol;
                    if (dict_oco_buy.ContainsKey(oco_key))
                        dict_oco_buy.Remove(oco_key);
                    if (dict_oco_sell.ContainsKey(oco_key))
                        dict_oco_sell.Remove(oco_key);
                    if (dict_oco_order.ContainsKey(oco_key))
                        dict_oco_order.Remove(oco_key);
                }
                OrderSetting.EnableOCO = false;
                uid = "";
                UpdateListQty();
            }
            catch (System.Exception ex) {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.error, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
        }

        ///<summary>
        ///[Button事件]價格表縮小1格
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_compress_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                if (compressLevel < 3) {
                    compressLevel++;
                    btn_decompress.IsEnabled = true;

                    if (tradingPrice != long.MinValue && !string.IsNullOrEmpty(Symbol)) {
                        nCenterPrice = tradingPrice;

                        UpdateListPriceUnit(tradingPrice, Symbol);
                        UpdateListTradePrice();
                        UpdateListQty();
                        UpdateBidAskList(Symbol, AskPriceVolume, BidPriceVolume);
                        UpdateGreeks();
                        UpdateListColor(false);
                        UpdateBidAskGrid();
                    }
                }

                if (compressLevel == 3)
                    btn_compress.IsEnabled = false;

            }
            catch (System.Exception ex) {
                commonLogs.Error(this, ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
        }
        
        ///<summary>
        ///[Button事件]價格表擴展1格
        ///</summary>
        ///<param name="sender">Button Click Event</param>
        ///<param name="e"></param>
        private void btn_decompress_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                if (compressLevel > 0) {
                    compressLevel--;
                    btn_compress.IsEnabled = true;

                    if (tradingPrice != long.MinValue && !string.IsNullOrEmpty(Symbol)) {
                        nCenterPrice = tradingPrice;

                        UpdateListPriceUnit(tradingPrice, Symbol);
                        UpdateListTradePrice();
                        UpdateListQty();
                        UpdateBidAskList(Symbol, AskPriceVolume, BidPriceVolume);
                        UpdateGreeks();
                        UpdateListColor(false);
                        UpdateBidAskGrid();
                    }
                }

                if (compressLevel == 0)
                    btn_decompress.IsEnabled = false;
            }
            catch (System.Exception ex) {
                commonLogs.Error(this, ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
        }

        ///<summary>
        ///[Button事件]滑鼠滑過
        ///</summary>
        ///<param name="sender">Button Event</param>
        ///<param name="e"></param>
        private void btn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            System.Windows.Controls.Button sender_button = sender as System.Windows.Controls.Button;
            if (sender_button.Tag.ToString() == "Buy") {
                sender_button.Style = I4Framework.Func.GetResource("BuyButton", null) as System.Windows.Style;
            }
            else if (sender_button.Tag.ToString() == "Sell") {
                sender_button.Style = I4Framework.Func.GetResource("SellButton", null) as System.Windows.Style;
            }
        }
        
        ///<summary>
        ///[Button事件]滑鼠離開
        ///</summary>
        ///<param name="sender">Button Event</param>
        ///<param name="e"></param>
        private void btn_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            System.Windows.Controls.Button sender_button = sender as System.Windows.Controls.Button;
            sender_button.Style = I4Framework.Func.GetResource("BlackButton", null) as System.Windows.Style;
        }
        
        ///<summary>
        ///下單數量預覽文字
        ///</summary>
        ///<param name="sender">textbox</param>
        ///<param name="e"></param>
        private void textBox_qty_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            e.Handled = !IsTextAllowed_PosInt(e.Text);
        }
        
        ///<summary>
        ///下單數量預覽文字檢查
        ///</summary>
        ///<returns>是否可以輸入字母</returns>
        private static bool IsTextAllowed_PosInt(string text) {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }
        
        ///<summary>
        ///更新持倉容器的按鈕顯示
        ///</summary>
        private void UpdatePositionScrollButton()
        {
            try
            {
                if ((int)scrollViewer_position.ViewportWidth >= (int)scrollViewer_position.ExtentWidth)
                {
                    btn_position_left.Visibility = System.Windows.Visibility.Collapsed;
                    btn_position_right.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }

                if (scrollViewer_position.HorizontalOffset == 0)
                {
                    btn_position_left.Visibility = System.Windows.Visibility.Collapsed;
                    btn_position_right.Visibility = System.Windows.Visibility.Visible;
                }
                else if (scrollViewer_position.HorizontalOffset + scrollViewer_position.ViewportWidth == scrollViewer_position.ExtentWidth)
                {
                    btn_position_left.Visibility = System.Windows.Visibility.Visible;
                    btn_position_right.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    btn_position_left.Visibility = System.Windows.Visibility.Visible;
                    btn_position_right.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (System.Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        ///<summary>
        ///[ScrollViewer事件] 滾動已變更
        ///</summary>
        ///<param name="sender">ScrollViewer</param>
        ///<param name="e"></param>
        private void scrollViewer_position_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            UpdatePositionScrollButton();
        }
        
        ///<summary>
        ///[ScrollViewer事件] 滾動大小已變更
        ///</summary>
        ///<param name="sender">ScrollViewer</param>
        ///<param name="e"></param>
        private void scrollViewer_position_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            UpdatePositionScrollButton();
            StartSetColumnWidthTimer(dataGrid_position);
        }
        
        ///<summary>
        ///[Button事件]持倉容器向左移
        ///</summary>
        ///<param name="sender">Button</param>
        ///<param name="e"></param>
        private void btn_position_left_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            scrollViewer_position.ScrollToHorizontalOffset(scrollViewer_position.ContentHorizontalOffset - change_offset);
        }

        ///<summary>
        ///[Button事件]持倉容器向右移
        ///</summary>
        ///<param name="sender">Button</param>
        ///<param name="e"></param>
        private void btn_position_right_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            scrollViewer_position.ScrollToHorizontalOffset(scrollViewer_position.ContentHorizontalOffset + change_offset);
        }

        ///<summary>
        ///更新價格表容器的按鈕顯示
        ///</summary>
        private void UpdateQuoteScrollButton()
        {
            try
            {
                if ((int)scrollViewer_quote.ViewportWidth >= (int)scrollViewer_quote.ExtentWidth)
                {
                    btn_quote_left.Visibility = System.Windows.Visibility.Collapsed;
                    btn_quote_right.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }

                if (scrollViewer_quote.HorizontalOffset == 0)
                {
                    btn_quote_left.Visibility = System.Windows.Visibility.Collapsed;
                    btn_quote_right.Visibility = System.Windows.Visibility.Visible;
                }
                else if (scrollViewer_quote.HorizontalOffset + scrollViewer_quote.ViewportWidth == scrollViewer_quote.ExtentWidth)
                {
                    btn_quote_left.Visibility = System.Windows.Visibility.Visible;
                    btn_quote_right.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    btn_quote_left.Visibility = System.Windows.Visibility.Visible;
                    btn_quote_right.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (System.Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        ///<summary>
        ///[ScrollViewer事件] 滾動已變更
        ///</summary>
        ///<param name="sender">ScrollViewer</param>
        ///<param name="e"></param>
        private void scrollViewer_quote_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            UpdateQuoteScrollButton();
        }
        
        ///<summary>
        ///[ScrollViewer事件] 滾動大小已變更
        ///</summary>
        ///<param name="sender">ScrollViewer</param>
        ///<param name="e"></param>
        private void scrollViewer_quote_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            UpdateQuoteScrollButton();
            StartSetColumnWidthTimer(dataGrid_quote);
        }
        
        ///<summary>
        ///[Button事件]價格表容器向左移
        ///</summary>
        ///<param name="sender">Button</param>
        ///<param name="e"></param>
        private void btn_quote_left_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            scrollViewer_quote.ScrollToHorizontalOffset(scrollViewer_quote.ContentHorizontalOffset - change_offset);
        }

        ///<summary>
        ///[Button事件]價格表容器向右移
        ///</summary>
        ///<param name="sender">Button</param>
        ///<param name="e"></param>
        private void btn_quote_right_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            scrollViewer_quote.ScrollToHorizontalOffset(scrollViewer_quote.ContentHorizontalOffset + change_offset);
        }

        ///<summary>
        ///[border事件]複製貼上
        ///</summary>
        ///<param name="sender">數字面板</param>
        ///<param name="e"></param>
        private void border_SumQty_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (SelectedAccount.SumQty != 0)
                {
                    viewModel.NumberSetterControlViewModel.CurrentNumber = System.Math.Abs(SelectedAccount.SumQty);
                }
            }
            catch (System.Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }
        
        ///<summary>
        ///轉化-從HOT商品字串
        ///</summary>
        ///<param name="strSymbol">要檢查轉換的商品</param>
        ///<returns>轉換後的商品</returns>
        private string ConvertFromHOT(string strSymbol) {
            string strDest = strSymbol;
            IsHOT = 0;
            string[] arr_symbol = strSymbol.Split('.');
            if (arr_symbol.Length > 4) {
                if (arr_symbol[4] == "HOT") {
                    IsHOT = 1;
                    strDest = TCoreAPI.Util.GetInstrumentInfo(strSymbol).HotMonth;
                }
                else if (arr_symbol[4] == "HOT2") {
                    IsHOT = 2;
                    strDest = TCoreAPI.Util.GetInstrumentInfo(strSymbol).HotMonth2;
                }
            }
            return strDest;
        }
        
        ///<summary>
        ///轉化-回到HOT商品字串
        ///</summary>
        ///<param name="strSymbol">要檢查轉換的商品</param>
        ///<returns>轉換後的商品</returns>
        private string ConvertToHOT(string strSymbol) {
            string strDest = strSymbol;
            if (IsHOT > 0) {
                string[] arr_symbol = strDest.Split('.');
                if (arr_symbol.Length > 4) {
                    string strMonth = arr_symbol[4];
                    if (IsHOT == 1)
                        strDest = strDest.Replace("." + strMonth, ".HOT");
                    else if (IsHOT == 2)
                        strDest = strDest.Replace("." + strMonth, ".HOT2");
                }
            }
            return strDest;
        }
        
        ///<summary>
        ///[image滑鼠事件]合併報價表開關
        ///</summary>
        ///<param name="sender">border</param>
        ///<param name="e"></param>
        private void image_tick_merge_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                if (!floatingTipMergeTick.IsOpen) {
                    System.Windows.Controls.Border border = sender as System.Windows.Controls.Border;
                    floatingTipMergeTick.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    floatingTipMergeTick.PlacementTarget = border;
                    floatingTipMergeTick.HorizontalOffset = -30.0;
                    floatingTipMergeTick.VerticalOffset = 3.0;
                    floatingTipMergeTick.IsOpen = true;
                }
                else
                    floatingTipMergeTick.IsOpen = false;

                e.Handled = true;
            }
            catch (System.Exception ex) {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.error, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
        }
        
        ///<summary>
        ///[image滑鼠事件]合併報價表開關
        ///</summary>
        ///<param name="sender">border</param>
        ///<param name="e"></param>
        private void image_tick_merge_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                if (!floatingTipMergeTick.IsOpen) {
                    System.Windows.Controls.Border border = sender as System.Windows.Controls.Border;
                    floatingTipMergeTick.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    floatingTipMergeTick.PlacementTarget = border;
                    floatingTipMergeTick.HorizontalOffset = -30.0;
                    floatingTipMergeTick.VerticalOffset = 3.0;
                    floatingTipMergeTick.IsOpen = true;
                }
                else
                    floatingTipMergeTick.IsOpen = false;

                e.Handled = true;
            }
            catch (System.Exception ex) {
                I4Framework.Func.SystemLogger(I4Framework.Define.LogStatus.error, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
        }
    }
}
