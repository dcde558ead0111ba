/*
 * Shows the product list in a data grid, one page of 100 rows at a time, with tabs that narrow the
 * list by status, a search box, and buttons to add, edit, delete, import, export to Excel and
 * print. RefreshGrid reads the total count, builds the pager and loads page 1 through
 * PageButton_Click. Every other navigation path (page buttons, Prev, Next, tabs and search) also
 * goes through PageButton_Click, passing a Button whose Tag holds the wanted page number. The
 * fields currentPage, pageCount, filterStatus and filteredData carry the paging and filter state
 * between these calls, and PageButton_Click rebuilds the pager from them. Search input is
 * debounced by a DispatcherTimer that is only created in UserControl_Loaded.
 */
using ObtaRex.AddPages;
using ObtaRex.Models;
using ObtaRex.ViewModels;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Stimulsoft.Report;

namespace ObtaRex.MainPages
{
    public partial class usercontrolKala : UserControl
    {
        /// <summary>
        /// Total product count with no status or search filter, read in RefreshGrid; nothing loads
        /// while it is 0, and it decides whether the pager is rebuilt.
        /// </summary>
        int CountAllKala;
        /// <summary>
        /// Rows per page; page n skips (n - 1) * 100 rows, so page 3 starts at row 201.
        /// </summary>
        int pageSize = 100;
        /// <summary>
        /// One-based number of the page shown; each tab click, search and refresh resets it to 1.
        /// </summary>
        int currentPage = 1;
        /// <summary>
        /// Page count for the current tab and search, recomputed on each page load and kept at
        /// least 1; it bounds Next and sizes the pager.
        /// </summary>
        int pageCount = 1;
        /// <summary>
        /// Status passed to the repository queries: the tab handlers set -1 for tabAllKala, 1 for
        /// tabActiveKala and 0 for tabDisableKala.
        /// </summary>
        int filterStatus = -1;
        /// <summary>
        /// True while the search box holds text, which makes PageButton_Click use the filtered
        /// query and count.
        /// </summary>
        bool filteredData = false;
        /// <summary>
        /// Last highlighted tab button and its style from before highlighting, so the next tab
        /// click can restore it.
        /// </summary>
        Button previousTabButtonClicked;
        Style previousTabButtonStyle;
        /// <summary>
        /// Debounce timer for the search box, created in InitializeFilterTimer.
        /// </summary>
        private DispatcherTimer filterTimer;
        public usercontrolKala()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The search icon is shown only while a search is waiting on the timer.
            icoSearch.Visibility = Visibility.Hidden;
            RefreshGrid();
            ChangeBackgroundTabButton(tabAllKala);
            // The timer must exist before txtFilter_TextChanged runs, since that handler stops and
            // starts it directly.
            InitializeFilterTimer();
        }
        public void btnAddKala_Click(object sender, RoutedEventArgs e)
        {
            var winAddKala = new AddKala();
            winAddKala.ShowInTaskbar = false;
            winAddKala.Owner = Application.Current.MainWindow;
            // An IDKala of 0 is passed for a new product, while btnEdit_Click passes the selected
            // row's ID; this window opens modeless, the edit window modal.
            winAddKala.IDKala = 0;
            winAddKala.OpenForm();
            winAddKala.Show();
        }
        public void RefreshGrid()
        {
            // The grid is emptied first, so old rows do not stay visible when the count is zero
            // and no page is loaded.
            datagridKala.ItemsSource = null;
            using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                // A short-lived UnitOfWork is opened for each query here and in the other
                // handlers; none is kept between calls.
                CountAllKala = unitOfWork.KalaRepository.GetCount();
                lblCount.Text = CountAllKala.ToString();

            }
            // The pager is built from the pageCount held at this moment (1 on first load, at least
            // 1 afterwards), so its first child is always the page 1 button clicked below.
            CreatePagination();
            currentPage = 1;
            // Ceiling division: 250 products give 3 pages, 200 give 2.
            pageCount = (int)Math.Ceiling((double)CountAllKala / pageSize);

