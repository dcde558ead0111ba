// Stand-in for the tax ID builder of the tax administration's client library. It builds the
// 22-character tax ID of an Iranian e-invoice by the published layout:
//   memory ID (6 chars) + day number since 1970-01-01 (5 hex digits) + serial (10 hex digits)
//   + one Verhoeff check digit over the decimal form (memory ID with letters as their ASCII
//   codes and digits kept, day number padded to 6 decimal digits, serial padded to 12).
using System;
using System.Linq;
using System.Text;
using TaxCollectData.Library.Validation;

namespace TaxCollectData.Library.Business
{
    public sealed class TaxIdGenerator
    {
        internal TaxIdGenerator()
        {
        }

        /// <summary>Builds the tax ID of the invoice with this serial, issued on this date.</summary>
        public string GenerateTaxId(string memoryId, long serial, DateTime date)
        {
            if (memoryId == null || memoryId.Length != 6 || !memoryId.All(char.IsAsciiLetterOrDigit))
            {
                throw new ArgumentException("The memory ID must be 6 letters or digits.", nameof(memoryId));
            }
            if (serial < 0 || serial > 0xFF_FFFF_FFFF)
            {
                throw new ArgumentOutOfRangeException(nameof(serial), "The serial must fit in 10 hex digits.");
            }
            int day = (date.Date - new DateTime(1970, 1, 1)).Days;
            if (day < 0 || day > 0xF_FFFF)
            {
                throw new ArgumentOutOfRangeException(nameof(date), "The date must fall between 1970 and the last day 5 hex digits can count.");
            }

            string id = memoryId.ToUpperInvariant();
            var digits = new StringBuilder();
            foreach (char c in id)
            {
                digits.Append(char.IsAsciiDigit(c) ? c.ToString() : ((int)c).ToString());
            }
            digits.Append(day.ToString("D6")).Append(serial.ToString("D12"));

            return id + day.ToString("X5") + serial.ToString("X10") + Verhoeff.CheckDigit(digits.ToString());
        }
    }
}
