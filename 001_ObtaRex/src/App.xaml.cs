/*
 * Runs the startup sequence: it makes sure a Databases folder exists next to the executable, runs
 * FirstInitDatabase, checks the license, and then loads the counter flag and theme from the Maindb
 * settings. After that it shows the login dialog and opens MainWindow only if the login succeeds.
 * The shutdown mode stays explicit until MainWindow exists, so closing the earlier modal windows
 * does not end the process.
 */
using System;
using System.IO;
using System.Windows;
using ObtaRex.Models;

namespace ObtaRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            string baseDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databases");
            if (!Directory.Exists(baseDirectory)) Directory.CreateDirectory(baseDirectory);
            new FirstInitDatabase();
            // Under WPF's default OnLastWindowClose, closing the activation, message or login
            // dialog would shut the application down before MainWindow opens.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
           
            if(ActivateApplication()==false)
            {
                Application.Current.Shutdown();
                return;
            }
            using (var unit = new UnitOfWork("Maindb"))
            {
                // Counter mode depends on the eleventh character of StoreState (index 10).
                // Substring throws if the stored value is shorter than 11 characters.
                if (unit.ApplicationSettingRepository.GetByKey("StoreState").Value.Substring(10, 1) == "1")
                    AppSetting.IsCounter = true;
                else
                    AppSetting.IsCounter = false;
                AppSetting.AppTheme = unit.ApplicationSettingRepository.GetByKey("Theme").Value;
                AppSetting.ChangeTheme(AppSetting.AppTheme);
               
            }
            // These session values are reset before login so every run starts on the Default
            // database with no tax connection or token.
            AppSetting.DbName = "Default";
            AppSetting.ConnectToTax=false;
            AppSetting.TokenTax=null;
            
            windowLogin loginWindow = new windowLogin();
            if (loginWindow.ShowDialog() == true)
            {

                MainWindow main = new MainWindow();
                // From here on, closing MainWindow ends the application.
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                Application.Current.MainWindow = main;
                main.Show();
            }
            else
            {
                // A cancelled or failed login ends the process with exit code -1.
                Application.Current.Shutdown(-1);
            }
        }

        /// <summary>
        /// Returns true when the license file is valid and matches this device, or when the
        /// activation window closes with DialogResult true. A demo serial still has to pass the
        /// device check.
        /// </summary>
        private bool ActivateApplication()
        {
            
            AppSetting.Demo = false;
            LicenseApplication license = LicenseApplication.LoadLicenseFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"license_Brivoro.lic"));
            if (license != null)
            {
                if (license.IsValid())
                {
                    if(license.SerialNumber=="Demo")
                    {
                        AppSetting.Demo=true;
                    }

                    // A valid license bound to another device is rejected outright, and no
                    // activation window is offered.
                    if (license.UniqueID != LicenseApplication.GetUniqueDeviceID())
                    {
                        new winMessageDialog(false, "خطای فعالسازی", "خطای فعالسازی ! فایل فعالسازی معتبر نمی باشد", "error").ShowDialog();
                        return false;
                    }
                    return true;
                }
                else
                {
                    new winMessageDialog(false, "خطای فعالسازی", "خطای فعالسازی ! لطفا با واحد پشتیبانی تماس بگیرید", "error").ShowDialog();
                    // A license that loads but fails IsValid gets an error message and then the
                    // same activation path as a missing license.
                    var activation = new MainPages.winActivation { InApp = false };
                    activation.ShowDialog();
                    if (activation.DialogResult==true)
                        return true;
                    return false;
                }
            }
            else
            {
                var activation = new MainPages.winActivation { InApp = false };
                activation.ShowDialog();
                if (activation.DialogResult==true)
                    return true;
                return false;
            }
        }
    }
}
