using FlashOrderBox.DataModels;

namespace FlashOrderBox.ViewModels
{
    /// <summary>
    /// The order settings panel (the view's OrderSetting).
    /// </summary>
    public class OrderSettingViewModel : NotifyObject
    {
        /// <summary>
        /// Orders go out as OCO pairs.
        /// </summary>
        private bool enableOCO;
        public bool EnableOCO { get { return enableOCO; } set { Set(ref enableOCO, value); } }

        /// <summary>
        /// Orders go out as trailing orders of TrailingType.
        /// </summary>
        private bool enableTrailing;
        public bool EnableTrailing { get { return enableTrailing; } set { Set(ref enableTrailing, value); } }

        /// <summary>
        /// 0 trailing stop, 1 trailing limit, 2 both (combobox_trailing's Tag).
        /// </summary>
        private int trailingType;
        public int TrailingType { get { return trailingType; } set { Set(ref trailingType, value); } }

        /// <summary>
        /// Orders are chased automatically (AutoAdditional).
        /// </summary>
        private bool enableChase;
        public bool EnableChase { get { return enableChase; } set { Set(ref enableChase, value); } }

        /// <summary>
        /// Stop order kind, "STP" or "STL" (combobox_Stop's Tag).
        /// </summary>
        private string stop = "STP";
        public string Stop { get { return stop; } set { Set(ref stop, value); } }
    }
}
