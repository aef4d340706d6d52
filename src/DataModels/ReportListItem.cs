using Puzzle.Predefine.Domains.Services.Order;

namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// One line of the working-order popup (floatingTipReport's listBox), shown by its text.
    /// </summary>
    public class ReportListItem
    {
        public ReportListItem(ExecutionReport report)
        {
            string price = report.StopPrice > 0 ? report.StopPrice.ToString() : (report.Price / 10000000000m).ToString();
            text = report.BSType + " " + report.OrderType + " " + report.LeavesQty + "/" + report.OrderQty + " @ " + price + "  " + report.OrderID;
        }

        // side, order type, leaves/order quantity, price and order id
        private readonly string text;

        public override string ToString()
        {
            return text;
        }
    }
}