            if (CountAllKala > 0)
            {
                // Clicking the first pager child loads page 1 through the same path as a user
                // click, which also recomputes pageCount for the current tab and search.
                PageButton_Click((Button)stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }

        }
        /// <summary>
        /// Rebuilds the page buttons. Up to 16 pages get one button each; beyond that it shows
        /// pages 1-5, a five-page middle window and the last six pages, with "..." text blocks
        /// between them. The button for currentPage gets the pagingButtonSelect style.
        /// </summary>
        private void CreatePagination()
        {
            stkPagingButtons.Children.Clear();
            if (pageCount <= 16)
            {
                for (int i = 1; i <= pageCount; i++)
                {
                    Button pageButton = new Button();
                    pageButton.Content = i.ToString();
                    pageButton.Tag = i;
                    pageButton.Style = i == currentPage ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"];
                    pageButton.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(pageButton);
                }
            }
            else
            {
                // Worked example for 30 pages, last block 25-30: page 1 gives 1-5, 6-10, ...,
                // 25-30; page 15 gives 1-5, ..., 13-17, ..., 25-30; page 28 gives 1-5, ..., 20-24,
                // 25-30.
                bool backThreeDot = true;
                bool nextThreeDot = true;
                int middlePage = pageCount / 2;

                int _1 = 1;
                int _5 = 5;
                int _middle_minus_2 = middlePage - 2;
                int _middle_plus_2 = middlePage + 2;
                int _last_minus_5 = pageCount - 5;
                int _last = pageCount;

                // The trailing dots are dropped once currentPage passes pageCount - 9 (page 21 of
                // 30), where the middle window reaches the last block.
                if (currentPage > _last_minus_5 - 4)
                {
                    nextThreeDot = false;

                }
                // The leading dots are dropped below page 9, where the middle window starts right
                // after page 5.
                if (currentPage < _5 + 4)
                {
                    backThreeDot = false;
                }

                // Exactly one of the three window rules below applies: pages up to 8 pin the
                // window to 6-10, pages from pageCount - 8 pin it to the five pages before the
                // last block, and pages in between center it on currentPage.
                if (currentPage <= _5 + 3)
                {
                    _middle_minus_2 = _5 + 1;
                    _middle_plus_2 = _5 + 5;
                }

                if (currentPage >= _last_minus_5 - 3)
                {
                    _middle_minus_2 = _last_minus_5 - 5;
                    _middle_plus_2 = _last_minus_5 - 1;
                }

                if (currentPage > _5 + 3 && currentPage < _last_minus_5 - 3)
                {
                    _middle_minus_2 = currentPage - 2;
                    _middle_plus_2 = currentPage + 2;
                }

                // First block: always pages 1 to 5.
                for (int i = _1; i <= _5; i++)
                {
                    Button pageButton = new Button();
                    pageButton.Content = i.ToString();
                    pageButton.Tag = i;
                    pageButton.Style = i == currentPage ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"];
                    pageButton.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(pageButton);
                }
                if (backThreeDot)
                {
                    var textblock = new TextBlock();
                    textblock.Text = "...";
                    textblock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7682"));
                    textblock.VerticalAlignment = VerticalAlignment.Center;
                    textblock.FontSize = 15;
                    textblock.Margin = new Thickness(10, 5, 10, 5);
                    stkPagingButtons.Children.Add(textblock);
                }
                for (int i = _middle_minus_2; i <= _middle_plus_2; i++)
                {
                    Button pageButton = new Button();
                    pageButton.Content = i.ToString();
                    pageButton.Tag = i;
                    pageButton.Style = i == currentPage ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"];
                    pageButton.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(pageButton);
                }
                if (nextThreeDot)
                {
                    var textblock = new TextBlock();
                    textblock.Text = "...";
                    textblock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7682"));
                    textblock.VerticalAlignment = VerticalAlignment.Center;
                    textblock.FontSize = 15;
                    textblock.Margin = new Thickness(10, 5, 10, 5);
                    stkPagingButtons.Children.Add(textblock);
                }
                // Last block: six pages, from pageCount - 5 through pageCount.
                for (int i = _last_minus_5; i <= _last; i++)
                {
                    Button pageButton = new Button();
                    pageButton.Content = i.ToString();
                    pageButton.Tag = i;
                    pageButton.Style = i == currentPage ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"];
                    pageButton.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(pageButton);
                }
            }

        }
        /// <summary>
        /// Loads one page into the grid. The page number comes from the sender's Tag, so Prev,
        /// Next, tabs and search can pass a throwaway Button. With search text it uses the filtered
        /// query and count with txtFilter.Text and filterStatus; otherwise it uses the status-only
        /// query and count. pageCount is then recomputed from that count.
        /// </summary>
        private void PageButton_Click(object sender, RoutedEventArgs e)
        {
            int pageId = (int)((Button)sender).Tag;
            currentPage = pageId;
            // Page 3 with 100 rows per page skips 200 rows.
            int skipRow = (pageId - 1) * pageSize;
            if (filteredData)
            {
                using(UnitOfWork unitOfWork=new UnitOfWork(AppSetting.DbName))
                {
                    var kalaList = new ObservableCollection<KalaViewModel.ForList>(unitOfWork.KalaRepository.GetByFilterForList(txtFilter.Text,skipRow, pageSize, filterStatus));
                    datagridKala.ItemsSource = kalaList;
                    pageCount = (int)Math.Ceiling((double)unitOfWork.KalaRepository.GetCountByFilter(txtFilter.Text, filterStatus) / pageSize);

                }
            }
            else
            {
                using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    var kalaList = new ObservableCollection<KalaViewModel.ForList>(unitOfWork.KalaRepository.GetAllForList(skipRow,pageSize,filterStatus).ToList());
                    datagridKala.ItemsSource = kalaList;
                    pageCount = (int)Math.Ceiling((double)unitOfWork.KalaRepository.GetCount(filterStatus) / pageSize);

                }

            }
            // The pager and Next follow the rows this search and tab match. There is always one
            // page, so ApplyFilter still finds the page-1 button after a search with no match.
            pageCount = pageCount == 0 ? 1 : pageCount;

