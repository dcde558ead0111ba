/*
 * Lets the user pick an Excel workbook, choose a worksheet, preview its rows in a grid and map two
 * columns: one holding an invoice tax id and one holding a status. It then writes each row's
 * status onto the matching stored invoice. Picking a file opens it into the shared excelPackage on
 * a background thread and fills the sheet list. Selecting a sheet runs cbxSheet_SelectionChanged,
 * which reads the rows into dataSource and builds the grid columns and both column pickers. Each
 * picker starts with a placeholder entry, so picker index n means array position n-1 in a row, and
 * the chosen indexes can be saved to and restored from Settings.ini.
 */
using ObtaRex.Models;
using MahApps.Metro.IconPacks;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ObtaRex.UtilityPages
{
    /// <summary>
    /// Interaction logic for winImportStatus.xaml
    /// </summary>
    public partial class winImportStatus : Window
    {
        /// <summary>
        /// Workbook opened by btnSelectFile_Click and later read by cbxSheet_SelectionChanged
        /// whenever the sheet picker changes; each newly chosen file replaces it.
        /// </summary>
        private ExcelPackage excelPackage;
        /// <summary>
        /// One object array per worksheet row below the header, each as long as the sheet's used
        /// column count, with blank or whitespace-only cells stored as null; the grid binds to this
        /// list and btnSave_Click walks it.
        /// </summary>
        private List<object[]> dataSource = new List<object[]>();
        public winImportStatus()
        {
            InitializeComponent();
            // Save stays off and the template button hidden until a workbook has been loaded and
            // its sheet list filled.
            btnSave.IsEnabled = false;
            lblPleaseWait.Visibility = Visibility.Hidden;
            btnSaveTemplate.Visibility = Visibility.Hidden;
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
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

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {               
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "Excel Files (*.xlsx, *.xls, *.csv)| *.xlsx;*.xls;*.csv";
                openFileDialog.Title = "لطفا فایل اکسل را انتخاب نمایید";
                if (openFileDialog.ShowDialog() == true)
                {
                                        
                    // Controls are disabled while the workbook loads, so neither a second file
                    // pick nor a save can start mid-load.
                    btnSelectFile.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    lblPleaseWait.Visibility = Visibility.Visible;
                    cbxSheet.IsEnabled = false;
                    var selectedFileName = openFileDialog.FileName;

                    // Opening the workbook runs off the UI thread; every control update goes back
                    // through Dispatcher.Invoke because WPF controls can only be touched from the
                    // thread that created them.
                    var _threadCheckDB = new Thread(() =>
                    {                        
                        try
                        {
                            excelPackage = new ExcelPackage(new FileInfo(selectedFileName));

                            int numberOfSheets = excelPackage.Workbook.Worksheets.Count;
                            Dispatcher.Invoke(new Action(() =>
                            {
                                cbxSheet.Items.Clear();
                                // Worksheets are addressed from 1 here, so a workbook of three
                                // sheets adds indexes 1, 2 and 3, which land at picker positions
                                // 0, 1 and 2.
                                for (int sheetIndex = 1; sheetIndex <= numberOfSheets; sheetIndex++)
                                {
                                    cbxSheet.Items.Add(excelPackage.Workbook.Worksheets[sheetIndex].Name);
                                }
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Hidden;
                                // Items.Clear left the picker with no selection, so setting index
                                // 0 raises cbxSheet_SelectionChanged and loads the first sheet.
                                cbxSheet.SelectedIndex = 0;
                                btnSaveTemplate.Visibility = Visibility.Visible;
                            }));
                        }
                        catch (Exception ex)
                        {
                            // The failure is shown on the UI thread and the controls are
                            // re-enabled, so the user can pick another file.
                            Dispatcher.Invoke(new Action(() =>
                            {
                                winMessageDialog mDialog = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + "!لطفا فایل اکسل بسته باشد" + Environment.NewLine + ex.Message, "error");
                                mDialog.ShowInTaskbar = false;
                                mDialog.Owner = Application.Current.MainWindow;
                                mDialog.ShowDialog();
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Hidden;
                                cbxSheet.SelectedIndex = 0;
                            }));
                        }
                    })
                    { IsBackground = true };
                    // The apartment state has to be set before Start, since it cannot be changed
                    // once the thread is running.
                    _threadCheckDB.SetApartmentState(ApartmentState.STA);
                    _threadCheckDB.Start();
                }                
            }
            catch (Exception ex)
            {
                // Only failures raised before the thread starts land here; errors inside the
                // thread go to its own catch.
                winMessageDialog mDialog = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + ex.Message, "error");
                mDialog.ShowInTaskbar = false;
                mDialog.Owner = Application.Current.MainWindow;
                mDialog.ShowDialog();
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless both pickers point at a real column rather than the
            // placeholder.
            if (CheckValues())
            {
                try
                {
                    txtButtonSave.Text = "در حال ذخیره اطلاعات ...";
                    btnSave.IsEnabled = false;
                    lblPleaseWait.Visibility = Visibility.Visible;
                    // The whole save, database work included, is marshalled back onto the UI
                    // thread through Dispatcher.Invoke, so the window stays busy until it
                    // finishes.
                    var _threadCheckDB = new Thread(() =>
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            winMessageDialog mDialog1 = new winMessageDialog(false, "عملیات درحال انجام", "درحال ارسال", "warning");
                            mDialog1.Show();
                            mDialog1.Close();
                            // One unit of work covers every row: matched invoices are updated in
                            // the loop and Save is called once after it.
                            using (UnitOfWork unitOfWork = new UnitOfWork(AppSetting.DbName))
                            {
                                foreach (var dr in dataSource)
                                {
                                    // Picker index minus one gives the array position, so choosing
                                    // the third entry (index 2) reads dr[1], the sheet's second
                                    // column; rows whose tax id cell is blank yield null and are
                                    // skipped.
                                    string _TaxId = cbxTaxId.SelectedIndex != 0 ? dr[(cbxTaxId.SelectedIndex - 1)]?.ToString() : null;
                                    if (_TaxId != null)
                                    {
                                        var _Invoice = unitOfWork.InvoiceRepository.GetByTaxId(_TaxId);
                                        // A tax id with no stored invoice is passed over without
                                        // any message.
                                        if (_Invoice != null)
                                        {
                                            // A blank status cell is stored as a null status.
                                            _Invoice.StatusTaxSite = dr[cbxStatus.SelectedIndex - 1]?.ToString();
                                            unitOfWork.InvoiceRepository.Update(_Invoice);
                                        }
                                    }
                                }
                                unitOfWork.InvoiceRepository.Save();
                            }                            

                            btnSave.IsEnabled = true;
                            txtButtonSave.Text = "انتقال اطلاعات به وضعیت صورتحساب";
                            lblPleaseWait.Visibility = Visibility.Hidden;

                            winMessageDialog mDialog = new winMessageDialog(false, "عملیات موفق", "انتقال اطلاعات وضعیت صورتحساب در کارپوشه با موفقیت انجام پذیرفت", "success");
                            mDialog.ShowInTaskbar = false;
                            mDialog.Owner = Application.Current.MainWindow;
                            mDialog.ShowDialog();
                            // The main frame is navigated to null and then to a new invoice page,
                            // so the list is rebuilt and shows the updated statuses.
                            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.frmMain.NavigationService.Navigate(null);
                            mainWindow.frmMain.NavigationService.Navigate(new MainPages.usercontrolInvoice());
                            Close();
                        }));
                    })
                    { IsBackground = true };
                    _threadCheckDB.SetApartmentState(ApartmentState.STA);
                    _threadCheckDB.Start();


                    


                }
                catch (Exception ex)
                {
                    // Restores the button and label if starting the save throws, then reports the
                    // error.
                    btnSave.IsEnabled = true;
                    txtButtonSave.Text = "انتقال اطلاعات به کالا";
                    lblPleaseWait.Visibility = Visibility.Hidden;
                    winMessageDialog mDialog = new winMessageDialog(false, "خطا", "ذخیره اطلاعات با خطا مواجه شد" + Environment.NewLine + ex.Message, "error");
                    mDialog.ShowInTaskbar = false;
                    mDialog.Owner = Application.Current.MainWindow;
                    mDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Returns true only when both pickers are past the placeholder at index 0; -1 (no
        /// selection) fails as well. The tax id picker is checked first, so at most one message
        /// appears per call.
        /// </summary>
        private bool CheckValues()
        {
            try
            {
                if (cbxTaxId.SelectedIndex <= 0)
                {
                    winMessageDialog mDialog = new winMessageDialog(false, "انتخاب مقدار", "لطفا ستون حاوی شماره مالیاتی صورتحساب را انتخاب نمایید", "info");
                    mDialog.ShowInTaskbar = false;
                    mDialog.Owner = Application.Current.MainWindow;
                    mDialog.ShowDialog();
                    return false;
                }
                else if (cbxStatus.SelectedIndex <= 0)
                {
                    winMessageDialog mDialog = new winMessageDialog(false, "انتخاب مقدار", "لطفا ستون حاوی وضعیت صورتحساب را انتخاب نمایید", "info");
                    mDialog.ShowInTaskbar = false;
                    mDialog.Owner = Application.Current.MainWindow;
                    mDialog.ShowDialog();
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                winMessageDialog mDialog = new winMessageDialog(false, "خطا", "خطای بررسی مقادیر" + Environment.NewLine + ex.Message, "error");
                mDialog.ShowInTaskbar = false;
                mDialog.Owner = Application.Current.MainWindow;
                mDialog.ShowDialog();
                return false;
            }
        }

        /// <summary>
        /// Fires when btnSelectFile_Click sets index 0 after loading, and also when Items.Clear
        /// drops the selection to -1, a case the check below ignores.
        /// </summary>
        private void cbxSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {            
            if (cbxSheet.SelectedIndex >= 0)
            {
                lblPleaseWait.Visibility = Visibility.Visible;

                // Picker position 0 is worksheet 1, matching the 1-based loop that filled the
                // picker.
                int selectedSheet = cbxSheet.SelectedIndex + 1;

                // The grid is detached from dataSource before the background thread clears and
                // refills that list.
                datagridKala.ItemsSource = null;
                datagridKala.Items.Clear();

                var _thread = new Thread(() =>
                {
                    // dataSource is cleared and refilled rather than replaced, so the field
                    // btnSave_Click reads and the grid's later ItemsSource are the same list.
                    dataSource.Clear();
                    var worksheet = excelPackage.Workbook.Worksheets[selectedSheet];
                    // A sheet with no used cells has no Dimension; the pickers are reset to just
                    // the placeholder and the grid shows no rows.
                    if (worksheet.Dimension == null)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            datagridKala.Columns.Clear();
                            cbxTaxId.Items.Clear();
                            cbxStatus.Items.Clear();
                            cbxTaxId.Items.Add("انتخاب کنید");
                            cbxStatus.Items.Add("انتخاب کنید");
                            cbxTaxId.SelectedIndex = 0;
                            cbxStatus.SelectedIndex = 0;
                            datagridKala.ItemsSource = dataSource;
                            lblPleaseWait.Visibility = Visibility.Hidden;
                        }));
                        return;
                    }
                    // Row 1 is the header, so data starts at row 2; a sheet used through row 10
                    // and column 4 yields 9 arrays of 4 values.
                    for (int rowIndex = 2; rowIndex <= worksheet.Dimension.End.Row; rowIndex++)
                    {
                        var rowDataList = new List<object>();
                        for (int colIndex = 1; colIndex <= worksheet.Dimension.End.Column; colIndex++)
                        {
                            var cellValue = worksheet.Cells[rowIndex, colIndex];
                            // Whitespace-only text counts as blank and becomes null, which
                            // btnSave_Click then treats as a missing value.
                            if (cellValue.Value == null || cellValue.Value.ToString().Trim() == "")
                            { rowDataList.Add(null); }
                            else
                            { rowDataList.Add(cellValue.Value); }
                        }
                        dataSource.Add(rowDataList.ToArray());
                    }

                    // The header range spans row 1 across every used column; for a multi-cell
                    // range, Value is a two-dimensional object array, which the check below relies
                    // on.
                    var headerRow = worksheet.Cells[1, 1, 1, worksheet.Dimension.End.Column];
                    var value = headerRow.Value;
                    if (value != null)
                    {
                        if (value is object[,] headerValues)
                        {
                            int rowLength = headerValues.GetLength(0);
                            int colLength = headerValues.GetLength(1);
                            for (int i = 0; i < colLength; i++)
                            {
                                // A header cell that is not a string, such as an empty or numeric
                                // one, brings up an error dialog and closes the window.
                                if (!(headerValues[0, i] is string))
                                {
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        winMessageDialog mDialog = new winMessageDialog(false, "خطا", "در مقدار سر ستون های فایل اکسل مقدار خالی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نموده و مجددا آن را انتخاب نمایید", "error");
                                        mDialog.ShowDialog();
                                        Close();
                                    }));
                                }
                            }
                        }
                    }


                    Dispatcher.Invoke(new Action(() =>
                    {

                        

                        datagridKala.Columns.Clear();
                        cbxTaxId.Items.Clear();
                        cbxStatus.Items.Clear();
                        cbxTaxId.Items.Add("انتخاب کنید");
                        cbxStatus.Items.Add("انتخاب کنید");

                        // Each header cell adds a grid column and a picker entry at matching
                        // positions: the cell in column 3 binds to array index [2] and appears at
                        // picker index 3, after the placeholder.
                        foreach (var cell in headerRow)
                        {    
                            var column = new DataGridTextColumn();
                            column.Header = cell.Text;
                            column.Binding = new Binding($"[{cell.Start.Column - 1}]");
                            column.MinWidth = 100;
                            datagridKala.Columns.Add(column);

                            cbxTaxId.Items.Add(cell.Text);
                            cbxStatus.Items.Add(cell.Text);
                        }
                        cbxTaxId.SelectedIndex = 0;
                        cbxStatus.SelectedIndex = 0;
                        datagridKala.ItemsSource = dataSource;
                        lblPleaseWait.Visibility = Visibility.Hidden;

                        // Saved picker indexes are applied only after the entries exist; applied
                        // earlier, they would have no item to select.
                        ReadTemplateExcel();
                    }));
                })
                { IsBackground = true };
                _thread.SetApartmentState(ApartmentState.STA);
                _thread.Start();
            }
           
        }

        /// <summary>
        /// CheckValues runs first, so a saved template never holds the placeholder index 0.
        /// </summary>
        private void btnSaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (CheckValues())
            {
                WriteTemplateExcel();
                winMessageDialog mDialog = new winMessageDialog(false, "عملیات موفق", "فایل اکسل به عنوان قالب با موفقیت ذخیره شد", "success");
                mDialog.ShowInTaskbar = false;
                mDialog.Owner = Application.Current.MainWindow;
                mDialog.ShowDialog();
            }
        }
        private void WriteTemplateExcel()
        {
            // Indexes are stored rather than header names, so a template fits only workbooks whose
            // columns are in the same order.
            string _pathFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            IniFile _iniFile = new IniFile(_pathFile);
            _iniFile.IniWriteValue("ImportExcelStatus", "cbxTaxId", cbxTaxId.SelectedIndex.ToString());
            _iniFile.IniWriteValue("ImportExcelStatus", "cbxStatus", cbxStatus.SelectedIndex.ToString());
        }
        private void ReadTemplateExcel()
        {            
            string _pathFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            // Without the settings file both pickers stay on the placeholder; a missing key falls
            // back to "0", which also leaves the placeholder selected.
            if (File.Exists(_pathFile))
            {                
                IniFile _iniFile = new IniFile(_pathFile);
                cbxTaxId.SelectedIndex = int.Parse(_iniFile.IniReadValue("ImportExcelStatus", "cbxTaxId", "0"));
                cbxStatus.SelectedIndex = int.Parse(_iniFile.IniReadValue("ImportExcelStatus", "cbxStatus", "0"));                
            }
        }
    }
}
