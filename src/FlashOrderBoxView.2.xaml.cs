/*
 * Turns a quick-order click into one or more orders sent through TradeAPI. NewOrder reads the
 * quantity, position effect and time-in-force from the UI. It refreshes two
 * order-type/time-in-force matrices from AccountAPI: a plain one (last argument 0) and a synthetic
 * one (last argument 1). It remaps order types when trailing is enabled, picks a time-in-force,
 * reads sliced or iceberg settings, and calls NewOrderStockFutureOption. That method builds an
 * OrderData and either parks it in the OCO dictionaries without sending it, or sends it and then
 * sends ATM_Strategy follow-up orders built from copies. The `uid` field and both matrix
 * dictionaries are shared state: NewOrder fills them and NewOrderStockFutureOption reads them, so
 * a direct call to the second method sees whatever the last NewOrder call left behind.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Puzzle.Predefine.Domains;
using Puzzle.Predefine.Domains.Services.Order;
using Puzzle.Predefine.Enum;
using Puzzle.Predefine.Enum.Services.Order;
using I4Framework;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows.Media.Animation;
using System.Diagnostics;
using Microsoft.Win32;

namespace FlashOrderBox.Views
{
    /// <summary> 快速报单 </summary>
    public partial class FlashOrderBoxView
    {
		/// <summary>
		/// Which price triggers a stop order (0, 1 or 2); NewOrderStockFutureOption maps it to the
		/// order's TouchField.
		/// </summary>
		private int StopPriceType = 0;

		/// <summary>
		/// OrderType codes handled here are 1 market, 2 limit, 3 stop, 4 stop limit, 5 trailing
		/// stop, 6 trailing stop limit, 9 trailing limit and 11; side is 1 for buy and 2 for sell.
		/// The method returns without sending when the account is blank, the quantity text is not
		/// an integer, or the quantity is not positive. Any exception, including a null combo
		/// selection or a malformed matrix entry, is logged by the outer catch and no order goes
		/// out.
		/// </summary>
		private void NewOrder(int OrderType, int side, string price = "0") 
        {
            try
            {
                // The concatenation is empty only when both Account and BrokerID are empty, so one
                // of them alone being blank does not stop here; NewOrderStockFutureOption checks
                // each one separately later.
                if (SelectedAccount.AccountDisplay == "" || ( SelectedAccount.Account + SelectedAccount.BrokerID ) == "" )
                    return;

                // Placeholder only; TryParse below always overwrites it.
                int qty = 1;
                // ROD is the fallback for every branch below that finds no usable time-in-force
                // entry.
                int timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;

                // `tif` is only filled from the time-in-force combo for types 2, native 4 and 9.
                // For OrderType 11 it is still empty when that branch's switch runs, so
                // timeInForce stays ROD there.
                string tif = string.Empty;
                // Overwritten from the position-effect combo before it is used.
                int positionEffect = 4;
                // Set to 1 whenever the chosen order type is not in the plain matrix, or is always
                // handled synthetically (types 5, 6 and 9).
                int synthetic = 0;      
                // 0 still reaches NewOrderStockFutureOption as a real value, because that method
                // only skips -1. Only the sliced and iceberg branches change it.
                int SlicedType = 0;
                // -1 means "not set": NewOrderStockFutureOption leaves the order's DiscloseQty and
                // Variance untouched for -1.
                int DiscloseQty = -1;
                int Variance = -1;

                // A zero or negative number parses fine here and is filtered out later by the qty
                // > 0 check.
                if (!int.TryParse(textBox_qty.Text, out qty))
                    return;

				// With OCO enabled, an existing uid is kept. Successive orders therefore share one
				// OCOID group until something clears the uid.
				if (OrderSetting.EnableOCO) 
				{
					if( uid == "" ) 
						uid = GetGUID();
                }

                // The matrix text is parsed as "TYPE:TIF,TIF;TYPE:TIF". For example,
                // "MARKET:IOC,FOK;LIMIT:ROD" yields MARKET→[IOC, FOK] and LIMIT→[ROD]. Empty
                // segments, such as one left by a trailing ';', are skipped. A repeated type keeps
                // its last list. A segment without ':' throws at txtArr[1] and aborts the order.
                dict_orderTypeMatrix.Clear();
                string orderTypeMatrix = AccountAPI.GetTimeInForce( SelectedAccount.BrokerID, SelectedAccount.Account, Symbol, 0);
                commonLogs.Debug( this, $"[NewOrder] GetOrderTypeMatrix brokerid={SelectedAccount.BrokerID} account={SelectedAccount.Account} symbol={Symbol} result={orderTypeMatrix}");
                string[] orderTypeArr = orderTypeMatrix.Split( ';' );
                foreach (string txt in orderTypeArr) 
				{
                    if (txt != string.Empty) 
					{
                        string[] txtArr = txt.Split( ':' );
                        List<string> tifList = txtArr[1].Split( ',' ).ToList();
                        dict_orderTypeMatrix[txtArr[0]] = tifList;
                    }
                }  
                // Same format and parsing as the plain matrix. This dictionary is also read later
                // by the ATM_Strategy "1" follow-ups in NewOrderStockFutureOption.
                dict_orderTypeMatrix_synthetic.Clear();
                string orderTypeMatrix_synthetic = AccountAPI.GetTimeInForce( SelectedAccount.BrokerID, SelectedAccount.Account, Symbol, 1 );
                commonLogs.Debug( this, $"[NewOrder] GetOrderTypeMatrix synthetic=1 brokerid={SelectedAccount.BrokerID} account={SelectedAccount.Account} symbol={Symbol} result={orderTypeMatrix_synthetic}");
                string[] orderTypeArr_synthetic = orderTypeMatrix_synthetic.Split( ';' );
                foreach (string txt in orderTypeArr_synthetic) 
				{
                    if (txt != string.Empty) 
					{
                        string[] txtArr = txt.Split(':');
                        List<string> tifList = txtArr[1].Split(',').ToList();
                        dict_orderTypeMatrix_synthetic[txtArr[0]] = tifList;
                    }
                }

                // Trailing remaps the requested type: limit (2) becomes 9 when TrailingType is 1
                // or 2, and stop (3) and stop limit (4) become 5 and 6 when TrailingType is 0 or
                // 2. TrailingType 2 therefore affects all three types.
                if (OrderSetting.EnableTrailing) 
				{
                    if (OrderType == 2) 
					{
                        if (OrderSetting.TrailingType == 1 || OrderSetting.TrailingType == 2) 
							OrderType = 9;
                    }
					else if (OrderType == 3) 
					{
                        if (OrderSetting.TrailingType == 0 || OrderSetting.TrailingType == 2) 
							OrderType = 5;
                    }
					else if (OrderType == 4) 
					{
                        if (OrderSetting.TrailingType == 0 || OrderSetting.TrailingType == 2)
                            OrderType = 6;
                    }
                }
                
                // The Tag holds the numeric position effect that NewOrderStockFutureOption maps to
                // OpenClose; a missing selection or non-numeric tag throws and aborts the order.
                ComboBoxItem positionEffectItem = combobox_PositionEffect.SelectedItem as ComboBoxItem;
                positionEffect = int.Parse( positionEffectItem.Tag.ToString() );

                // Limit orders take the time-in-force from the combo. Tags not in the switch, such
                // as "AutoSlicedROD" or "IcebergROD", leave ROD and are handled by the sliced
                // block further down.
                if (OrderType == 2) 
				{
                    ComboBoxItem tifItem = combobox_TimeInForce.SelectedItem as ComboBoxItem;
                    tif = tifItem.Tag.ToString();
                    switch (tif) 
					{
                        case "ROD": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD; break;
                        case "IOC": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC; break;
                        case "FOK": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK; break;
                        case "GTC": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTC; break;
                        case "GTD": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTD; break;
                        case "OPG": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.OPG; break;
                        case "TFXQ": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.TFXQ; break;
                        default: break;
                    }
                }
				else if (OrderType == 1) 
				{   // market
                    // The market time-in-force comes from the side's menu. The first item that is
                    // both visible and checked wins; a hidden checked item is ignored.
                    string mkt = string.Empty;
                    if (side == 1) 
					{
                        foreach (MenuItem mkt_menu in menu_buy_market.Items) 
						{
                            if (mkt_menu.Visibility == Visibility.Visible && mkt_menu.IsChecked) 
							{
                                mkt = mkt_menu.Tag.ToString();
                                break;
                            }
                        }
                    }
					else if (side == 2) 
					{
                        foreach (MenuItem mkt_menu in menu_sell_market.Items) 
						{
                            if (mkt_menu.Visibility == Visibility.Visible && mkt_menu.IsChecked) 
							{
                                mkt = mkt_menu.Tag.ToString();
                                break;
                            }
                        }
                    }
                    // With nothing checked, the broker's MARKET list decides, in the order IOC,
                    // then ROD, then FOK. If MARKET is listed but has none of those, timeInForce
                    // stays ROD. If MARKET is not listed at all, IOC is used.
                    if (string.IsNullOrEmpty( mkt )) 
					{   // 自动判断
                        if (dict_orderTypeMatrix.ContainsKey( "MARKET" )) 
						{
                            List<string> tifList = dict_orderTypeMatrix["MARKET"];
                            if (tifList.Contains("IOC")) 
								timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
							else if (tifList.Contains("ROD")) 
								timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
							else if (tifList.Contains("FOK")) 
								timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
                        }  
						else {
                            timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
                        }
                    }
					else 
					{
                        // A checked tag other than ROD, IOC or FOK leaves the ROD default.
                        if (mkt == "ROD") timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
                        else if (mkt == "IOC") timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
                        else if (mkt == "FOK") timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
                    }
				}
                else if (OrderType == 11)
                {
                    // Same mapping as the limit branch, but applied to `tif`, which has not been
                    // read from the combo on this path.
                    switch (tif) 
					{
                        case "ROD": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD; break;
                        case "IOC": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC; break;
                        case "FOK": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK; break;
                        case "GTC": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTC; break;
                        case "GTD": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTD; break;
                        case "OPG": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.OPG; break;
                        case "TFXQ": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.TFXQ; break;
                        default: break;
                    }
                }
                else if (OrderType == 3) 
				{   // stop

                    // When the broker lacks a native STOP, the order is flagged synthetic and
                    // takes its time-in-force from the synthetic STOP list (ROD, then IOC, then
                    // FOK). If neither matrix lists STOP, the order still goes out as synthetic
                    // with ROD.
                    if (!dict_orderTypeMatrix.ContainsKey( "STOP" )) 
					{
                        synthetic = 1;

                        if (dict_orderTypeMatrix_synthetic.ContainsKey( "STOP" )) 
						{
                            List<string> tifList = dict_orderTypeMatrix_synthetic["STOP"];
                            if (tifList.Contains("ROD")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
                            else if (tifList.Contains("IOC")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
                            else if (tifList.Contains("FOK")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
                        }
                    }
					else 
					{
                        // Native STOP path: same preference order, ROD, then IOC, then FOK, but
                        // taken from the plain matrix.
                        if (dict_orderTypeMatrix.ContainsKey( "STOP" )) 
						{
                            List<string> tifList = dict_orderTypeMatrix["STOP"];
                            if (tifList.Contains("ROD")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
                            else if (tifList.Contains("IOC")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
                            else if (tifList.Contains("FOK")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
                        }
                    }
                }
				else if (OrderType == 4) 
				{   // stop limit
                    // A stop limit becomes synthetic when STPLMT is not native. Only the native
                    // case honours the user's combo choice; the synthetic case uses the
                    // ROD/IOC/FOK preference.
                    if (!dict_orderTypeMatrix.ContainsKey( "STPLMT" )) 
					{
                        synthetic = 1;

                        if (dict_orderTypeMatrix_synthetic.ContainsKey( "STPLMT" )) 
						{
                            List<string> tifList = dict_orderTypeMatrix_synthetic["STPLMT"];
                            if (tifList.Contains("ROD")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
                            else if (tifList.Contains("IOC")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
                            else if (tifList.Contains("FOK")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
                        }
                    }
					else 
					{
                        ComboBoxItem tifItem = combobox_TimeInForce.SelectedItem as ComboBoxItem;
                        tif = tifItem.Tag.ToString();
                        switch (tif) 
						{
                            case "ROD": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD; break;
                            case "IOC": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC; break;
                            case "FOK": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK; break;
                            case "GTC": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTC; break;
                            case "GTD": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTD; break;
                            case "OPG": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.OPG; break;
                            case "TFXQ": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.TFXQ; break;
                            default: break;
                        }
                    }
                }
				else if (OrderType == 5) 
				{   // traling stop

					// Trailing stop is always synthetic, whatever the plain matrix holds; only its
					// time-in-force comes from the TSTOP entry.
					synthetic = 1;

					if (dict_orderTypeMatrix_synthetic.ContainsKey( "TSTOP" )) 
					{
						List<string> tifList = dict_orderTypeMatrix_synthetic["TSTOP"];
						if (tifList.Contains("ROD")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
						else if (tifList.Contains("IOC")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
						else if (tifList.Contains("FOK")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
					}
				}
				else if (OrderType == 6) 
				{   // traling stop limit

					// Trailing stop limit is likewise always synthetic, with its time-in-force
					// taken from TSTPLMT.
					synthetic = 1;

					if (dict_orderTypeMatrix_synthetic.ContainsKey( "TSTPLMT" )) 
					{
						List<string> tifList = dict_orderTypeMatrix_synthetic["TSTPLMT"];
						if (tifList.Contains("ROD")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
						else if (tifList.Contains("IOC")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
						else if (tifList.Contains("FOK")) timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
					}
				}
                else if (OrderType == 9) // 跟踪限价单 
				{   // trailing limit

					// Trailing limit is always synthetic but, unlike 5 and 6, takes its
					// time-in-force from the combo rather than the matrix.
					synthetic = 1;

                    ComboBoxItem tifItem = combobox_TimeInForce.SelectedItem as ComboBoxItem;
                    tif = tifItem.Tag.ToString();
                    switch (tif) 
					{
                        case "ROD": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD; break;
                        case "IOC": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC; break;
                        case "FOK": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK; break;
                        case "GTC": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTC; break;
                        case "GTD": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.GTD; break;
                        case "OPG": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.OPG; break;
                        case "TFXQ": timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.TFXQ; break;
                        default: break;
                    }
                }

                // The sliced order is sent as ROD with SlicedType 4. Its settings string is parsed
                // as "KEY:value" pairs separated by ',', with TYPE and QTY read. A pair without
                // ':' throws and aborts the order.
                if (tif == "AutoSlicedROD") 
				{
                    SlicedType = 4;
                    timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;

					// Starts at -1 here and at 0 in the iceberg branch; in both, only TYPE 1
					// triggers the proportional conversion.
					int slicedType = -1;

                    string wcSetting = TCoreAPI.Util.GetSlicedSetting( SelectedAccount.BrokerID, SelectedAccount.Account, Symbol );
                    if (!string.IsNullOrEmpty( wcSetting )) 
					{
                        string[] arr = wcSetting.Split( ',' );
                        foreach (string str in arr) 
						{
                            string[] arr2 = str.Split( ':' );
                            if (arr2[0] == "TYPE") int.TryParse( arr2[1], out slicedType );
                            else if (arr2[0] == "QTY") int.TryParse( arr2[1], out DiscloseQty );
                        }
                        // With TYPE 1, DiscloseQty becomes qty × QTY / 100, rounded up. For
                        // example, qty 250 with QTY 30 gives 7500 / 100 = 75, and qty 7 with QTY
                        // 30 gives 210, so 2 with a remainder, rounded up to 3. Any other TYPE
                        // passes QTY through unchanged.
                        if (slicedType == 1) {
                            if ((qty * DiscloseQty) % 100 != 0) DiscloseQty = (qty * DiscloseQty) / 100 + 1;
                            else DiscloseQty = (qty * DiscloseQty) / 100;
                        }
                    }
                } 
				else if (tif == "IcebergROD") 
				{
                    // Iceberg sends ROD with SlicedType 1, and additionally reads RATIO into
                    // Variance.
                    SlicedType = 1;
                    timeInForce = (int)Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;

                    int slicedType = 0;
                    string wcSetting = TCoreAPI.Util.GetIcebergSetting( SelectedAccount.BrokerID, SelectedAccount.Account, Symbol );
                    if (!string.IsNullOrEmpty( wcSetting )) 
					{
                        string[] arr = wcSetting.Split( ',' );
                        foreach (string str in arr) 
						{
                            string[] arr2 = str.Split( ':' );
                            if (arr2[0] == "TYPE") int.TryParse( arr2[1], out slicedType );
                            else if (arr2[0] == "QTY") int.TryParse( arr2[1], out DiscloseQty );
                            else if (arr2[0] == "RATIO") int.TryParse( arr2[1], out Variance );
                        }
                        // Same rounding-up rule as the sliced branch.
                        if (slicedType == 1) {
                            if ((qty * DiscloseQty) % 100 != 0) DiscloseQty = (qty * DiscloseQty) / 100 + 1;
                            else DiscloseQty = (qty * DiscloseQty) / 100;
                        }
                    }
                }

                // Zero or negative quantities end here silently, after the matrices have already
                // been refreshed.
                if (qty > 0) 
				{
                    commonLogs.Debug( this, $"NewOrder Symbol={Symbol} qty={qty} OrderType={OrderType} side={side} price={price} TimeInForce={timeInForce} PositionEffect={positionEffect} synthetic={synthetic} SlicedType={SlicedType} DiscloseQty={DiscloseQty} Variance={Variance}" );

					// An ATM_Strategy order needs a group id for its follow-ups, so one is created
					// if OCO has not already set it.
					if (!string.IsNullOrEmpty( ATM_Strategy )) 
					{
						if( uid == "" ) 
						{
							uid = GetGUID();
						}
					}

                    // Whether this parks the order as OCO or sends it depends on `uid` and
                    // ATM_Strategy, which are read inside this call.
                    NewOrderStockFutureOption( qty, side, positionEffect, OrderType, timeInForce, price, synthetic, SlicedType, DiscloseQty, Variance );
                    // Clearing uid after an ATM_Strategy order makes the next order start a new
                    // group. This also drops any uid that OCO set earlier.
                    if (!string.IsNullOrEmpty( ATM_Strategy )) uid = "";
                }       
            } 
			catch (Exception ex) 
			{
                // Logged only; the user gets no dialog for failures caught here.
                commonLogs.Error( this, ex );
            }
        }
        
        /// <summary>
        /// Validates the input, builds one OrderData and sets its side, open/close, price fields
        /// and sub-accounts. For OCO (uid set, no ATM_Strategy) it stores the order locally and
        /// returns without sending. Otherwise it sends the order and, for ATM_Strategy "1", "2" or
        /// "3", sends follow-up orders derived from a copy of it. Invalid side or position effect
        /// is logged and nothing is sent.
        /// </summary>
        public void NewOrderStockFutureOption(int qty, int side, int positionEffect, int orderType, int timeInForce, string price = "0", int synthetic = 0, int SlicedType = -1, int DiscloseQty = -1, int Variance = -1) 
		{
            try 
			{
				string brokerID = SelectedAccount.BrokerID;
				string account = SelectedAccount.Account;
                // Symbol and quantity are checked before the account fields so that direct callers
                // get the same guards NewOrder applied.
                if (Symbol == string.Empty || qty <= 0)
                    return;

                if (account == string.Empty || brokerID == string.Empty)
                    return;
                // Without a trade connection nothing is built or queued, and OCO orders are not
                // stored either.
                if (TradeAPI == null)
                    return;

                try 
				{
                    OrderData ord = new OrderData();
                    // Marks every order and follow-up built here as coming from this view.
                    ord.UserKey3 = "FlashOrderBoxView";
                    ord.Synthetic = synthetic;
                    ord.Symbol = Symbol;
                    ord.BrokerId = brokerID;
                    ord.AccountId = account;
                    ord.OrderQty = qty;
                    ord.OrderType = (Puzzle.Predefine.Enum.Services.Order.OrderType)orderType;
                    ord.TimeInForce = (Puzzle.Predefine.Enum.Services.Order.TimeInForce)timeInForce;

                    // -1 is the "leave unset" sentinel. NewOrder passes SlicedType 0 for ordinary
                    // orders, so ord.SlicedType is explicitly set to 0 in that case.
                    if (!(SlicedType == -1)) ord.SlicedType = SlicedType;
                    if (!(DiscloseQty == -1)) ord.DiscloseQty = DiscloseQty;
                    if (!(Variance == -1)) ord.Variance = Variance;       
                    // Any sliced or iceberg order carries FlowControl=1; ATM_Strategy "3" sets the
                    // same command below.
                    if (ord.SlicedType != 0) 
						ord.ExtCommands = "FlowControl=1";

                    /////////////////////////////////////////////BSType//////////////////////////////////////////////	
                    if (side == 1) ord.BSType = Puzzle.Predefine.Domains.Services.Order.BSType.Buy;
                    else if (side == 2) ord.BSType = Puzzle.Predefine.Domains.Services.Order.BSType.Sell;
                    else 
					{
                        // Returning here means no order is sent and nothing is stored for OCO.
                        commonLogs.Error( this, "unknow Side = " + side );
                        return;
                    }

					// Open/close is set only for symbols beginning "TC.F" or "TC.O"; every other
					// symbol keeps the order's default. Codes map as 0 Open, 1 Close, 4
					// close-today-first, 5 close-yesterday-first, 2 OpenCover and 3 OpenSlide. Any
					// other code aborts the order.
					if (Symbol.StartsWith( "TC.F" ) || Symbol.StartsWith( "TC.O" )) 
					{
                        if (positionEffect == 0) 
						{   
							ord.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctOpen;
                        }
						else if (positionEffect == 1) 
						{
                            ord.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctClose;
                        }
						else if (positionEffect == 4) 
						{   
							ord.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctCloseTodayFirst;
                        }
						else if (positionEffect == 5) 
						{   
							ord.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctCloseYesterdayFirst;
                        }
						else if (positionEffect == 401) 
						{   
							// Code 401 turns a sell of an SSE or SZSE option into an Open; buys
							// and all other symbols become close-today-first.
							if ((Symbol.StartsWith( "TC.O.SSE" ) 
							|| Symbol.StartsWith( "TC.O.SZSE" )) 
							&& side == 2) 
								ord.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctOpen;
							else 
								ord.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctCloseTodayFirst;
                        }
						else if (positionEffect == 2) {
                            ord.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctOpenCover;
                        }
						else if (positionEffect == 3) {
                            ord.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctOpenSlide;
                        }
						else 
						{
                            commonLogs.Error( this, "unknow PositionEffect = " + positionEffect );
                            return;
                        }
                    }

                    /////////////////////////////////////////////orderType//////////////////////////////////////////////
                    switch (orderType) 
					{
                        case 1:// market

                            // Market orders send a zero price, and the `price` argument is
                            // ignored.
                            ord.Price = 0;

                            break;
                        case 2:// limit
                            ord.DisplayPrice = price;

                            break;
                        case 3:// stop
                            // The trigger source depends on side. StopPriceType 0 maps to 1 for
                            // both sides; 1 maps to 3 for buys and 2 for sells; 2 maps to 2 for
                            // buys and 3 for sells. A StopPriceType outside 0–2 leaves TouchField
                            // unset.
                            ord.StopPrice = price;
                            if (side == 1) 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 3; //TouchField.MidPrice;
                                else if (StopPriceType == 2) ord.TouchField = 2; //TouchField.SellPrice;
                            }
							else 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 2; //TouchField.SellPrice;
                                else if (StopPriceType == 2) ord.TouchField = 3; //TouchField.MidPrice;                               
                            }

                            break;
                        case 4:// stop limit
                            ord.StopPrice = price;                            
                            // The limit price is derived from the stop price by the spin box's
                            // tick count. It is passed as negative for buys and positive for
                            // sells, so with 2 in the box a buy shifts by -2 ticks and a sell by
                            // +2. An unparsable price starts from 0.
                            decimal stlPrice = 0;
                            decimal.TryParse( price, out stlPrice );
                            // `.Value.Value` throws when the spin box is empty; the inner catch
                            // logs it and the order is not sent.
                            int stopLimitTick = intUpDown_stl_tick.Value.Value;
                            if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy) 
								stlPrice = TCoreAPI.Util.GetPriceByTick( Symbol, stlPrice, -stopLimitTick );
                            else if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Sell) 
								stlPrice = TCoreAPI.Util.GetPriceByTick( Symbol, stlPrice, stopLimitTick );
                            ord.DisplayPrice = stlPrice.ToString();
                            if (side == 1) 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 3; //TouchField.MidPrice;
                                else if (StopPriceType == 2) ord.TouchField = 2; //TouchField.SellPrice;
                            }
							else 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 2; //TouchField.SellPrice;
                                else if (StopPriceType == 2) ord.TouchField = 3; //TouchField.MidPrice;
                            }
                            break;
                        case 5:// traling stop                     

                            ord.StopPrice = price;                            
                            // Trailing stop sends DisplayPrice "0", TrailingAmount 0 and
                            // TrailingType 1, and the trailing reference field copies the trigger
                            // field chosen below.
                            ord.DisplayPrice = "0";
                            ord.TrailingAmount = 0;
                            ord.TrailingType = 1;
                            if (side == 1) 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 3; //TouchField.MidPrice;
                                else if (StopPriceType == 2) ord.TouchField = 2; //TouchField.SellPrice;
                            }
							else 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 2; //TouchField.SellPrice;
                                else if (StopPriceType == 2) ord.TouchField = 3; //TouchField.MidPrice;
                            }
                            // If StopPriceType matched none of the cases, this copies whatever
                            // TouchField already held.
                            ord.TrailingField = ord.TouchField;

                            break;
                        case 6:// traling stop limit
                            // Same tick-shifted limit rule as the stop limit case, then the same
                            // trailing fields as the trailing stop case.
                            ord.StopPrice = price;                
							decimal tsllPrice = 0;
							decimal.TryParse( price, out tsllPrice );
							int tstopLimitTick = intUpDown_stl_tick.Value.Value;
                            if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy) 
								tsllPrice = TCoreAPI.Util.GetPriceByTick( Symbol, tsllPrice, -tstopLimitTick );
                            else if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Sell) 
								tsllPrice = TCoreAPI.Util.GetPriceByTick( Symbol, tsllPrice, tstopLimitTick );
                            ord.DisplayPrice = tsllPrice.ToString();
                            ord.TrailingAmount = 0;
                            ord.TrailingType = 1;
                            if (side == 1) 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 3; //TouchField.MidPrice;
                                else if (StopPriceType == 2) ord.TouchField = 2; //TouchField.SellPrice;
                            }
							else 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 2; //TouchField.SellPrice;
                                else if (StopPriceType == 2) ord.TouchField = 3; //TouchField.MidPrice;
                            }
                            ord.TrailingField = ord.TouchField;

                            break;
                        case 9:// 跟踪限价单      
                            // Trailing limit uses the price as its limit and sets no StopPrice; it
                            // shares the trailing and trigger settings of types 5 and 6.
                            ord.DisplayPrice = price;
                            
                            ord.TrailingAmount = 0;
                            ord.TrailingType = 1;
                            if (side == 1) 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 3; //TouchField.MidPrice;
                                else if (StopPriceType == 2) ord.TouchField = 2; //TouchField.SellPrice;
                            }
							else 
							{
                                if (StopPriceType == 0) ord.TouchField = 1; //TouchField.BuyPrice;
                                else if (StopPriceType == 1) ord.TouchField = 2; //TouchField.SellPrice;
                                else if (StopPriceType == 2) ord.TouchField = 3; //TouchField.MidPrice;
                            }
                            ord.TrailingField = ord.TouchField;
                            break;
                        default:
                            break;
                    }


                    // For an account group, one sub-order is added per entry in accountDatas.
                    // Disabled entries are still added, with SendOrder false. A ShortShell
                    // sub-account forces Open on sells, whatever OpenClose the main order has.
                    if (m_tradingAccount.AccountGroupType == Puzzle.Predefine.Domains.Services.Order.AccountGroupType.Group)
                    {
                        foreach (DataModels.AccountData accData in accountDatas)
                        {
                            Puzzle.Predefine.Domains.Services.Order.SubAcctOrdData subAccutOrd = new Puzzle.Predefine.Domains.Services.Order.SubAcctOrdData();

                            subAccutOrd.SendOrder = accData.Enable;
                            subAccutOrd.SubBrokerId = accData.BrokerID;
                            subAccutOrd.SubAccount = accData.Account;
                            subAccutOrd.QtyOrMtpl = accData.QtyOrMultiplier;
                            if (accData.ShortShell && ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Sell)
                                subAccutOrd.OpenClose = Puzzle.Predefine.Domains.Services.Order.OpenCloseType.dctOpen;

                            ord.SubAcctOrder.Add(subAccutOrd);
                        }
                    }

                    // Chase setting is applied to the main order and, through the copies, to
                    // follow-ups built from it.
                    ord.AutoAdditional = OrderSetting.EnableChase;
                    // A non-empty uid means the order belongs to a group: ATM_Strategy picks the
                    // group fields and sending continues, while without a strategy it is treated
                    // as OCO.
                    if (uid != "") {
                        if (!string.IsNullOrEmpty( ATM_Strategy )) {
                            switch (ATM_Strategy) {
                                case "1":
                                    // Strategy "1" groups with OTOID type 3 and "2" with OTOSID
                                    // type 5. Strategy "3" sets no group id, only flow control.
                                    ord.GroupID = "OTOID=" + uid;
                                    ord.GroupType = 3;
                                    break;
                                case "2":
                                    ord.GroupID = "OTOSID=" + uid;
                                    ord.GroupType = 5;                                    
                                    break;
                                case "3":
                                    ord.ExtCommands = "FlowControl=1";
                                    break;
                                default:
                                    break;
                            }
                        } else {
                            // OCO orders are not sent here. Each is appended under the key
                            // "account,broker,symbol", and its quantity is added to a buy or sell
                            // per-price tally; the method returns before SendOrder.
                            ord.GroupType = 2;
                            ord.GroupID = "OCOID=" + uid;

                            string ocoKey = account + "," + brokerID + "," + Symbol;
                            if (!dict_oco_order.ContainsKey( ocoKey )) 
							{
                                List<Puzzle.Predefine.Domains.Services.Order.OrderData> list = new List<Puzzle.Predefine.Domains.Services.Order.OrderData>();
                                dict_oco_order[ocoKey] = list;
                            }
                            dict_oco_order[ocoKey].Add( ord );

                            // When both prices are set, as for a stop limit, DisplayPrice is
                            // parsed last and becomes the key. A failed parse sets the key to 0.
                            decimal priceKey = 0;
                            if (ord.StopPrice != null && ord.StopPrice != "") decimal.TryParse( ord.StopPrice, out priceKey );
                            if (ord.DisplayPrice != null && ord.DisplayPrice != "") decimal.TryParse( ord.DisplayPrice, out priceKey );
                            if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy) 
							{
                                if (!dict_oco_buy.ContainsKey( ocoKey )) 
								{
                                    Dictionary<decimal, int> d = new Dictionary<decimal, int>();
                                    dict_oco_buy[ocoKey] = d;
                                }
                                // Quantities accumulate per price. For example, two OCO buys of 3
                                // and 2 at 100 leave dict_oco_buy[key][100] = 5.
                                if (!dict_oco_buy[ocoKey].ContainsKey( priceKey )) dict_oco_buy[ocoKey][priceKey] = 0;
                                dict_oco_buy[ocoKey][priceKey] += ord.OrderQty;
                            }
							else if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Sell) 
							{
                                if (!dict_oco_sell.ContainsKey( ocoKey )) 
								{
                                    Dictionary<decimal, int> d = new Dictionary<decimal, int>();
                                    dict_oco_sell[ocoKey] = d;
                                }
                                if (!dict_oco_sell[ocoKey].ContainsKey( priceKey )) dict_oco_sell[ocoKey][priceKey] = 0;
                                dict_oco_sell[ocoKey][priceKey] += ord.OrderQty;
                            }

                            // UpdateListQty is called after both the list and the tallies are
                            // updated, so it sees the new order.
                            UpdateListQty();
                            return;                                                            
                        }
                    }

                    // The callback may run off the UI thread, so it marshals to the dispatcher
                    // before opening a modal dialog with only the confirm button shown.
                    ord.OnErrorCallback = (string message) => 
					{
                        base.Dispatcher.Invoke( () => {
                            var dialog = new TCoreAPI.DialogWindow(false);
                            dialog.Owner = Window.GetWindow(this);
                            dialog.txtBlock1.Text = message;
                            dialog.checkBox.Visibility = Visibility.Collapsed;
                            dialog.btn_no.Visibility = Visibility.Collapsed;
                            dialog.ShowDialog();
                        }
                        ); 
                    };

                    // Follow-up orders below are sent only after the main order.
                    TradeAPI.SendOrder( ord );      

                    // Follow-ups are built from this copy, so changing them does not touch the
                    // order just sent.
                    OrderData copyOrd = CopyOrderData(ord); 
                    if (copyOrd.SlicedType != 0)
                    {
                        copyOrd.ExtCommands = "FlowControl=1";
                    }

                    // Follow-ups exist only for ATM_Strategy orders, which always have a uid by
                    // this point when they come from NewOrder.
                    if (uid != "" && !string.IsNullOrEmpty( ATM_Strategy )) {
                        switch (ATM_Strategy) {
                            case "1":
                                // Option one sends a synthetic stop on the opposite side. Its
                                // trigger is a text offset from the fill, such as "FILLED-5T" for
                                // a buy parent with ATM_StopLoss 5 and "FILLED+5T" for a sell
                                // parent. The time-in-force comes from the synthetic STOP list,
                                // and the copied value is kept if that list is missing.
                                if (radioBtn_atm1_1.IsChecked.Value) {
                                    copyOrd.Synthetic = 1;
                                    copyOrd.OrderType = (Puzzle.Predefine.Enum.Services.Order.OrderType)3;
                                    if (dict_orderTypeMatrix_synthetic.ContainsKey( "STOP" )) 
									{
                                        List<string> tifList = dict_orderTypeMatrix_synthetic["STOP"];
                                        if (tifList.Contains("ROD")) copyOrd.TimeInForce = Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
                                        else if (tifList.Contains("IOC")) copyOrd.TimeInForce = Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
                                        else if (tifList.Contains("FOK")) copyOrd.TimeInForce = Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
                                    }

                                    int atm_stoploss = viewModel.ATM_StopLoss;
                                    if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy) 
									{
                                        copyOrd.BSType = Puzzle.Predefine.Domains.Services.Order.BSType.Sell;
                                        price = "FILLED-" + atm_stoploss + "T";
                                    } 
									else 
									{
                                        copyOrd.BSType = Puzzle.Predefine.Domains.Services.Order.BSType.Buy;
                                        price = "FILLED+" + atm_stoploss + "T";
                                    }

                                    // Clearing DisplayPrice and TouchPrice leaves the FILLED stop
                                    // text as the only price on the protective order.
                                    copyOrd.DisplayPrice = "";
                                    copyOrd.StopPrice = price;
                                    copyOrd.TouchPrice = "";

                                    TradeAPI.SendOrder( copyOrd );
                                } 
								else if (radioBtn_atm1_2.IsChecked.Value) {
                                    // Option two sends a synthetic trailing stop (type 5) on the
                                    // opposite side. It uses the same FILLED offset, TrailingType
                                    // 3 and ATM_TrackStep as the trail amount. With neither radio
                                    // button checked, no follow-up is sent.
                                    if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy) {
                                        copyOrd.BSType = Puzzle.Predefine.Domains.Services.Order.BSType.Sell;
                                        copyOrd.StopPrice = "FILLED-" + viewModel.ATM_StopLoss + "T";
                                    } else {
                                        copyOrd.BSType = Puzzle.Predefine.Domains.Services.Order.BSType.Buy;
                                        copyOrd.StopPrice = "FILLED+" + viewModel.ATM_StopLoss + "T";
                                    }
                                    copyOrd.Synthetic = 1;
                                    copyOrd.OrderType = (Puzzle.Predefine.Enum.Services.Order.OrderType)5;
                                    copyOrd.TrailingField = 1;
                                    copyOrd.TrailingType = 3;
                                    copyOrd.TrailingAmount = viewModel.ATM_TrackStep;

                                    if (dict_orderTypeMatrix_synthetic.ContainsKey( "TSTOP" )) 
									{
                                        List<string> tifList = dict_orderTypeMatrix_synthetic["TSTOP"];
                                        if (tifList.Contains("ROD")) copyOrd.TimeInForce = Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
                                        else if (tifList.Contains("IOC")) copyOrd.TimeInForce = Puzzle.Predefine.Enum.Services.Order.TimeInForce.IOC;
                                        else if (tifList.Contains("FOK")) copyOrd.TimeInForce = Puzzle.Predefine.Enum.Services.Order.TimeInForce.FOK;
                                    }

                                    TradeAPI.SendOrder( copyOrd );
                                }
                                break;
                            // Strategy "2" sends ATM_CycleCount ROD limit orders. Each one copies
                            // the previous copy and flips side: buy→sell moves the price up
                            // ATM_UpParam ticks and sell→buy moves it down ATM_DownParam ticks. A
                            // buy parent at 100 with cycle 3 sends a sell above 100, then a buy
                            // below that, then another sell.
                            case "2":
								copyOrd.GroupID = "OTOSID=" + uid;
                                copyOrd.GroupType = 5;
								copyOrd.OrderType = (Puzzle.Predefine.Enum.Services.Order.OrderType)2;
								copyOrd.TimeInForce = Puzzle.Predefine.Enum.Services.Order.TimeInForce.ROD;
                                // A cycle count of 0 or less sends no follow-ups.
                                int cycle = viewModel.ATM_CycleCount;                                
                                decimal up_down_price = 0;
								// The ladder starts from the parent's price argument, and each
								// step builds on the previous step's price.
								decimal.TryParse( price, out up_down_price );
                                for (int i = 1; i <= cycle; ++i) {
                                    copyOrd = CopyOrderData(copyOrd);
                                    if (copyOrd.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy) {
                                        copyOrd.BSType = Puzzle.Predefine.Domains.Services.Order.BSType.Sell;
                                        up_down_price = TCoreAPI.Util.GetPriceByTick(copyOrd.Symbol, up_down_price, viewModel.ATM_UpParam);
                                        copyOrd.DisplayPrice = up_down_price.ToString();
                                    } else {
                                        copyOrd.BSType = Puzzle.Predefine.Domains.Services.Order.BSType.Buy;
                                        up_down_price = TCoreAPI.Util.GetPriceByTick(copyOrd.Symbol, up_down_price, -viewModel.ATM_DownParam);
                                        copyOrd.DisplayPrice = up_down_price.ToString();
                                    }

                                    copyOrd.StopPrice = "";
                                    copyOrd.TouchPrice = "";

                                    TradeAPI.SendOrder( copyOrd );                                   
                                }
                                break;
                            case "3":
								// Strategy "3" sends ATM_Count extra limit orders. Order i sits
								// ATM_Gear × i ticks from the parent price: below it for buys and
								// above it for sells. Each order is copied from the previous copy,
								// so ATM_AddVolume is added to the already increased quantity each
								// time.
								if(viewModel.ATM_Count > 0)
								{
									bool isoutOfUpLimitLower = false;

									// If a limit string fails to parse, TryParse leaves 0, and the
									// "> 0" checks below then skip that bound.
									decimal upLimit = -1;
									decimal.TryParse( strUpperLimitPrice, out upLimit );
									decimal lowLimit = -1;
									decimal.TryParse( strLowerLimitPrice, out lowLimit );

									for(int i = 1; i <= viewModel.ATM_Count; ++i)
									{
										copyOrd = CopyOrderData(copyOrd);
										decimal displayprice = 0;
										decimal.TryParse( price, out displayprice );
										// With ATM_Gear 0 or less, every extra order goes at the
										// parent price.
										if (viewModel.ATM_Gear > 0) 
										{
                                            int gear = viewModel.ATM_Gear;
                                            if (ord.BSType == Puzzle.Predefine.Domains.Services.Order.BSType.Buy) 
											{                                                
                                                gear = -viewModel.ATM_Gear * i;
                                            } 
											else 
											{                                                
                                                gear = viewModel.ATM_Gear * i;
                                            }

											decimal tempPrice = displayprice;

                                            // The walk goes one tick at a time, because the tick
                                            // size can change with price. Element [1] of the
                                            // tick-size list is the step up and element [0] the
                                            // step down.
                                            if (gear > 0) 
											{
                                                while (gear > 0) 
												{                                                    
                                                    List<decimal> major = TCoreAPI.Util.GetPriceTickSize2(copyOrd.Symbol, tempPrice);
                                                    tempPrice += major[1];
                                                    // When the next step would cross the limit,
                                                    // displayprice keeps the last in-range price, the
                                                    // order is still sent there, and the loop stops
                                                    // after the warning below.
                                                    if (upLimit != long.MinValue && upLimit > 0 && tempPrice > upLimit) {
                                                        isoutOfUpLimitLower = true;
                                                        break;
                                                    } else {
                                                        displayprice = tempPrice;
                                                        gear--;
                                                    }
                                                }
                                            } 
											else 
											{
                                                while (gear < 0) 
												{                                                    
                                                    List<decimal> major = TCoreAPI.Util.GetPriceTickSize2(copyOrd.Symbol, tempPrice);
                                                    tempPrice -= major[0];
                                                    if (lowLimit != long.MinValue && lowLimit > 0 && tempPrice < lowLimit)
                                                    {
                                                        isoutOfUpLimitLower = true;
                                                        break;
                                                    } else {
                                                        displayprice = tempPrice;
                                                        gear++;
                                                    }
                                                }
                                            }
                                        }
										
										copyOrd.DisplayPrice = displayprice.ToString();

										// The addition applies to the running copy, so with a
										// parent of 1 and AddVolume 2 the quantities grow step by
										// step rather than staying at 3.
										if (viewModel.ATM_Enable_AddVolume) 
											copyOrd.OrderQty += viewModel.ATM_AddVolume;

                                        copyOrd.ExtCommands = "FlowControl=1";
                                        TradeAPI.SendOrder( copyOrd );

										// After the order clamped to the limit is sent, the user
										// is warned and the remaining orders are skipped.
										if(isoutOfUpLimitLower)
										{
                                            var dialog = new TCoreAPI.DialogWindow(false);
                                            dialog.Width = 300;
                                            var pw = Window.GetWindow( this );
                                            if (pw != null) dialog.Owner = pw;
                                            else dialog.Owner = Application.Current.MainWindow;
                                            // The resource key supplies the message text, and the
                                            // second argument is the fallback text.
                                            dialog.txtBlock1.Text = I4Framework.Func.GetResource("FlashOrderBox.Error.1", "铺价委托价格超过涨跌停限制").ToString();
                                            dialog.checkBox.Visibility = Visibility.Collapsed;
                                            dialog.btn_no.Visibility = Visibility.Collapsed;
                                            dialog.ShowDialog();
                                            break;
                                        }
									}
								}
                                break;
                            default:
                                break;
                        }
                    }
                } 
				catch (Exception ex) 
				{
                    // Catches failures while building or sending, such as an empty spin box;
                    // orders already sent before the failure stay sent.
                    commonLogs.Error( this, ex );
                }
            } 
			catch (Exception ex) 
			{
                // Outer guard for failures before the inner try, for example a null
                // SelectedAccount.
                commonLogs.Error( this, ex );
            }
        }   
    }
}
