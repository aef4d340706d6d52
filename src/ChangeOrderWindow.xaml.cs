/*
 * Popup editor for the total resting quantity at one price row and one side of the parent quote
 * grid. On load it finds the parent's working limit orders at that price and side, sums their
 * leaves quantity into the spinner, and keeps those orders newest first. On OK, a higher target
 * adds quantity through a Change or a new order, while a lower target cancels or shrinks orders,
 * newest first. Cancel and losing focus just close the window. While it is open the parent's grid
 * cursors show a pen, and the OK, cancel and focus-loss paths set them back to an arrow.
 */
using Puzzle.Predefine.Domains.Services.Order;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum.Services.Order;
using Puzzle.Predefine.Interfaces.Services.Order;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Predefine.Utilities;

namespace FlashOrderBox.Views
{
    /// <summary>
    /// ChangeOrderWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ChangeOrderWindow : Window
    {
        /// <summary>
        /// Static initializers read the module's properties once, when this type is first used, so
        /// FlashOrderBoxModule.OnInitialized must already have run or these stay null.
        /// </summary>
        private static readonly Puzzle.Interfaces.Infrastructure.ICommonLogs commonLogs = FlashOrderBoxModule.CommonLogs;
        private static readonly IOrderService orderService = FlashOrderBoxModule.OrderService;


        /// <summary>
        /// Owning view: it supplies the price string, the report helper and the grid rows, and it
        /// gets its state flags reset when this window ends.
        /// </summary>
        FlashOrderBoxView parent = null;
        /// <summary>
        /// Sum of LeavesQty over the matching limit orders found on load. OK compares the spinner's
        /// target against this sum.
        /// </summary>
        int m_qty = 0;
        int m_side = 1;
        int m_synthetic = 0;
        int[] orderType_synthetic = new int[] { 3, 12 };
        int[] orderType_synthetic_limit = new int[] { 4, 12 };
        Dictionary<string, Dictionary<string, ExecutionReport>> tmpDict = null;
        Dictionary<string, ExecutionReport> tmpReportMap = null;
        /// <summary>
        /// Matching orders, newest TransactDateTime first. OK walks them in this order when it
        /// reduces quantity.
        /// </summary>
        List<ExecutionReport> list_report = new List<ExecutionReport>();
		/// <summary>
		/// Int form of each matching order's transact time. Duplicates are kept.
		/// </summary>
		List<int> list_reportTime = new List<int>();
        /// <summary>
        /// Popup for one price row and one side: it totals the resting limit orders there and on
        /// OK raises or lowers that total.
        /// </summary>
        public ChangeOrderWindow(FlashOrderBoxView p, int side, int synthetic)
        {
            try
            {
                commonLogs.Debug("side=" + side + " synthetic=" + synthetic , 52 , ".ctor" , "C:\\Projects\\Widgets\\FlashOrderBox\\Views\\ChangeOrderWindow.xaml.cs");

                InitializeComponent();

                parent = p;
                m_side = side;
                m_synthetic = synthetic;

               
                // The OK and cancel images act as buttons on mouse-up.
                image_ok.MouseLeftButtonUp += image_ok_MouseLeftButtonUp;
                image_cancel.MouseLeftButtonUp += image_cancel_MouseLeftButtonUp;
                Loaded += ChangeOrderWindow_Loaded;
                Closing += ChangeOrderWindow_Closing;
            }
            catch (Exception exp)
            {
                commonLogs.Error(exp.Message + Environment.NewLine + exp.StackTrace , 66 , ".ctor" , "C:\\Projects\\Widgets\\FlashOrderBox\\Views\\ChangeOrderWindow.xaml.cs");
            }
        }

        /// <summary>
        /// Clears the parent's reference to this window, so the parent sees that no change popup is
        /// open.
        /// </summary>
        private void ChangeOrderWindow_Closing(object sender , System.ComponentModel.CancelEventArgs e)
        {
            parent.changeOrderWin = null;
        }

        /// <summary>
        /// Builds the total and the ordered list. If the price string fails to parse, both stay
        /// empty, the spinner shows 0 and the later loops do nothing.
        /// </summary>
        private void ChangeOrderWindow_Loaded(object sender , RoutedEventArgs e)
        {
            try
            {
                // The working orders the parent keeps for its account and symbol, at the row's price.
                if (decimal.TryParse(parent.strRpWinPrice , out decimal price))
                {
                    // ToDictionary throws if two reports share a ReportID. The catch below then
                    // logs it and skips the rest of loading, including the Deactivated hook.
                    if ((tmpReportMap = parent.reportHelper.GetExecutionReportList(price).ToDictionary(er => er.ReportID)).Count > 0)
                    {
                        foreach (ExecutionReport er in tmpReportMap.Values.ToList())
                        {

                            // Only orders on the chosen side count, and only in the non-synthetic
                            // mode. A nonzero synthetic argument leaves the total at 0 and the
                            // list empty.
                            if (er.Side == m_side)
                            {
                                if (m_synthetic == 0)
                                {
                                    if (er.OrderType == Puzzle.Predefine.Enum.Services.Order.OrderType.limit)
                                    {
                                        m_qty += er.LeavesQty;
										list_reportTime.Add(er.TransactDateTime.ToIntTime());
                                    }
                                }
                                
                            }
                        }
                    }
                    

                }
				
				// Sorting ascending and then reversing gives newest first. Example: times 10, 20,
				// 20 become 20, 20, 10.
				list_reportTime.Sort();
				list_reportTime.Reverse();
				foreach(int nTime in list_reportTime)
				{
					// Each time value re-scans every report with the same filters. When a time
					// repeats, the second pass finds the same reports, and Contains keeps each
					// report in the list once.
					foreach (ExecutionReport er in tmpReportMap.Values.ToList())
                        {
							if(er.TransactDateTime.ToIntTime() == nTime && er.Side == m_side)
							{
								if (m_synthetic == 0)
								{
									if (er.OrderType == Puzzle.Predefine.Enum.Services.Order.OrderType.limit)
									{
										if(!list_report.Contains(er))
											list_report.Add(er);
									}
								}
							}
							
						}
				}
				
                // The spinner starts at the current total, so pressing OK without editing sends
                // nothing.
                intUpDown_qty.Value = m_qty;

                // Cells already showing a hand keep it; every other grid row shows a pen while the
                // popup is open.
                for (int i = 0; i < parent.QuoteDataGridItemsSource.Count(); i++)
                {
					if((parent.QuoteDataGridItemsSource[i].CenterCursor != Cursors.Hand))
						parent.QuoteDataGridItemsSource[i].CenterCursor = Cursors.Pen;
                }

                // The handler is attached only after loading finishes, so focus changes before
                // that point do not close the window.
                Deactivated += new EventHandler(ChangeOrderWindow_Deactivated);

            }
            catch (Exception exp)
            {
                commonLogs.Error(exp.Message + Environment.NewLine + exp.StackTrace , 139 , "ChangeOrderWindow_Loaded" , "C:\\Projects\\Widgets\\FlashOrderBox\\Views\\ChangeOrderWindow.xaml.cs");
            }
        }

        /// <summary>
        /// Closes the popup when it loses focus. Unlike cancel, it leaves the parent's enable flags
        /// unchanged.
        /// </summary>
        private void ChangeOrderWindow_Deactivated(object sender , EventArgs e)
        {
            try
            {
                // The work is queued at ContextIdle instead of running inside the Deactivated
                // event.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle , new System.Threading.ThreadStart(delegate
                {
                    // The visibility check skips the close if the window was already hidden by the
                    // time the queued work runs.
                    if (Visibility == System.Windows.Visibility.Visible)
                    {
                        Close();
                        parent.changeVolumePrice = "";
                        for (int i = 0; i < parent.QuoteDataGridItemsSource.Count(); i++)
                        {
							if((parent.QuoteDataGridItemsSource[i].CenterCursor != Cursors.Hand))
								parent.QuoteDataGridItemsSource[i].CenterCursor = Cursors.Arrow;
                        }
							
							
                        // Hands focus back to the window that hosts the parent view.
                        Window.GetWindow(parent).Activate();
                    }
                }));
            }
            catch (Exception exp)
            {
                commonLogs.Error(exp.Message + Environment.NewLine + exp.StackTrace , 173 , "ChangeOrderWindow_Deactivated" , "C:\\Projects\\Widgets\\FlashOrderBox\\Views\\ChangeOrderWindow.xaml.cs");
            }
        }

        /// <summary>
        /// Cancel: nothing is sent. It closes the popup and resets the parent's change state and
        /// cursors.
        /// </summary>
        private void image_cancel_MouseLeftButtonUp(object sender , MouseButtonEventArgs e)
        {
            try
            {
                // Removing the handler before Close stops the deactivation from queuing a second
                // close. The new delegate compares equal to the one added, because it has the same
                // target and method.
                Deactivated -= new EventHandler(ChangeOrderWindow_Deactivated);
                Close();
               
                parent.enableChangeBuyVolume = false;
                parent.enableChangeSellVolume = false;
                parent.changeVolumePrice = "";

                for (int i = 0; i < parent.QuoteDataGridItemsSource.Count(); i++)
                {
					if((parent.QuoteDataGridItemsSource[i].CenterCursor != Cursors.Hand))
						parent.QuoteDataGridItemsSource[i].CenterCursor = Cursors.Arrow;
                }
            }
            catch (Exception exp)
            {
                commonLogs.Error(exp.Message + Environment.NewLine + exp.StackTrace , 200 , "image_cancel_MouseLeftButtonUp" , "C:\\Projects\\Widgets\\FlashOrderBox\\Views\\ChangeOrderWindow.xaml.cs");
            }
        }

        /// <summary>
        /// Turns the difference between the spinner target and m_qty into order actions, then
        /// closes the window the same way cancel does. If the target equals m_qty, it only closes.
        /// </summary>
        private void image_ok_MouseLeftButtonUp(object sender , MouseButtonEventArgs e)
        {
            try
            {
                // A null spinner value throws here. The catch logs it, and the window stays open.
                int target_qty = intUpDown_qty.Value.Value;



                // Example: total 5, target 8 gives an increase of 3.
                if (target_qty > m_qty)
                {

                    int qty = target_qty - m_qty;
                    // With exactly one matching order, the increase is applied against that order.
                    if (list_report.Count == 1)
                    {
                        ExecutionReport er = list_report[0];
						string synthetic = er.Synthetic;
						// A report marked synthetic "1" gets a Change request on its ReportID,
						// with OrderQty set to the negated increase.
						if(synthetic == "1")
						{
							OrderData orderData = new OrderData();
							orderData.UserKey3 = "FlashOrderBoxView";
							orderData.OrderAction = Puzzle.Predefine.Enum.Services.Order.OrderAction.Change;
							orderData.ReportID = er.ReportID;
							orderData.OrderQty = -qty;
							orderService.SendOrder(orderData);
						}
						else
						{
							// Otherwise a separate order is placed for the increase, copying the
							// existing order's symbol, account, side, type, time in force and
							// prices.
							OrderData orderData = new OrderData();
							orderData.UserKey3 = "FlashOrderBoxView";
							orderData.Symbol = er.Symbol;
							orderData.BrokerId = er.BrokerID;
							orderData.AccountId = er.Account;							
							orderData.OrderQty = qty;
							orderData.BSType = er.BSType;
							orderData.OrderType = er.OrderType;
							orderData.TimeInForce = (Puzzle.Predefine.Enum.Services.Order.TimeInForce)er.TimeInForce;
							orderData.Price = er.Price;
							orderData.StopPrice = er.StopPrice.ToString();
							orderData.SymbolType = (Puzzle.Predefine.Domains.Services.Quote.SymbolType)SymbolType.Future;
							orderService.SendOrder(orderData);
						}
                        
                    }
                    else
                    {
						// Index starts past the end, so that no order is placed unless a report's
						// trade price matches. With zero reports, index is already 0 and equals
						// Count, so nothing is sent.
						int index = list_report.Count;
						int side = 0;
						int orderType  = 2;
						int TimeInForce = 1;
						int synthetic = 0;
						int PositionEffect = 4;
						
						
						// Converts the row's price string into the same units as
						// ExecutionReport.Price for the equality test below.
						long price = TCoreAPI.Util.ConvertToTrade(parent.Symbol , parent.strRpWinPrice);
						for(int i=0; i < list_report.Count; i++)
						{
							// The first matching report supplies side, type, time in force,
							// position effect and synthetic flag. The defaults above are used only
							// when nothing matches, and in that case nothing is sent.
							if(list_report[i].Price == price)
							{
								TimeInForce = list_report[i].TimeInForce;
								orderType = (int)(list_report[i].OrderType);
								side = list_report[i].Side;
								PositionEffect = list_report[i].PositionEffect;
								string ct = list_report[i].Synthetic;
								int.TryParse(ct , out synthetic);
								index = i;
								break;
							}
						}
						
						
						
						
						commonLogs.Debug("[New Order] 增量 qty=" + qty + " side=" + side + " OrderType=" + orderType + "PositionEffect=" + PositionEffect + " TimeInForce=" + TimeInForce  +" price=" + parent.strRpWinPrice + "synthetic" + synthetic , 270 , "image_ok_MouseLeftButtonUp" , "C:\\Projects\\Widgets\\FlashOrderBox\\Views\\ChangeOrderWindow.xaml.cs");
						
                        // The new order for the increase is placed through the parent, at the
                        // row's price string.
                        if (target_qty > 0 && index < list_report.Count)
                            parent.NewOrderStockFutureOption(qty , side , PositionEffect , orderType , TimeInForce , parent.strRpWinPrice , synthetic);

                    }
                    

                }
                else if (target_qty < m_qty)
                {
                    
                    // Example: a total of 10 from orders of 4 (newest) and 6, with target 3, gives
                    // 7 to remove.
                    int qty =  m_qty - target_qty;
					foreach (ExecutionReport er in list_report)
                    {
                        if (qty <= 0)
                            break;
						
						
						// Continuing that example: the 4-lot is cancelled and 3 remain. Since 3 is
						// less than 6, the older order gets a Change carrying OrderQty 3, and the
						// loop stops.
						if (qty >= er.LeavesQty)
                        {
                            
                            orderService.CancelOrder(er.ReportID);


                            commonLogs.Debug("[CancelOrder] ReportID=" + er.ReportID , 290 , "image_ok_MouseLeftButtonUp" , "C:\\Projects\\Widgets\\FlashOrderBox\\Views\\ChangeOrderWindow.xaml.cs");

                            qty -= er.LeavesQty;

                        }
                        else
                        {
                            // A partial reduction is sent as a Change request whose OrderQty is
                            // the quantity still left to remove.
                            OrderData orderData = new OrderData();
                            orderData.UserKey3 = "FlashOrderBoxView";
                            orderData.OrderAction = Puzzle.Predefine.Enum.Services.Order.OrderAction.Change;
                            orderData.ReportID = er.ReportID;
                            orderData.OrderQty = qty;
                            orderService.SendOrder(orderData);

                            qty = 0;
                        }
                    };


                }

                // Shutdown matches cancel. The handler is removed first, so closing does not queue
                // a second close through Deactivated.
                Deactivated -= new EventHandler(ChangeOrderWindow_Deactivated);
                Close();
                
                parent.enableChangeBuyVolume = false;
                parent.enableChangeSellVolume = false; 
                parent.changeVolumePrice = "";
                // Grid cursors go back to an arrow, except cells showing a hand.
                for (int i = 0; i < parent.QuoteDataGridItemsSource.Count(); i++)
                {
                    if ((parent.QuoteDataGridItemsSource[i].CenterCursor != Cursors.Hand))
                        parent.QuoteDataGridItemsSource[i].CenterCursor = Cursors.Arrow;
                }

            }
            catch (Exception exp)
            {
                commonLogs.Error(exp.Message + Environment.NewLine + exp.StackTrace , 327 , "image_ok_MouseLeftButtonUp" , "C:\\Projects\\Widgets\\FlashOrderBox\\Views\\ChangeOrderWindow.xaml.cs");
            }
        }


    }
}
