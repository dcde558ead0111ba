using System;
using System.Windows;
using System.Windows.Media;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Request;

namespace ObtaRex.Models
{
    /// <summary>
    /// The state the whole program shares while it runs: the open company's database, the licence
    /// kind and the tax service connection.
    /// </summary>
    public static class AppSetting
    {
        /// <summary>
        /// The name of the open company's database file under Databases, without its extension.
        /// </summary>
        public static string DbName { get; set; }
        /// <summary>
        /// True when the licence is the demo one.
        /// </summary>
        public static bool Demo { get; set; }
        /// <summary>
        /// True when StoreState limits the number of invoices.
        /// </summary>
        public static bool IsCounter { get; set; }
        /// <summary>
        /// The number of invoices allowed; 0 means no limit of its own.
        /// </summary>
        public static int Invoice_Count_Plugin { get; set; }
        /// <summary>
        /// The Theme setting, "light" by default.
        /// </summary>
        public static string AppTheme { get; set; }
        /// <summary>
        /// True once a token from the tax service is held.
        /// </summary>
        public static bool ConnectToTax { get; set; }
        /// <summary>
        /// The token the tax service gave for the current company.
        /// </summary>
        public static string TokenTax { get; set; }

        /// <summary>
        /// Applies a theme to the application brushes the main window takes its colours from:
        /// "dark" gives light text on a dark ground, any other value (the seeded "light") the
        /// reverse.
        /// </summary>
        public static void ChangeTheme(string theme)
        {
            bool dark = theme == "dark";
            Application.Current.Resources["WindowBackgroundBrush"] = new SolidColorBrush(dark ? Color.FromRgb(0x30, 0x30, 0x30) : Colors.White);
            Application.Current.Resources["WindowForegroundBrush"] = new SolidColorBrush(dark ? Colors.White : Colors.Black);
        }

        /// <summary>
        /// Asks the tax service for a token for the current company: the Maindb company whose
        /// DbName is DbName, with its memory ID (IdTax) and private key, at the address, API version
        /// and client type of the tax_* settings. Sets TokenTax and ConnectToTax and returns whether
        /// a token came back; any failure leaves the program without one.
        /// </summary>
        public static bool RequestTheToken()
        {
            try
            {
                var request = new TokenRequest();
                using (var unit = new UnitOfWork("Maindb"))
                {
                    CompanyModel company = unit.CompanyRepository.GetByDbName(DbName);
                    request.MemoryId = company.IdTax;
                    request.PrivateKey = company.PvKey;
                    request.BaseUrl = unit.ApplicationSettingRepository.GetByKey("tax_baseurl").Value;
                    request.ApiVersion = unit.ApplicationSettingRepository.GetByKey("tax_apiversion").Value;
                    request.ClientType = unit.ApplicationSettingRepository.GetByKey("tax_clienttype").Value;
                }
                TokenTax = TaxApiService.Instance.TaxApis.RequestToken(request).Token;
                ConnectToTax = TokenTax != null;
            }
            catch (Exception)
            {
                TokenTax = null;
                ConnectToTax = false;
            }
            return ConnectToTax;
        }
    }
}
