using System;
using System.Globalization;
using System.Windows.Data;

namespace FlashOrderBox.Converters
{
    /// <summary>
    /// Shows one of the host's fixed-point figures (a long scaled by 10^10, long.MinValue = none)
    /// with two decimals, e.g. 160000000000 as "16.00"; none shows as "".
    /// </summary>
    public class FixedPointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is long) || (long)value == long.MinValue)
                return "";
            return ((long)value / 10000000000m).ToString("F2", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
