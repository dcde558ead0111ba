/*
 * Static helpers shared by the application, mostly empty-string defaults and conversions between
 * Persian and Gregorian dates built on PersianCalendar. Date strings use a year/month/day layout,
 * optionally followed by a space and hour:minute:second. The methods keep no shared state, and the
 * date parsers throw on input that lacks the expected parts.
 */
using Microsoft.Win32;
using Stimulsoft.Report;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;

namespace ObtaRex
{
    public static class Utilities
    {
        /// <summary>
        /// Trims first, so whitespace-only input counts as empty. The input must not be null,
        /// because Trim is called on it directly; the same holds for the two helpers below.
        /// </summary>
        public static string ZeroIfEmpty(this string txt)
        {
            txt = txt.Trim();
            if (!string.IsNullOrEmpty(txt))
            {
                return txt;
            }
            return "0";
        }
        public static string OneIfEmpty(this string txt)
        {
            txt = txt.Trim();
            if (!string.IsNullOrEmpty(txt))
            {
                return txt;
            }
            return "1";
        }
        public static string VahedCodeIfEmpty(this string txt)
        {
            txt = txt.Trim();
            if (!string.IsNullOrEmpty(txt))
            {
                return txt;
            }
            return "1627";
        }
        /// <summary>
        /// Reads the DateTime's year, month and day as Persian calendar values; for example,
        /// 1402/01/01 becomes 21 March 2023. Milliseconds come from the clock, not from date.
        /// </summary>
        public static DateTime ConvertToMiladi(this DateTime date)
        {
            PersianCalendar pc = new PersianCalendar();
            return pc.ToDateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, DateTime.Now.Millisecond);
        }
        public static DateTime ConvertToMiladiText(string persianDate)
        {
            string[] tmp = persianDate.Split('/');
            PersianCalendar pc = new PersianCalendar();
            return pc.ToDateTime(int.Parse(tmp[0]), int.Parse(tmp[1]), int.Parse(tmp[2]), DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
        }
        /// <summary>
        /// Parses the Persian parts with the current culture. Under a Gregorian culture, the
        /// returned DateTime's Year, Month and Day hold the Persian values, which ConvertToMiladi
        /// reads back.
        /// </summary>
        public static DateTime ConvertToShamsi(this DateTime date)
        {
            PersianCalendar pc = new PersianCalendar();
            int year = pc.GetYear(date);
            int month = pc.GetMonth(date);
            int day = pc.GetDayOfMonth(date);
            return DateTime.Parse(year.ToString() + "/" + month.ToString("00") + "/" + day.ToString("00") + " " + date.Hour.ToString("00") + ":" + date.Minute.ToString("00") + ":" + date.Second.ToString("00"));

        }
        public static string ConvertToShamsiText(this DateTime date)
        {
            PersianCalendar pc = new PersianCalendar();
            int year = pc.GetYear(date);
            int month = pc.GetMonth(date);
            int day = pc.GetDayOfMonth(date);
            return year.ToString()+"/"+month.ToString("00")+"/"+day.ToString("00") + " " + date.Hour.ToString("00") + ":" + date.Minute.ToString("00") + ":" + date.Second.ToString("00");

        }
        /// <summary>
        /// Empty or null input becomes Persian year 1, day 1, at midnight. Other input needs a
        /// single space between date and time and three parts in each, as in 1402/05/10 14:30:00.
        /// </summary>
        public static DateTime ConvertToMiladiWithTimeText(string persianDateAndTime)
        {
            if (persianDateAndTime == "" || persianDateAndTime == null)
            {
                persianDateAndTime = "0001/01/01 00:00:00";
            }
            string[] dateTime = persianDateAndTime.Split(' ');
            string date = dateTime[0];
            string time = dateTime[1];

            string[] tmp = date.Split('/');
            string[] tmp2 = time.Split(':');
            PersianCalendar pc = new PersianCalendar();
            return pc.ToDateTime(int.Parse(tmp[0]), int.Parse(tmp[1]), int.Parse(tmp[2]), int.Parse(tmp2[0]), int.Parse(tmp2[1]), int.Parse(tmp2[2]), DateTime.Now.Millisecond);

        }
        /// <summary>
        /// XORs number with a random key from 1 to 99 and appends the key as two digits. For
        /// example, 500 with key 7 gives 499 followed by 07, i.e. "49907". The same number gives
        /// different strings on different calls.
        /// </summary>
        public static string EncryptNumber(int number)
        {
            Random random = new Random();
            int key = random.Next(1, 100);
            return Convert.ToString(number ^ key) + key.ToString("00");
        }
        /// <summary>
        /// Takes the last two characters as the key and XORs it back, so "49907" returns 500. The
        /// string needs at least three characters.
        /// </summary>
        public static int DecryptNumber(string encryptedString)
        {
            int encrypted =Convert.ToInt32(encryptedString.Substring(0, encryptedString.Length-2));
            int key =Convert.ToInt32(encryptedString.Substring(encryptedString.Length - 2));

            return encrypted ^ key;
        }
        /// <summary>
        /// Looks up the property on the static type T rather than the runtime type. It falls back
        /// to the property name when the property or its DisplayName attribute is missing.
        /// </summary>
        public static string GetDisplayName<T>(this T model, string propertyName)
        {
            var property = typeof(T).GetProperty(propertyName);
            if (property == null) return propertyName;

            var attribute = property.GetCustomAttribute<DisplayNameAttribute>();
            if (attribute == null) return propertyName;

            return attribute.DisplayName;
        }
        /// <summary>
        /// Null counts as an empty string and so is not numeric; parsing follows the current
        /// culture.
        /// </summary>
        public static bool IsNumeric(object value)
        {
            if (value == null) value = "";
            decimal tempDec;
            return decimal.TryParse(value.ToString(), out tempDec);
        }
        /// <summary>
        /// PersianCalendar.ToDateTime throws for an impossible month or day, such as 1402/13/01.
        /// That exception, and any other caused by a wrong layout, yields false.
        /// </summary>
        public static bool IsDatePersia(object value)
        {
            try
            {
                if (value == null) value = "";
                DateTime tmp;
                DateTime d= ConvertToMiladiText(value.ToString());
                return DateTime.TryParse(d.ToString(), out tmp);
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Pads a Persian year/month/day and appends the current time of day. For example, 1402/5/3
        /// at 14:07:09 gives "1402/05/03 14:07:09".
        /// </summary>
        public static string DateFormated(string value)
        {
            string[] tmp2 = value.Split('/');
            return int.Parse(tmp2[0]).ToString("0000") + "/" + int.Parse(tmp2[1]).ToString("00") + "/" + int.Parse(tmp2[2]).ToString("00") + " " + DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
        }
        /// <summary>
        /// Normalizes the padding of a date and time already present in the string. Empty or null
        /// becomes the year-1 midnight placeholder.
        /// </summary>
        public static string DateWithTimeFormated(string dateAndTime)
        {
            if (dateAndTime == "" || dateAndTime == null)
            {
                dateAndTime = "0001/01/01 00:00:00";
            }
            string[] tmp = dateAndTime.Split(' ');
            string[] tmp2 = tmp[0].Split('/');
            string[] tmp3 = tmp[1].Split(':');
            return int.Parse(tmp2[0]).ToString("0000") + "/" + int.Parse(tmp2[1]).ToString("00") + "/" + int.Parse(tmp2[2]).ToString("00") + " " + int.Parse(tmp3[0]).ToString("00") + ":" + int.Parse(tmp3[1]).ToString("00") + ":" + int.Parse(tmp3[2]).ToString("00");
        }
        public static bool CheckVersionForUpdate(string version)
        {
            Version thisAppVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string[] tmp1 = version.Split('.');
            int[] current = { thisAppVer.Major, thisAppVer.Minor, thisAppVer.Build, thisAppVer.Revision };
            for (int i = 0; i < 4; i++)
            {
                int part = Convert.ToInt32(tmp1[i]);
                if (part > current[i]) return true;
                if (part < current[i]) return false;
            }

            return false;
        }
        public static string GetVersionApp()
        {
            Version thisAppVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}.{2}.{3}", thisAppVer.Major, thisAppVer.Minor, thisAppVer.Build, thisAppVer.Revision);
        }
        public static string GetSerialApp()
        {
            // Reads the serial straight from the license file; the signature is not checked on
            // this path.
            LicenseApplication license = LicenseApplication.LoadLicenseFromFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license_Brivoro.lic"));
            return license.SerialNumber; ;
        }
        public static string RandomString(int length)
        {
            // Each character is picked independently from the 26 uppercase letters and 10 digits.
            Random random = new Random();
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }
        public static string RemoveHtmlTags(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;

            // حذف تگ‌های HTML
            string noTags = Regex.Replace(html, "<.*?>", string.Empty);

            // حذف فضاهای اضافی
            string noExtraSpaces = Regex.Replace(noTags, @"\s+", " ");

            // Tags are removed before whitespace runs collapse to single spaces, and the result is
            // trimmed. For example, "<p>a</p>\n<b>b</b>" becomes "a b".
            return noExtraSpaces.Trim();
        }
    }
   
}
