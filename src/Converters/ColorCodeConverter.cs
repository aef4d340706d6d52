using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace FlashOrderBox.Converters
{
    /// <summary>
    /// Turns the colour codes the view writes on its rows (Color_*, ColorBackground,
    /// ColorForeground) into brushes. A System.Windows.Media.Color is shown as it is. A code
    /// without a colour of its own (0, -1, unknown) gives the brush named by the parameter, or
    /// Transparent when there is none.
    /// </summary>
    public class ColorCodeConverter : IValueConverter
    {
        /// <summary>
        /// Fixed palette: 1/3 sell/buy, 11/12 best ask/bid, 2/13 last price, 16/14 price,
        /// 18/19 ask/bid text, 4/6 black/white, 42-46 order cells, 91/92 high/low marks.
        /// </summary>
        private static readonly Dictionary<int, Brush> palette = new Dictionary<int, Brush>()
        {
            { 1, Brushes.SeaGreen },
            { 2, Brushes.Gold },
            { 3, Brushes.IndianRed },
            { 4, Brushes.Black },
            { 6, Brushes.White },
            { 11, Brushes.LimeGreen },
            { 12, Brushes.Red },
            { 13, Brushes.Black },
            { 14, Brushes.Black },
            { 16, Brushes.Gainsboro },
            { 18, Brushes.White },
            { 19, Brushes.White },
            { 42, Brushes.White },
            { 43, Brushes.LightYellow },
            { 44, Brushes.MistyRose },
            { 45, Brushes.Honeydew },
            { 46, Brushes.Orange },
            { 91, Brushes.Red },
            { 92, Brushes.Green },
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Color)
                return new SolidColorBrush((Color)value);

            Brush brush;
            if (value is int && palette.TryGetValue((int)value, out brush))
                return brush;

            if (parameter != null)
                return new BrushConverter().ConvertFromString(parameter.ToString());
            return Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
