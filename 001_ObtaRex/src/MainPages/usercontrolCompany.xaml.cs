/*
 * Shows the company list in a WPF grid twenty rows at a time, with numbered pager buttons, a
 * delayed text search and three tabs for all, active and inactive companies. Every page load goes
 * through PageButton_Click. It reads the shared currentPage, filteredData and filterStatus fields,
 * asks the "Maindb" unit of work for one page and a match count, and rebuilds the pager from that
 * count. RefreshGrid has to run first, as the Loaded handler does, because it sets the total count
 * and builds the pager whose first button ApplyFilter clicks later. Add, edit, delete, Excel
 * export and printing use the same company repository, and adding is also gated by the license
 * file and the count shown in lblCount.
 */
using System.Collections.ObjectModel;
using System.Data;
using ObtaRex.AddPages;
using ObtaRex.Models;
using ObtaRex.ViewModels;
using OfficeOpenXml;
using Stimulsoft.Report;
using DataTable = System.Data.DataTable;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

namespace ObtaRex.MainPages
{
    /// <summary>
    /// Interaction logic for usercontrolCompany.xaml
    /// </summary>
    public partial class usercontrolCompany : UserControl
    {
        /// <summary>
        /// Paging state for the grid. currentPage is 1-based, pageCount is derived from pageSize
        /// and the number of companies the search and tab match, and filterStatus -1 means all, 1
        /// active and 0 inactive, as the three tab handlers set it.
        /// </summary>
        int pageSize = 20, currentPage = 1, pageCount = 1, CountAllCompany = 0, filterStatus =-1;
        /// <summary>
        /// True while the search box held text at the last timer tick; PageButton_Click then uses
        /// the filtered queries instead of the plain list queries.
        /// </summary>
        bool filteredData;
        public usercontrolCompany()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            icoSearch.Visibility = Visibility.Hidden;
             
            RefreshGrid();
            
            ChangeBackgroundTabButton(tabAllCompany);

            // txtFilter_TextChanged stops and starts this timer, so it has to be created here
            // before the search box is used.
            InitializeFilterTimer();

            // Counter and demo setups can't add companies; btnAddCompany_Click repeats this check
            // and also checks the plugin invoice count.
            if (AppSetting.IsCounter || AppSetting.Demo)
            {
                btnAddCompany.IsEnabled = false;
            }
        }

