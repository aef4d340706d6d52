// Stand-ins for the host's servers behind the order, quote and account services. They keep what
// the example registers and what the widget sends, and answer from that. There is no matching
// engine: an order stays working until it is cancelled or changed. As a server does, they hand out
// copies of their reports and answer queries after the call has returned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Predefine.Utilities;
using Puzzle.Predefine.Domains.Services.Order;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum.Services.Order;

namespace Puzzle.Predefine.Interfaces.Services.Order
{
    public class OrderService : IOrderService
    {
        private readonly List<TradingAccount> accounts = new List<TradingAccount>();
        private readonly List<Position> positions = new List<Position>();
        private readonly List<BalanceMargin> margins = new List<BalanceMargin>();
        /// <summary>Working orders by report id.</summary>
        private readonly Dictionary<string, ExecutionReport> reports = new Dictionary<string, ExecutionReport>();
        private int lastReportID = 0;

        public event Action<ExecutionReport, string, bool> OnExecutionReport;
        public event Action<ExecutionReport, string, bool> OnQueryExecutionReport;
        public event Action<Position, string, bool> OnPosition;
        public event Action<Position, string, bool> OnGrpAcctPosition;
        public event Action<BalanceMargin, string, bool> OnBalanceMargin;
#pragma warning disable CS0067 // only the host's servers raise these
        public event Action OnReportReset;
        public event Action<string, string, string, List<string>> OnPositionRemove;
        public event Action<string, string, string, List<string>> OnGrpAcctPositionRemove;
        public event Action OnAccountUpdate;
#pragma warning restore CS0067

        #region What the example registers
        public void RegisterTradingAccount(TradingAccount account)
        {
            accounts.Add(account);
        }

        /// <summary>Replaces the account's earlier position in the same symbol.</summary>
        public void RegisterPosition(Position position)
        {
            positions.RemoveAll(p => p.BrokerID == position.BrokerID && p.AccountID == position.AccountID && p.Symbol == position.Symbol);
            positions.Add(position);
        }

        /// <summary>Replaces the account's earlier margin in the same currency.</summary>
        public void RegisterBalanceMargin(BalanceMargin margin)
        {
            margins.RemoveAll(m => m.BrokerID == margin.BrokerID && m.AccountID == margin.AccountID && m.CurrencyToClient == margin.CurrencyToClient);
            margins.Add(margin);
        }
        #endregion

        public List<TradingAccount> GetTradingAccount()
        {
            return new List<TradingAccount>(accounts);
        }

        #region Orders
        public void SendOrder(OrderData order)
        {
            if (order.OrderAction == OrderAction.Change)
            {
                ExecutionReport working;
                if (order.ReportID == null || !reports.TryGetValue(order.ReportID, out working))
                {
                    order.OnErrorCallback?.Invoke("No working order " + order.ReportID);
                    return;
                }
                // OrderQty is the reduction; a negative one enlarges the order.
                working.OrderQty -= order.OrderQty;
                working.LeavesQty = Math.Max(working.LeavesQty - order.OrderQty, 0);
                Report(working, working.LeavesQty > 0 ? "Replaced" : "Canceled");
                return;
            }

            if (order.SubAcctOrder.Count == 0)
            {
                Report(NewReport(order, order.BrokerId, order.AccountId, order.OrderQty), "New");
                return;
            }
            // A group order: one working order for each sub-account it is sent to, its quantity by
            // the group's order type.
            GrpAcctOrdTypeType type = accounts.Where(a => a.BrokerId == order.BrokerId && a.AccountId == order.AccountId)
                                              .Select(a => a.GrpAcctOrdType).FirstOrDefault();
            foreach (SubAcctOrdData sub in order.SubAcctOrder.Where(s => s.SendOrder))
            {
                int qty = type == GrpAcctOrdTypeType.SingleMultiplier ? order.OrderQty * sub.QtyOrMtpl
                        : type == GrpAcctOrdTypeType.MultipleMultiplier ? sub.QtyOrMtpl
                        : order.OrderQty;
                Report(NewReport(order, sub.SubBrokerId, sub.SubAccount, qty), "New");
            }
        }

        private ExecutionReport NewReport(OrderData order, string brokerId, string account, int qty)
        {
            ExecutionReport report = new ExecutionReport();
            report.ReportID = (++lastReportID).ToString();
            report.OrderID = report.ReportID;
            report.Symbol = order.Symbol;
            report.BrokerID = brokerId;
            report.Account = account;
            report.BSType = order.BSType;
            report.Side = (int)order.BSType;
            report.OrderType = order.OrderType;
            report.TimeInForce = (int)order.TimeInForce;
            report.Synthetic = order.Synthetic.ToString();
            report.PositionEffect = (int)order.OpenClose;
            report.Price = order.Price;
            if (report.Price == 0 && !string.IsNullOrEmpty(order.DisplayPrice))
                report.Price = TCoreAPI.Util.ConvertToTrade(order.Symbol, order.DisplayPrice);
            report.StopPrice = order.StopPrice.ToDecimal();
            report.OrderQty = qty;
            report.LeavesQty = qty;
            return report;
        }

