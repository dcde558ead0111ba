/*
 * Shows notifications in a window where three tab buttons each load a differently filtered list
 * into a data grid, and a detail view takes the grid's place for a single notification.
 * IdForDetail switches between the two: zero shows the grid and tabs, and any other value hides
 * them and loads that record through a fresh UnitOfWork. Selecting a row sets the id, and the back
 * button resets it to zero. On load the first tab is filled before the id is checked, so a caller
 * that sets IdForDetail first opens straight into the detail view.
 */
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObtaRex.UtilityPages
{
    public partial class winAlarmNotifications : Window
    {
        //لیست نوتیفیکیشن جدید
        //لیست نوتیفیکیشن منفضی
        //لیست خوانده نشده ها

        public int IdForDetail = 0;
        /// <summary>
        /// The highlighted tab and its style from before highlighting, kept so the next tab switch
        /// can put that style back.
        /// </summary>
        private Button previousTabButtonClicked;
        private Style previousTabButtonStyle;
        public winAlarmNotifications()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabNewAlarm);
            RefreshGrid(1);
            Show_Detail_Or_Grid();
        }

        private void Show_Detail_Or_Grid()
        {
            // Zero means no record is chosen, so the grid and tabs are shown and nothing is
            // loaded.
            if (IdForDetail == 0)
            {
                datagridNotifications.Visibility = Visibility.Visible;
                tabNewAlarm.Visibility = Visibility.Visible;
                tabExpiredAlarm.Visibility = Visibility.Visible;
                tabUnreadAlarm.Visibility = Visibility.Visible;
                btnBack.Visibility = Visibility.Hidden;
                stkpnlDetailNotification.Visibility = Visibility.Hidden;
            }
            else
            {
                datagridNotifications.Visibility = Visibility.Hidden;
                tabNewAlarm.Visibility = Visibility.Hidden;
                tabExpiredAlarm.Visibility = Visibility.Hidden;
                tabUnreadAlarm.Visibility = Visibility.Hidden;
                btnBack.Visibility = Visibility.Visible;
                stkpnlDetailNotification.Visibility = Visibility.Visible;

                using (var unit = new UnitOfWork("Maindb"))
                {
                    // The loaded record has Read set to 1 and is saved before it is shown, so
                    // opening the detail is what marks a notification as read.
                    var detailList = unit.notificationRepository.GetById(IdForDetail);
                    detailList.Read = 1;
                    unit.notificationRepository.Update(detailList);
                    unit.notificationRepository.Save();
                    this.txtTitle.Text = detailList.Title;

                    // Wraps the stored description in a right-to-left Persian page with a UTF-8
                    // meta tag, so the browser control renders its markup with the page font.
                    string html = "<!DOCTYPE html>" +
                                  "<html lang=\"fa\" dir=\"rtl\">" +
                                  "<head>" +
                                  "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" +
                                  "</head>" +
                                  "<body style=\"font-family: 'B Yekan+'; font-size: 18px;\">" +
                                  detailList.Description +
                                  "</body>" +
                                  "</html>";
                    this.webDescription.NavigateToString(html);
                    // Only the first 10 characters of the converted creation time are kept.
                    this.txtCreatedAt.Text = Utilities.ConvertToShamsiText(detailList.Created_at).Substring(0, 10);
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Restores the earlier tab's saved style, saves this tab's current style, then applies the
        /// tabButtonClick resource. Clicking the same tab twice still works, because its original
        /// style is restored before it is saved again.
        /// </summary>
        private void ChangeBackgroundTabButton(object sender)
        {
            var btn = sender as Button;
            if (previousTabButtonClicked != null)
                previousTabButtonClicked.Style = previousTabButtonStyle;

            previousTabButtonClicked = btn;
            previousTabButtonStyle = btn.Style;

            btn.Style = (Style)Application.Current.Resources["tabButtonClick"];
        }
        private void tabNewAlarm_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabNewAlarm);
            RefreshGrid(1);
        }

        private void tabExpiredAlarm_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabExpiredAlarm);
            RefreshGrid(2);
        }

        private void tabUnreadAlarm_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabUnreadAlarm);
            RefreshGrid(3);
        }

        /// <summary>
        /// Filter 1 loads new, 2 expired and 3 unread notifications, and any other value falls back
        /// to new. Each call opens its own UnitOfWork and replaces the grid's items.
        /// </summary>
        private void RefreshGrid(int filter)
        {
            try
            {
                using (var unit = new UnitOfWork("Maindb"))
                {
                    List<NotificationViewModel.ForList> List = new List<NotificationViewModel.ForList>();

                    switch (filter)
                    {
                        case 1:
                            List = unit.notificationRepository.GetNewNotifications().ToList();
                            break;
                        case 2:
                            List = unit.notificationRepository.GetExpiredNotifications().ToList();
                            break;
                        case 3:
                            List = unit.notificationRepository.GetAllUnRead().ToList();
                            break;
                        default:
                            List = unit.notificationRepository.GetNewNotifications().ToList();
                            break;
                    }

                    foreach (var item in List)
                    {
                        // The check is strictly under 40, so a 40-character title still becomes
                        // its first 40 characters plus "...", 43 in all, and a 55-character title
                        // becomes 43 as well.
                        item.Title = item.Title.Length < 40 ? item.Title : item.Title.Substring(0, 40) + "...";
                        // Tags are stripped before cutting at 70, so markup does not use up the
                        // preview length.
                        var plainDescription = Utilities.RemoveHtmlTags(item.Description);
                        item.Description = plainDescription.Length < 70 ? plainDescription : plainDescription.Substring(0, 70) + "...";
                        // The date strings are parsed and replaced with Shamsi text. A string that
                        // fails to parse is caught below, and the grid then keeps its previous
                        // items.
                        item.Created_at = Utilities.ConvertToShamsiText(DateTime.Parse(item.Created_at));
                        item.Expire_at = Utilities.ConvertToShamsiText(DateTime.Parse(item.Expire_at));
                    }

                    this.datagridNotifications.ItemsSource = List;
                }
            }
            catch (Exception ex)
            {
                // Shows the exception message in a modal error dialog owned by the main window.
                winMessageDialog winMessageDialog = new winMessageDialog(false, "خطا", "خطای نمایش اطلاعات" + Environment.NewLine + ex.Message + "لطفا مجددا تلاش نمایید", "error");
                winMessageDialog.ShowInTaskbar = false;
                winMessageDialog.Owner = Application.Current.MainWindow;
                winMessageDialog.ShowDialog();
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            IdForDetail = 0;
            Show_Detail_Or_Grid();
        }

        /// <summary>
        /// Any selected row opens its detail by id.
        /// </summary>
        private void datagridNotifications_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var select = ((DataGrid)sender).SelectedItem as NotificationViewModel.ForList;
            if (select != null)
            {
                IdForDetail = select.ID;
                Show_Detail_Or_Grid();
            }
            // Clearing the selection raises this handler again with a null item, which the check
            // skips, and lets the same row be chosen again later.
            this.datagridNotifications.SelectedItem = null;
        }
    }
}
