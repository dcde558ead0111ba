/*
 * Downloads a file from UrlDownload into the application's base directory with a WebClient and
 * shows progress, then acts on it according to Kind. With "update" the file is saved as
 * UpdateFile.zip, Updater.exe is started and the application shuts down. With "remote" it is saved
 * as RemoteDesk.zip, every entry is extracted over existing files, the zip is deleted and the
 * window closes. Title is copied to the header only on load, so the fields must be set before the
 * window is shown.
 */
using Ionic.Zip;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObtaRex.UtilityPages
{
    /// <summary>
    /// Interaction logic for winUpdateApp.xaml
    /// </summary>
    public partial class winUpdateApp : Window
    {
        public string UrlDownload = "";
        public string Title = "";
        /// <summary>
        /// Chooses both the saved file name and the action after download; only "update" and
        /// "remote" are handled.
        /// </summary>
        public string Kind = "";



        public winUpdateApp()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtTitle.Text = Title;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

            prgbarDownload.Value = e.ProgressPercentage;
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            prgbarDownload.Value = 100;
        }

        /// <summary>
        /// The button stays disabled during the download; on failure it is re-enabled, the error is
        /// shown and nothing else runs.
        /// </summary>
        private async void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            btnUpdate.IsEnabled = false;
            using (var client = new WebClient())
            {
                prgbarDownload.Value = 0;
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                // Runs after the handler above, so its percent is what the bar shows: 512 of 2048
                // bytes gives 25, and the label reads "% 25".
                client.DownloadProgressChanged += (o, q) =>
                {
                    double x = ((double)q.BytesReceived / (double)q.TotalBytesToReceive) * 100;
                    prgbarDownload.Value = x;
                    lblPercent.Text = "% " + x.ToString("#");
                };
                string appPath = AppDomain.CurrentDomain.BaseDirectory;
                string filePath = "";
                switch (Kind)
                {
                    case "update":
                        filePath = Path.Combine(appPath, "UpdateFile.zip");
                        break;
                    case "remote":
                        filePath = Path.Combine(appPath, "RemoteDesk.zip");
                        break;
                }
                try
                {
                    await client.DownloadFileTaskAsync(UrlDownload, filePath);
                }
                catch (Exception ex)
                {
                    btnUpdate.IsEnabled = true;
                    winMessageDialog winmsg = new winMessageDialog(false, "خطا", ex.Message, "error");
                    winmsg.ShowDialog();
                    return;
                }
                btnUpdate.IsEnabled = true;
                switch (Kind)
                {
                    case "update":
                        // Updater.exe is started before Shutdown, so it is already running when
                        // this process exits.
                        Process.Start(Path.Combine(appPath, "Updater.exe"));
                        System.Windows.Application.Current.Shutdown();
                        break;
                    case "remote":

                        if (File.Exists(filePath))
                        {
                            // OverwriteSilently replaces files of the same name in the application
                            // directory without asking.
                            using (ZipFile zip = ZipFile.Read(filePath))
                            {
                                foreach (ZipEntry e1 in zip)
                                {
                                    e1.Extract(appPath, ExtractExistingFileAction.OverwriteSilently);
                                }
                            }
                        }
                        if (File.Exists(filePath)) File.Delete(filePath);
                        this.Close();
                        break;
                }

            }
        }
    }
}