        public void RefreshGrid()
        {
           
            // Cleared first, so the grid stays empty when the count below is zero and no page is
            // loaded.
            datagridCompany.ItemsSource = null;

            using (var work = new UnitOfWork("Maindb"))
            {
                // Total count with no tab or search applied; it feeds lblCount, which
                // ActivateApplication compares with the licensed count, and the pager rebuild test
                // in PageButton_Click.
                CountAllCompany = work.CompanyRepository.GetCount();
                lblCount.Text = CountAllCompany.ToString();
            }

            // Built with the pageCount already held in the field, which is 1 on first load, before
            // it is recomputed below; in either layout the page-1 button comes first, and the
            // lines below click it.
            CreatePagination();

            currentPage = 1;
            // For example, 45 companies with pageSize 20 give Ceiling(2.25) = 3 pages.
            pageCount = (int)Math.Ceiling((double)CountAllCompany / pageSize);

            if (CountAllCompany > 0)
            {
                // Children[0] is the page-1 button; loading it also recomputes pageCount for the
                // current tab and search and rebuilds the pager when needed.
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Rebuilds the pager for pageCount and gives currentPage the pagingButtonSelect style;
        /// each button's Tag holds its page number, which PageButton_Click reads.
        /// </summary>
        private void CreatePagination()
        {
            stkPagingButtons.Children.Clear();

            // Up to 16 pages, every page gets its own button.
            if (pageCount <= 16)
            {
                for (int n = 1; n <= pageCount; n++)
                {
                    Button btnPage = new Button();
                    btnPage.Content = n.ToString();
                    btnPage.Tag = n;

                    btnPage.Style = n == currentPage ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"];

                    btnPage.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(btnPage);
                }

                return;
            }

            // Above 16 pages the pager shows pages 1–5, an optional "...", a five-page window,
            // another optional "...", then the last six pages starting at pageCount - 5.
            bool showStartDot = true, showEndDot = true;
            // middleStart is the last page of the head and middleEnd the first page of the tail.
            // The window values taken from middle are only defaults: above 16 pages exactly one of
            // the three tests below holds for any current page, so they are always replaced.
            int middle = pageCount / 2, start = 1, middleStart = 5, middleMStart = middle - 2, middleMEnd = middle + 2, middleEnd = pageCount - 5, end = pageCount;

            // Near the tail the window runs into the tail with no dots; with 30 pages middleEnd is
            // 25, so current pages above 21 hide the end dots.
            if (currentPage > middleEnd - 4)
            {
                showEndDot = false;
            }

            // Pages 1–8 hide the start dots, because the window then begins right after page 5.
            if (currentPage < middleStart + 4)
            {
                showStartDot = false;
            }

            // Near the head the window is fixed at pages 6–10.
            if (currentPage <= middleStart + 3)
            {
                middleMStart = middleStart + 1;
                middleMEnd = middleStart + 5;
            }

            // Near the tail the window ends just before the tail; with 30 pages it covers 20–24.
            if (currentPage >= middleEnd - 3)
            {
                middleMStart = middleEnd - 5;
                middleMEnd = middleEnd - 1;
            }

            // Otherwise the window is centred on the current page; page 15 of 30 shows 1–5 … 13–17
            // … 25–30.
            if (currentPage > middleStart + 3 && currentPage < middleEnd - 3)
            {
                middleMStart = currentPage - 2;
                middleMEnd = currentPage + 2;
            }

            for (int n = start; n <= middleStart; n++)
            {
                Button btnPage = new Button();
                btnPage.Content = n.ToString();
                btnPage.Tag = n;

                btnPage.Style = n == currentPage ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"];

                btnPage.Click += PageButton_Click;
                stkPagingButtons.Children.Add(btnPage);
            }

            // The dots are a plain TextBlock with no click handler.
            if (showStartDot)
            {
                TextBlock txt = new TextBlock();
                txt.Text = "...";
                txt.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#6c7682"));
                txt.VerticalAlignment = VerticalAlignment.Center;
                txt.FontSize = 15;
                txt.Margin = new Thickness(10, 5, 10, 5);
                stkPagingButtons.Children.Add(txt);
            }

            for (int n = middleMStart; n <= middleMEnd; n++)
            {
                Button btnPage = new Button();
                btnPage.Content = n.ToString();
                btnPage.Tag = n;

                btnPage.Style = n == currentPage ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"];

                btnPage.Click += PageButton_Click;
                stkPagingButtons.Children.Add(btnPage);
            }

            if (showEndDot)
            {
                TextBlock txt = new TextBlock();
                txt.Text = "...";
                txt.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#6c7682"));
                txt.VerticalAlignment = VerticalAlignment.Center;
                txt.FontSize = 15;
                txt.Margin = new Thickness(10, 5, 10, 5);
                stkPagingButtons.Children.Add(txt);
            }

            // The tail ends at pageCount, so the last page always has a button.
            for (int n = middleEnd; n <= end; n++)
            {
                Button btnPage = new Button();
                btnPage.Content = n.ToString();
                btnPage.Tag = n;

                btnPage.Style = n == currentPage ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"];

                btnPage.Click += PageButton_Click;
                stkPagingButtons.Children.Add(btnPage);
            }
        }

        /// <summary>
        /// Loads the page held in the sender's Tag. Only the Tag is read, so the sender can be a
        /// pager button or a throwaway Button made by Prev, Next or a tab handler.
        /// </summary>
        private void PageButton_Click(object sender, RoutedEventArgs e)
        {
            int page = (int)((Button)sender).Tag;
            currentPage = page;

            // For example, page 3 skips 40 rows and takes the next 20.
            int skip = (page - 1) * pageSize;

            // The search text and filterStatus go to the filter queries together, so a search
            // stays within the chosen tab.
            if (filteredData)
            {
                using (var work = new UnitOfWork("Maindb"))
                {
                    var dataFilter = new ObservableCollection<CompanyViewModel.ForList>(work.CompanyRepository.GetByFilter(txtFilter.Text, skip, pageSize, filterStatus));
                    datagridCompany.ItemsSource = dataFilter;
                    pageCount = (int)Math.Ceiling((double)work.CompanyRepository.GetCountByFilter(txtFilter.Text, filterStatus) / pageSize);
                }
            }
            else
            {
                using (var work = new UnitOfWork("Maindb"))
                {
                    var data = new ObservableCollection<CompanyViewModel.ForList>(work.CompanyRepository.GetAllForList(skip, pageSize, filterStatus).ToList());
                    datagridCompany.ItemsSource = data;
                    pageCount = (int)Math.Ceiling((double)work.CompanyRepository.GetCount(filterStatus) / pageSize);
                }
            }
            // The pager and Next follow the rows this search and tab match. There is always one
            // page, so ApplyFilter still finds the page-1 button after a search with no match.
            pageCount = pageCount == 0 ? 1 : pageCount;

            // The test uses the total count of all companies, not the filtered count; with 20 or
            // fewer companies the pager built in RefreshGrid is kept as it is.
            if (CountAllCompany > pageSize)
            {
                CreatePagination();
            }
        }

        public void btnAddCompany_Click(object sender, RoutedEventArgs e)
        {
            // Refused outright under counter or demo mode or any plugin invoice count; otherwise
            // ActivateApplication must return true before AddCompany opens with IDCompany 0 for a
            // new record.
            if (AppSetting.IsCounter || AppSetting.Invoice_Count_Plugin > 0 || AppSetting.Demo)
            {
                winMessageDialog message = new winMessageDialog(false, "خطا", "شما مجاز به ایجاد شرکت جدید نیستید", "error");
                message.ShowDialog();
                return;
            }

            if (ActivateApplication())
            {
                AddCompany frmAddCompany = new AddCompany
                {
                    ShowInTaskbar = false,
                    firstTime = false,
                    Owner = Application.Current.MainWindow,
                    IDCompany = 0
                };
                frmAddCompany.OpenForm();
                frmAddCompany.ShowDialog();
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is cast to the list view model; with no selection it is null and the
            // handler does nothing.
            CompanyViewModel.ForList selectedData = (CompanyViewModel.ForList)datagridCompany.SelectedItem;

            if (selectedData != null)
            {
                int companyId = selectedData.ID;

                // The same dialog used for adding, given the selected row's ID instead of 0.
                AddCompany frmAddCompany = new AddCompany
                {
                    ShowInTaskbar = false,
                    firstTime = false,
                    Owner = Application.Current.MainWindow,
                    IDCompany = companyId
                };
                frmAddCompany.OpenForm();
                frmAddCompany.ShowDialog();
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            CompanyViewModel.ForList selectedData = (CompanyViewModel.ForList)datagridCompany.SelectedItem;

            // The company with ID 1 is refused before any confirmation is asked.
            if (selectedData != null && selectedData.ID == 1)
            {
                winMessageDialog message = new winMessageDialog(false, "هشدار", "حذف شرکت پیش فرض امکان پذیر نمی باشد", "warning");
                message.ShowDialog();
                return;
            }

            if (selectedData != null)
            {
                winMessageDialog message = new winMessageDialog(true, "هشدار",
                 "آیا از حذف " + " " + selectedData.CompanyName + " " + " اطمینان دارید ؟" + Environment.NewLine + "با انجام عملیات حذف ، کلیه کالاها  و طرف حساب ها و صورت حسابهای شرکت حذف خواهند شد",
                 "warning");

                message.ShowDialog();

                // Only an explicit confirmation goes on; closing the dialog leaves DialogResult
                // false or null.
                if (message.DialogResult == true)
                {
                    CompanyModel companyData = new CompanyModel();
                    using (UnitOfWork work = new UnitOfWork("Maindb"))
                    {
                        // The model is read before the delete so that the same company can be
                        // removed from the main window's CompanyItems list.
                        companyData = work.CompanyRepository.GetById(selectedData.ID);
                        work.CompanyRepository.DeleteById(selectedData.ID);
                        work.CompanyRepository.Save();

                        MainWindow main = Application.Current.MainWindow as MainWindow;
                        main.CompanyItems.Remove(companyData);
                        // Navigating to null and then to a new usercontrolCompany reloads this
                        // page, so the grid, count and pager are rebuilt from the database.
                        main.frmMain.NavigationService.Navigate(null);
                        main.frmMain.NavigationService.Navigate(new usercontrolCompany());
                    }

                    // After the record is saved as deleted, removes that company's SQLite file,
                    // named from DbName, from the Databases folder beside the entry assembly.
                    // File.Delete raises no error if the file is already gone.
                    File.Delete(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + "Databases" + "\\" + selectedData.DbName + ".sqlite3");
                }
            }
        }

        /// <summary>
        /// Returns true when a new company may be created: either the license file beside the
        /// executable is valid and allows more companies than lblCount shows, or the user completes
        /// the activation window.
        /// </summary>
        private bool ActivateApplication()
        {
            LicenseApplication apl = LicenseApplication.LoadLicenseFromFile(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + "license_Brivoro.lic");

            if (apl != null)
            {
                var result = apl.IsValid();

                if (result == true)
                {
                    // Compares the licensed count with the count on screen; a license for 3 with 3
                    // shown refuses, and one for 4 allows. Both strings are read with int.Parse.
                    if (int.Parse(apl.CountCompany) > int.Parse(lblCount.Text))
                    {
                        return true;
                    }
                    else
                    {
                        winMessageDialog message = new winMessageDialog(false, "خطا", "شما مجاز به ایجاد شرکت جدید نیستید", "error");
                        message.ShowDialog();

                        return false;
                    }
                }
                else
                {
                    // For an invalid license the error is shown and then the activation window
                    // opens; a successful activation returns true without the company-count check.
                    winMessageDialog message =
                        new winMessageDialog(false, "خطای فعالسازی", "خطای فعالسازی ! لطفا با واحد پشتیبانی تماس بگیرید", "error");
                    message.ShowDialog();

                    winActivation winActivation = new winActivation()
                    {
                        InApp = false
                    };
                    winActivation.ShowDialog();

                    if (winActivation.DialogResult == true)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // No license could be loaded, so the activation window opens directly.
                winActivation winActivation = new winActivation()
                {
                    InApp = false
                };
                winActivation.ShowDialog();

                if (winActivation.DialogResult == true)
                {
                    return true;
                }
            }

            return false;
        }

        private void btnExportFormExcel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string destinationPath = null;

                // The file dialog stands in for a folder picker: CheckFileExists false and a
                // placeholder file name let the user confirm in any folder, and only the folder of
                // the chosen path is used.
                OpenFileDialog dialog = new OpenFileDialog
                {
                    Title = "یک پوشه جهت ذخیره فایل اکسل را انتخاب نمایید",
                    CheckFileExists = false,
                    CheckPathExists = true,
                    FileName = "انتخاب پوشه"
                };

                if (dialog.ShowDialog() == true)
                {
                    destinationPath = Path.GetDirectoryName(dialog.FileName);

                    using (var package = new ExcelPackage())
                    {
                        var excelWorksheet = package.Workbook.Worksheets.Add("شرکت های نرم افزار نمونه");

                        var items = new List<CompanyViewModel.ForExportExcel>();

                        using (var work = new UnitOfWork("Maindb"))
                        {
                            // The unit of work is disposed as soon as the rows are read; the sheet
                            // is built from the list in memory.
                            items = work.CompanyRepository.GetAllForExportExcel().ToList();
                        }

                        // Both the header and the column count come from items[0]; with no
                        // companies this indexing throws, and the catch shows the error dialog.
                        var header = excelWorksheet.Cells[1, 1, 1, items[0].GetType().GetProperties().Length];

                        int j = 1;
                        foreach (var column in items[0].GetType().GetProperties())
                        {
                            // Row 1 holds each property's display name from
                            // Utilities.GetDisplayName.
                            excelWorksheet.Cells[1, j].Value = Utilities.GetDisplayName(items[0], column.Name);
                            j++;
                        }

                        // Data starts at row 2; column a + 1 lines up with the header because both
                        // loops take GetProperties from the same type.
                        int i = 2;
                        foreach (var item in items)
                        {
                            for (int a = 0; a < item.GetType().GetProperties().Length; a++)
                            {
                                excelWorksheet.Cells[i, a + 1].Value = item.GetType().GetProperties()[a].GetValue(item);
                            }

                            i++;
                        }

                        // The time stamp is Shamsi text with "/" and ":" replaced by "-", since
                        // Windows file names can't hold those characters.
                        string dataTime = Utilities.ConvertToShamsiText(DateTime.Now).Replace("/", "-").Replace(":", "-");

                        package.SaveAs(new FileInfo(Path.Combine(destinationPath, "شرکت های نرم افزار نمونه" + " " + dataTime + ".xlsx")));
                    }

                    // The success message appears only after SaveAs has returned without an
                    // exception.
                    winMessageDialog message = new winMessageDialog(false, "عملیات موفق", "فایل اکسل با موفقیت در مسیر انتخابی ایجاد شد", "success");
                    message.ShowDialog();
                }
            }
            catch (Exception a)
            {
                winMessageDialog message = new winMessageDialog(false, "خطا", "ایحاد فایل اکسل با خطا مواجه شد" + Environment.NewLine + a.Message, "error");
                message.ShowDialog();
            }
        }

        /// <summary>
        /// Prints the same rows the export uses: they are registered as "DsCompany" in the
        /// CompanyList.mrt template under Prints in the base directory and shown in the Stimulsoft
        /// WPF viewer.
        /// </summary>
        private void btnPrintList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var items = new List<CompanyViewModel.ForExportExcel>();

                using (var work = new UnitOfWork("Maindb"))
                {
                    items = work.CompanyRepository.GetAllForExportExcel().ToList();
                }

                StiReport stiReport = new StiReport();
                string reportfile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Prints\CompanyList.mrt");
                if (File.Exists(reportfile))
                {
                    stiReport.Load(reportfile);
                    stiReport.RegData("DsCompany", items);
                    stiReport.ShowWithWpf();
                }
                else
                {
                    winMessageDialog message = new winMessageDialog(false, "خطا", "خطا در بارگذاری فایل چاپ" + Environment.NewLine + "فایل چاپ موجود نمی باشد", "error");
                    message.ShowDialog();
                }
            }
            catch (Exception a)
            {
                winMessageDialog message = new winMessageDialog(false, "خطا", "خطا در آماده سازی فایل چاپ" + Environment.NewLine + a.Message, "error");
                message.ShowDialog();
            }
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing on page 1; otherwise a throwaway Button tagged with the previous page
            // reuses PageButton_Click.
            if (currentPage > 1)
            {
                Button btn = new Button();
                btn.Tag = currentPage - 1;
                PageButton_Click(btn, new RoutedEventArgs());
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // pageCount follows the current search and tab, as PageButton_Click sets it, so Next
            // stops at the last matching page.
            if (currentPage < pageCount)
            {
                Button btn = new Button();
                btn.Tag = currentPage + 1;
                PageButton_Click(btn, new RoutedEventArgs());
            }
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stopping and starting again resets the two-second interval on each keystroke, so the
            // search runs only after typing pauses; the icon shows a search is pending.
            filterTimer.Stop();
            filterTimer.Start();

            icoSearch.Visibility = Visibility.Visible; 
        }

        /// <summary>
        /// The highlighted tab and the style it had before it was highlighted, put back when
        /// another tab is chosen.
        /// </summary>
        Button previousTabButtonClicked;
        Style previousTabButtonStyle;

        /// <summary>
        /// Restores the last tab's saved style, saves the new tab's own style and then applies
        /// tabButtonClick. Clicking the same tab twice first restores its style, so the saved style
        /// is its own and never tabButtonClick.
        /// </summary>
        private void ChangeBackgroundTabButton(object sender)
        {
            Button btnClick = sender as Button;

            if (previousTabButtonClicked != null)
            {
                previousTabButtonClicked.Style = previousTabButtonStyle;
            }

            previousTabButtonClicked = btnClick;
            previousTabButtonStyle = btnClick.Style;
            btnClick.Style = (Style)Application.Current.Resources["tabButtonClick"];
        }

        private void tabAllCompany_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabAllCompany);
            // Each tab starts again at page 1, since the page count follows the tab.
            filterStatus = -1;
            currentPage = 1;

            // With no companies at all no query runs, and the grid stays as RefreshGrid left it.
            if (CountAllCompany > 0)
            {
                // A new Button tagged with page 1 is passed instead of a pager child, since only
                // its Tag is read.
                PageButton_Click(new Button { Tag = currentPage }, new RoutedEventArgs());
            }
        }

