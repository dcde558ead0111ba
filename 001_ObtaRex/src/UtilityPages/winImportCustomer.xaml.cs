/*
 * Lets the user pick an Excel workbook and choose a sheet, then map its columns onto customer
 * fields with a set of combo boxes, check the rows, and insert one customer record per row.
 * Choosing a file opens an ExcelPackage on a worker thread and fills cbxSheet. Selecting a sheet
 * reads that sheet into dataSource, turns the header row into grid columns and mapping entries,
 * and then restores any saved mapping from Settings.ini. In every mapping combo box, index 0 means
 * default or not chosen, and index n stands for element n-1 of each row array. CheckValues,
 * btnSave_Click and the template methods all use that same offset. Saving the data and saving the
 * template both run CheckValues first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using ObtaRex.Models;
using Microsoft.Win32;
using OfficeOpenXml;

namespace ObtaRex.UtilityPages
{
    /// <summary>
    /// Interaction logic for winImportCustomer.xaml
    /// </summary>
    public partial class winImportCustomer : Window
    {
        /// <summary>
        /// Workbook opened by the latest file choice. cbxSheet_SelectionChanged reads sheets from
        /// it, so it must be set before a sheet index is selected.
        /// </summary>
        ExcelPackage excelPackage = null;
        /// <summary>
        /// One object array per data row of the current sheet, holding null for blank cells.
        /// Element i holds sheet column i+1 and matches mapping index i+1. The list also serves as
        /// the grid's ItemsSource, and it is cleared and refilled whenever the sheet changes.
        /// </summary>
        List<object[]> dataSource = new List<object[]>();
        public winImportCustomer()
        {
            InitializeComponent();
            // Save stays off until a sheet has been loaded, because dataSource and the mapping
            // lists are empty before then.
            btnSave.IsEnabled = false;
            lblPleaseWait.Visibility = Visibility.Hidden;
            // The template button appears only after a workbook has loaded without error.
            btnSaveTemplate.Visibility = Visibility.Hidden;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so other buttons are filtered out here.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            string selectedFileName;
            try
            {
                OpenFileDialog od = new OpenFileDialog();
                od.Filter = "Excel Files (*.xlsx, *.xls, *.csv)| *.xlsx;*.xls;*.csv";
                od.Title = "لطفا فایل اکسل را انتخاب نمایید";
                if (od.ShowDialog() == true)
                {
                    //Excel Sheets
                    btnSelectFile.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    lblPleaseWait.Visibility = Visibility.Visible;

                    cbxSheet.IsEnabled = false;
                    selectedFileName = od.FileName;
                    // The worker opens the package and counts its sheets. Every control change
                    // goes through Dispatcher.Invoke, because WPF controls can only be touched on
                    // the thread that created them.
                    Thread readfileThread = new Thread(() => //استفاده از Thread برای جلوگیری از قفل شدن
                    {
                        try
                        {
                            //اضافه کردن شیت های اکسل به کمبوباکس
                            excelPackage = new ExcelPackage(new System.IO.FileInfo(selectedFileName));
                            int numberOfSheets = excelPackage.Workbook.Worksheets.Count;
                            this.Dispatcher.Invoke(() =>
                            {
                                cbxSheet.Items.Clear();
                                // Worksheets is indexed from 1 here, so combo entry 0 holds
                                // Worksheets[1]. cbxSheet_SelectionChanged adds 1 to SelectedIndex
                                // to undo the same offset.
                                for (int i = 1; i <= numberOfSheets; i++)
                                {
                                    cbxSheet.Items.Add(excelPackage.Workbook.Worksheets[i].Name);
                                }
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Hidden;
                                // After Items.Clear the selection is -1, so setting 0 is a change
                                // when a sheet exists. That change raises
                                // cbxSheet_SelectionChanged, which loads the first sheet.
                                cbxSheet.SelectedIndex = 0;
                                btnSaveTemplate.Visibility = Visibility.Visible;
                            });
                        }
                        catch (Exception ex)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                // This catch runs on the worker thread, so the dialog and the
                                // control reset are posted to the UI thread. The dialog shows the
                                // exception message.
                                winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + "!لطفا فایل اکسل بسته باشد" + Environment.NewLine + ex.Message, "error");
                                mesdialog.ShowDialog();
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Hidden;
                                cbxSheet.SelectedIndex = 0;
                            });
                        }
                        
                    });
                    // A background thread does not keep the process alive if the window closes
                    // while a read is still running.
                    readfileThread.IsBackground = true;
                    readfileThread.SetApartmentState(ApartmentState.STA);
                    readfileThread.Start();
                }
            }
            catch (Exception ex)
            {
                // This catch covers only the dialog and thread setup. Exceptions raised on the
                // worker do not reach this thread and are handled by the inner catch.
                winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + ex.Message, "error");
                mesdialog.ShowDialog();
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // CheckValues shows its own dialog before returning false, so a failed check simply
            // ends the click.
            if (CheckValues())
            {
                try
                {
                    // Each customer's BgColor is drawn from these 20 entries with
                    // random.Next(Count), which returns 0 to 19.
                    var colorsList = new List<string> { "#F44336", "#E91E63", "#9C27B0", "#673AB7", "#3F51B5", "#2196F3", "#03A9F4", "#00BCD4", "#009688", "#4CAF50", "#8BC34A", "#CDDC39", "#FFEB3B", "#FFC107", "#FF9800", "#FF5722", "#795548", "#9E9E9E", "#607D8B", "#333333" };
                    Random random = new Random();
                    // When the code column is left at default, codes are numbered from the value
                    // GetMaxCode returns, one per row in dataSource order. For example, if
                    // GetMaxCode returns 57, three rows get ID and Code 57, 58 and 59.
                    long endfreecode = 1;
                    // The database is queried only in the default case. When a code column is
                    // chosen, this counter still increases but is never read.
                    if (cbxCode.SelectedIndex == 0)
                    {
                        using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                        {
                            endfreecode = unitOfWork.CustomerRepository.GetMaxCode();
                        }
                    }
                    // The button caption is swapped while saving, and each exit path (success,
                    // inner error, outer error) sets the original text back.
                    txtButtonSave.Text = "در حال ذخیره اطلاعات ...";
                    btnSave.IsEnabled = false;
                    lblPleaseWait.Visibility = Visibility.Visible;
                    // The worker thread only posts the loop to the Dispatcher, so the inserts run
                    // on the UI thread. An exception thrown there is caught inside the posted
                    // code, as the catch below covers only the GetMaxCode call and the setup.
                    Thread insertThread = new Thread(() => //استفاده از Thread برای جلوگیری از قفل شدن
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            winMessageDialog mesdialog = new winMessageDialog(false, "عملیات درحال انجام", "درحال ارسال", "warning");
                            mesdialog.Show();
                            mesdialog.Close();
                            try
                            {
                            // Each row is inserted and saved in its own UnitOfWork. If a later row
                            // throws, the rows before it stay saved, the catch reports the error,
                            // and the window stays open.
                            foreach (object[] row in dataSource)
                            {
                                int randomgUnit = random.Next(colorsList.Count);
                                var randgomColor = colorsList[randomgUnit];

                                // For each optional field, a combo index of 0 gives the default
                                // (an empty string, or Kind 1); otherwise the value is read from
                                // element SelectedIndex-1, so cbxTell at index 3 reads row[2]. ID
                                // and Code both parse the same cell as a long. CharName is the
                                // first character of the name, which CheckValues has already
                                // required to be non-empty. Kind passes the cell text through
                                // Utilities.OneIfEmpty before int.Parse.
                                var customer = new CustomerModel()
                                {
                                    ID = cbxCode.SelectedIndex != 0? long.Parse(row[cbxCode.SelectedIndex - 1].ToString()) : endfreecode,
                                    Code = cbxCode.SelectedIndex != 0 ? long.Parse(row[cbxCode.SelectedIndex - 1].ToString()) : endfreecode,
                                    CharName = row[cbxName.SelectedIndex - 1]?.ToString().Substring(0, 1),
                                    BgColor = randgomColor,
                                    CustomerName = row[cbxName.SelectedIndex - 1]?.ToString(),
                                    Kind = cbxKind.SelectedIndex != 0 ? int.Parse(Utilities.OneIfEmpty(row[cbxKind.SelectedIndex - 1].ToString())) : 1,
                                    NationalCode = cbxNationalCode.SelectedIndex != 0 ? row[cbxNationalCode.SelectedIndex - 1]?.ToString() : "",
                                    CodeEghtesadi = cbxCodeEghtesadi.SelectedIndex != 0 ? row[cbxCodeEghtesadi.SelectedIndex - 1]?.ToString() : "",
                                    CodePosti = cbxPostalCode.SelectedIndex != 0 ? row[cbxPostalCode.SelectedIndex - 1]?.ToString() : "",
                                    Tell = cbxTell.SelectedIndex != 0 ? row[cbxTell.SelectedIndex - 1]?.ToString() : "",
                                    Address = cbxAddress.SelectedIndex != 0 ? row[cbxAddress.SelectedIndex - 1]?.ToString() : "",
                                    CodeShobe = cbxCodeShobe.SelectedIndex != 0 ? row[cbxCodeShobe.SelectedIndex - 1]?.ToString() : "",
                                    PassportId = cbxPassportId.SelectedIndex != 0 ? row[cbxPassportId.SelectedIndex - 1]?.ToString() : "",
                                    Status  = 1
                                };
                                // A new UnitOfWork per row keeps each insert and save
                                // self-contained.
                                using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                                {
                                    unitOfWork.CustomerRepository.Insert(customer);
                                    unitOfWork.CustomerRepository.Save();
                                }
                                endfreecode++;
                            }
                            btnSave.IsEnabled = true;
                            txtButtonSave.Text = "انتقال اطلاعات به طرف حساب";
                            lblPleaseWait.Visibility = Visibility.Hidden;

                            winMessageDialog mesdialog2 = new winMessageDialog(false, "عملیات موفق", "انتقال اطلاعات طرف حساب با موفقیت انجام پذیرفت", "success");
                            mesdialog2.ShowDialog();
                            // Navigating to null and then to a new usercontrolCustomer builds the
                            // customer page afresh instead of reusing the old instance, so the new
                            // rows can show up.
                            MainWindow mainwindow = (MainWindow)Application.Current.MainWindow;
                            mainwindow.frmMain.NavigationService.Navigate(null);
                            mainwindow.frmMain.NavigationService.Navigate(new MainPages.usercontrolCustomer());
                            this.Close();
                            }
                            catch (Exception ex)
                            {
                                // This error path restores the same controls as the success path
                                // before reporting the exception message.
                                btnSave.IsEnabled = true;
                                txtButtonSave.Text = "انتقال اطلاعات به طرف حساب";
                                lblPleaseWait.Visibility = Visibility.Hidden;
                                winMessageDialog errdialog = new winMessageDialog(false, "خطا", "ذخیره اطلاعات با خطا مواجه شد" + Environment.NewLine + ex.Message, "error");
                                errdialog.ShowDialog();
                            }
                        });
                    });
                    // The worker only hands the loop to the Dispatcher, then ends. A background
                    // thread keeps it from holding the process open.
                    insertThread.IsBackground = true;
                    insertThread.SetApartmentState(ApartmentState.STA);
                    insertThread.Start();
                }
                catch (Exception ex)
                {
                    // This reset restores the caption, Save button and wait label that were
                    // changed before the worker started.
                    btnSave.IsEnabled = true;
                    txtButtonSave.Text = "انتقال اطلاعات به طرف حساب";
                    lblPleaseWait.Visibility = Visibility.Hidden;
                    winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "ذخیره اطلاعات با خطا مواجه شد" + Environment.NewLine + ex.Message, "error");
                    mesdialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Runs checks in a fixed order and stops at the first one that fails, showing a dialog and
        /// returning false. The order is: a name column chosen, every code cell numeric, no code
        /// already in the database, no code repeated in the file, no empty name, then every kind
        /// cell numeric and matching a KindCustomer ID. Any exception also shows a dialog and gives
        /// false, so callers only need the boolean.
        /// </summary>
        private bool CheckValues()
        {
            try
            {
                // rowIndex is the 1-based position in dataSource. Because data starts at sheet row
                // 2, a reported rowIndex of 3 is sheet row 4.
                int rowIndex = 1;
                //بررسی اینکه فیلد نام طرف حساب پر شده است
                if (cbxName.SelectedIndex == 0)
                {
                    winMessageDialog mesdialog = new winMessageDialog(false, "انتخاب مقدار", "لطفا ستون حاوی نام طرف حساب را انتخاب نمایید", "info");
                    mesdialog.ShowDialog();
                    return false;
                }


                //بررسی ستون های اکسل که عدد هستند
                if (cbxCode.SelectedIndex != 0)
                {
                    int index = cbxCode.SelectedIndex - 1;
                    foreach (object[] row in dataSource)
                    {
                        // Every row is tested, and the first non-numeric cell is reported by its
                        // position.
                        if (!Utilities.IsNumeric(row[index]))
                        {
                            winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "در ستون کد در سیستم حسابداری فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine + string.Format("شماره ردیف : {0}", rowIndex) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                            mesdialog.ShowDialog();
                            return false;
                        }
                        rowIndex++;
                    }
                }

                // Reset so the kind check below counts rows from 1 again.
                rowIndex = 1;
                
                //بررسی اینکه کدهای تکراری نباشد
                if (cbxCode.SelectedIndex != 0)
                {
                    List<CustomerModel> CustomerModels = new List<CustomerModel>();
                    using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                    {
                        CustomerModels = unitOfWork.CustomerRepository.GetAll().ToList();
                    };
                    // Codes are compared as strings: database codes through long.ToString, file
                    // cells through the cell object's ToString. A match therefore needs identical
                    // text.
                    var Codes = CustomerModels.Select(x => x.Code.ToString());
                    var excelData = dataSource.Select(d => d[cbxCode.SelectedIndex - 1].ToString());
                    // Intersect yields each shared code once, and those are the codes listed in
                    // the dialog.
                    var duplicates = Codes.Intersect(excelData);
                    if (duplicates.Any())
                    {
                        winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "در ستون کد در سیستم حسابداری مقدار تکراری با اطلاعات نرم افزار وجود دارد" + Environment.NewLine + "شماره های تکراری موجود در نرم افزار : " + string.Join(", ", duplicates.Select(x => x.ToString())) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                        mesdialog.ShowDialog();
                        return false;
                    }
                    
                    // Find duplicate values
                    var duplicatesInExcel = dataSource
                    .GroupBy(x => x[cbxCode.SelectedIndex - 1])
                    .Where(g => g.Count() > 1)
                    .SelectMany(g => g);

                    // If duplicates exist, return false and show error message
                    foreach (var duplicateRow in duplicatesInExcel)
                    {
                        winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "در ستون کد در سیستم حسابداری فایل اکسل مقدار تکراری وجود دارد" + Environment.NewLine + "شماره تکراری فایل اکسل : " + string.Join(", ", duplicatesInExcel.Select(row => row[cbxCode.SelectedIndex - 1]).Distinct()) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                        mesdialog.ShowDialog();
                        return false;
                    }

                }


                //بررسی ستون هایی  که مقداری ندارند
                if (dataSource.Select(d => d[cbxName.SelectedIndex - 1]).Any(v => string.IsNullOrEmpty(v?.ToString())))
                {
                    winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "در ستون نام طرف حساب مقدار خالی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    mesdialog.ShowDialog();
                    return false;
                }
                // Kind cells are checked twice: first each must be numeric, then its text must
                // equal an existing KindCustomer ID.
                if (cbxKind.SelectedIndex != 0)
                {
                    int index = cbxKind.SelectedIndex - 1;
                    foreach (object[] row in dataSource)
                    {
                        if (!Utilities.IsNumeric(row[index]))
                        {
                            winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "در ستون کد نوع فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine + string.Format("شماره ردیف : {0}", rowIndex) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                            mesdialog.ShowDialog();
                            return false;
                        }
                        rowIndex++;
                    }

                    rowIndex = 1;
                    List<KindCustomerModel> kindCustomerModels = new List<KindCustomerModel>();
                    using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                    {
                        kindCustomerModels = unitOfWork.KindCustomerRepository.GetAll().ToList();
                    }
                    // The allowed kinds are the KindCustomer IDs as strings. For example, with IDs
                    // 1, 2 and 3 a cell holding 4 fails the All test, and the dialog lists the
                    // allowed codes.
                    var kindCustomerField = kindCustomerModels.Select(x => x.ID.ToString());

                    if (!dataSource.Select(d => d[cbxKind.SelectedIndex - 1].ToString()).All(x => kindCustomerField.Contains(x)))
                    {
                        winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "در ستون کد نوع کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کدهای مجاز : " + string.Join(", ", kindCustomerField.Select(x => x.ToString())) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                        mesdialog.ShowDialog();
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "خطای بررسی مقادیر" + Environment.NewLine + ex.Message, "error");
                mesdialog.ShowDialog();
                return false;
            }

        }

        /// <summary>
        /// Loads the chosen sheet on a worker thread. Items.Clear in the file handler sets the
        /// index to -1, which raises this handler too, and the check below skips that case.
        /// </summary>
        private void cbxSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxSheet.SelectedIndex >= 0)
            {
                lblPleaseWait.Visibility = Visibility.Visible;
                btnSave.IsEnabled = false;
                cbxSheet.IsEnabled = false;
                // Read here because the worker thread cannot touch the combo box. The +1 converts
                // the 0-based combo index to the 1-based worksheet index.
                int selectedSheet = cbxSheet.SelectedIndex + 1;
                // The grid is detached before the worker clears and refills dataSource, so it does
                // not display the list while it changes.
                datagridCustomer.ItemsSource = null;
                datagridCustomer.Items.Clear();
                Thread readfileThread = new Thread(() => //استفاده از Thread برای جلوگیری از قفل شدن
                {
                    dataSource.Clear();
                    ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets[selectedSheet];
                    // Dimension is null for a sheet with no used cells. The handler then returns
                    // with the grid empty and Save still disabled.
                    if (worksheet.Dimension == null)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            this.lblPleaseWait.Visibility = Visibility.Hidden;
                            this.cbxSheet.IsEnabled = true;
                        });
                        return;
                    }
                    // Row 1 is the header, and data runs from row 2 to the last used row. Every
                    // row gets End.Column entries, so array positions line up with the header
                    // cells.
                    for (int row = 2; row <= worksheet.Dimension.End.Row; row++)
                    {
                        var rowData = new List<Object>();
                        for (int col = 1; col <= worksheet.Dimension.End.Column; col++)
                        {
                            var cell = worksheet.Cells[row, col];
                            // Blank or whitespace-only cells are stored as null. Other cells keep
                            // their raw Value object rather than their display text, so later
                            // checks see the cell's value.
                            if (cell.Value == null || cell.Value.ToString().Trim() == "")
                            {
                                rowData.Add(null);
                            }
                            else
                            {
                                rowData.Add(cell.Value);
                            }
                        }
                        dataSource.Add(rowData.ToArray());
                    }
                    // The header check below runs only when the range value comes back as a
                    // two-dimensional array.
                    var headerRow = worksheet.Cells[1, 1, 1, worksheet.Dimension.End.Column];
                    var headerValue = headerRow.Value;
                    if(headerValue != null)
                    {
                        if(headerValue is object[,] headerArray)
                        {
                            var rows = headerArray.GetLength(0);
                            var columns = headerArray.GetLength(1); // تعداد ستون‌های فایل اکسل

                            for (int i = 0; i < columns; i++)
                            {
                                // A header cell that is not a string, such as a blank or a number,
                                // brings up an error dialog and closes the window.
                                if(!(headerArray[0, i] is String))
                                {
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        winMessageDialog mesdialog = new winMessageDialog(false, "خطا", "در مقدار سر ستون های فایل اکسل مقدار خالی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نموده و مجددا آن را انتخاب نمایید", "error");
                                        mesdialog.ShowDialog();
                                        this.Close();
                                    });
                                }
                            }
                        }
                    }
                    
                    this.Dispatcher.Invoke(() =>
                    {
                        // All ten mapping lists are rebuilt alike: a placeholder at index 0, then
                        // one entry per header cell, so entry n refers to array element n-1.
                        this.datagridCustomer.Columns.Clear();
                        this.cbxCode.Items.Clear();
                        this.cbxCodeEghtesadi.Items.Clear();
                        this.cbxName.Items.Clear();
                        this.cbxKind.Items.Clear();
                        this.cbxNationalCode.Items.Clear();
                        this.cbxPostalCode.Items.Clear();
                        this.cbxTell.Items.Clear();
                        this.cbxAddress.Items.Clear();
                        this.cbxCodeShobe.Items.Clear();
                        this.cbxPassportId.Items.Clear();

                        this.cbxCode.Items.Add("مقدار پیشفرض");
                        this.cbxCodeEghtesadi.Items.Add("مقدار پیشفرض");
                        // cbxName gets a different placeholder because it has no default;
                        // CheckValues rejects index 0 for it.
                        this.cbxName.Items.Add("انتخاب کنید");
                        this.cbxKind.Items.Add("مقدار پیشفرض");
                        this.cbxNationalCode.Items.Add("مقدار پیشفرض");
                        this.cbxPostalCode.Items.Add("مقدار پیشفرض");
                        this.cbxTell.Items.Add("مقدار پیشفرض");
                        this.cbxAddress.Items.Add("مقدار پیشفرض");
                        this.cbxCodeShobe.Items.Add("مقدار پیشفرض");
                        this.cbxPassportId.Items.Add("مقدار پیشفرض");

                        foreach (var cell in headerRow)
                        {
                            DataGridTextColumn column = new DataGridTextColumn();
                            column.Header = cell.Text; // تنظیم نام ستون
                            // The binding path "[n]" indexes into each object array row.
                            // Start.Column is 1-based, so column A binds to [0].
                            column.Binding = new Binding(string.Format("[{0}]", cell.Start.Column - 1)); // تنظیم Binding داده
                            column.MinWidth = 100;

                            this.datagridCustomer.Columns.Add(column);

                            this.cbxCode.Items.Add(cell.Text);
                            this.cbxCodeEghtesadi.Items.Add(cell.Text);
                            this.cbxName.Items.Add(cell.Text);
                            this.cbxKind.Items.Add(cell.Text);
                            this.cbxNationalCode.Items.Add(cell.Text);
                            this.cbxPostalCode.Items.Add(cell.Text);
                            this.cbxTell.Items.Add(cell.Text);
                            this.cbxAddress.Items.Add(cell.Text);
                            this.cbxCodeShobe.Items.Add(cell.Text);
                            this.cbxPassportId.Items.Add(cell.Text);
                        }

                        // Every mapping is reset to index 0 before ReadTemplateExcel may replace
                        // the selections with stored ones.
                        this.cbxCode.SelectedIndex = 0;
                        this.cbxCodeEghtesadi.SelectedIndex = 0;
                        this.cbxName.SelectedIndex = 0;
                        this.cbxKind.SelectedIndex = 0;
                        this.cbxNationalCode.SelectedIndex = 0;
                        this.cbxPostalCode.SelectedIndex = 0;
                        this.cbxTell.SelectedIndex = 0;
                        this.cbxAddress.SelectedIndex = 0;
                        this.cbxCodeShobe.SelectedIndex = 0;
                        this.cbxPassportId.SelectedIndex = 0;

                        this.datagridCustomer.ItemsSource = dataSource;
                        this.lblPleaseWait.Visibility = Visibility.Hidden;
                        this.btnSave.IsEnabled = true;
                        this.cbxSheet.IsEnabled = true;
                        // Called after the lists are filled, because the stored indexes refer to
                        // entries that exist only once the header has been loaded.
                        ReadTemplateExcel();
                    });
                });
                readfileThread.IsBackground = true;
                readfileThread.SetApartmentState(ApartmentState.STA);
                readfileThread.Start();
            }
        }

        private void btnSaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            // A template is stored only when the current mapping passes the same checks as a real
            // import.
            if (CheckValues())
            {
                WriteTemplateExcel();
                winMessageDialog mesdialog = new winMessageDialog(false, "عملیات موفق", "فایل اکسل به عنوان قالب با موفقیت ذخیره شد", "success");
                mesdialog.ShowDialog();
            }
        }

        /// <summary>
        /// Stores the selected indexes, not the header names, under the ImportExcelCustomer section
        /// of Settings.ini in the application folder. A saved template therefore maps correctly
        /// only onto sheets whose columns come in the same order.
        /// </summary>
        private void WriteTemplateExcel()
        {
            IniFile ini = new IniFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini"));
            ini.IniWriteValue("ImportExcelCustomer", "cbxCode", cbxCode.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxCodeEghtesadi", cbxCodeEghtesadi.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxName", cbxName.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxKind", cbxKind.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxNationalCode", cbxNationalCode.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxPostalCode", cbxPostalCode.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxTell", cbxTell.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxAddress", cbxAddress.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxCodeShobe", cbxCodeShobe.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelCustomer", "cbxPassportId", cbxPassportId.SelectedIndex.ToString());
        }

        /// <summary>
        /// Runs only if Settings.ini exists. A missing key reads as "0", which selects the
        /// placeholder, and each stored text is turned back into an index with int.Parse.
        /// </summary>
        private void ReadTemplateExcel()
        {
            string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            if (System.IO.File.Exists(filePath))
            {
                IniFile ini = new IniFile(filePath);
                cbxCode.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxCode", "0"));
                cbxCodeEghtesadi.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxCodeEghtesadi", "0"));
                cbxName.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxName", "0"));
                cbxKind.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxKind", "0"));
                cbxNationalCode.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxNationalCode", "0"));
                cbxPostalCode.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxPostalCode", "0"));
                cbxTell.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxTell", "0"));
                cbxAddress.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxAddress", "0"));
                cbxCodeShobe.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxCodeShobe", "0"));
                cbxPassportId.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelCustomer", "cbxPassportId", "0"));
            }
        }
    }
}