        public void CancelOrder(string reportID)
        {
            ExecutionReport working;
            if (reports.TryGetValue(reportID, out working))
            {
                working.LeavesQty = 0;
                Report(working, "Canceled");
            }
        }

        public void ReplaceOrder(int replaceType, string reportID, int orderQty, string symbol, decimal price, decimal stopPrice)
        {
            ExecutionReport working;
            if (!reports.TryGetValue(reportID, out working))
                return;
            if (price > 0)
                working.Price = TCoreAPI.Util.ConvertToTrade(symbol, price.ToString());
            if (stopPrice > 0)
                working.StopPrice = stopPrice;
            if (orderQty > 0)
            {
                working.OrderQty = orderQty;
                working.LeavesQty = orderQty;
            }
            Report(working, "Replaced");
        }

        /// <summary>Keeps the order while it has quantity left and tells the widgets with a copy.</summary>
        private void Report(ExecutionReport report, string execType)
        {
            report.ExecType = execType;
            report.TransactDateTime = DateTime.Now;
            if (report.LeavesQty > 0)
                reports[report.ReportID] = report;
            else
                reports.Remove(report.ReportID);
            OnExecutionReport?.Invoke(report.Copy(), report.ReportID, true);
        }
        #endregion

        #region Orders on the registered positions
        public void CloseNetPosition(string brokerId, string accountId, string symbol, OrderType orderType, TimeInForce timeInForce, string userData, List<string> brokerAccounts)
        {
            foreach (Position position in PositionsOf(brokerId, accountId, symbol, brokerAccounts))
            {
                int net = position.SumLongQty - position.SumShortQty;
                if (net != 0)
                    SendPositionOrder(position, net > 0 ? BSType.Sell : BSType.Buy, Math.Abs(net), orderType, timeInForce, OpenCloseType.dctClose);
            }
        }

        public void ReverseNetPosition(string brokerId, string accountId, string symbol, OrderType orderType, TimeInForce timeInForce, string userData, List<string> brokerAccounts)
        {
            foreach (Position position in PositionsOf(brokerId, accountId, symbol, brokerAccounts))
            {
                // Twice the net: one half closes it, the other opens the opposite side.
                int net = position.SumLongQty - position.SumShortQty;
                if (net != 0)
                    SendPositionOrder(position, net > 0 ? BSType.Sell : BSType.Buy, Math.Abs(net) * 2, orderType, timeInForce, OpenCloseType.dctOpen);
            }
        }

        public void CloseAllPosition(string brokerId, string accountId, string symbol, OrderType orderType, TimeInForce timeInForce, string userData, List<string> brokerAccounts)
        {
            foreach (Position position in PositionsOf(brokerId, accountId, symbol, brokerAccounts))
            {
                if (position.SumLongQty > 0)
                    SendPositionOrder(position, BSType.Sell, position.SumLongQty, orderType, timeInForce, OpenCloseType.dctClose);
                if (position.SumShortQty > 0)
                    SendPositionOrder(position, BSType.Buy, position.SumShortQty, orderType, timeInForce, OpenCloseType.dctClose);
            }
        }

        /// <summary>
        /// The positions in the symbol of the listed "BrokerID-Account" accounts, or of the given
        /// account when the list is empty.
        /// </summary>
        private List<Position> PositionsOf(string brokerId, string accountId, string symbol, List<string> brokerAccounts)
        {
            List<string> keys = new List<string>(brokerAccounts ?? new List<string>());
            if (keys.Count == 0)
                keys.Add(brokerId + "-" + accountId);
            return positions.Where(p => p.Symbol == symbol && keys.Contains(p.BrokerID + "-" + p.AccountID)).ToList();
        }

        private void SendPositionOrder(Position position, BSType side, int qty, OrderType orderType, TimeInForce timeInForce, OpenCloseType openClose)
        {
            OrderData order = new OrderData();
            order.Symbol = position.Symbol;
            order.BrokerId = position.BrokerID;
            order.AccountId = position.AccountID;
            order.BSType = side;
            order.OrderQty = qty;
            order.OrderType = orderType;
            order.TimeInForce = timeInForce;
            order.OpenClose = openClose;
            SendOrder(order);
        }
        #endregion

        #region Queries
        public void QueryPosition(string productId, string brokerId, string accountId, HashSet<string> symbols, string txId)
        {
            Answer(FindPositions(brokerId, accountId, symbols), OnPosition, txId);
        }

        public void QueryGrpAcctPosition(string productId, string brokerId, string accountId, HashSet<string> symbols, string txId)
        {
            Answer(FindPositions(brokerId, accountId, symbols), OnGrpAcctPosition, txId);
        }

        public void QueryMargin(string brokerId, string accountId, string txId)
        {
            Answer(margins.Where(m => m.BrokerID == brokerId && m.AccountID == accountId).ToList(), OnBalanceMargin, txId);
        }

