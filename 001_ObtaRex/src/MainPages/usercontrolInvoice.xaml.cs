/*
 * Shows the stored invoices in a paged data grid, with status tabs, a debounced text filter and a
 * date filter. It also opens the invoice editor, asks the tax system for invoice status, prints
 * through Stimulsoft templates and exports to Excel. PageButton_Click is the single loader:
 * refresh, tabs, filters and previous/next all call it with a button whose Tag holds the page
 * number. The handlers share state through currentPage, pageCount, filterStatus, filteredData, the
 * static date fields and listInvoice. Each database call opens its own short-lived UnitOfWork.
 * UserControl_Loaded must run first, because it creates the filter timer that
 * txtFilter_TextChanged uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ObtaRex.AddPages;
using ObtaRex.Models;
using ObtaRex.UtilityPages;
using ObtaRex.ViewModels;
using Microsoft.Win32;
using OfficeOpenXml;
using Stimulsoft.Report;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.IO;
using System.Threading;
using TaxCollectData.Library.Business;

namespace ObtaRex.MainPages
{
    /// <summary>
    /// Interaction logic for usercontrolInvoice.xaml
    /// </summary>
    public partial class usercontrolInvoice : UserControl
    {

        /// <summary>
        /// The tab button now highlighted and the style it had before highlighting.
        /// ChangeBackgroundTabButton uses this pair to restore the old tab when another tab is
        /// chosen.
        /// </summary>
        Button previousTabButtonClicked;
        Style previousTabButtonStyle;
        /// <summary>
        /// Rows of the page now shown. PageButton_Click replaces it with a new collection on every
        /// load, so any reference taken earlier points at a stale page. Status inquiries and the
        /// tick boxes change these row objects in place.
        /// </summary>
        public ObservableCollection<InvoiceListViewModel> listInvoice = new ObservableCollection<InvoiceListViewModel>();

        /// <summary>
        /// Status sent to the repository queries. -1 is used for the all-invoices tab. The tab
        /// handlers set 2 (tabAcceptInvoice), 1 (tabRejectInvoice), 0 (tabNonStatusInvoice) and 3
        /// (tabNotSendInvoice).
        /// </summary>
        int filterStatus = -1;

        /// <summary>
        /// Rows per page. It turns a page number into a row offset, for example page 3 starts at
        /// index 200.
        /// </summary>
        int pageSize = 100; // Number of invoices per page
        /// <summary>
        /// 1-based page shown. Previous/next read it and CreatePagination uses it to pick the
        /// highlighted button.
        /// </summary>
        int currentPage = 1;
        /// <summary>
        /// Page count for the last query, at least 1 after any load. btnNext_Click uses it as the
        /// upper bound.
        /// </summary>
        int pageCount = 1;
        /// <summary>
        /// Unfiltered total from GetCount, read only in RefreshGrid. It gates every reload (nothing
        /// is loaded when it is 0), decides whether the page strip is rebuilt and is compared with
        /// the plugin invoice limit.
        /// </summary>
        private int CountAllInvoice;



        public usercontrolInvoice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the static date filters before the first load, because static values remain from
        /// an earlier instance of this control and would narrow the grid. The timer is created
        /// here, so no text filtering works before this handler runs.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            icoSearch.Visibility = Visibility.Hidden;
            FilterFromDate = "";
            FilterToDate = "";
            RefreshGrid();
            // Highlights the all-invoices tab, which matches the initial filterStatus of -1.
            ChangeBackgroundTabButton(tabAllInvoice);
            InitializeFilterTimer();

            // Runs after the grid is filled, so the warning window can appear over a populated
            // list.
            CheckInProgressStatus();

        }


        /// <summary>
        /// Asks for status-0 invoices with a 5-row window and uses only the total (Item2). Any
        /// invoice of unknown status opens a modeless warning owned by the main window, and loading
        /// goes on.
        /// </summary>
        void CheckInProgressStatus()
        {
            using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                if (unitOfWork.InvoiceRepository.GetAllForList(0, 5, 0).Item2 > 0)
                {
                    winNotification win = new winNotification("هشدار مهم !!!!   " +
                        "لطفا صورتحسابهای با وضعیت نامشخص " +
                        "را با استفاده از دکمه بررسی وضعیت از سامانه استعلام بگیرید" +
                        "", "warning") { Owner = Application.Current.MainWindow, ShowInTaskbar = false };
                    win.Show();
                }
            }
        }

        /// <summary>
        /// Reloads from page 1 using the current status tab and filters, after refreshing the
        /// unfiltered total and the count label.
        /// </summary>
        void RefreshGrid()
        {
            // Detaches the grid first, so with zero invoices the grid ends up empty, since nothing
            // later assigns a source.
            datagridInvoice.ItemsSource = null;
            using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                CountAllInvoice = unitOfWork.InvoiceRepository.GetCount();
                lblCount.Text = CountAllInvoice.ToString();
            }


            // The strip is built from pageCount as it stands before it is recomputed below. On
            // first load pageCount is 1, so the strip holds one button for page 1. That button is
            // all the click below needs, and PageButton_Click rebuilds the strip once the real
            // count is known.
            CreatePagination();
            currentPage = 1;
            // Ceiling division, for example 250 invoices at 100 per page gives ceil(2.5) = 3
            // pages.
            pageCount = (int)Math.Ceiling((double)CountAllInvoice / pageSize);
            if (CountAllInvoice > 0)
            {
                // Uses the first strip child as the sender. In both strip layouts that child is
                // the page-1 Button, so the cast and the int Tag in PageButton_Click hold.
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Rebuilds the strip from pageCount and currentPage. Up to 16 pages, every page gets a
        /// button. Above that the strip shows pages 1–5, a middle run of five, and the last six
        /// pages (pageCount-5 to pageCount), with "..." text blocks between runs. The text blocks
        /// are not clickable. The button for currentPage gets the pagingButtonSelect style and
        /// every other button gets pagingButton.
        /// </summary>
        private void CreatePagination()
        {
            stkPagingButtons.Children.Clear();

            if (pageCount <= 16)
            {
                for (int i = 1; i <= pageCount; i++)
                {
                    Button button = new Button();
                    button.Content = i.ToString();
                    button.Tag = i;
                    if (i == currentPage)
                        button.Style = (System.Windows.Style)Application.Current.Resources["pagingButtonSelect"];
                    else
                        button.Style = (System.Windows.Style)Application.Current.Resources["pagingButton"];
                    button.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(button);
                }
            }
            else
            {
                // Ellipses start visible and are hidden when the middle run comes close enough to
                // the first or last block to meet it.
                bool ShowFirstEllipsis = true;
                bool ShowSecondEllipsis = true;
                int middlePage = pageCount / 2;
                int first = 1;
                int lastFirst = 5;
                int firstOfMiddle = middlePage - 2;
                int lastOfMiddle = middlePage + 2;
                int firstOfEnd = pageCount - 5;
                int last = pageCount;
                // Trace with pageCount 30 (firstOfEnd 25): the second ellipsis disappears once
                // currentPage exceeds 21.
                if (currentPage > firstOfEnd - 4) { ShowSecondEllipsis = false; }
                // The first ellipsis disappears for currentPage below 9, where the middle run
                // starts right after page 5.
                if (currentPage < lastFirst + 4) { ShowFirstEllipsis = false; }
                // Near the start, the middle run is pinned to pages 6–10, for example currentPage
                // 3 gives 1–5, 6–10, ..., 25–30.
                if (currentPage <= lastFirst + 3)
                {
                    firstOfMiddle = lastFirst + 1;
                    lastOfMiddle = lastFirst + 5;
                }
                // Near the end, the middle run is pinned to the five pages before the last block,
                // for example currentPage 28 of 30 gives 1–5 ... 20–24, 25–30.
                if (currentPage >= firstOfEnd - 3)
                {
                    firstOfMiddle = firstOfEnd - 5;
                    lastOfMiddle = firstOfEnd - 1;
                }
                // Otherwise the middle run is centred on currentPage, for example page 15 of 30
                // gives 1–5 ... 13–17 ... 25–30. One of these three cases always applies, so the
                // middle run never keeps its middlePage-based start.
                if (currentPage > lastFirst + 3 && currentPage < firstOfEnd - 3)
                {
                    firstOfMiddle = currentPage - 2;
                    lastOfMiddle = currentPage + 2;
                }

                // First block, pages 1 to 5. Each button's Tag holds its page number for
                // PageButton_Click.
                for (int i = first; i <= lastFirst; i++)
                {
                    Button button = new Button();
                    button.Content = i.ToString();
                    button.Tag = i;
                    if (i == currentPage)
                        button.Style = (System.Windows.Style)Application.Current.Resources["pagingButtonSelect"];
                    else
                        button.Style = (System.Windows.Style)Application.Current.Resources["pagingButton"];
                    button.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(button);
                }

                if (ShowFirstEllipsis)
                {
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = "...";
                    textBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7682"));
                    textBlock.VerticalAlignment = VerticalAlignment.Center;
                    textBlock.FontSize = 15;
                    textBlock.Margin = new Thickness(10, 5, 10, 5);
                    stkPagingButtons.Children.Add(textBlock);
                }

                // Middle run chosen above. Its buttons use the same Tag and style rules as the
                // other blocks.
                for (int i = firstOfMiddle; i <= lastOfMiddle; i++)
                {
                    Button button = new Button();
                    button.Content = i.ToString();
                    button.Tag = i;
                    if (i == currentPage)
                        button.Style = (System.Windows.Style)Application.Current.Resources["pagingButtonSelect"];
                    else
                        button.Style = (System.Windows.Style)Application.Current.Resources["pagingButton"];
                    button.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(button);
                }

                if (ShowSecondEllipsis)
                {
                    TextBlock textBlock2 = new TextBlock();
                    textBlock2.Text = "...";
                    textBlock2.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7682"));
                    textBlock2.VerticalAlignment = VerticalAlignment.Center;
                    textBlock2.FontSize = 15;
                    textBlock2.Margin = new Thickness(10, 5, 10, 5);
                    stkPagingButtons.Children.Add(textBlock2);
                }
                // Last block, six buttons from pageCount-5 through pageCount.
                for (int i = firstOfEnd; i <= last; i++)
                {
                    Button button = new Button();
                    button.Content = i.ToString();
                    button.Tag = i;
                    if (i == currentPage)
                        button.Style = (System.Windows.Style)Application.Current.Resources["pagingButtonSelect"];
                    else
                        button.Style = (System.Windows.Style)Application.Current.Resources["pagingButton"];
                    button.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(button);
                }

            }
        }




        /// <summary>
        /// Loads one page into the grid. The sender must be a Button whose Tag is a boxed int page
        /// number; the synthetic buttons from previous/next and the strip children meet this. The
        /// filter query is used when filteredData is set, otherwise the status-only query. Item2
        /// feeds the count label and pageCount, so both reflect the current filter, not
        /// CountAllInvoice.
        /// </summary>
        private void PageButton_Click(object sender, RoutedEventArgs e)
        {

            int page = (int)((Button)sender).Tag;
            currentPage = page;
            // Row offset, for example page 2 gives 100.
            int index = (page - 1) * pageSize;

            if (filteredData)
            {
                using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    // Filtered query, combining the text box, the status tab and the static date
                    // bounds. Empty strings stand for unused parts.
                    var result = unitOfWork.InvoiceRepository.GetByFilterForList(txtFilter.Text, index, pageSize, filterStatus, FilterFromDate, FilterToDate);
                    listInvoice = new ObservableCollection<InvoiceListViewModel>(result.Item1);
                    datagridInvoice.ItemsSource = listInvoice;
                    lblCount.Text = result.Item2.ToString();

                    pageCount = (int)Math.Ceiling((double)result.Item2 / pageSize);
                    // Keeps pageCount at least 1 when nothing matches, so btnNext_Click and the
                    // strip always have one page.
                    pageCount = pageCount == 0 ? 1 : pageCount;
                }
            }
            else
            {
                using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    var result = unitOfWork.InvoiceRepository.GetAllForList(index, pageSize, filterStatus);

                    listInvoice = new ObservableCollection<InvoiceListViewModel>(result.Item1);
                    datagridInvoice.ItemsSource = listInvoice;

                    lblCount.Text = result.Item2.ToString();

                    pageCount = (int)Math.Ceiling((double)result.Item2 / pageSize);
                    pageCount = pageCount == 0 ? 1 : pageCount;
                }
            }

            // The strip is redrawn only when the unfiltered total exceeds one page. With 100
            // invoices or fewer, the strip built by RefreshGrid stays as it is.
            if (CountAllInvoice > pageSize)
                CreatePagination();

            // Scrolls back to the top row of the new page, then forces a layout pass before the
            // visual-tree search below.
            if (datagridInvoice.Items.Count > 0)
                datagridInvoice.ScrollIntoView(datagridInvoice.Items.GetItemAt(0));
            datagridInvoice.UpdateLayout();
            // Clears the header's tick-all box after each page load so it does not appear checked
            // for rows it did not tick. The box is found by name inside the DG_ScrollViewer
            // template part, and only when the first column has a header template.
            if (datagridInvoice.Columns[0].HeaderTemplate != null)
            {
                var scroller = (FrameworkElement)datagridInvoice.Template.FindName("DG_ScrollViewer", datagridInvoice);
                var chbxTikAll = FindChild<CheckBox>(scroller, "chbxTikAll");
                if (chbxTikAll != null)
                {
                    chbxTikAll.IsChecked = false;
                }
            }

        }

        #region Filter
        /// <summary>
        /// Date bounds for the filter queries, Excel export and list print. An empty string means
        /// no bound. They are read after winFilterInvoicesList closes, and being static they are
        /// shared across instances, which is why Loaded resets them.
        /// </summary>
        public static string FilterFromDate = "";
        public static string FilterToDate = "";
        #endregion Filter

        /// <summary>
        /// Depth-first search of the visual tree, returning the first FrameworkElement that is a T
        /// and has the given name, or null when none matches. A child that is not a
        /// FrameworkElement is skipped together with its whole subtree.
        /// </summary>
        public T FindChild<T>(DependencyObject parent, string childName) where T : FrameworkElement
        {
            var childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if (child != null)
                {
                    if (child is T && child.Name == childName)
                    {
                        return (T)child;
                    }
                    var result = FindChild<T>(child, childName);
                    if (result != null) return result;
                }
            }
            return null;
        }


        /// <summary>
        /// Opens the editor for a new invoice after up to three limit checks. In demo mode the
        /// count label must be below 2 and a per-user registry counter must be below 2. When a
        /// plugin limit applies, the stored total must be below that limit. Any check that fails
        /// shows an error and returns before the editor opens.
        /// </summary>
        public void btnAddInvoice_Click(object sender, RoutedEventArgs e)
        {
            if (AppSetting.Demo)
            {
                // lblCount holds the count for the current tab and filter, not necessarily the
                // overall total.
                if (int.Parse(lblCount.Text) >= 2)
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "در نسخه آزمایش نرم افزار شما مجاز به ایجاد 2 صورت حساب می باشید" + Environment.NewLine + "لطفا نرم افزار را به صورت دائم فعال نمایید و از امکانات دائمی آن لذت ببرید", "error");
                    win.ShowDialog();
                    return;
                }
            }
            if (AppSetting.Demo)
            {
                try
                {
                    string registryPath = @"Software\WinAppRegCount";
                    string valueName = "Counter";
                    int defaultValue = 1;
                    // Registry.GetValue returns null when the key is absent and the default (1)
                    // when only the value is absent. The null case then creates the value with 1.
                    object value = Registry.GetValue(@"HKEY_CURRENT_USER\" + registryPath, valueName, defaultValue);

                    if (value != null)
                    {
                        // Convert the value to an integer
                        int counterValue = (int)value;
                        // A counter of 2 or more blocks creation. Any exception while reading or
                        // writing is caught and ignored, and the handler goes on to the next
                        // check.
                        if (counterValue >= 2)
                        {
                            winMessageDialog win1 = new winMessageDialog(false, "خطا", "در نسخه آزمایش نرم افزار شما مجاز به ایجاد 2 صورت حساب می باشید" + Environment.NewLine + "در این سیستم قبلا این 2 عدد ارسال شده است" + Environment.NewLine + "لطفا نرم افزار را به صورت دائم فعال نمایید و از امکانات دائمی آن لذت ببرید", "error");
                            win1.ShowDialog();
                            return;
                        }

                    }
                    else
                    {
                        // Value doesn't exist, create it and set it to the default value
                        try
                        {
                            Registry.SetValue(@"HKEY_CURRENT_USER\" + registryPath, valueName, defaultValue);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            // Applies when counting is enabled or a positive limit is set. Example: with a limit
            // of 50 and 50 stored invoices, creation is refused. With counting on and a limit of
            // 0, every attempt is refused because 0 >= 0.
            if (AppSetting.IsCounter || AppSetting.Invoice_Count_Plugin > 0)
            {
                if (CountAllInvoice >= AppSetting.Invoice_Count_Plugin)
                {
                    winMessageDialog win1 = new winMessageDialog(false, "خطا", "شما مجاز به ایجاد " + AppSetting.Invoice_Count_Plugin + " صورت حساب می باشید" + Environment.NewLine + "لطفا جهت ارسال صورتحساب، خرید نمایید", "error");
                    win1.ShowDialog();
                    return;
                }
            }
            // ID 0 opens the editor without a stored invoice, the same value OperationMoreRows
            // uses. OpenForm runs before the modal ShowDialog. The grid is not reloaded here after
            // the dialog closes.
            AddInvoice winInvoice = new AddInvoice { ShowInTaskbar = false, Owner = Application.Current.MainWindow, IDInvoice = 0 };
            winInvoice.OpenForm();
            winInvoice.ShowDialog();
        }

        /// <summary>
        /// Opens the selected invoice in the editor. Status 0 is refused with a request to update
        /// its status first. Status 2 opens with LockItem set, and every other status opens
        /// unlocked. With no selection nothing happens.
        /// </summary>
        private void btnShowInvoice_Click(object sender, RoutedEventArgs e)
        {
            var invoiceSelected = (InvoiceListViewModel)datagridInvoice.SelectedItem;
            if (invoiceSelected != null)
            {
                if (invoiceSelected.Status != 0)
                {
                    AddInvoice win = new AddInvoice();
                    win.ShowInTaskbar = false;
                    win.Owner = Application.Current.MainWindow;
                    win.IDInvoice = invoiceSelected.ID;
                    win.LockItem = false;
                    if (invoiceSelected.Status == 2)
                    {
                        win.LockItem = true;
                    }
                    win.OpenForm();
                    win.ShowDialog();
                }
                else
                {
                    winMessageDialog win = new winMessageDialog(false, "هشدار", "لطفا وضعیت صورت حساب را بروزرسانی نمایید تا از حالت نامشخص خارج شود", "warning");
                    win.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Checks one selected invoice against the tax system. Status 3 is refused at once. With a
        /// connection configured, the inquiry runs only if RequestTheToken returns true; otherwise
        /// nothing is shown here. Without a connection an error dialog explains that the tax system
        /// is unreachable.
        /// </summary>
        private async void btnStatusCheck_Click(object sender, RoutedEventArgs e)
        {


            var invoiceSelected = (InvoiceListViewModel)datagridInvoice.SelectedItem;
            if (invoiceSelected != null && invoiceSelected.Status == 3)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", "صورت حساب های ارسال نشده قابلیت استعلام ندارند", "warning");
                win.ShowDialog();
                return;
            }
            if (invoiceSelected != null)
            {
                if (AppSetting.ConnectToTax)
                {
                    if (AppSetting.RequestTheToken())
                    {
                        await InquireAndUpdateStatusAsync(invoiceSelected.RefrenceId);
                    }
                }
                else
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "ارتباط با سامانه مودیان برقرار نمی باشد لطفا بررسی نمایید", "error");
                    win.ShowDialog();
                }
            }

        }

        /// <summary>
        /// Runs a single-reference inquiry and turns the first result into the four dialog and
        /// status fields. Statuses not listed, and IN_PROGRESS, keep the defaults: type "success"
        /// and status code "0". PENDING and NOT_FOUND also keep code "0" but show an error. FAILED
        /// maps to code "1" and SUCCESS to "2", matching the grid's status values.
        /// </summary>
        public static async Task<string> GetInquiryResultAsync(string referenceId)
        {

            var result = await TaxCollectData.Library.Business.TaxApiService.Instance.TaxApis.InquiryByReferenceIdAsync(new List<string> { referenceId });
            // Only the first entry is read, matching the one reference sent.
            var inquiryResult = result[0];

            var status = inquiryResult.Status;
            var title = "نتیجه استعلام";
            var message = "وضعیت صورت حساب موردنظر مشخص نمی باشد";
            var type = "success";
            var statusCode = "0";

            switch (status)
            {
                case "FAILED":
                    title = "عملیات ناموفق";
                    // Reads ErrorDetails[0] without a count check, so this branch expects the
                    // response to carry at least one error detail.
                    message = "برای این صورتحساب " + Environment.NewLine +
                       inquiryResult.ErrorDetails[0].ErrorCode + Environment.NewLine +
                       inquiryResult.ErrorDetails[0].ErrorMessage;
                    type = "error";
                    statusCode = "1";
                    break;

                case "SUCCESS":
                    title = "عملیات موفق";
                    message = "صورت حساب مورد نظر با موفقیت ثبت شد" + Environment.NewLine +
                              "شماره مرجع مالیاتی " + inquiryResult.UId;
                    statusCode = "2";
                    break;
                case "IN_PROGRESS":
                    title = "درحال پردازش";
                    message = "لطفا بعد از چند دقیقه مجدد وضعیت را استعلام نمایید" + Environment.NewLine +
                              "ضمنا لازم به ذکر است که نباید سه بار متوالی وضعیت این صورت حساب را چک نمایید";
                    break;
                case "PENDING":
                    title = "خطا در ارسال";
                    // PENDING shows the first error detail when there is one, otherwise a message
                    // asking for the invoice to be resent.
                    if (inquiryResult.ErrorDetails.Count > 0)
                    {
                        message = inquiryResult.ErrorDetails[0].ErrorCode + Environment.NewLine +
                        inquiryResult.ErrorDetails[0].ErrorMessage;
                    }
                    else
                    {
                        message = "برای این صورت حساب در سی روز گذشته هیچ درخواست ارسالی ثبت نگردیده است" + Environment.NewLine +
                                "لطفا نسبت به ارسال مجدد اقدام نمایید";
                    }
                    type = "error";
                    break;
                case "NOT_FOUND":
                    title = "خطا در ارسال";
                    message = "بازه زمانی قابل ارسال به سامانه مودیان برای این صورت حساب گذشته است" + Environment.NewLine +
                                "لازم به ذکر است که صورت حساب های ارسال نشده قابلیت اصلاح / ابطال / برگشت از فروش ندارند";
                    type = "error";
                    break;

            }

            // The result is packed as "title;message;type;statusCode" and split on ';' by
            // InquireAndUpdateStatusAsync, so none of the four fields may contain a semicolon or the parts
            // will shift.
            return title + ';' + message + ';' + type + ';' + statusCode;
        }

        /// <summary>
        /// Shows the inquiry result in a modal dialog, then stores the new status and updates the
        /// matching grid row. The database and the grid change only when an invoice with this
        /// reference is found. The row is found with First in listInvoice, so the invoice must be
        /// on the page now shown, as it is when called from the grid selection.
        /// </summary>
        public async Task InquireAndUpdateStatusAsync(string refid)
        {
            var resultData = await GetInquiryResultAsync(refid);
            // Index 3 carries the numeric status code that the database and the row receive below.
            var data = resultData.Split(';');

            var win = new winMessageDialog(false, data[0], data[1], data[2]);
            win.ShowDialog();


            using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                var storedInvoice = unitOfWork.InvoiceRepository.GetByRefrence(refid);
                if (storedInvoice != null)
                {
                    // A null or empty reference takes a separate repository path,
                    // UpdateStatusToFaild, in place of writing the parsed status to this record.
                    if (refid == null || refid == "")
                    {
                        unitOfWork.InvoiceRepository.UpdateStatusToFaild();
                        unitOfWork.InvoiceRepository.Save();
                    }
                    else
                    {
                        storedInvoice.Status = int.Parse(data[3]);
                        unitOfWork.InvoiceRepository.Update(storedInvoice);
                        unitOfWork.InvoiceRepository.Save();

                    }
                    var invoice = listInvoice.First(rec => rec.ID == storedInvoice.ID);
                    invoice.Status = int.Parse(data[3]);
                    // Maps the code to the label shown in the grid. Only 0, 1 and 2 occur, since
                    // those are the only codes GetInquiryResultAsync returns.
                    switch (int.Parse(data[3]))
                    {
                        case 0:
                            invoice.StatusName = "نامشخص";
                            break;
                        case 1:
                            invoice.StatusName = "رد شده";
                            break;
                        case 2:
                            invoice.StatusName = "تایید شده";
                            break;
                    }
                    // Refresh redraws the rows, because the row object was changed in place rather
                    // than replaced.
                    datagridInvoice.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Prints the selected invoice through a Stimulsoft template. Company data comes from the
        /// "Maindb" database, looked up by the current database name. Invoice, customer, line items
        /// and the first payment come from the current database. Kind 1 uses InvoiceTax1.mrt and
        /// any other kind uses InvoiceTax2.mrt. Any exception is shown in an error dialog.
        /// </summary>
        private void btnPrintTax_Click(object sender, RoutedEventArgs e)
        {
            var invoiceSelected = (InvoiceListViewModel)datagridInvoice.SelectedItem;
            if (invoiceSelected != null)
            {
                try
                {
                    InvoiceViewModel.ForExportExcel dataInvoice = new InvoiceViewModel.ForExportExcel();
                    CompanyViewModel.ForExportExcel dataCompany = new CompanyViewModel.ForExportExcel();
                    CustomerViewModel.ForExportExcel dataCustomer = new CustomerViewModel.ForExportExcel();
                    List<InvoiceDetailViewModel> dataInvoiceDetail = new List<InvoiceDetailViewModel>();
                    InvoicePayViewModel dataInvoicePay = new InvoicePayViewModel();
                    using (var unitOfWork = new UnitOfWork("Maindb"))
                    {
                        dataCompany = unitOfWork.CompanyRepository.GetForPrint(AppSetting.DbName);
                    }
                    using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                    {
                        dataInvoice = unitOfWork.InvoiceRepository.GetForPrint(invoiceSelected.ID);
                        dataCustomer = unitOfWork.CustomerRepository.GetForPrint(dataInvoice.CustomerCode);
                        dataInvoiceDetail = unitOfWork.InvoiceDetailRepository.GetByIDInvoice(dataInvoice.ID);
                        // Only the first payment record is printed; with no payments this is null.
                        dataInvoicePay = unitOfWork.InvoicePayRepository.GetByIDInvoice(dataInvoice.ID).FirstOrDefault();
                    }


                    StiReport stiReport = new StiReport();
                    string exePath = System.AppDomain.CurrentDomain.BaseDirectory;

                    string path = "";
                    if (dataInvoice.Kind == 1)
                    {
                        path = System.IO.Path.Combine(exePath, "Prints\\InvoiceTax1.mrt");
                    }
                    else
                    {
                        path = System.IO.Path.Combine(exePath, "Prints\\InvoiceTax2.mrt");
                    }
                    // The ParvazName field reaches the print only for Olgoo 6; every other value
                    // prints it empty.
                    if (dataInvoice.Olgoo != 6)
                    {
                        dataInvoice.ParvazName = "";
                    }



                    if (File.Exists(path))
                    {
                        stiReport.Load(path);
                        // The registered names must match the data source names inside the .mrt
                        // template, or the report shows no data for that source.
                        stiReport.RegData("Ds.DsInvoice", dataInvoice);
                        stiReport.RegData("Ds.DsCustomer", dataCustomer);
                        stiReport.RegData("Ds.DsCompany", dataCompany);
                        stiReport.RegData("Ds.DsInvoiceDetail", dataInvoiceDetail);
                        stiReport.RegData("Ds.DsInvoicePay", dataInvoicePay);
                        stiReport.ShowWithWpf();
                    }
                    else
                    {
                        winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در بارگذاری فایل چاپ" + Environment.NewLine
                            + "فایل چاپ موجود نمی باشد", "error");
                        win.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در آماده سازی فایل چاپ" + Environment.NewLine
                    + ex.Message, "error");
                    win.ShowDialog();
                }

            }

        }


        /// <summary>
        /// Exports every invoice matching the current text, status tab and date bounds to an .xlsx
        /// file in a chosen folder. It uses GetFilteredForExportExcel whether or not the filter has
        /// been applied to the grid yet, so text still waiting on the debounce timer is included.
        /// Errors, including an empty result, are shown in an error dialog.
        /// </summary>
        private void btnExportFormExcel_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                string path = null;
                // The file dialog serves as a folder picker: the placeholder name need not exist,
                // and only its directory is kept.
                OpenFileDialog op = new OpenFileDialog();
                op.Title = "یک پوشه جهت ذخیره فایل اکسل را انتخاب نمایید";
                op.CheckFileExists = false;
                op.CheckPathExists = true;

                op.FileName = "انتخاب پوشه";
                if (op.ShowDialog() == true)
                {
                    path = System.IO.Path.GetDirectoryName(op.FileName);
                    using (ExcelPackage p = new ExcelPackage())
                    {
                        //set name of the sheet
                        ExcelWorksheet ws = p.Workbook.Worksheets.Add("صورتحسابهای نرم افزار هشت");

                        List<InvoiceViewModel.ForExportExcel> Invoice = new List<InvoiceViewModel.ForExportExcel>();
                        using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                        {
                            Invoice = unitOfWork.InvoiceRepository.GetFilteredForExportExcel(txtFilter.Text, filterStatus, FilterFromDate, FilterToDate).ToList();
                        }
                        //load all rows 
                        int count = 1;
                        // Invoice[0] is read to find the column count and headers, so an empty
                        // result throws and reaches the error dialog below.
                        var headerRow = ws.Cells[1, 1, 1, Invoice[0].GetType().GetProperties().Length];
                        foreach (PropertyInfo prop in Invoice[0].GetType().GetProperties())
                        {
                            // Row 1 holds each property's display name, one column per public
                            // property in reflection order. The data rows below use that same
                            // order.
                            ws.Cells[1, count].Value = Utilities.GetDisplayName<InvoiceViewModel.ForExportExcel>(Invoice[0], prop.Name);
                            count++;
                        }
                        // Data starts at row 2. Each cell takes the raw property value as it is.
                        count = 2;
                        foreach (var row in Invoice)
                        {
                            for (int i = 0; i < row.GetType().GetProperties().Length; i++)
                            {
                                var cellValue = row.GetType().GetProperties()[i].GetValue(row);
                                ws.Cells[count, i + 1].Value = cellValue;

                            }
                            count++;
                        }
                        //save our new workbook and we are done!
                        string fileDate = Utilities.ConvertToShamsiText(DateTime.Now).Replace("/", "-").Replace(":", "-");
                        // Slashes and colons in the Shamsi timestamp are replaced with dashes so
                        // the text can be used in a file name.
                        p.SaveAs(new System.IO.FileInfo(System.IO.Path.Combine(path, "صورتحسابهای نرم افزار هشت " + fileDate + ".xlsx")));
                    }
                    winMessageDialog win = new winMessageDialog(false, "عملیات موفق", "فایل اکسل با موفقیت در مسیر انتخابی ایجاد شد", "success");
                    win.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "ایحاد فایل اکسل با خطا مواجه شد" + Environment.NewLine
                + ex.Message, "error");
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Same export as btnExportFormExcel_Click, but it writes one row per invoice detail from
        /// GetFilteredDetailForExportExcel, on its own sheet and under its own file name. An empty
        /// result likewise throws at Invoice[0] and is reported.
        /// </summary>
        private void btnExportDetailFormExcel_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                string path = null;
                OpenFileDialog op = new OpenFileDialog();
                op.Title = "یک پوشه جهت ذخیره فایل اکسل را انتخاب نمایید";
                op.CheckFileExists = false;
                op.CheckPathExists = true;

                op.FileName = "انتخاب پوشه";
                if (op.ShowDialog() == true)
                {
                    path = System.IO.Path.GetDirectoryName(op.FileName);
                    using (ExcelPackage p = new ExcelPackage())
                    {
                        //set name of the sheet
                        ExcelWorksheet ws = p.Workbook.Worksheets.Add("جزئیات صورتحسابهای نرم افزار هشت");

                        List<InvoiceViewModel.ForExportExcelDetail> Invoice = new List<InvoiceViewModel.ForExportExcelDetail>();
                        using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                        {

                            Invoice = unitOfWork.InvoiceRepository.GetFilteredDetailForExportExcel(txtFilter.Text, filterStatus, FilterFromDate, FilterToDate).ToList();
                        }
                        //load all rows 
                        int count = 1;
                        var headerRow = ws.Cells[1, 1, 1, Invoice[0].GetType().GetProperties().Length];
                        foreach (PropertyInfo prop in Invoice[0].GetType().GetProperties())
                        {
                            ws.Cells[1, count].Value = Utilities.GetDisplayName<InvoiceViewModel.ForExportExcelDetail>(Invoice[0], prop.Name);
                            count++;
                        }
                        count = 2;
                        foreach (var row in Invoice)
                        {
                            for (int i = 0; i < row.GetType().GetProperties().Length; i++)
                            {
                                var cellValue = row.GetType().GetProperties()[i].GetValue(row);
                                ws.Cells[count, i + 1].Value = cellValue;

                            }
                            count++;
                        }

                        //save our new workbook and we are done!
                        string fileDate = Utilities.ConvertToShamsiText(DateTime.Now).Replace("/", "-").Replace(":", "-");
                        p.SaveAs(new System.IO.FileInfo(System.IO.Path.Combine(path, "جزئیات صورتحسابهای نرم افزار هشت " + fileDate + ".xlsx")));
                    }
                    winMessageDialog win = new winMessageDialog(false, "عملیات موفق", "فایل اکسل با موفقیت در مسیر انتخابی ایجاد شد", "success");
                    win.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "ایحاد فایل اکسل با خطا مواجه شد" + Environment.NewLine
                + ex.Message, "error");
                win.ShowDialog();
            }
        }


        /// <summary>
        /// Import from accounting is refused in demo mode. Otherwise it opens the import window
        /// modally, and the grid is not reloaded afterwards.
        /// </summary>
        private void btnImportFromAccounting_Click(object sender, RoutedEventArgs e)
        {
            if (AppSetting.Demo)
            {
                new winMessageDialog(false, "خطا", "در نسخه رایگان این قابلیت در دسترس نمی باشد", "error")
                { Owner = Application.Current.MainWindow, ShowInTaskbar = false }.ShowDialog();
                return;
            }
            new winImportFromAccounting
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            }.ShowDialog();

        }


        /// <summary>
        /// Prints the whole filtered list (text, status tab, dates) with InvoiceList.mrt. This
        /// template takes its rows under the name "DsInvoice", without the "Ds." prefix the
        /// single-invoice templates use.
        /// </summary>
        private void btnPrintList_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                List<InvoiceViewModel.ForExportExcel> dataInvoiceList = new List<InvoiceViewModel.ForExportExcel>();
                using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    dataInvoiceList = unitOfWork.InvoiceRepository.GetFilteredForExportExcel(txtFilter.Text, filterStatus, FilterFromDate, FilterToDate).ToList();

                }

                StiReport stiReport = new StiReport();
                string exePath = System.AppDomain.CurrentDomain.BaseDirectory;

                string path = System.IO.Path.Combine(exePath, "Prints\\InvoiceList.mrt");

                if (File.Exists(path))
                {
                    stiReport.Load(path);
                    stiReport.RegData("DsInvoice", dataInvoiceList);
                    stiReport.ShowWithWpf();
                }
                else
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در بارگذاری فایل چاپ" + Environment.NewLine
                        + "فایل چاپ موجود نمی باشد", "error");
                    win.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در آماده سازی فایل چاپ" + Environment.NewLine
                + ex.Message, "error");
                win.ShowDialog();
            }

        }


        /// <summary>
        /// Opens InvoiceList.mrt in the Stimulsoft WPF designer so the list layout can be edited;
        /// no data is registered.
        /// </summary>
        private void btnEditPrintList_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                StiReport stiReport = new StiReport();
                string exePath = System.AppDomain.CurrentDomain.BaseDirectory;

                string path = System.IO.Path.Combine(exePath, "Prints\\InvoiceList.mrt");

                if (File.Exists(path))
                {
                    stiReport.Load(path);
                    stiReport.DesignWithWpf();
                }
                else
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در بارگذاری فایل چاپ" + Environment.NewLine
                        + "فایل چاپ موجود نمی باشد", "error");
                    win.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در آماده سازی فایل چاپ" + Environment.NewLine
                + ex.Message, "error");
                win.ShowDialog();
            }

        }

        #region Pagination
        /// <summary>
        /// Loads the page before the current one through a throwaway button whose Tag carries the
        /// page number. Nothing happens on page 1.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage > 1)
            {
                Button button = new Button();
                button.Tag = currentPage - 1;
                PageButton_Click(button, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Loads the next page, bounded by the pageCount from the last load.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage < pageCount)
            {
                Button button = new Button();
                button.Tag = currentPage + 1;
                PageButton_Click(button, new RoutedEventArgs());
            }
        }
        #endregion




        #region Filter


        /// <summary>
        /// Moves the highlight to a tab. The previous tab's saved style is restored before the new
        /// tab's style is saved. Clicking the highlighted tab again therefore restores its original
        /// style first and saves that original style again, rather than the highlight style.
        /// </summary>
        private void ChangeBackgroundTabButton(Object sender)
        {
            var tabButton = (Button)sender;
            if (previousTabButtonClicked != null)
            {
                previousTabButtonClicked.Style = previousTabButtonStyle;
            }
            previousTabButtonClicked = tabButton;
            previousTabButtonStyle = tabButton.Style;
            tabButton.Style = (Style)Application.Current.Resources["tabButtonClick"];
        }

        /// <summary>
        /// Debounce timer for the text box. It is created in InitializeFilterTimer during Loaded.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer filterTimer;

        /// <summary>
        /// Each keystroke restarts the 2-second countdown, so the filter runs 2 seconds after the
        /// last keystroke, not after each one. The search icon stays visible until then.
        /// </summary>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            filterTimer.Stop();
            filterTimer.Start();
            icoSearch.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Each status tab sets filterStatus, resets to page 1 and reloads through the first strip
        /// button. filteredData is left as it is, so the tab combines with any text or date filter.
        /// With no stored invoices at all, nothing is reloaded.
        /// </summary>
        private void tabAllInvoice_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabAllInvoice);
            filterStatus = -1;
            currentPage = 1;
            if (CountAllInvoice > 0)
            {
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }

        private void tabAcceptInvoice_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabAcceptInvoice);
            filterStatus = 2;
            currentPage = 1;
            if (CountAllInvoice > 0)
            {
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }

        private void tabRejectInvoice_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabRejectInvoice);
            filterStatus = 1;
            currentPage = 1;
            if (CountAllInvoice > 0)
            {
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }

        private void tabNonStatusInvoice_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabNonStatusInvoice);
            filterStatus = 0;
            currentPage = 1;
            if (CountAllInvoice > 0)
            {
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }

        private void tabNotSendInvoice_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabNotSendInvoice);
            filterStatus = 3;
            currentPage = 1;
            if (CountAllInvoice > 0)
            {
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }

        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so ApplyFilter can touch the controls
        /// directly.
        /// </summary>
        private void InitializeFilterTimer()
        {
            filterTimer = new System.Windows.Threading.DispatcherTimer();
            filterTimer.Interval = TimeSpan.FromSeconds(2);
            filterTimer.Tick += FilterTimer_Tick;
        }

        private void FilterTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause in typing instead of every 2
            // seconds.
            filterTimer.Stop();
            ApplyFilter();
            icoSearch.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Chooses the query PageButton_Click will use: the filter query when any of text,
        /// from-date or to-date is non-empty, otherwise the status-only query. It then reloads page
        /// 1.
        /// </summary>
        private void ApplyFilter()
        {
            currentPage = 1;

            if (txtFilter.Text != "" || FilterFromDate != "" || FilterToDate != "")
            {
                filteredData = true;
            }
            else
            {
                filteredData = false;
            }

            if (CountAllInvoice > 0)
            {
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }
        /// <summary>
        /// Set only by ApplyFilter; PageButton_Click reads it to choose between the filtered and
        /// the status-only query.
        /// </summary>
        private bool filteredData = false;
        #endregion Filter

        private void btnImportFormExcel_Click(object sender, RoutedEventArgs e)
        {
            new winImportInvoice
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// The operation buttons pass a code to OperationMoreRows, which places it in the editor's
        /// cbxMozoo: 1 for copy, 4 for return of sale, 2 for correction and 3 for cancellation.
        /// </summary>
        private void btnCopyInvoice_Click(object sender, RoutedEventArgs e)
        {
            var invoiceSelected = (InvoiceListViewModel)datagridInvoice.SelectedItem;
            if (invoiceSelected != null)
            {
                OperationMoreRows(1, invoiceSelected);
            }
        }

        private void btnReturnSell_Click(object sender, RoutedEventArgs e)
        {
            var invoiceSelected = (InvoiceListViewModel)datagridInvoice.SelectedItem;
            if (invoiceSelected != null)
            {
                OperationMoreRows(4, invoiceSelected);
            }
        }

        private void btnCorrection_Click(object sender, RoutedEventArgs e)
        {
            var invoiceSelected = (InvoiceListViewModel)datagridInvoice.SelectedItem;
            if (invoiceSelected != null)
            {
                OperationMoreRows(2, invoiceSelected);
            }
        }

        /// <summary>
        /// Before cancellation, checks by tax ID whether this invoice is already the reference of a
        /// cancellation. If so, it asks for confirmation and stops when the dialog result is false.
        /// </summary>
        private void btnCancellation_Click(object sender, RoutedEventArgs e)
        {
            var invoiceSelected = (InvoiceListViewModel)datagridInvoice.SelectedItem;
            if (invoiceSelected != null)
            {
                using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    if (unitOfWork.InvoiceRepository.UseInMarjaForEbtali(invoiceSelected.TaxId))
                    {
                        winMessageDialog win = new winMessageDialog(true, "خطا", "این صورت حساب قبلا به عنوان مرجع ابطالی استفاده شده است" + Environment.NewLine +
                            "آیا از ابطال مجدد آن اطمینان دارید؟", "warning");
                        win.ShowDialog();
                        if (win.DialogResult == false)
                        {
                            return;
                        }
                    }
                }
                OperationMoreRows(3, invoiceSelected);
            }
        }

        /// <summary>
        /// Opens a new invoice derived from the selected one. Only status-2 invoices are allowed,
        /// and invoices whose IdMozoo is 3 are refused. The demo checks from btnAddInvoice_Click
        /// apply here as well. OpenForm runs before the combo boxes are set, so the code and the
        /// reference tax ID are applied over whatever the form loads.
        /// </summary>
        private void OperationMoreRows(int mozooId, InvoiceListViewModel invoiceSelected)
        {
            if (invoiceSelected.Status != 2)
            {
                winMessageDialog win = new winMessageDialog(false, "هشدار", "فقط صورت حسابهای تایید شده را انتخاب نمایید", "warning");
                win.ShowDialog();
                return;
            }

            if (invoiceSelected.IdMozoo == 3)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "روی صورت حسابهای ابطالی نمی توان عملیاتی انجام داد", "error");
                win.ShowDialog();
                return;
            }
            if (AppSetting.Demo)
            {
                if (int.Parse(lblCount.Text) >= 2)
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "در نسخه آزمایش نرم افزار شما مجاز به ایجاد 2 صورت حساب می باشید" + Environment.NewLine + "لطفا نرم افزار را به صورت دائم فعال نمایید و از امکانات دائمی آن لذت ببرید", "error");
                    win.ShowDialog();
                    return;
                }
            }
            if (AppSetting.Demo)
            {
                try
                {
                    string registryPath = @"Software\WinAppRegCount";
                    string valueName = "Counter";
                    int defaultValue = 1;
                    object value = Registry.GetValue(@"HKEY_CURRENT_USER\" + registryPath, valueName, defaultValue);

                    if (value != null)
                    {
                        // Convert the value to an integer
                        int counterValue = (int)value;
                        if (counterValue >= 2)
                        {
                            winMessageDialog win1 = new winMessageDialog(false, "خطا", "در نسخه آزمایش نرم افزار شما مجاز به ایجاد 2 صورت حساب می باشید" + Environment.NewLine + "در این سیستم قبلا این 2 عدد ارسال شده است" + Environment.NewLine + "لطفا نرم افزار را به صورت دائم فعال نمایید و از امکانات دائمی آن لذت ببرید", "error");
                            win1.ShowDialog();
                            return;
                        }

                    }
                    else
                    {
                        // Value doesn't exist, create it and set it to the default value
                        try
                        {
                            Registry.SetValue(@"HKEY_CURRENT_USER\" + registryPath, valueName, defaultValue);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            var winInvoice = new AddInvoice();
            winInvoice.ShowInTaskbar = false;
            winInvoice.Owner = Application.Current.MainWindow;
            winInvoice.IDInvoice = 0;
            winInvoice.OpenForm();
            winInvoice.cbxMozoo.SelectedValue = mozooId;
            // The selected invoice's tax ID becomes the reference (Marja) of the new invoice.
            winInvoice.cbxMarja.SelectedValue = invoiceSelected.TaxId;
            // A copy (code 1) is independent, so the reference is cleared in the combo value, its
            // text and the header model.
            if (mozooId == 1)
            {
                winInvoice.cbxMarja.SelectedValue = null;
                winInvoice.cbxMarja.Text = null;
                winInvoice.InvoiceHeader.Marja = null;
            }
            winInvoice.ShowDialog();
        }

        private void btnInqueryByTime_Click(object sender, RoutedEventArgs e)
        {
            new winInqueryByDate
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void btnStatusFormExcel_Click(object sender, RoutedEventArgs e)
        {


            new winImportStatus
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            }.ShowDialog();

        }

        /// <summary>
        /// Ticks or unticks every row of the page now shown only. Rows on other pages are reloaded
        /// as new objects and are not affected.
        /// </summary>
        private void chbxTikAll_Click(object sender, RoutedEventArgs e)
        {
            var chbxTikAll = sender as CheckBox;

            foreach (var item in listInvoice)
            {
                if (chbxTikAll.IsChecked == true)
                    item.IsSelected = true;
                else
                    item.IsSelected = false;
            }
            datagridInvoice.Items.Refresh();

        }

        /// <summary>
        /// Inquires all ticked rows of the current page in one API call and awaits it on the UI
        /// thread. A background STA thread then writes each returned status to the database and to
        /// its grid row. Dispatcher.Invoke returns to the UI thread to refresh the grid and show a
        /// summary. The catch covers the API call and the thread start; work done inside the thread
        /// runs outside it.
        /// </summary>
        private async void btnInquerySelected_Click(object sender, RoutedEventArgs e)
        {


            List<string> listReferenceIdsForInquiry = listInvoice.Where(a => a.IsSelected == true).Select(col => col.RefrenceId).ToList();
            if (listReferenceIdsForInquiry.Count == 0)
            {
                new winMessageDialog(false, "هشدار", "لطفا حداقل یک صورتحساب جهت بررسی وضعیت انتخاب نمایید", "warning")
                { Owner = Application.Current.MainWindow, ShowInTaskbar = false }.ShowDialog();
                return;
            }
            try
            {
                // With an empty selection the method has already returned, so this call always
                // carries at least one reference.
                List<TaxCollectData.Library.Dto.Content.InquiryResultModel> inquiryResultModels = await TaxApiService.Instance.TaxApis.InquiryByReferenceIdAsync(listReferenceIdsForInquiry);
                int countFailed = 0;
                int countSuccess = 0;
                int countPending = 0;
                Thread thread = new Thread(() =>
                {
                    using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                    {
                        foreach (var item in inquiryResultModels)
                        {
                            string status = item.Status;
                            var statusCode = "0";

                            // FAILED becomes 1 and SUCCESS becomes 2. PENDING, IN_PROGRESS and
                            // NOT_FOUND all store 0 and are counted together as pending. An
                            // unlisted status also stores 0 but adds to no counter.
                            switch (status)
                            {
                                case "FAILED":
                                    statusCode = "1";
                                    countFailed++;
                                    break;

                                case "SUCCESS":
                                    statusCode = "2";
                                    countSuccess++;
                                    break;
                                case "PENDING":
                                    statusCode = "0";
                                    countPending++;
                                    break;
                                case "IN_PROGRESS":
                                    statusCode = "0";
                                    countPending++;
                                    break;
                                case "NOT_FOUND":
                                    statusCode = "0";
                                    countPending++;
                                    break;
                            }

                            // Results are matched back to invoices by the returned
                            // ReferenceNumber. Results with no stored invoice change nothing.
                            var model = unitOfWork.InvoiceRepository.GetByRefrence(item.ReferenceNumber);

                            if (model != null)
                            {
                                model.Status = int.Parse(statusCode);
                                unitOfWork.InvoiceRepository.Update(model);
                                unitOfWork.InvoiceRepository.Save();

                                // The row is located by reference in listInvoice, which holds the
                                // references sent. This assumes the page has not been replaced
                                // while the thread runs.
                                var invoice = listInvoice.First(rec => rec.RefrenceId == model.RefrenceId);
                                invoice.Status = int.Parse(statusCode);

                                switch (int.Parse(statusCode))
                                {
                                    case 0:
                                        invoice.StatusName = "نامشخص";
                                        break;
                                    case 1:
                                        invoice.StatusName = "رد شده";
                                        break;
                                    case 2:
                                        invoice.StatusName = "تایید شده";
                                        break;
                                }
                            }
                        }
                    }
                    // The grid and the dialog belong to the UI thread, so they are reached through
                    // Invoke. The three counters are read after the loop has finished.
                    this.Dispatcher.Invoke(() =>
                    {
                        datagridInvoice.Items.Refresh();

                        new winMessageDialog(false, "عملیات موفق", "وضعیت صورتحساب های انتخاب شده با موفقیت بروزرسانی گردید" + Environment.NewLine
                            + "تایید شده : " + countSuccess.ToString() + " عدد" + Environment.NewLine
                            + "رد شده : " + countFailed.ToString() + " عدد" + Environment.NewLine
                            + "درحال پردازش : " + countPending.ToString() + " عدد", "success")
                        { Owner = Application.Current.MainWindow, ShowInTaskbar = false }.ShowDialog();

                    });

                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception ex)
            {
                new winMessageDialog(false, "خطا", "عملیات بروزرسانی وضعیت صورتحساب های انتخاب شده به علت عدم پاسخ سامانه لغو گردید", "error")
                { Owner = Application.Current.MainWindow, ShowInTaskbar = false }.ShowDialog();
            }
        }

        /// <summary>
        /// Applies the box's state to the grid's SelectedItem, not to the row that contains the
        /// box, so it relies on the click having selected that row. With no selection nothing
        /// changes.
        /// </summary>
        private void chbRowCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var chbRowCheckBox = sender as CheckBox;
            var invoiceSelected = (InvoiceListViewModel)datagridInvoice.SelectedItem;
            if (invoiceSelected != null)
            {
                if (chbRowCheckBox.IsChecked == true)
                    invoiceSelected.IsSelected = true;
                else
                    invoiceSelected.IsSelected = false;
                datagridInvoice.Items.Refresh();
            }

        }

        /// <summary>
        /// Opens the date filter window, then colours the filter button orange when either date
        /// bound is set and transparent otherwise. That happens whatever the dialog returns, but
        /// the filter is applied only when the dialog result is true.
        /// </summary>
        private void btnAddFilter_Click(object sender, RoutedEventArgs e)
        {
            winFilterInvoicesList win = new winFilterInvoicesList
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow
            };
            win.ShowDialog();

            if (FilterFromDate != "" || FilterToDate != "")
            {
                btnAddFilter.Background = (SolidColorBrush)(new BrushConverter().ConvertFrom("#F28718"));
            }
            else
            {
                btnAddFilter.Background = Brushes.Transparent;
            }
            if (win.DialogResult == true)
            {
                ApplyFilter();
            }
        }

        /// <summary>
        /// Prints every ticked invoice of the current page in one preview. The first invoice fills
        /// the main report; each later invoice gets its own StiReport added to SubReports. Each
        /// invoice picks its template by Kind as in btnPrintTax_Click. With nothing ticked, a
        /// warning is shown and nothing prints.
        /// </summary>
        private void btnPrintSelected_Click(object sender, RoutedEventArgs e)
        {

            List<int> IDInvoice = listInvoice.Where(a => a.IsSelected == true).Select(col => col.ID).ToList();
            if (IDInvoice.Count == 0)
            {
                new winMessageDialog(false, "هشدار", "لطفا حداقل یک صورتحساب جهت چاپ انتخاب نمایید", "warning")
                { Owner = Application.Current.MainWindow, ShowInTaskbar = false }.ShowDialog();
                return;
            }

            try
            {
                StiReport stiReport = new StiReport();
                string exePath = System.AppDomain.CurrentDomain.BaseDirectory;

                string path = System.IO.Path.Combine(exePath, "Prints\\InvoiceTax1.mrt");

                if (!File.Exists(path))
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در بارگذاری فایل چاپ" + Environment.NewLine
                            + "فایل چاپ موجود نمی باشد", "error");
                    win.ShowDialog();
                }

                List<InvoiceViewModel.ForExportExcel> dataInvoice = new List<InvoiceViewModel.ForExportExcel>();
                List<CompanyViewModel.ForExportExcel> dataCompany = new List<CompanyViewModel.ForExportExcel>();
                List<CustomerViewModel.ForExportExcel> dataCustomer = new List<CustomerViewModel.ForExportExcel>();
                List<List<InvoiceDetailViewModel>> dataInvoiceDetail = new List<List<InvoiceDetailViewModel>>();
                List<InvoicePayViewModel> dataInvoicePay = new List<InvoicePayViewModel>();
                CompanyViewModel.ForExportExcel dataCompany1 = new CompanyViewModel.ForExportExcel();
                // Company data is read once and added for every invoice, so all lists stay
                // index-aligned with i.
                using (var unitOfWork = new UnitOfWork("Maindb"))
                {
                    dataCompany1 = unitOfWork.CompanyRepository.GetForPrint(AppSetting.DbName);
                }
                int i = 0;
                bool flag = true;
                foreach (var item in IDInvoice)
                {
                    dataCompany.Add(dataCompany1);
                    using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                    {
                        dataInvoice.Add(unitOfWork.InvoiceRepository.GetForPrint(item));
                        dataCustomer.Add(unitOfWork.CustomerRepository.GetForPrint(dataInvoice[i].CustomerCode));
                        dataInvoiceDetail.Add(unitOfWork.InvoiceDetailRepository.GetByIDInvoice(dataInvoice[i].ID));
                        // As with the single print, only the first payment of each invoice is
                        // used; null when it has none.
                        var x = unitOfWork.InvoicePayRepository.GetByIDInvoice(dataInvoice[i].ID);
                        dataInvoicePay.Add(x.FirstOrDefault());

                    }

                    dataInvoice[i].ParvazName = "";
                    if (dataInvoice[i].Kind == 1)
                    {
                        path = System.IO.Path.Combine(exePath, "Prints\\InvoiceTax1.mrt");
                    }
                    else
                    {
                        path = System.IO.Path.Combine(exePath, "Prints\\InvoiceTax2.mrt");
                    }
                    if (dataInvoice[i].Olgoo != 6)
                    {
                        dataInvoice[i].ParvazName = "";
                    }


                    // The first invoice is loaded into the main report, and the flag makes every
                    // later invoice go to a sub-report.
                    if (flag)
                    {
                        stiReport.Load(path);
                        stiReport.RegData("Ds.DsInvoice", dataInvoice[i]);
                        stiReport.RegData("Ds.DsCustomer", dataCustomer[i]);
                        stiReport.RegData("Ds.DsCompany", dataCompany[i]);
                        stiReport.RegData("Ds.DsInvoiceDetail", dataInvoiceDetail[i]);
                        stiReport.RegData("Ds.DsInvoicePay", dataInvoicePay[i]);
                        flag = false;
                    }
                    else
                    {
                        StiReport stiSubReport = new StiReport();
                        stiSubReport.Load(path);
                        stiSubReport.RegData("Ds.DsInvoice", dataInvoice[i]);
                        stiSubReport.RegData("Ds.DsCustomer", dataCustomer[i]);
                        stiSubReport.RegData("Ds.DsCompany", dataCompany[i]);
                        stiSubReport.RegData("Ds.DsInvoiceDetail", dataInvoiceDetail[i]);
                        stiSubReport.RegData("Ds.DsInvoicePay", dataInvoicePay[i]);
                        stiReport.SubReports.Add(stiSubReport);
                    }

                    i++;
                }
                // The preview opens once, after all invoices are registered.
                stiReport.ShowWithWpf();
            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در آماده سازی فایل چاپ" + Environment.NewLine
                    + ex.Message, "error");
                win.ShowDialog();
            }

        }





    }
}
