using System;
using System.Windows;
using System.Windows.Controls;
using FlashOrderBox.DataModels;
using FlashOrderBox.ViewModels;

namespace FlashOrderBox.Views
{
    /// <summary>
    /// Quantity setter: a preset, the position quantity or a typed number becomes the order
    /// quantity (CurrentNumber) of the NumberSetterControlViewModel in DataContext, replacing it
    /// (Set) or added to it (Add); then Closed is raised.
    /// </summary>
    public partial class NumberSetterControl : UserControl
    {
        /// <summary>
        /// Raised after a quantity was chosen.
        /// </summary>
        public event Action<NumberSetterControl> Closed;

        public NumberSetterControl()
        {
            InitializeComponent();
        }

        private NumberSetterControlViewModel ViewModel
        {
            get { return DataContext as NumberSetterControlViewModel; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            // The radio buttons show the current mode.
            if (ViewModel.NumberSetterOperatingType == NumberSetterOperatingTypeEnum.Add)
                radioBtn_add.IsChecked = true;
            else
                radioBtn_set.IsChecked = true;
        }

        private void radioBtn_set_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.NumberSetterOperatingType = NumberSetterOperatingTypeEnum.Set;
        }

        private void radioBtn_add_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.NumberSetterOperatingType = NumberSetterOperatingTypeEnum.Add;
        }

        private void btn_number_Click(object sender, RoutedEventArgs e)
        {
            ApplyNumber(int.Parse((sender as Button).Content.ToString()));
        }

        /// <summary>
        /// The position's size, whatever its side, replaces the quantity.
        /// </summary>
        private void btn_position_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            ViewModel.CurrentNumber = Math.Abs(ViewModel.PositionQty);
            Closed?.Invoke(this);
        }

        /// <summary>
        /// Text that is not a number is ignored and the setter stays open.
        /// </summary>
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            int number;
            if (int.TryParse(textBox_number.Text, out number))
                ApplyNumber(number);
        }

        /// <summary>
        /// Set mode: 5 makes the quantity 5. Add mode: 5 makes 3 into 8.
        /// </summary>
        private void ApplyNumber(int number)
        {
            if (ViewModel == null)
                return;
            if (ViewModel.NumberSetterOperatingType == NumberSetterOperatingTypeEnum.Add)
                ViewModel.CurrentNumber += number;
            else
                ViewModel.CurrentNumber = number;
            Closed?.Invoke(this);
        }
    }
}