        public void QueryExecutionReport(string brokerId, string accountId, string txId)
        {
            Answer(reports.Values.Where(r => r.BrokerID == brokerId && r.Account == accountId).Select(r => r.Copy()).ToList(), OnQueryExecutionReport, txId);
        }

        /// <summary>The account's positions in the symbols; every symbol when none is named.</summary>
        private List<Position> FindPositions(string brokerId, string accountId, HashSet<string> symbols)
        {
            return positions.Where(p => p.BrokerID == brokerId && p.AccountID == accountId
                                        && (symbols == null || symbols.Count == 0 || symbols.Contains(p.Symbol))).ToList();
        }

        /// <summary>
        /// Raises the event once per item, the last one marked isLast, after the call has returned:
        /// later on the calling thread's dispatcher, or at once on a thread that has none.
        /// </summary>
        private static void Answer<T>(List<T> items, Action<T, string, bool> answer, string txId)
        {
            Action raise = () =>
            {
                for (int i = 0; i < items.Count; i++)
                {
                    answer?.Invoke(items[i], txId, i == items.Count - 1);
                }
            };
            Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (dispatcher != null)
                dispatcher.BeginInvoke(raise);
            else
                raise();
        }
        #endregion
    }

    public class OrderServiceFactory : IOrderServiceFactory
    {
        private readonly IOrderService orderService;

        public OrderServiceFactory(IOrderService orderService)
        {
            this.orderService = orderService;
        }

        public IOrderService FetchOrderService()
        {
            return orderService;
        }
    }
}

namespace Puzzle.Predefine.Interfaces.Services.Quote
{
    /// <summary>
    /// Keeps the last quote and Greeks of every symbol and sends them to the symbol's subscribers.
    /// </summary>
    public class QuoteService : IQuoteService
    {
        private readonly Dictionary<string, QuoteData> quotes = new Dictionary<string, QuoteData>();
        private readonly Dictionary<string, GreeksData> greeks = new Dictionary<string, GreeksData>();
        private readonly HashSet<string> quoteSymbols = new HashSet<string>();
        private readonly HashSet<string> greeksSymbols = new HashSet<string>();

        public event Action<string, QuoteData> OnQuoteData;
        public event Action<string, GreeksData> OnGreeksData;

        /// <summary>Subscribes; a known last quote is sent at once.</summary>
        public void SubSymbol(string symbol)
        {
            quoteSymbols.Add(symbol);
            QuoteData quote;
            if (quotes.TryGetValue(symbol, out quote))
                OnQuoteData?.Invoke(symbol, quote);
        }

        public void UnSubSymbol(string symbol)
        {
            quoteSymbols.Remove(symbol);
        }

        public void SubGreeks(string symbol, string parameter)
        {
            greeksSymbols.Add(symbol);
            GreeksData data;
            if (greeks.TryGetValue(symbol, out data))
                OnGreeksData?.Invoke(symbol, data);
        }

        public void UnSubGreeks(string symbol, string parameter)
        {
            greeksSymbols.Remove(symbol);
        }

        public void PublishQuote(QuoteData quote)
        {
            quotes[quote.Symbol] = quote;
            if (quoteSymbols.Contains(quote.Symbol))
                OnQuoteData?.Invoke(quote.Symbol, quote);
        }

        public void PublishGreeks(GreeksData data)
        {
            greeks[data.Symbol] = data;
            if (greeksSymbols.Contains(data.Symbol))
                OnGreeksData?.Invoke(data.Symbol, data);
        }
    }

    public class QuoteServiceFactory : IQuoteServiceFactory
    {
        private readonly IQuoteService quoteService;

        public QuoteServiceFactory(IQuoteService quoteService)
        {
            this.quoteService = quoteService;
        }

        public IQuoteService FetchQuoteService()
        {
            return quoteService;
        }
    }
}

namespace Puzzle.Predefine.Interfaces.Services
{
    /// <summary>
    /// Answers GetTimeInForce from the order-type table registered per account and symbol.
    /// </summary>
    public class AccountService : IAccountService
    {
        private readonly Dictionary<string, string> timeInForce = new Dictionary<string, string>();

        /// <param name="orderTypes">"TYPE:TIF,TIF;TYPE:TIF", e.g. "LIMIT:ROD,IOC;MARKET:IOC".</param>
        public void RegisterTimeInForce(string brokerId, string accountId, string symbol, int synthetic, string orderTypes)
        {
            timeInForce[brokerId + "," + accountId + "," + symbol + "," + synthetic] = orderTypes;
        }

        /// <summary>The registered table; "" when none is registered.</summary>
        public string GetTimeInForce(string brokerId, string accountId, string symbol, int synthetic)
        {
            string orderTypes;
            if (timeInForce.TryGetValue(brokerId + "," + accountId + "," + symbol + "," + synthetic, out orderTypes))
                return orderTypes;
            return "";
        }
    }

    public class GobalSetting : IGobalSetting
    {
        public GobalSetting(string marginIsIntegerType)
        {
            MarginIsIntegerType = marginIsIntegerType;
        }

        public string MarginIsIntegerType { get; }
    }
}
