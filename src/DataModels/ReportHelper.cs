using System.Collections.Generic;
using System.Linq;
using Puzzle.Predefine.Domains.Services.Order;

namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// The widget's working orders, kept by ReportID and indexed by display price: stop orders
    /// (StopPrice > 0) under their stop price in stopPriceMap, all others under their price in
    /// priceMap (e.g. a report with Price 1005000000000 sits under 100.5).
    /// </summary>
    public class ReportHelper
    {
        private readonly Dictionary<string, ExecutionReport> reports = new Dictionary<string, ExecutionReport>();

        /// <summary>
        /// Limit (non-stop) orders by display price.
        /// </summary>
        public Dictionary<decimal, List<ExecutionReport>> priceMap = new Dictionary<decimal, List<ExecutionReport>>();

        /// <summary>
        /// Stop orders by display stop price.
        /// </summary>
        public Dictionary<decimal, List<ExecutionReport>> stopPriceMap = new Dictionary<decimal, List<ExecutionReport>>();

        /// <summary>
        /// Working buy quantity, as of the last UpdateQty.
        /// </summary>
        public int BidQty { get; private set; }

        /// <summary>
        /// Working sell quantity, as of the last UpdateQty.
        /// </summary>
        public int AskQty { get; private set; }

        public int Count
        {
            get { return reports.Count; }
        }

        /// <summary>
        /// A copy, so orders may be cancelled while it is walked.
        /// </summary>
        public List<ExecutionReport> AllExecutionReport
        {
            get { return reports.Values.ToList(); }
        }

        /// <summary>
        /// Keeps the report, replacing the one with the same ReportID; a report with nothing left
        /// (LeavesQty 0) removes it.
        /// </summary>
        public void Add(ExecutionReport report)
        {
            if (report.LeavesQty > 0)
                reports[report.ReportID] = report;
            else
                reports.Remove(report.ReportID);

            priceMap.Clear();
            stopPriceMap.Clear();
            foreach (ExecutionReport er in reports.Values)
            {
                Dictionary<decimal, List<ExecutionReport>> map = er.StopPrice > 0 ? stopPriceMap : priceMap;
                decimal price = er.StopPrice > 0 ? er.StopPrice : er.Price / 10000000000m;
                List<ExecutionReport> list;
                if (!map.TryGetValue(price, out list))
                {
                    list = new List<ExecutionReport>();
                    map[price] = list;
                }
                list.Add(er);
            }
        }

        public void Clear()
        {
            reports.Clear();
            priceMap.Clear();
            stopPriceMap.Clear();
            BidQty = 0;
            AskQty = 0;
        }

        /// <summary>
        /// Recomputes BidQty and AskQty from the leaves quantities (Side 1 buy, 2 sell).
        /// </summary>
        public void UpdateQty()
        {
            BidQty = reports.Values.Where(er => er.Side == 1).Sum(er => er.LeavesQty);
            AskQty = reports.Values.Where(er => er.Side == 2).Sum(er => er.LeavesQty);
        }

        /// <summary>
        /// Every working order at a display price, limit and stop, as a new list (empty if none).
        /// </summary>
        public List<ExecutionReport> GetExecutionReportList(decimal price)
        {
            List<ExecutionReport> result = new List<ExecutionReport>();
            List<ExecutionReport> list;
            if (priceMap.TryGetValue(price, out list))
                result.AddRange(list);
            if (stopPriceMap.TryGetValue(price, out list))
                result.AddRange(list);
            return result;
        }

        /// <summary>
        /// Buy limit quantity at a display price.
        /// </summary>
        public int GetBidQtyL(decimal price)
        {
            return GetQty(priceMap, price, 1);
        }

        /// <summary>
        /// Sell limit quantity at a display price.
        /// </summary>
        public int GetAskQtyL(decimal price)
        {
            return GetQty(priceMap, price, 2);
        }

        /// <summary>
        /// Buy stop quantity at a display stop price.
        /// </summary>
        public int GetBidQtyS(decimal price)
        {
            return GetQty(stopPriceMap, price, 1);
        }

        /// <summary>
        /// Sell stop quantity at a display stop price.
        /// </summary>
        public int GetAskQtyS(decimal price)
        {
            return GetQty(stopPriceMap, price, 2);
        }

        private static int GetQty(Dictionary<decimal, List<ExecutionReport>> map, decimal price, int side)
        {
            List<ExecutionReport> list;
            if (!map.TryGetValue(price, out list))
                return 0;
            return list.Where(er => er.Side == side).Sum(er => er.LeavesQty);
        }
    }
}
