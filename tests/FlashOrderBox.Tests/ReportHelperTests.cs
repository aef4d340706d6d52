/*
 * Checks how ReportHelper tracks working orders. Each test adds execution reports built by Report,
 * then reads back one of these: quantities per price and side through the ...L and ...S lookups,
 * side totals after UpdateQty, the reports at a price, or Count. A later report with the same
 * ReportID replaces the earlier one, and LeavesQty 0 removes the order.
 */
using System.Linq;
using FlashOrderBox.DataModels;
using Puzzle.Predefine.Domains.Services.Order;
using Xunit;

namespace FlashOrderBox.Tests
{
    /// <summary>
    /// The working orders the ladder, the cancel buttons and the order popup read.
    /// </summary>
    public class ReportHelperTests
    {
        /// <summary>
        /// xUnit creates a new test class instance for each test, so every test starts with an
        /// empty helper.
        /// </summary>
        private readonly ReportHelper helper = new ReportHelper();

        // Side 1 buy, 2 sell; price is a display price (the report keeps it x 10^10).
        private static ExecutionReport Report(string id, int side, decimal price, int leavesQty, decimal stopPrice = 0)
        {
            // Price is scaled and cast to a long, so 100.5 becomes 1005000000000, but StopPrice is
            // passed through unscaled; the limit orders leave it at 0.
            return new ExecutionReport { ReportID = id, Side = side, Price = (long)(price * 10000000000m), StopPrice = stopPrice, LeavesQty = leavesQty };
        }

        [Fact]
        public void WorkingOrderCountsAtItsPriceAndSide()
        {
            // Reports 1 and 2 are buys at the same price, so the bid at 100.5 is 3 + 4 = 7.
            helper.Add(Report("1", 1, 100.5m, 3));
            helper.Add(Report("2", 1, 100.5m, 4));
            helper.Add(Report("3", 2, 100.5m, 2));
            helper.Add(Report("4", 2, 101m, 5));

            // The ladder asks with the price parsed from a row's text, e.g. "100.50".
            Assert.Equal(7, helper.GetBidQtyL(100.50m));
            Assert.Equal(2, helper.GetAskQtyL(100.50m));
            Assert.Equal(0, helper.GetBidQtyL(101m));
            Assert.Equal(5, helper.GetAskQtyL(101m));
        }

        [Fact]
        public void StopOrderCountsAtItsStopPriceApartFromLimitOrders()
        {
            helper.Add(Report("1", 1, 100m, 3));
            // This buy at 102 with stop 100 is counted only by GetBidQtyS at 100, not by
            // GetBidQtyL at 102, and report 3 with price 0 is found only through its stop.
            helper.Add(Report("2", 1, 102m, 4, 100m));
            helper.Add(Report("3", 2, 0m, 5, 99m));

            Assert.Equal(3, helper.GetBidQtyL(100m));
            Assert.Equal(4, helper.GetBidQtyS(100m));
            Assert.Equal(0, helper.GetBidQtyL(102m));
            Assert.Equal(5, helper.GetAskQtyS(99m));
            Assert.Equal(0, helper.GetAskQtyL(99m));
        }

        [Fact]
        public void ReplacedReportMovesToItsNewPrice()
        {
            helper.Add(Report("1", 1, 100m, 3));
            // This report reuses ID 1, so it replaces the first report instead of adding a second
            // order.
            helper.Add(Report("1", 1, 101m, 2));

            Assert.Equal(0, helper.GetBidQtyL(100m));
            Assert.Equal(2, helper.GetBidQtyL(101m));
            Assert.Equal(1, helper.Count);
        }

        [Fact]
        public void ReportWithNoLeavesQtyDropsTheOrder()
        {
            helper.Add(Report("1", 1, 100m, 3));
            helper.Add(Report("2", 2, 101m, 2));
            helper.Add(Report("1", 1, 100m, 0));

            Assert.Equal(0, helper.GetBidQtyL(100m));
            Assert.Equal(new[] { "2" }, helper.AllExecutionReport.Select(er => er.ReportID));
        }

        [Fact]
        public void UpdateQtyTotalsEachSideOverAllPrices()
        {
            helper.Add(Report("1", 1, 100m, 3));
            helper.Add(Report("2", 1, 0m, 4, 101m));
            helper.Add(Report("3", 2, 102m, 2));
            // BidQty counts both the limit buy and the stop buy: 3 + 4 = 7.
            helper.UpdateQty();
            Assert.Equal(7, helper.BidQty);
            Assert.Equal(2, helper.AskQty);
        }

        [Fact]
        public void ReportListAtAPriceHoldsItsLimitAndStopOrders()
        {
            helper.Add(Report("1", 1, 100m, 3));
            helper.Add(Report("2", 2, 100m, 2));
            helper.Add(Report("3", 1, 0m, 4, 100m));
            helper.Add(Report("4", 1, 101m, 5));

            // Report 3 is listed through its stop price of 100 even though its price is 0, and the
            // IDs are sorted because the order of the list is not asserted.
            Assert.Equal(new[] { "1", "2", "3" }, helper.GetExecutionReportList(100.0m).Select(er => er.ReportID).OrderBy(id => id));
            Assert.Empty(helper.GetExecutionReportList(99m));
        }

        [Fact]
        public void ClearForgetsEveryOrder()
        {
            helper.Add(Report("1", 1, 100m, 3));
            helper.Add(Report("2", 2, 0m, 4, 100m));
            helper.Clear();
            Assert.Empty(helper.GetExecutionReportList(100m));
            helper.Add(Report("3", 1, 101m, 1));

            // Count is 1, so Clear also dropped report 2, which had only a stop price.
            Assert.Equal(1, helper.Count);
        }
    }
}
