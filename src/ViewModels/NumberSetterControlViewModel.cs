using FlashOrderBox.DataModels;

namespace FlashOrderBox.ViewModels
{
    /// <summary>
    /// The widget's order quantity and how the quantity presets act on it.
    /// </summary>
    public class NumberSetterControlViewModel : NotifyObject
    {
        /// <summary>
        /// The order quantity (textBox_qty).
        /// </summary>
        private int currentNumber = 1;
        public int CurrentNumber { get { return currentNumber; } set { Set(ref currentNumber, value); } }

        /// <summary>
        /// Net position of the selected account in the symbol, long minus short.
        /// </summary>
        private int positionQty;
        public int PositionQty { get { return positionQty; } set { Set(ref positionQty, value); } }

        private NumberSetterOperatingTypeEnum numberSetterOperatingType = NumberSetterOperatingTypeEnum.Set;
        public NumberSetterOperatingTypeEnum NumberSetterOperatingType { get { return numberSetterOperatingType; } set { Set(ref numberSetterOperatingType, value); } }
    }
}
