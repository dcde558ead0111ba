/*
 * A WPF customer list page that shows customers in a data grid, 100 rows per page, under a
 * numbered pager, three status tabs and a search box that waits for typing to pause. It also has
 * buttons to add, edit, delete, import, export to Excel and print. When the control loads,
 * RefreshGrid counts all customers and routes a page-1 click into PageButton_Click. That method is
 * the single place rows are loaded. It reads the shared fields currentPage, filterStatus and
 * filteredData, recomputes pageCount and may rebuild the pager. Tabs, Prev/Next and the search
 * timer all set those fields first and then call it.
 */
namespace ObtaRex.MainPages
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using ObtaRex.AddPages;
    using ObtaRex.Models;
    using ObtaRex.UtilityPages;
    using ObtaRex.ViewModels;
    using Microsoft.Win32;
    using OfficeOpenXml;
    using Stimulsoft.Report;

    /// <summary>
    /// Interaction logic for usercontrolCustomer.xaml
    /// </summary>
    public partial class usercontrolCustomer : UserControl
    {
        #region [- Variables -]

        /// <summary>
        /// Number of rows fetched per page; it is used both as the repository take count and as the
        /// divisor for page counts.
        /// </summary>
        private int pageSize = 100;
        /// <summary>
        /// One-based page being shown; PageButton_Click sets it from the clicked button's Tag.
        /// </summary>
        private int currentPage = 1;
        /// <summary>
        /// Page count for the current tab and search, recomputed by each PageButton_Click call and
        /// used as the upper bound for Next.
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// Status passed to every list and count query: -1 for the all tab, 1 for the active tab, 0
        /// for the disabled tab.
        /// </summary>
        private int filterStatus = -1;
        /// <summary>
        /// Total customer count taken once in RefreshGrid; tab and search changes do not update it.
        /// It gates loading and pager rebuilding.
        /// </summary>
        private int CountAllCustomer;
        /// <summary>
        /// True while the search box holds text, which makes PageButton_Click use the filtered
        /// queries.
        /// </summary>
        private bool filteredData;
        /// <summary>
        /// Tab button currently highlighted and its own style before highlighting, kept so the
        /// style can be put back when another tab is chosen.
        /// </summary>
        private Button previousTabButtonClicked;
        private Style previousTabButtonStyle;
        #endregion

        public usercontrolCustomer()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The search icon starts hidden and is only shown while a search is waiting. The filter
        /// timer is created here, after the first grid load.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.icoSearch.Visibility = Visibility.Hidden;
            this.RefreshGrid();
            this.ChangeBackgroundTabButton(this.tabAllCustomer);
            this.InitializeFilterTimer();
        }

        #region [- Methodes -]

        /// <summary>
        /// Reloads the total count and shows page 1. It is public so it can be called from outside
        /// this control.
        /// </summary>
        public void RefreshGrid()
        {
            // Detaching the old rows means the grid stays empty when there are no customers, since
            // no page load follows.
            this.datagridCustomer.ItemsSource = null;

            using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                this.CountAllCustomer = unitOfWork.CustomerRepository.GetCount();
                this.lblCount.Text = this.CountAllCustomer.ToString();
            }

            // This runs before pageCount is recomputed, so the pager is laid out from the previous
            // count (1 on first load). The page-1 button it places first in the panel is what the
            // click below is routed through.
            this.CreatePagination();
            this.currentPage = 1;
            // For example, 250 customers with 100 per page gives Math.Ceiling(2.5) = 3 pages; zero
            // customers gives 0, but no page is then loaded.
            this.pageCount = (int)Math.Ceiling((double)this.CountAllCustomer / (double)this.pageSize);


            if (this.CountAllCustomer > 0)
            {
                // Index 0 of the panel always holds the page-1 button in both pager layouts.
                // PageButton_Click then recomputes pageCount and rebuilds the pager.
                this.PageButton_Click(this.stkPagingButtons.Children[this.currentPage - 1], new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Rebuilds the pager panel from pageCount and currentPage. Each button carries its page
        /// number as an int in Tag and highlights the current page with the select style.
        /// </summary>
        private void CreatePagination()
        {
            this.stkPagingButtons.Children.Clear();

            // Up to 16 pages get one button each; beyond that a fixed layout with ellipses is
            // used.
            if (this.pageCount <= 16)
            {
                for (int i = 1; i <= this.pageCount; i++)
                {
                    var pageButton = new Button
                    {
                        Content = i.ToString(),
                        Tag = i,
                        Style = (i == this.currentPage) ? (Style)App.Current.Resources["pagingButtonSelect"] : (Style)App.Current.Resources["pagingButton"],
                    };

                    pageButton.Click += this.PageButton_Click;
                    this.stkPagingButtons.Children.Add(pageButton);
                }
            }
            else
            {
                // The long layout is pages 1 to 5, an optional ellipsis, a middle window, an
                // optional ellipsis, and the last six pages from pageCount-5 to pageCount.
                bool showFirstEllipsis = true;
                bool showLastEllipsis = true;

                int mid = this.pageCount / 2;
                int firstPage = 1;
                int firstPageFirst = 5;
                int firstPageLast = mid - 2;
                int lastPageFrist = mid + 2;
                int lastPageLast = this.pageCount - 5;
                int lastPage = this.pageCount;

                // Each ellipsis is hidden once the middle window reaches the fixed block beside
                // it. With 30 pages, the last one is hidden past page 21 and the first one is
                // hidden below page 9.
                if (this.currentPage > lastPageLast - 4)
                {
                    showLastEllipsis = false;
                }
                if (this.currentPage < firstPageFirst + 4)
                {
                    showFirstEllipsis = false;
                }
                // The three cases pick the middle window. With 30 pages, currentPage 1 to 8 shows
                // 6 to 10, currentPage 22 and up shows 20 to 24, and anything between shows
                // currentPage-2 to currentPage+2, for example 10 to 14 around page 12.
                if (this.currentPage <= firstPageFirst + 3)
                {
                    firstPageLast = firstPageFirst + 1;
                    lastPageFrist = firstPageFirst + 5;
                }
                if (this.currentPage >= lastPageLast - 3)
                {
                    firstPageLast = lastPageLast - 5;
                    lastPageFrist = lastPageLast - 1;
                }
                if (this.currentPage > firstPageFirst + 3 && this.currentPage < lastPageLast - 3)
                {
                    firstPageLast = this.currentPage - 2;
                    lastPageFrist = this.currentPage + 2;
                }

                for (int i = firstPage; i <= firstPageFirst; i++)
                {
                    var pageButton = new Button
                    {
                        Content = i.ToString(),
                        Tag = i,
                        Style = (i == this.currentPage) ? (Style)App.Current.Resources["pagingButtonSelect"] : (Style)App.Current.Resources["pagingButton"],
                    };

                    pageButton.Click += this.PageButton_Click;
                    this.stkPagingButtons.Children.Add(pageButton);
                }

                if (showFirstEllipsis)
                {
                    var ellipsis = new TextBlock
                    {
                        Text = "...",
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7682")),
                        VerticalAlignment = VerticalAlignment.Center,
                        FontSize = 15,
                        Margin = new Thickness(10, 5, 10, 5),
                    };
                    this.stkPagingButtons.Children.Add(ellipsis);
                }

                for (int i = firstPageLast; i <= lastPageFrist; i++)
                {
                    var pageButton = new Button
                    {
                        Content = i.ToString(),
                        Tag = i,
                        Style = (i == this.currentPage) ? (Style)App.Current.Resources["pagingButtonSelect"] : (Style)App.Current.Resources["pagingButton"],
                    };

                    pageButton.Click += this.PageButton_Click;
                    this.stkPagingButtons.Children.Add(pageButton);
                }

                if (showLastEllipsis)
                {
                    var ellipsis = new TextBlock
                    {
                        Text = "...",
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7682")),
                        VerticalAlignment = VerticalAlignment.Center,
                        FontSize = 15,
                        Margin = new Thickness(10, 5, 10, 5),
                    };
                    this.stkPagingButtons.Children.Add(ellipsis);
                }

                for (int i = lastPageLast; i <= lastPage; i++)
                {
                    var pageButton = new Button
                    {
                        Content = i.ToString(),
                        Tag = i,
                        Style = (i == this.currentPage) ? (Style)App.Current.Resources["pagingButtonSelect"] : (Style)App.Current.Resources["pagingButton"],
                    };

                    pageButton.Click += this.PageButton_Click;
                    this.stkPagingButtons.Children.Add(pageButton);
                }
            }
        }

        /// <summary>
        /// Loads one page of rows for the current tab and search. The sender only has to be a
        /// Button whose Tag holds the page number as a boxed int, which is why Prev, Next and the
        /// tabs pass throwaway buttons.
        /// </summary>
        private void PageButton_Click(object sender, RoutedEventArgs e)
        {
            int selectedPage = (int)((Button)sender).Tag;
            this.currentPage = selectedPage;
            // Rows to skip in the query, for example page 3 skips (3 - 1) * 100 = 200.
            var skip = (selectedPage - 1) * this.pageSize;

            // With search text, both the rows and the page count come from the filtered queries.
            // Otherwise they come from the status-only queries, so each tab's page count follows
            // its own count.
            if (this.filteredData)
            {
                using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    var list = new ObservableCollection<CustomerViewModel.ForList>(unitOfWork.CustomerRepository.GetByFilter(this.txtFilter.Text, skip, this.pageSize, this.filterStatus));
                    this.datagridCustomer.ItemsSource = list;
                    this.pageCount = (int)Math.Ceiling((double)unitOfWork.CustomerRepository.GetCountByFilter(this.txtFilter.Text, this.filterStatus) / (double)this.pageSize);
                }
            }
            else
            {
                using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    var list = new ObservableCollection<CustomerViewModel.ForList>(unitOfWork.CustomerRepository.GetAllForList(skip, this.pageSize, this.filterStatus).ToList());
                    this.datagridCustomer.ItemsSource = list;
                    this.pageCount = (int)Math.Ceiling((double)unitOfWork.CustomerRepository.GetCount(this.filterStatus) / (double)this.pageSize);
                }
            }
            // The pager and Next follow the rows this search and tab match. There is always one
            // page, so ApplyFilter still finds the page-1 button after a search with no match.
            this.pageCount = this.pageCount == 0 ? 1 : this.pageCount;

            // The rebuild is gated by the overall total from RefreshGrid, not by the filtered
            // count. With 100 or fewer customers in all, the panel keeps the buttons built in
            // RefreshGrid and the highlight is not moved.
            if (this.CountAllCustomer > this.pageSize)
            {
                this.CreatePagination();
            }

            // Scrolling to the first row makes each new page start at the top; an empty page has
            // no row to scroll to.
            if (this.datagridCustomer.Items.Count != 0)
            {
                this.datagridCustomer.ScrollIntoView(this.datagridCustomer.Items[0]);
            }

            this.datagridCustomer.UpdateLayout();
        }
        #endregion

        #region [- Events -]

        /// <summary>
        /// Opens the customer form without blocking, with IDCustomer 0. The edit handler passes the
        /// selected row's ID instead.
        /// </summary>
        public void btnAddCustomer_Click(object sender, RoutedEventArgs e)
        {
            var winAddCustomer = new AddCustomer
            {
                ShowInTaskbar = false,
                Owner = App.Current.MainWindow,
                IDCustomer = 0,
            };
            winAddCustomer.OpenForm();
            winAddCustomer.Show();
        }

        /// <summary>
        /// Does nothing without a selected row. The cast holds because the grid is filled only with
        /// CustomerViewModel.ForList items.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            var item = (CustomerViewModel.ForList)this.datagridCustomer.SelectedItem;

            if (item != null)
            {
                var id = item.ID;

                var winEditCustomer = new AddCustomer
                {
                    ShowInTaskbar = false,
                    Owner = App.Current.MainWindow,
                    IDCustomer = id,
                };
                winEditCustomer.OpenForm();
                // Shown modally, so this handler waits until the form is closed.
                winEditCustomer.ShowDialog();
            }
        }

        /// <summary>
        /// Deletes the selected customer after a confirmation dialog. A customer found in invoices
        /// by its Code is refused with a warning and nothing is deleted.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var item = (CustomerViewModel.ForList)this.datagridCustomer.SelectedItem;

            if (item != null)
            {
                var win = new winMessageDialog(true, "هشدار", "آیا از حذف  " + item.CustomerName + "  اطمینان دارید ؟", "warning");
                win.ShowDialog();

                if (win.DialogResult == true)
                {
                    using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                    {
                        if (unitOfWork.CustomerRepository.CheckUseInInvoice(item.Code))
                        {
                            var warning = new winMessageDialog(false, "هشدار", "حذف  " + item.CustomerName + "  به دلیل استفاده در فاکتورها امکان پذیر نمی باشد", "warning");
                            warning.ShowDialog();
                            return;
                        }

                        // The row is removed by ID and the change is committed with Save on the
                        // same unit of work.
                        unitOfWork.CustomerRepository.DeleteById(item.ID);
                        unitOfWork.CustomerRepository.Save();

                        var mainWindow = (MainWindow)App.Current.MainWindow;
                        // The frame's content is replaced by a new instance of this control, whose
                        // Loaded handler runs RefreshGrid again. The current tab, search text and
                        // page are not kept.
                        mainWindow.frmMain.NavigationService.Navigate(null);
                        mainWindow.frmMain.NavigationService.Navigate(new ObtaRex.MainPages.usercontrolCustomer());
                    }
                }
            }
        }

        private void btnImportFormExcel_Click(object sender, RoutedEventArgs e)
        {
            var winImport = new winImportCustomer
            {
                ShowInTaskbar = false,
                Owner = App.Current.MainWindow,
            };
            winImport.ShowDialog();
        }

        /// <summary>
        /// Exports every customer to an .xlsx file, one row per customer, into a folder the user
        /// picks. Any failure, including an empty customer list, is shown in an error dialog.
        /// </summary>
        private void btnExportFormExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string folderName = null;

                // A file dialog serves as a folder picker. CheckFileExists is false so the
                // placeholder file name can be accepted, and only its directory is used.
                var folderDialog = new OpenFileDialog
                {
                    Title = "یک پوشه جهت ذخیره فایل اکسل را انتخاب نمایید",
                    CheckFileExists = false,
                    CheckPathExists = true,
                    FileName = "انتخاب پوشه",
                };

                var result = folderDialog.ShowDialog();

                if (result == true)
                {
                    folderName = System.IO.Path.GetDirectoryName(folderDialog.FileName);

                    using (ExcelPackage p = new ExcelPackage())
                    {
                        var ws = p.Workbook.Worksheets.Add("طرف حساب های نرم افزار هشت");

                        List<CustomerViewModel.ForExportExcel> dataAll;
                        using (UnitOfWork unit = new UnitOfWork(AppSetting.DbName))
                        {
                            dataAll = unit.CustomerRepository.GetAllForExportExcel().ToList();
                        }

                        _ = ws.Cells[1, 1, 1, dataAll[0].GetType().GetProperties().Length];

                        int columnHeader = 1;
                        // Header cells come from the display names of the first item's properties.
                        // With no customers, dataAll[0] throws and the catch below reports the
                        // failure.
                        foreach (var prop in dataAll[0].GetType().GetProperties())
                        {
                            ws.Cells[1, columnHeader].Value = Utilities.GetDisplayName(dataAll[0], prop.Name);
                            columnHeader++;
                        }

                        int rowBody = 2;
                        foreach (var item in dataAll)
                        {
                            // Body rows start at row 2, under the header. Column n+1 gets the
                            // value of the property at index n, the same indexing the header loop
                            // uses.
                            for (int columnbody = 0; columnbody < item.GetType().GetProperties().Length; columnbody++)
                            {
                                ws.Cells[rowBody, columnbody + 1].Value = item.GetType().GetProperties()[columnbody].GetValue(item, null);
                            }

                            rowBody++;
                        }

                        // Slashes and colons are replaced because Windows file names cannot
                        // contain them.
                        var fileDate = Utilities.ConvertToShamsiText(DateTime.Now).Replace("/", "-").Replace(":", "-");
                        p.SaveAs(new System.IO.FileInfo(System.IO.Path.Combine(folderName, "طرف حساب های نرم افزار هشت " + fileDate + ".xlsx")));
                    }

                    // The success dialog is reached only after SaveAs returns.
                    var winAlert = new winMessageDialog(false, "عملیات موفق", "فایل اکسل با موفقیت در مسیر انتخابی ایجاد شد", "success");
                    winAlert.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                var win = new winMessageDialog(false, "خطا", "ایحاد فایل اکسل با خطا مواجه شد" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Prints the same export data through the Stimulsoft template CustomerList.mrt in the
        /// Prints folder under the application directory. A missing template or any exception is
        /// reported in a dialog.
        /// </summary>
        private void btnPrintList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<CustomerViewModel.ForExportExcel> dataAll;
                using (UnitOfWork unit = new UnitOfWork(AppSetting.DbName))
                {
                    dataAll = unit.CustomerRepository.GetAllForExportExcel().ToList();
                }

                StiReport report = new StiReport();
                var repAddress = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Prints" + "\\" + "CustomerList.mrt");

                if (System.IO.File.Exists(repAddress))
                {
                    report.Load(repAddress);
                    // The data is registered under the name DsCustomer, which the template's data
                    // source has to use.
                    report.RegData("DsCustomer", dataAll);
                    report.ShowWithWpf();
                }
                else
                {
                    var win = new winMessageDialog(false, "خطا", "خطا در بارگذاری فایل چاپ" + Environment.NewLine + "فایل چاپ موجود نمی باشد", "error");
                    win.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                var win = new winMessageDialog(false, "خطا", "خطا در آماده سازی فایل چاپ" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Steps back one page and stops at page 1. A throwaway button carries the target page in
        /// Tag for PageButton_Click.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (this.currentPage > 1)
            {
                Button button = new Button();
                button.Tag = this.currentPage - 1;
                this.PageButton_Click(button, new RoutedEventArgs());
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next is bounded by pageCount, which PageButton_Click last set for the current tab
            // and search.
            if (this.currentPage < this.pageCount)
            {
                Button button = new Button();
                button.Tag = this.currentPage + 1;
                this.PageButton_Click(button, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Timer that waits for typing to pause in the search box; InitializeFilterTimer creates it
        /// when the control loads.
        /// </summary>
        private DispatcherTimer filterTimer;

        /// <summary>
        /// Restarting the timer on every keystroke means the search runs once, two seconds after
        /// the last change. The icon shows that a search is pending.
        /// </summary>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.filterTimer.Stop();
            this.filterTimer.Start();
            this.icoSearch.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Highlights the given tab and restores the previous tab's own style. The argument must be
        /// a Button.
        /// </summary>
        private void ChangeBackgroundTabButton(object sender)
        {
            var button = sender as Button;

            if (this.previousTabButtonClicked != null)
            {
                this.previousTabButtonClicked.Style = this.previousTabButtonStyle;
            }

            this.previousTabButtonClicked = button;
            // The style is saved before it is overwritten, so the next call can restore it.
            this.previousTabButtonStyle = button.Style;
            button.Style = (Style)App.Current.Resources["tabButtonClick"];
        }

        /// <summary>
        /// The status tabs keep the search text and filteredData, so a search stays applied across
        /// tabs.
        /// </summary>
        private void tabAllCustomer_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeBackgroundTabButton(this.tabAllCustomer);
            this.filterStatus = -1;
            // Each tab starts again at page 1, since the page count follows the tab.
            this.currentPage = 1;

            // An empty customer table, judged by the total from RefreshGrid, loads nothing.
            if (this.CountAllCustomer > 0)
            {
                this.PageButton_Click(new Button { Tag = this.currentPage }, new RoutedEventArgs());
            }
        }

        private void tabActiveCustomer_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeBackgroundTabButton(this.tabActiveCustomer);
            // Status 1 limits the list and count queries to the active tab.
            this.filterStatus = 1;
            this.currentPage = 1;

            if (this.CountAllCustomer > 0)
            {
                this.PageButton_Click(new Button { Tag = this.currentPage }, new RoutedEventArgs());
            }
        }

        private void tabDisableCustomer_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeBackgroundTabButton(this.tabDisableCustomer);
            // Status 0 limits the list and count queries to the disabled tab.
            this.filterStatus = 0;
            this.currentPage = 1;

            if (this.CountAllCustomer > 0)
            {
                this.PageButton_Click(new Button { Tag = this.currentPage }, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Two seconds of no typing triggers the search.
        /// </summary>
        private void InitializeFilterTimer()
        {
            this.filterTimer = new System.Windows.Threading.DispatcherTimer();
            this.filterTimer.Interval = TimeSpan.FromSeconds(2);
            this.filterTimer.Tick += this.FilterTimer_Tick;
        }

        /// <summary>
        /// Stopping the timer first makes each pause run the filter exactly once.
        /// </summary>
        private void FilterTimer_Tick(object sender, EventArgs e)
        {
            this.filterTimer.Stop();
            this.ApplyFilter();
            this.icoSearch.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Applies the search box text from page 1. Clearing the box switches back to the
        /// unfiltered status query.
        /// </summary>
        private void ApplyFilter()
        {
            this.currentPage = 1;

            if (this.txtFilter.Text != string.Empty)
            {
                this.filteredData = true;
            }
            else
            {
                this.filteredData = false;
            }

            if (this.CountAllCustomer > 0)
            {
                // The click is routed through the first pager button, which is always page 1.
                this.PageButton_Click(this.stkPagingButtons.Children[this.currentPage - 1], new RoutedEventArgs());
            }
        }
        #endregion
    }
}
