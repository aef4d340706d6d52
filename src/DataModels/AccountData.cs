using FlashOrderBox.Views;
using Puzzle.Predefine.Domains.Services.Order;

namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// One sub-account row of a group account (dataGrid_account).
    /// </summary>
    public class AccountData : NotifyObject
    {
        public AccountData(string brokerID, string account, string accountType, int qtyOrMultiplier, GrpAcctOrdTypeType grpAcctOrdType)
        {
            this.brokerID = brokerID;
            this.account = account;
            this.accountType = accountType;
            this.qtyOrMultiplier = qtyOrMultiplier;
            this.GrpAcctOrdType = grpAcctOrdType;
        }

        /// <summary>
        /// The widget the row belongs to; its quantity feeds CalcOrderQty. Kept as object so the
        /// row loads where WPF cannot (the tests under Mono).
        /// </summary>
        private object _view;
        public FlashOrderBoxView view { get { return (FlashOrderBoxView)_view; } set { _view = value; } }

        /// <summary>
        /// How the group order is shared among the sub-accounts.
        /// </summary>
        public GrpAcctOrdTypeType GrpAcctOrdType { get; }

        private string brokerID;
        public string BrokerID { get { return brokerID; } set { Set(ref brokerID, value); } }

        private string account;
        public string Account { get { return account; } set { Set(ref account, value); } }

        /// <summary>
        /// Letters of the markets the sub-account trades (S, F, O).
        /// </summary>
        private string accountType;
        public string AccountType { get { return accountType; } set { Set(ref accountType, value); } }

        /// <summary>
        /// The sub-account's multiplier, or its own quantity, by GrpAcctOrdType.
        /// </summary>
        private int qtyOrMultiplier;
        public int QtyOrMultiplier { get { return qtyOrMultiplier; } set { Set(ref qtyOrMultiplier, value); } }

        /// <summary>
        /// The row's order quantity, set by CalcOrderQty.
        /// </summary>
        private int orderQty;
        public int OrderQty { get { return orderQty; } set { Set(ref orderQty, value); } }

        /// <summary>
        /// The sub-account takes part in the group order.
        /// </summary>
        private bool enable = true;
        public bool Enable { get { return enable; } set { Set(ref enable, value); } }

        /// <summary>
        /// The sub-account can trade the symbol, so its Enable box may be changed.
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled { get { return isEnabled; } set { Set(ref isEnabled, value); } }

        /// <summary>
        /// Short-sell account: its part of a sell order opens a position.
        /// </summary>
        private bool shortShell;
        public bool ShortShell { get { return shortShell; } set { Set(ref shortShell, value); } }

        /// <summary>
        /// Net position, long minus short.
        /// </summary>
        private int netPos;
        public int NetPos { get { return netPos; } set { Set(ref netPos, value); } }

        /// <summary>
        /// Today's net quantity, buys minus sells.
        /// </summary>
        private int netQty;
        public int NetQty { get { return netQty; } set { Set(ref netQty, value); } }

        /// <summary>
        /// Sets OrderQty from the widget's order quantity.
        /// </summary>
        public void CalcOrderQty()
        {
            OrderQty = CalcOrderQty(view.viewModel.NumberSetterControlViewModel.CurrentNumber);
        }

        /// <summary>
        /// The row's order quantity for a widget quantity: SingleMultiplier multiplies it by the
        /// row's multiplier (e.g. 2 x 3 = 6); MultipleMultiplier takes the row's own quantity (the
        /// widget's quantity box is hidden then); every other type sends the same quantity.
        /// </summary>
        public int CalcOrderQty(int qty)
        {
            if (GrpAcctOrdType == GrpAcctOrdTypeType.SingleMultiplier)
                return qty * QtyOrMultiplier;
            if (GrpAcctOrdType == GrpAcctOrdTypeType.MultipleMultiplier)
                return QtyOrMultiplier;
            return qty;
        }
    }
}