            // The pager is rebuilt only when the unfiltered total exceeds one page; with 100
            // products or fewer, the buttons built in RefreshGrid stay as they are.
            if (CountAllKala > pageSize)
            {
                CreatePagination();
            }
            // Scrolls back to the first row so a new page does not open at the old scroll
            // position; the guard avoids indexing an empty grid.
            if (datagridKala.Items.Count > 0)
            {
                datagridKala.ScrollIntoView(datagridKala.Items[0]);
            }
            datagridKala.UpdateLayout();
        }

        /// <summary>
        /// Opens the editor modally for the selected row; nothing happens when no row is selected.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            KalaViewModel.ForList kala = (KalaViewModel.ForList)datagridKala.SelectedItem;
            if (kala != null)
            {
                var idKala = kala.ID;
                var winAddKala = new AddKala();
                winAddKala.ShowInTaskbar = false;
                winAddKala.Owner = Application.Current.MainWindow;
                winAddKala.IDKala = idKala;
                winAddKala.OpenForm();
                winAddKala.ShowDialog();
            }

        }

        /// <summary>
        /// Deletes the selected product after confirmation. If CheckUseInInvoice reports the
        /// product is used in an invoice, it shows a warning and returns before any delete.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            KalaViewModel.ForList kala = (KalaViewModel.ForList)datagridKala.SelectedItem;
            if (kala != null)
            {
                var frmMsg = new winMessageDialog(true, "هشدار", "آیا از حذف  " + kala.KalaName + "  اطمینان دارید ؟", "warning");
                frmMsg.ShowDialog();
                if (frmMsg.DialogResult == true)
                {

                    using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                    {
                        if (unitOfWork.KalaRepository.CheckUseInInvoice(kala.ID))
                        {
                            var frmMsgError = new winMessageDialog(false, "هشدار", "حذف  " + kala.KalaName + "  به دلیل استفاده در فاکتورها امکان پذیر نمی باشد", "warning");
                            frmMsgError.ShowDialog();
                            return;
                        }
                        unitOfWork.KalaRepository.DeleteById(kala.ID);
                        // Save persists the delete before the view is replaced.
                        unitOfWork.KalaRepository.Save();
                        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                        // Navigating to null and then to a new usercontrolKala replaces this
                        // control; the new instance's Loaded handler reloads the list on the All
                        // tab with fresh paging state.
                        mainWindow.frmMain.NavigationService.Navigate(null);
                        mainWindow.frmMain.NavigationService.Navigate(new usercontrolKala());
                    }
                }

            }

        }

        /// <summary>
        /// Import runs in a modal window, so this handler returns only after that window closes.
        /// </summary>
        private void btnImportFormExcel_Click(object sender, RoutedEventArgs e)
        {
            var winImportKala = new UtilityPages.winImportKala();
            winImportKala.ShowInTaskbar = false;
            winImportKala.Owner = Application.Current.MainWindow;
            winImportKala.ShowDialog();

        }

        /// <summary>
        /// Exports every product to a new .xlsx file in a folder the user picks. Any exception is
        /// caught and shown in an error dialog, including the one thrown by reading kalaList[0]
        /// when there are no products.
        /// </summary>
        private void btnExportFormExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filePath = null;
                // OpenFileDialog serves as a folder picker: with CheckFileExists off and a
                // placeholder file name, the user can confirm in any folder, and only the
                // directory part of the path is kept.
                var dialog = new OpenFileDialog
                {
                    Title = "یک پوشه جهت ذخیره فایل اکسل را انتخاب نمایید",
                    CheckFileExists = false,
                    CheckPathExists = true,
                    FileName = "انتخاب پوشه"
                };
                if (dialog.ShowDialog() == true)
                {
                    filePath = Path.GetDirectoryName(dialog.FileName);
                    using (ExcelPackage excelPackage = new ExcelPackage())
                    {
                        var worksheet = excelPackage.Workbook.Worksheets.Add("کالاهای نرم افزار هشت");
                        List<KalaViewModel.ForExportExcel> kalaList;
                        using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                        {
                            kalaList = unitOfWork.KalaRepository.GetAllForExportExcel().ToList();
                        };
                        var headerRow = worksheet.Cells[1, 1, 1, kalaList[0].GetType().GetProperties().Length];
                        int indexColumn = 1;
                        // The header row uses the display name of each property of the export
                        // model, read in the same property order used for the values below, so
                        // each header sits over its values.
                        foreach (var item in kalaList[0].GetType().GetProperties())
                        {
                            worksheet.Cells[1, indexColumn].Value = Utilities.GetDisplayName<KalaViewModel.ForExportExcel>(kalaList[0], item.Name);
                            indexColumn++;
                        }
                        int indexRow = 2;
                        foreach (var item in kalaList)
                        {
                            // EPPlus cells are 1-based, so property index 0 goes to column 1, and
                            // data starts on row 2 under the header.
                            for (int __index = 0; __index < item.GetType().GetProperties().Length; __index++)
                            {
                                worksheet.Cells[indexRow, __index + 1].Value = item.GetType().GetProperties()[__index].GetValue(item);
                            }
                            indexRow++;
                        }
                        // Slashes and colons in the Shamsi date text become dashes, because
                        // Windows file names cannot contain them.
                        string dateTime = Utilities.ConvertToShamsiText(DateTime.Now).Replace("/", "-").Replace(":", "-");
                        excelPackage.SaveAs(new FileInfo(Path.Combine(filePath, "کالاهای نرم افزار هشت " + dateTime + ".xlsx")));

                    }

                    // Success is reported only after SaveAs returns without throwing.
                    var frmMsg = new winMessageDialog(false, "عملیات موفق", "فایل اکسل با موفقیت در مسیر انتخابی ایجاد شد", "success");
                    frmMsg.ShowDialog();

                }
            }
            catch (Exception ex)
            {
                var frmMsg = new winMessageDialog(false, "خطا", "ایحاد فایل اکسل با خطا مواجه شد" + System.Environment.NewLine + ex.Message, "error");
                frmMsg.ShowDialog();

            }
        }

        /// <summary>
        /// Previews the full product list with the Stimulsoft template Prints/ProductList.mrt under
        /// the application folder. A missing template shows one error dialog; any exception shows
        /// another.
        /// </summary>
        private void btnPrintList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<KalaViewModel.ForExportExcel> kalaList;
                using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                {
                    kalaList = unitOfWork.KalaRepository.GetAllForExportExcel().ToList();
                };

                StiReport report = new StiReport();
                string reportPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Prints", "ProductList.mrt");

                if (File.Exists(reportPath))
                {
                    report.Load(reportPath);
                    // The list is registered under the name DsKala, the data source name the
                    // template has to use.
                    report.RegData("DsKala", kalaList);

                    report.ShowWithWpf();

                }
                else
                {
                    var frmMsg = new winMessageDialog(false, "خطا", "خطا در بارگذاری فایل چاپ" + System.Environment.NewLine + $"فایل چاپ موجود نمی باشد", "error");
                    frmMsg.ShowDialog();
                }




            }
            catch (Exception ex)
            {
                var frmMsg = new winMessageDialog(false, "خطا", "خطا در آماده سازی فایل چاپ" + System.Environment.NewLine + ex.Message, "error");
                frmMsg.ShowDialog();
            }
        }

        /// <summary>
        /// Takes the same throwaway-Button path into PageButton_Click; on page 1 it does nothing.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage > 1)
            {
                var pageButton = new Button();
                pageButton.Tag = currentPage - 1;
                PageButton_Click(pageButton, new RoutedEventArgs());
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // pageCount reflects the current tab and search, so Next stops at the last page of the
            // filtered result.
            if (currentPage < pageCount)
            {
                var pageButton = new Button();
                pageButton.Tag = currentPage + 1;
                PageButton_Click(pageButton, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Each keystroke restarts the two-second timer, so the search runs once, two seconds after
        /// the last change; typing five letters quickly sends one query.
        /// </summary>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            filterTimer.Stop();
            filterTimer.Start();
            icoSearch.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Gives the previous tab back the style it had before highlighting, saves the new tab's
        /// current style, then applies tabButtonClick; the sender must be a Button.
        /// </summary>
        private void ChangeBackgroundTabButton(object sender)
        {
            Button button = sender as Button;
            if (previousTabButtonClicked != null)
            {
                previousTabButtonClicked.Style = previousTabButtonStyle;
            }
            previousTabButtonClicked = button;
            previousTabButtonStyle = button.Style;
            button.Style = (Style)Application.Current.Resources["tabButtonClick"];
        }

        private void tabAllKala_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabAllKala);
            filterStatus = -1;
            // Each tab starts again at page 1, since the page count follows the tab.
            currentPage = 1;
            if (CountAllKala > 0)
            {
                var pageButton = new Button();
                pageButton.Tag = currentPage;
                PageButton_Click(pageButton, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Same flow as tabAllKala_Click, but lists only products with status 1.
        /// </summary>
        private void tabActiveKala_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabActiveKala);
            filterStatus = 1;
            currentPage = 1;
            if (CountAllKala > 0)
            {
                var pageButton = new Button();
                pageButton.Tag = currentPage;
                PageButton_Click(pageButton, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Same flow as tabAllKala_Click, but lists only products with status 0.
        /// </summary>
        private void tabDisableKala_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabDisableKala);
            filterStatus = 0;
            currentPage = 1;
            if (CountAllKala > 0)
            {
                var pageButton = new Button();
                pageButton.Tag = currentPage;
                PageButton_Click(pageButton, new RoutedEventArgs());
            }
        }
        private void InitializeFilterTimer()
        {
            filterTimer = new DispatcherTimer();
            filterTimer.Interval = TimeSpan.FromSeconds(2); // تایمر پس از توقف تغییرات متن شروع می‌شود
            filterTimer.Tick += FilterTimer_Tick;
        }
        private void FilterTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the tick fire once per pause in typing, rather than every two
            // seconds.
            filterTimer.Stop(); // توقف تایمر بعد از شروع عملیات
            ApplyFilter(); // اجرای عملیات فیلتر
            icoSearch.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Resets to page 1 and picks the filtered or unfiltered queries by whether the search box
        /// is empty; text made only of spaces still counts as a search.
        /// </summary>
        private void ApplyFilter()
        {
            currentPage = 1;
            if (txtFilter.Text != "")
            {
                filteredData = true;
            }
            else
            {
                filteredData = false;
            }
            if(CountAllKala > 0)
            {
                PageButton_Click((Button)stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }
    }
}
