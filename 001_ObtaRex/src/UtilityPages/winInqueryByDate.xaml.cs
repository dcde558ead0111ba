/*
 * Asks for one Persian-calendar date, queries the tax service for results in that single-day
 * range, and applies each result's status to invoices by reference number. The form opens filled
 * in with today's Persian date. btnOk_Click builds a compact range key and a slash-separated date,
 * validates the date, calls the service, and updates statuses only when GetByDateIjad finds an
 * invoice for that date. The invoice page is then reloaded and the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObtaRex.Models;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Content;

namespace ObtaRex.UtilityPages
{
    /// <summary>
    /// Interaction logic for winInqueryByDate.xaml
    /// </summary>
    public partial class winInqueryByDate : Window
    {
        public winInqueryByDate()
        {            
            InitializeComponent();
            int _year = 0, _month = 0, _day = 0;
            DateTime _dateTimeNow = DateTime.Now;
            // DateTime.Now is converted through PersianCalendar, so year, month and day are
            // Persian-calendar values rather than Gregorian ones.
            System.Globalization.PersianCalendar persianCalendar = new System.Globalization.PersianCalendar();
            _year = persianCalendar.GetYear(_dateTimeNow);
            _month = persianCalendar.GetMonth(_dateTimeNow);
            _day = persianCalendar.GetDayOfMonth(_dateTimeNow);
            txtDay.Text = _day.ToString();
            // The month entry is selected by its value as text, for example "7" for the seventh
            // month.
            cbxMonth.SelectedValue = _month.ToString();
            txtYear.Text = _year.ToString();
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing month or non-numeric text throws here and is shown by the catch below.
                int _month = int.Parse(((ComboBoxItem)cbxMonth.SelectedItem).Tag.ToString());
                // Each part is zero-padded: year Y, month 7 and day 5 give Y as four digits
                // followed by "0705". The same key is passed as both start and end of the range,
                // covering a single day.
                string _rangeStart = int.Parse(txtYear.Text).ToString("0000") + _month.ToString("00") + int.Parse(txtDay.Text).ToString("00");
                // The same parts joined with slashes, which is the form checked by
                // Utilities.IsDatePersia and used for the GetByDateIjad lookup.
                string _dateIjad = int.Parse(txtYear.Text).ToString("0000") + "/" + _month.ToString("00") + "/" + int.Parse(txtDay.Text).ToString("00");

                
                System.Collections.Generic.List<InquiryResultModel> _inquiryResultModels = null;
                if (!Utilities.IsDatePersia(_dateIjad))
                {
                    winMessageDialog mDialog = new winMessageDialog(false, "خطا", "تاریخ وارد شده نامعتبر است لطفا دوباره سعی کنید", "error");
                    mDialog.ShowDialog();
                    return;
                }
                // A service failure gets its own message and leaves the window open so the user
                // can retry.
                try
                {
                    _inquiryResultModels = TaxApiService.Instance.TaxApis.InquiryByTimeRange(_rangeStart, _rangeStart);
                }
                catch (Exception ex)
                {
                    winMessageDialog mDialog = new winMessageDialog(false, "خطا", "عدم پاسخ سامانه" + Environment.NewLine + ex.Message, "error");
                    mDialog.ShowDialog();
                    return;
                }


                using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    // Statuses are written only when at least one invoice matches the date;
                    // otherwise the window closes with nothing changed.
                    if (unitOfWork.InvoiceRepository.GetByDateIjad(_dateIjad) != null)
                    {
                        foreach (InquiryResultModel item in _inquiryResultModels)
                        {
                            // FAILED and NOT_FOUND map to 1, PENDING and IN_PROGRESS to 0, and
                            // SUCCESS to 2; any other status leaves the invoice unchanged.
                            switch (item.Status)
                            {
                                case "FAILED":
                                    unitOfWork.InvoiceRepository.UpdateStatusByReference(item.ReferenceNumber, 1);
                                    break;
                                case "PENDING":
                                    unitOfWork.InvoiceRepository.UpdateStatusByReference(item.ReferenceNumber, 0);
                                    break;
                                case "IN_PROGRESS":
                                    unitOfWork.InvoiceRepository.UpdateStatusByReference(item.ReferenceNumber, 0);
                                    break;
                                case "NOT_FOUND":
                                    unitOfWork.InvoiceRepository.UpdateStatusByReference(item.ReferenceNumber, 1);
                                    break;
                                case "SUCCESS":
                                    unitOfWork.InvoiceRepository.UpdateStatusByReference(item.ReferenceNumber, 2);
                                    break;
                            }
                        }
                        // Navigating to null and then to a new invoice page rebuilds the list, so
                        // it shows the new statuses.
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        mainWindow.frmMain.NavigationService.Navigate(null);
                        mainWindow.frmMain.NavigationService.Navigate(new MainPages.usercontrolInvoice());
                    }
                }
                Close();
            }
            catch (Exception)
            {
                // Parse failures, a missing month and errors from the database step all end here
                // with the same invalid-date message.
                winMessageDialog mDialog = new winMessageDialog(false, "خطا", "تاریخ و زمان وارد شده نامعتبر است لطفا دوباره سعی کنید", "error");
                mDialog.ShowDialog();
            }
        }

        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}
