/*
 * Converts between an int flag and a checkbox state: only a boxed int 1 becomes true, and
 * ConvertBack needs a non-null bool, returning 1 or 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ObtaRex.Utility
{
    public class BoolToCheckBoxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int intValue)
                return intValue == 1; // 0 => false, 1 => true, غیر از این => false
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? 1 : 0;
        }
    }
}
