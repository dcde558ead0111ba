/*
 * Exercises the Utilities helpers. These cover conversion between Persian (Shamsi) and Gregorian
 * (Miladi) dates in both directions, padding date strings to a fixed "yyyy/MM/dd HH:mm:ss" layout,
 * and validating Persian dates. They also cover numeric checks, defaults for blank strings, and an
 * encrypt and decrypt round trip for integers.
 */
using System;
using Xunit;

namespace ObtaRex.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void PersianDatesConvertBothWays()
        {
            var miladi = Utilities.ConvertToMiladiText("1403/01/01");
            Assert.Equal(new DateTime(2024, 3, 20), miladi.Date);
            // 2025-03-20 is expected to map to 1403/12/30, with single-digit time parts padded.
            Assert.Equal("1403/12/30 08:05:09", new DateTime(2025, 3, 20, 8, 5, 9).ConvertToShamsiText());
            var withTime = Utilities.ConvertToMiladiWithTimeText("1403/01/01 23:59:58");
            // The millisecond part is subtracted so only the whole seconds are compared.
            Assert.Equal(new DateTime(2024, 3, 20, 23, 59, 58), withTime.AddMilliseconds(-withTime.Millisecond));
            // Empty input must not throw; it yields a date in year 622.
            Assert.Equal(622, Utilities.ConvertToMiladiWithTimeText("").Year);
        }

        [Fact]
        public void DatesArePaddedToOneLayout()
        {
            Assert.StartsWith("1403/01/05 ", Utilities.DateFormated("1403/1/5"));
            // Ten date characters, a space and eight time characters make 19.
            Assert.Equal(19, Utilities.DateFormated("1403/1/5").Length);
            Assert.Equal("1403/01/05 07:03:09", Utilities.DateWithTimeFormated("1403/1/5 7:3:9"));
            Assert.Equal("0001/01/01 00:00:00", Utilities.DateWithTimeFormated(null));
        }

        [Fact]
        public void PersianDateCheckRefusesDaysTheCalendarLacks()
        {
            Assert.True(Utilities.IsDatePersia("1403/12/30"));
            // The test expects month 12 of 1403 to have day 30 but month 12 of 1402 not to.
            Assert.False(Utilities.IsDatePersia("1402/12/30"));
            Assert.False(Utilities.IsDatePersia("1403/13/01"));
            Assert.False(Utilities.IsDatePersia(null));
        }

        [Fact]
        public void NumberChecksAndEmptyDefaults()
        {
            Assert.True(Utilities.IsNumeric("9.5"));
            Assert.True(Utilities.IsNumeric(12));
            Assert.False(Utilities.IsNumeric("12a"));
            Assert.False(Utilities.IsNumeric(null));
            Assert.Equal("0", "  ".ZeroIfEmpty());
            Assert.Equal("1", "".OneIfEmpty());
            Assert.Equal("1627", " ".VahedCodeIfEmpty());
            Assert.Equal("9.5", " 9.5 ".ZeroIfEmpty());
        }

        [Fact]
        public void EncryptedNumberDecryptsToItself()
        {
            // Round-trips the multiples of 37 from 0 to 1813.
            for (int n = 0; n < 50; n++)
                Assert.Equal(n * 37, Utilities.DecryptNumber(Utilities.EncryptNumber(n * 37)));
        }
    }
}
