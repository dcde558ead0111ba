/*
 * Launches one of two remote-desktop tools kept in folders under the application directory. Each
 * button first removes a RemoteDesk/FreeDesk folder if one exists. It then starts the tool's
 * executable when the tool's folder is present, or else shows an info dialog and, if the user
 * confirms, opens winUpdateApp to download the package. The two handlers differ only in folder and
 * executable name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObtaRex.UtilityPages
{
    /// <summary>
    /// Interaction logic for winSelectRemote.xaml
    /// </summary>
    public partial class winSelectRemote : Window
    {
        public winSelectRemote()
        {
            InitializeComponent();
        }

        private async void btnRemoteBrivoro_Click(object sender, RoutedEventArgs e)
        {
            string _path = AppDomain.CurrentDomain.BaseDirectory;
            // Paths are built from the application base directory, so they follow wherever the
            // program is installed.
            string _pathRemoteBrivoro = System.IO.Path.Combine(_path, "Remote/RemoteBrivoro");
            string _pathFreedesk = System.IO.Path.Combine(_path, "RemoteDesk/FreeDesk");

            if (System.IO.Directory.Exists(_pathFreedesk))
            {
                // Deleted recursively so any contents of the folder are removed as well.
                System.IO.Directory.Delete(_pathFreedesk, true);
            }

            if (!System.IO.Directory.Exists(_pathRemoteBrivoro))
            {
                winMessageDialog mDialog = new winMessageDialog(false, "عدم وجود ریموت دسکتاپ", "نرم افزار ریموت دسکتاپ در دسترس نمی باشد!" + Environment.NewLine + "لطفا ابتدا نرم افزار ریموت دسکتاپ را دانلود نمایید ", "info");
                mDialog.ShowInTaskbar = false;
                mDialog.Owner = Application.Current.MainWindow;
                mDialog.ShowDialog();
                // The download window opens only when the dialog returns true, meaning the user
                // accepted; any other result just returns.
                if (mDialog.DialogResult == true)
                {
                    winUpdateApp winUpdateApp = new winUpdateApp();
                    winUpdateApp.ShowInTaskbar = false;
                    winUpdateApp.Owner = Application.Current.MainWindow;
                    winUpdateApp.UrlDownload = "https://downloads.example/app/RemoteDesk.zip";
                    winUpdateApp.Title = "دانلود نرم افزار ریموت هشت";
                    // Kind tells winUpdateApp that the package being fetched is the remote-desktop
                    // one.
                    winUpdateApp.Kind = "remote";
                    winUpdateApp.ShowDialog();
                }
            }
            else
            {
                // Only the folder's existence is checked, so Process.Start throws if the
                // executable itself is missing from the folder.
                System.Diagnostics.Process.Start(System.IO.Path.Combine(_pathRemoteBrivoro, "Remote_Brivoro.exe"));
            }
        }

        /// <summary>
        /// Same flow as btnRemoteBrivoro_Click, with its own folder and executable.
        /// </summary>
        private void btnAnyDesk_Click(object sender, RoutedEventArgs e)
        {
            string _path = AppDomain.CurrentDomain.BaseDirectory;
            string _pathAnyDesk = System.IO.Path.Combine(_path, "Remote/AnyDesk");
            string _pathFreedesk = System.IO.Path.Combine(_path, "RemoteDesk/FreeDesk");

            if (System.IO.Directory.Exists(_pathFreedesk))
            {
                // The FreeDesk folder is removed before every launch attempt, whichever tool is
                // chosen.
                System.IO.Directory.Delete(_pathFreedesk, true);
            }

            if (!System.IO.Directory.Exists(_pathAnyDesk))
            {
                winMessageDialog mDialog = new winMessageDialog(false, "عدم وجود ریموت دسکتاپ", "نرم افزار ریموت دسکتاپ در دسترس نمی باشد!" + Environment.NewLine + "لطفا ابتدا نرم افزار ریموت دسکتاپ را دانلود نمایید ", "info");
                mDialog.ShowInTaskbar = false;
                mDialog.Owner = Application.Current.MainWindow;
                mDialog.ShowDialog();
                if (mDialog.DialogResult == true)
                {
                    winUpdateApp winUpdateApp = new winUpdateApp();
                    winUpdateApp.ShowInTaskbar = false;
                    winUpdateApp.Owner = Application.Current.MainWindow;
                    winUpdateApp.UrlDownload = "https://downloads.example/app/RemoteDesk.zip";
                    winUpdateApp.Title = "دانلود نرم افزار ریموت هشت";
                    winUpdateApp.Kind = "remote";
                    winUpdateApp.ShowDialog();
                }
            }
            else
            {
                System.Diagnostics.Process.Start(System.IO.Path.Combine(_pathAnyDesk, "AnyDesk.exe"));
            }
        }

        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                // Moves the window while the left button is held down on the border element.
                this.DragMove();
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
