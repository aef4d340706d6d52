// Stand-in for the host's service interfaces: order, quote and account services, their
// factories, and the global settings.
using System;
using System.Collections.Generic;
using Puzzle.Predefine.Domains.Services.Order;
using Puzzle.Predefine.Domains.Services.Quote;
using Puzzle.Predefine.Enum.Services.Order;

namespace Puzzle.Predefine.Interfaces.Services.Order
{
    /// <summary>
    /// The host's order service. Every answer comes back through the events: (item, txId, isLast)
    /// for queries, (exchange, brokerId, accountId, symbols) for removals.
    /// </summary>
    public interface IOrderService
    {
        event Action<ExecutionReport, string, bool> OnExecutionReport;
        event Action<ExecutionReport, string, bool> OnQueryExecutionReport;
        event Action OnReportReset;
        event Action<Position, string, bool> OnPosition;
        event Action<string, string, string, List<string>> OnPositionRemove;
        event Action<Position, string, bool> OnGrpAcctPosition;
        event Action<string, string, string, List<string>> OnGrpAcctPositionRemove;
        event Action<BalanceMargin, string, bool> OnBalanceMargin;
        event Action OnAccountUpdate;

        void SendOrder(OrderData order);
        void CancelOrder(string reportID);
        /// <summary>Moves a working order; a price, stop price or quantity of 0 stays as it is.</summary>
        void ReplaceOrder(int replaceType, string reportID, int orderQty, string symbol, decimal price, decimal stopPrice);

        /// <summary>brokerAccounts: "BrokerID-Account" of the group's accounts to act on; empty for the account itself.</summary>
        void CloseNetPosition(string brokerId, string accountId, string symbol, OrderType orderType, TimeInForce timeInForce, string userData, List<string> brokerAccounts);
        void ReverseNetPosition(string brokerId, string accountId, string symbol, OrderType orderType, TimeInForce timeInForce, string userData, List<string> brokerAccounts);
        void CloseAllPosition(string brokerId, string accountId, string symbol, OrderType orderType, TimeInForce timeInForce, string userData, List<string> brokerAccounts);

        void QueryPosition(string productId, string brokerId, string accountId, HashSet<string> symbols, string txId);
        void QueryGrpAcctPosition(string productId, string brokerId, string accountId, HashSet<string> symbols, string txId);
        void QueryMargin(string brokerId, string accountId, string txId);
        /// <summary>The account's working orders, answered through OnQueryExecutionReport.</summary>
        void QueryExecutionReport(string brokerId, string accountId, string txId);

        List<TradingAccount> GetTradingAccount();
    }

    public interface IOrderServiceFactory
    {
        IOrderService FetchOrderService();
    }
}

namespace Puzzle.Predefine.Interfaces.Services.Quote
{
    /// <summary>
    /// The host's quote service: quotes and Greeks of the subscribed symbols arrive as
    /// (symbol, data) events.
    /// </summary>
    public interface IQuoteService
    {
        event Action<string, QuoteData> OnQuoteData;
        event Action<string, GreeksData> OnGreeksData;

        void SubSymbol(string symbol);
        void UnSubSymbol(string symbol);
        void SubGreeks(string symbol, string parameter);
        void UnSubGreeks(string symbol, string parameter);
    }

    public interface IQuoteServiceFactory
    {
        IQuoteService FetchQuoteService();
    }
}

namespace Puzzle.Predefine.Interfaces.Services
{
    public interface IAccountService
    {
        /// <summary>
        /// Order types and their times in force the broker allows for the account and symbol,
        /// "TYPE:TIF,TIF;TYPE:TIF"; synthetic 1 asks for synthetic orders.
        /// </summary>
        string GetTimeInForce(string brokerId, string accountId, string symbol, int synthetic);
    }

    public interface IGobalSetting
    {
        /// <summary>"Integer" shows margins without decimals, "N2" with two.</summary>
        string MarginIsIntegerType { get; }
    }
}
