using System;
using System.IO;
using System.Windows;
using LicenseServer;

namespace ObtaRex.MainPages
{
    /// <summary>
    /// Asks for the mobile number and serial number, sends them with this device's ID to the
    /// licence server, and writes the licence it grants through LicenseApplication.CreateLifeLicense.
    /// DialogResult is true only when a valid licence file exists afterwards.
    /// </summary>
    public partial class winActivation : Window
    {
        /// <summary>
        /// False when the program cannot go on without a licence (at start and when adding a
        /// company); cancelling then leaves the program unlicensed.
        /// </summary>
        public bool InApp { get; set; }

        public winActivation()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            btnCancel.Content = InApp ? "انصراف" : "خروج";
            txtMobile.Focus();
        }

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            if (txtMobile.Text.Trim() == "" || txtSerial.Text.Trim() == "")
            {
                new winMessageDialog(false, "اطلاعات", "لطفا شماره موبایل و شماره سریال را وارد نمایید", "info").ShowDialog();
                return;
            }
            LicenseGrant grant = LicenseServerClient.RequestActivation(txtMobile.Text.Trim(), txtSerial.Text.Trim(), LicenseApplication.GetUniqueDeviceID());
            if (grant == null)
            {
                new winMessageDialog(false, "خطای فعالسازی", "درخواست فعالسازی پذیرفته نشد", "error").ShowDialog();
                return;
            }
            try
            {
                LicenseApplication.CreateLifeLicense(txtMobile.Text.Trim(), txtSerial.Text.Trim(), grant.CountCompany, grant.StartDate, grant.EndDate);
                LicenseApplication license = LicenseApplication.LoadLicenseFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license_Brivoro.lic"));
                if (license != null && license.IsValid())
                {
                    DialogResult = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                new winMessageDialog(false, "خطای فعالسازی", "خطای فعالسازی" + Environment.NewLine + ex.Message, "error").ShowDialog();
                return;
            }
            new winMessageDialog(false, "خطای فعالسازی", "خطای فعالسازی ! فایل فعالسازی معتبر نمی باشد", "error").ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