        private void tabActiveCompany_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabActiveCompany);
            
            filterStatus = 1;
            currentPage = 1;

            if (CountAllCompany > 0)
            {
                PageButton_Click(new Button { Tag = currentPage }, new RoutedEventArgs());
            }
        }

        private void tabDisableCompany_Click(object sender, RoutedEventArgs e)
        {
            ChangeBackgroundTabButton(tabDisableCompany);

            filterStatus = 0;
            currentPage = 1;

            if (CountAllCompany > 0)
            {
                PageButton_Click(new Button { Tag = currentPage }, new RoutedEventArgs());
            }
        }

        private DispatcherTimer filterTimer;

        /// <summary>
        /// Called once from the Loaded handler; the tick handler is attached here.
        /// </summary>
        private void InitializeFilterTimer()
        {
            filterTimer = new DispatcherTimer();
            filterTimer.Interval = TimeSpan.FromSeconds(2);
            filterTimer.Tick += FilterTimer_Tick;
        }

        private void FilterTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so each pause in typing gives a single search; the next keystroke
            // starts the timer again.
            filterTimer.Stop();

            ApplyFilter();

            icoSearch.Visibility = Visibility.Hidden;
        }

        private void ApplyFilter()
        {
            // A search always starts at page 1. An empty box turns the filtered queries off, so
            // clearing it lists all companies of the current tab.
            currentPage = 1;

            if (txtFilter.Text != "")
            {
                filteredData = true;
            }
            else
            {
                filteredData = false;
            }

            if (CountAllCompany > 0)
            {
                // The first pager child is the page-1 button, which PageButton_Click reads through
                // its Tag.
                PageButton_Click(stkPagingButtons.Children[currentPage - 1], new RoutedEventArgs());
            }
        }
    }
}
