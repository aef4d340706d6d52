using System.Windows;
using System.Windows.Media;
using FlashOrderBox.DataModels;

namespace FlashOrderBox.ViewModels
{
    /// <summary>
    /// The widget's own view model (DataContext of the view).
    /// </summary>
    public class FlashOrderBoxViewModel : NotifyObject
    {
        public NumberSetterControlViewModel NumberSetterControlViewModel { get; } = new NumberSetterControlViewModel();

        #region cancel buttons
        private bool cancelBuyEnable;
        public bool CancelBuyEnable { get { return cancelBuyEnable; } set { Set(ref cancelBuyEnable, value); } }

        private bool cancelSellEnable;
        public bool CancelSellEnable { get { return cancelSellEnable; } set { Set(ref cancelSellEnable, value); } }

        private bool cancelAllEnable;
        public bool CancelAllEnable { get { return cancelAllEnable; } set { Set(ref cancelAllEnable, value); } }

        private string cancelBuyText = "";
        public string CancelBuyText { get { return cancelBuyText; } set { Set(ref cancelBuyText, value); } }

        private string cancelSellText = "";
        public string CancelSellText { get { return cancelSellText; } set { Set(ref cancelSellText, value); } }

        private string cancelAllText = "";
        public string CancelAllText { get { return cancelAllText; } set { Set(ref cancelAllText, value); } }
        #endregion

        #region position buttons
        private bool enableCloseNet;
        public bool EnableCloseNet { get { return enableCloseNet; } set { Set(ref enableCloseNet, value); } }

        private bool enableFlat;
        public bool EnableFlat { get { return enableFlat; } set { Set(ref enableFlat, value); } }

        private bool enableReverse;
        public bool EnableReverse { get { return enableReverse; } set { Set(ref enableReverse, value); } }
        #endregion

        /// <summary>
        /// Visibility of the widget's quantity box (hidden when each sub-account has its own).
        /// </summary>
        private Visibility qtyVisibility = Visibility.Visible;
        public Visibility QtyVisibility { get { return qtyVisibility; } set { Set(ref qtyVisibility, value); } }

        /// <summary>
        /// The order quantity as text, for the buttons that show it.
        /// </summary>
        private string _btn_ShowQty = "";
        public string btn_ShowQty { get { return _btn_ShowQty; } set { Set(ref _btn_ShowQty, value); } }

        private bool lockAccount;
        public bool LockAccount { get { return lockAccount; } set { Set(ref lockAccount, value); } }

        /// <summary>
        /// White with no tick merging, red while ticks are merged.
        /// </summary>
        private Brush mergeTickColor = Brushes.White;
        public Brush MergeTickColor { get { return mergeTickColor; } set { Set(ref mergeTickColor, value); } }

        #region ATM strategy parameters
        /// <summary>
        /// Stop-loss distance in ticks.
        /// </summary>
        private int _ATM_StopLoss;
        public int ATM_StopLoss { get { return _ATM_StopLoss; } set { Set(ref _ATM_StopLoss, value); } }

        /// <summary>
        /// Trailing step of the trailing stop leg.
        /// </summary>
        private int _ATM_TrackStep;
        public int ATM_TrackStep { get { return _ATM_TrackStep; } set { Set(ref _ATM_TrackStep, value); } }

        /// <summary>
        /// Number of alternating cycle legs.
        /// </summary>
        private int _ATM_CycleCount;
        public int ATM_CycleCount { get { return _ATM_CycleCount; } set { Set(ref _ATM_CycleCount, value); } }

        /// <summary>
        /// Ticks up for a cycle sell leg.
        /// </summary>
        private int _ATM_UpParam;
        public int ATM_UpParam { get { return _ATM_UpParam; } set { Set(ref _ATM_UpParam, value); } }

        /// <summary>
        /// Ticks down for a cycle buy leg.
        /// </summary>
        private int _ATM_DownParam;
        public int ATM_DownParam { get { return _ATM_DownParam; } set { Set(ref _ATM_DownParam, value); } }

        /// <summary>
        /// Number of extra ladder orders.
        /// </summary>
        private int _ATM_Count;
        public int ATM_Count { get { return _ATM_Count; } set { Set(ref _ATM_Count, value); } }

        /// <summary>
        /// Ticks between ladder orders.
        /// </summary>
        private int _ATM_Gear;
        public int ATM_Gear { get { return _ATM_Gear; } set { Set(ref _ATM_Gear, value); } }

        private bool _ATM_Enable_AddVolume;
        public bool ATM_Enable_AddVolume { get { return _ATM_Enable_AddVolume; } set { Set(ref _ATM_Enable_AddVolume, value); } }

        /// <summary>
        /// Quantity added to each ladder order when ATM_Enable_AddVolume is on.
        /// </summary>
        private int _ATM_AddVolume;
        public int ATM_AddVolume { get { return _ATM_AddVolume; } set { Set(ref _ATM_AddVolume, value); } }
        #endregion
    }
}
