/*
 * Accepts text that DateTime.TryParse reads under the current thread culture; the cultureInfo
 * argument is ignored, and null or non-string values fail.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace ObtaRex.Utility
{
    public class DateValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (DateTime.TryParse(value as string, out _))
            {
                return new ValidationResult(true, null);
            }
            return new ValidationResult(false, "تاریخ معتبر نیست");
        }
    }
}
