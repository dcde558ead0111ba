/*
 * Formats a boxed double (any other boxed type fails the cast) with digit grouping and only the
 * decimals the value needs.
 */
using System;
using System.Windows.Data;

namespace ObtaRex.Utility
{
    public class DecimalToDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double doubleValue = (double)value;
            if (doubleValue % 1 == 0)
                return doubleValue.ToString("N0");
            // Byte 2 of the decimal flags word is its scale: 1234.5 has scale 1, giving "N1" and
            // 1,234.5 where commas group digits.
            int decimalPlaces = BitConverter.GetBytes(decimal.GetBits((decimal)doubleValue)[3])[2];
            return doubleValue.ToString("N" + decimalPlaces);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
