/*
 * Imports invoices from an Excel workbook. The user picks a file and a sheet, maps sheet columns
 * to invoice fields through combo boxes, and rows become invoices through the AddInvoice,
 * AddInvoiceDetail and AddInvoicePay forms. Reading the file and the sheet runs on background
 * threads, and every UI change goes back through the Dispatcher. Each data row is kept in
 * dataSource as an object[], and each mapping combo holds a placeholder at index 0 followed by the
 * headers, so SelectedIndex - 1 indexes the row. The visibility that HidByOlgoo sets decides what
 * CheckValues validates and what SendValuesToInvoice copies.
 */
using ObtaRex.Models;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ObtaRex.UtilityPages
{
    public partial class winImportInvoice : Window
    {
        /// <summary>
        /// The workbook that btnSelectFile_Click opens on its worker thread.
        /// cbxSheet_SelectionChanged reads it again whenever another sheet is chosen, and it is
        /// replaced each time a new file is picked.
        /// </summary>
        ExcelPackage excelPackage;
        /// <summary>
        /// Shared window state read by SendValuesToInvoice. When true, that method sends the
        /// invoice form and closes it on its own; when false, it shows the form modally so the user
        /// can finish it.
        /// </summary>
        bool SendAllAuto = false;
        public winImportInvoice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the starting state. The column-mapping panel is shown, the per-invoice button list
        /// and the progress controls are hidden, and Save stays disabled until a workbook has been
        /// read. The three lookup combos are filled from the database before their first entries
        /// are selected, because selecting by index needs the items to exist.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            grdListFactors.Visibility = Visibility.Collapsed;
            grdComboboxes.Visibility = Visibility.Visible;
            btnSave.IsEnabled = false;
            lblPleaseWait.Visibility = Visibility.Collapsed;
            btnSaveTemplate.Visibility = Visibility.Collapsed;
            prgbarSendAuto.Visibility = Visibility.Collapsed;
            lblNumSend.Visibility = Visibility.Collapsed;
            FillKind();
            FillOlgoo();
            FillMozoo();
            cbxKindInvoice.SelectedIndex = 0;
            cbxOlgooInvoice.SelectedIndex = 0;
            cbxMozooInvoice.SelectedIndex = 0;
        }

        /// <summary>
        /// Loads the Olgoo entries for kind 1 as the starting list. SelectedValue is the Code
        /// column, which HidByOlgoo compares with the numbers 2 to 7.
        /// cbxKindInvoice_SelectionChanged replaces this list with the entries for whichever kind
        /// is chosen.
        /// </summary>
        private void FillOlgoo()
        {
            using (var context = new UnitOfWork(AppSetting.DbName))
            {
                var lst = context.OlgooInvoiceRepository.GetByKind(1).ToList();
                cbxOlgooInvoice.DisplayMemberPath = "OlgooName";
                cbxOlgooInvoice.SelectedValuePath = "Code";
                cbxOlgooInvoice.ItemsSource = lst;
            }
        }
        /// <summary>
        /// Lists every Mozoo entry. SelectedValue is the ID, which cbxMozooInvoice_SelectionChanged
        /// and HidByOlgoo compare with 1 to decide whether the Marja mapping is shown or collapsed.
        /// </summary>
        private void FillMozoo()
        {
            using (var context = new UnitOfWork(AppSetting.DbName))
            {
                var lst = context.MozooInvoiceRepository.GetAll().ToList();
                cbxMozooInvoice.DisplayMemberPath = "MozooName";
                cbxMozooInvoice.SelectedValuePath = "ID";
                cbxMozooInvoice.ItemsSource = lst;
            }
        }
        /// <summary>
        /// Lists every invoice kind. SelectedValue is the ID, which HidByOlgoo casts to int; kinds
        /// 1, 2 and 3 each select a different set of visible mappings.
        /// </summary>
        private void FillKind()
        {
            using (var context = new UnitOfWork(AppSetting.DbName))
            {
                var lst = context.KindInvoiceRepository.GetAll().ToList();
                cbxKindInvoice.ItemsSource = lst;
                cbxKindInvoice.DisplayMemberPath = "KindName";
                cbxKindInvoice.SelectedValuePath = "ID";
            }
        }

        /// <summary>
        /// Lets the user move the window by dragging this border. DragMove is only valid while the
        /// left button is held, which is why the button is tested first.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens a file picker and reads the chosen workbook on a background thread, so the window
        /// stays responsive. The file and save buttons and the sheet combo are disabled, with the
        /// wait label shown, until the thread reports back. The outer catch covers only the dialog
        /// and the thread setup on the UI thread; failures while reading are handled inside the
        /// thread.
        /// </summary>
        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "Excel Files (*.xlsx, *.xls, *.csv)| *.xlsx;*.xls;*.csv";
                openFileDialog.Title = "لطفا فایل اکسل را انتخاب نمایید";
                if (openFileDialog.ShowDialog() == true)
                {
                    btnSelectFile.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    lblPleaseWait.Visibility = Visibility.Visible;
                    cbxSheet.IsEnabled = false;
                    string selectedFileName = openFileDialog.FileName;
                    // The worker may not touch controls, so it only opens the package and counts
                    // the sheets, then hands every UI update to Dispatcher.Invoke. A file that is
                    // open elsewhere or cannot be read as a workbook lands in the catch, which
                    // restores the controls after the error dialog.
                    Thread THREAD = new Thread(() =>
                    {
                        try
                        {
                            // بارگذاری فایل اکسل
                            excelPackage = new ExcelPackage(new FileInfo(selectedFileName));
                            // تعداد شیت‌ها
                            int numberOfSheets = excelPackage.Workbook.Worksheets.Count;
                            // نمایش شیت‌ها در ComboBox
                            this.Dispatcher.Invoke(() =>
                            {
                                cbxSheet.Items.Clear();
                                // Worksheets are addressed from 1 here, so a sheet's position in
                                // the combo is its sheet number minus one.
                                // cbxSheet_SelectionChanged adds the one back.
                                for (int ii = 1; ii <= numberOfSheets; ii++)
                                {
                                    cbxSheet.Items.Add(excelPackage.Workbook.Worksheets[ii].Name);
                                }
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Collapsed;
                                // Selecting the first sheet leads cbxSheet_SelectionChanged to
                                // read it. The template button appears only once a workbook has
                                // loaded.
                                cbxSheet.SelectedIndex = 0;
                                btnSaveTemplate.Visibility = Visibility.Visible;
                            });
                        }
                        catch (Exception ex)
                        {
                            // On failure the error dialog comes first, and the same controls are
                            // then re-enabled as on success.
                            this.Dispatcher.Invoke(() =>
                            {
                                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + "!لطفا فایل اکسل بسته باشد" + Environment.NewLine + ex.Message, "error");
                                winMsg.ShowDialog();
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Collapsed;
                                cbxSheet.SelectedIndex = 0;
                            });
                        }
                    })
                    {
                        // A background thread does not keep the application alive, so closing the
                        // program does not wait for a read still in progress.
                        IsBackground = true
                    };
                    THREAD.SetApartmentState(ApartmentState.STA);
                    THREAD.Start();
                }
            }
            catch (Exception ex)
            {
                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + ex.Message, "error");
                winMsg.ShowDialog();
            }
        }

        /// <summary>
        /// Rows of the selected sheet, one object[] per sheet row from row 2 onward, each as long
        /// as the sheet's used column count, with blank or whitespace-only cells stored as null.
        /// cbxSheet_SelectionChanged fills it. The checks, the invoice-number list and
        /// SendValuesToInvoice read it, always through a mapping's SelectedIndex - 1.
        /// </summary>
        List<object[]> dataSource = new List<object[]>();
        /// <summary>
        /// Reads the chosen sheet into dataSource on a background thread. It then rebuilds the grid
        /// columns and every mapping combo from the header row and restores any saved mapping. The
        /// grid is unbound before the thread starts, so it is not showing dataSource while the
        /// worker clears and refills the list.
        /// </summary>
        private void cbxSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxSheet.SelectedIndex >= 0)
            {
                lblPleaseWait.Visibility = Visibility.Visible;
                // Combo positions start at 0 but worksheets are addressed from 1, so position 0
                // maps to sheet 1.
                var selectedSheet = cbxSheet.SelectedIndex + 1;
                datagridInvoice.ItemsSource = null;
                // Items.Clear is allowed only while ItemsSource is null, which the previous line
                // ensures.
                datagridInvoice.Items.Clear();
                Thread THREAD = new Thread(() =>
                {
                    // دریافت شیت انتخاب شده
                    dataSource.Clear();
                    ExcelWorksheet sheet = excelPackage.Workbook.Worksheets[selectedSheet];
                    // An empty sheet has no Dimension, so there is nothing to read.
                    if (sheet.Dimension == null)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            lblPleaseWait.Visibility = Visibility.Collapsed;
                            winMessageDialog winMsg = new winMessageDialog(false, "خطا", "خطای فایل اکسل", "error");
                            winMsg.ShowDialog();
                        });
                        // Returning here leaves dataSource empty and the mapping combos holding
                        // whatever they held before.
                        return;
                    }
                    // Row 1 holds the headers, so data starts at row 2 and runs to the last used
                    // row and column. A used range of A1:D11 yields 10 arrays of 4 values each.
                    for (int row = 2; row <= sheet.Dimension.End.Row; row++)
                    {
                        List<object> rowDataList = new List<object>();
                        for (int col = 1; col <= sheet.Dimension.End.Column; col++)
                        {
                            var cell = sheet.Cells[row, col];
                            // Empty and whitespace-only cells both become null, so later code can
                            // test for null alone, and CheckIsEmpty treats them as empty.
                            if (cell.Value == null || cell.Value.ToString().Trim() == "")
                                rowDataList.Add(null);
                            else
                                rowDataList.Add(cell.Value);
                        }
                        dataSource.Add(rowDataList.ToArray());
                    }

                    // دریافت سرستون ها
                    var headerRow = sheet.Cells[1, 1, 1, sheet.Dimension.End.Column];
                    // For a multi-cell range, Value is a two-dimensional array. When it is not, as
                    // with a one-column sheet, the header check below is skipped.
                    var headerObject = headerRow.Value;
                    if (headerObject is object[,] headerArray)
                    {
                        int rowCount = headerArray.GetLength(0);
                        int colCount = headerArray.GetLength(1);

                        for (int j = 0; j < colCount; j++)
                        {
                            // A header that is not text, such as an empty cell or a number, shows
                            // an error and closes the window. This matters because the headers
                            // become the names offered in every mapping combo.
                            if (!(headerArray[0, j] is string))
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در مقدار سر ستون های فایل اکسل مقدار خالی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نموده و مجددا آن را انتخاب نمایید", "error");
                                    winMsg.ShowDialog();
                                    Close();
                                });
                            }
                        }
                    }

                    // Back on the UI thread, every mapping combo is cleared and refilled with a
                    // placeholder followed by one entry per header, in sheet order. The whole
                    // window relies on that layout: picking the header of column C gives
                    // SelectedIndex 3, and SelectedIndex - 1 = 2 is that column's index in every
                    // dataSource row.
                    this.Dispatcher.Invoke(() =>
                    {
                        datagridInvoice.Columns.Clear();
                        cbxCodeCustomerInvoice.Items.Clear();
                        cbxCodeInvoice.Items.Clear();
                        cbxDateInvoice.Items.Clear();
                        cbxCodeParvaneGomrokiInvoice.Items.Clear();
                        cbxKootazhIdInvoice.Items.Clear();
                        cbxKootazhDateInvoice.Items.Clear();
                        cbxTax17Invoice.Items.Clear();
                        cbxSabtGharardadId.Items.Clear();
                        cbxShomareGhabzInvoice.Items.Clear();
                        cbxKindParvazInvoice.Items.Clear();
                        cbxCodeKala.Items.Clear();
                        cbxTedad.Items.Clear();
                        cbxMablagh.Items.Clear();
                        cbxMabTakhfif.Items.Clear();
                        cbxVaznKhales.Items.Clear();
                        cbxNoeArz.Items.Clear();
                        cbxNerkhArzBaRial.Items.Clear();
                        cbxArzeshArzi.Items.Clear();
                        cbxHagholAmalId.Items.Clear();
                        cbxOjratSakht.Items.Clear();
                        cbxSoodForooshande.Items.Clear();
                        cbxHagholAmal.Items.Clear();
                        cbxKindPay.Items.Clear();
                        cbxSumPay.Items.Clear();
                        cbxDiffBuySellArz.Items.Clear();
                        cbxAyarTala.Items.Clear();
                        cbxCodeGomrokEzhar.Items.Clear();
                        cbxKindTasvieInvoice.Items.Clear();
                        cbxMarjaInvoice.Items.Clear();
                        cbxMizanArz.Items.Clear();
                        cbxMakhazMaliatArz.Items.Clear();
                        cbxCodeCustomerInvoice.Items.Add("انتخاب کنید");
                        cbxCodeInvoice.Items.Add("انتخاب کنید");
                        cbxDateInvoice.Items.Add("انتخاب کنید");
                        cbxCodeParvaneGomrokiInvoice.Items.Add("انتخاب کنید");
                        cbxKootazhIdInvoice.Items.Add("انتخاب کنید");
                        cbxKootazhDateInvoice.Items.Add("انتخاب کنید");
                        cbxTax17Invoice.Items.Add("انتخاب کنید");
                        cbxSabtGharardadId.Items.Add("انتخاب کنید");
                        cbxShomareGhabzInvoice.Items.Add("انتخاب کنید");
                        cbxKindParvazInvoice.Items.Add("انتخاب کنید");
                        cbxCodeKala.Items.Add("انتخاب کنید");
                        cbxTedad.Items.Add("انتخاب کنید");
                        cbxMablagh.Items.Add("انتخاب کنید");
                        cbxMabTakhfif.Items.Add("انتخاب کنید");
                        cbxVaznKhales.Items.Add("انتخاب کنید");
                        cbxNoeArz.Items.Add("انتخاب کنید");
                        cbxNerkhArzBaRial.Items.Add("انتخاب کنید");
                        cbxArzeshArzi.Items.Add("انتخاب کنید");
                        cbxHagholAmalId.Items.Add("انتخاب کنید");
                        cbxOjratSakht.Items.Add("انتخاب کنید");
                        cbxSoodForooshande.Items.Add("انتخاب کنید");
                        cbxHagholAmal.Items.Add("انتخاب کنید");
                        cbxKindPay.Items.Add("انتخاب کنید");
                        cbxSumPay.Items.Add("انتخاب کنید");
                        cbxDiffBuySellArz.Items.Add("انتخاب کنید");
                        cbxAyarTala.Items.Add("انتخاب کنید");
                        cbxCodeGomrokEzhar.Items.Add("انتخاب کنید");
                        cbxKindTasvieInvoice.Items.Add("انتخاب کنید");
                        cbxMarjaInvoice.Items.Add("انتخاب کنید");
                        cbxMizanArz.Items.Add("انتخاب کنید");
                        cbxMakhazMaliatArz.Items.Add("انتخاب کنید");
                        foreach (ExcelRangeBase cell in headerRow)
                        {
                            // Each grid column binds to its array position, so the header in sheet
                            // column 1 binds to [0]. The grid therefore shows the same object[]
                            // arrays that the import reads.
                            datagridInvoice.Columns.Add(new DataGridTextColumn
                            {
                                Header = cell.Text,
                                Binding = new System.Windows.Data.Binding($"[{cell.Start.Column - 1}]"),
                                MinWidth = 100
                            });
                            cbxCodeCustomerInvoice.Items.Add(cell.Text);
                            cbxCodeInvoice.Items.Add(cell.Text);
                            cbxDateInvoice.Items.Add(cell.Text);
                            cbxCodeParvaneGomrokiInvoice.Items.Add(cell.Text);
                            cbxKootazhIdInvoice.Items.Add(cell.Text);
                            cbxKootazhDateInvoice.Items.Add(cell.Text);
                            cbxTax17Invoice.Items.Add(cell.Text);
                            cbxSabtGharardadId.Items.Add(cell.Text);
                            cbxShomareGhabzInvoice.Items.Add(cell.Text);
                            cbxKindParvazInvoice.Items.Add(cell.Text);
                            cbxCodeKala.Items.Add(cell.Text);
                            cbxTedad.Items.Add(cell.Text);
                            cbxMablagh.Items.Add(cell.Text);
                            cbxMabTakhfif.Items.Add(cell.Text);
                            cbxVaznKhales.Items.Add(cell.Text);
                            cbxNoeArz.Items.Add(cell.Text);
                            cbxNerkhArzBaRial.Items.Add(cell.Text);
                            cbxArzeshArzi.Items.Add(cell.Text);
                            cbxHagholAmalId.Items.Add(cell.Text);
                            cbxOjratSakht.Items.Add(cell.Text);
                            cbxSoodForooshande.Items.Add(cell.Text);
                            cbxHagholAmal.Items.Add(cell.Text);
                            cbxKindPay.Items.Add(cell.Text);
                            cbxSumPay.Items.Add(cell.Text);
                            cbxDiffBuySellArz.Items.Add(cell.Text);
                            cbxAyarTala.Items.Add(cell.Text);
                            cbxCodeGomrokEzhar.Items.Add(cell.Text);
                            cbxKindTasvieInvoice.Items.Add(cell.Text);
                            cbxMarjaInvoice.Items.Add(cell.Text);
                            cbxMizanArz.Items.Add(cell.Text);
                            cbxMakhazMaliatArz.Items.Add(cell.Text);
                        }
                        // Every mapping starts on the placeholder, which the Check methods treat
                        // as not chosen.
                        cbxCodeCustomerInvoice.SelectedIndex = 0;
                        cbxCodeInvoice.SelectedIndex = 0;
                        cbxDateInvoice.SelectedIndex = 0;
                        cbxCodeParvaneGomrokiInvoice.SelectedIndex = 0;
                        cbxKootazhIdInvoice.SelectedIndex = 0;
                        cbxKootazhDateInvoice.SelectedIndex = 0;
                        cbxTax17Invoice.SelectedIndex = 0;
                        cbxSabtGharardadId.SelectedIndex = 0;
                        cbxShomareGhabzInvoice.SelectedIndex = 0;
                        cbxKindParvazInvoice.SelectedIndex = 0;
                        cbxCodeKala.SelectedIndex = 0;
                        cbxTedad.SelectedIndex = 0;
                        cbxMablagh.SelectedIndex = 0;
                        cbxMabTakhfif.SelectedIndex = 0;
                        cbxVaznKhales.SelectedIndex = 0;
                        cbxNoeArz.SelectedIndex = 0;
                        cbxNerkhArzBaRial.SelectedIndex = 0;
                        cbxArzeshArzi.SelectedIndex = 0;
                        cbxHagholAmalId.SelectedIndex = 0;
                        cbxOjratSakht.SelectedIndex = 0;
                        cbxSoodForooshande.SelectedIndex = 0;
                        cbxHagholAmal.SelectedIndex = 0;
                        cbxKindPay.SelectedIndex = 0;
                        cbxSumPay.SelectedIndex = 0;
                        cbxDiffBuySellArz.SelectedIndex = 0;
                        cbxAyarTala.SelectedIndex = 0;
                        cbxCodeGomrokEzhar.SelectedIndex = 0;
                        cbxKindTasvieInvoice.SelectedIndex = 0;
                        cbxMarjaInvoice.SelectedIndex = 0;
                        cbxMizanArz.SelectedIndex = 0;
                        cbxMakhazMaliatArz.SelectedIndex = 0;
                        // dataSource becomes the grid's source only after the worker has finished
                        // filling it.
                        datagridInvoice.ItemsSource = dataSource;
                        lblPleaseWait.Visibility = Visibility.Collapsed;
                        // Runs after the combos hold the headers, so the saved positions have
                        // items to select. Without Settings.ini the placeholders stay selected.
                        ReadTemplateExcel();
                    });

                })
                {
                    IsBackground = true
                };
                THREAD.SetApartmentState(ApartmentState.STA);
                THREAD.Start();
            }
        }

        /// <summary>
        /// Replaces the Olgoo list with the entries for the newly chosen kind, keeping only codes
        /// up to 7. It then selects the first entry and recomputes which mappings are visible. The
        /// IsInitialized test keeps HidByOlgoo from running while the window is still being built.
        /// </summary>
        private void cbxKindInvoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (var context = new UnitOfWork(AppSetting.DbName))
            {
                // The kind ID is parsed from the text of SelectedValue before it is passed to
                // GetByKind.
                var lst = context.OlgooInvoiceRepository.GetByKind(int.Parse(cbxKindInvoice.SelectedValue.ToString())).Where(o => o.Code <= 7).ToList();
                cbxOlgooInvoice.DisplayMemberPath = "OlgooName";
                cbxOlgooInvoice.SelectedValuePath = "Code";
                cbxOlgooInvoice.ItemsSource = lst;
            }
            cbxOlgooInvoice.SelectedIndex = 0;
            if (cbxKindInvoice.IsInitialized)
                HidByOlgoo();
        }

        private void cbxOlgooInvoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxOlgooInvoice.IsInitialized)
                HidByOlgoo();
        }

        /// <summary>
        /// Shows the Marja mapping only for a Mozoo ID above 1. For ID 1 the mapping is collapsed,
        /// and CheckMarjaInvoice and SendValuesToInvoice then skip it.
        /// </summary>
        private void cbxMozooInvoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(cbxMozooInvoice.IsInitialized)
                if ((int)cbxMozooInvoice.SelectedValue > 1)
                    cbxMarjaInvoice.Visibility = Visibility.Visible;
                else
                    cbxMarjaInvoice.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Decides which mapping combos are shown for the chosen kind and Olgoo code. Visibility
        /// drives the rest of the window: only Visible mappings are validated by CheckValues and
        /// copied by SendValuesToInvoice. Each group, header fields first and then line-item
        /// fields, is made visible and then narrowed by rules that only hide. A field therefore
        /// stays shown only if no rule hides it. Hidden keeps the layout space, while Marja is
        /// collapsed.
        /// </summary>
        private void HidByOlgoo()
        {
            if (cbxKindInvoice.SelectedValue == null)
                return;
            cbxKindInvoice.Visibility = Visibility.Visible;
            cbxOlgooInvoice.Visibility = Visibility.Visible;
            cbxMozooInvoice.Visibility = Visibility.Visible;
            // Marja follows the same Mozoo rule as cbxMozooInvoice_SelectionChanged and is
            // collapsed when no Mozoo is selected.
            if(cbxMozooInvoice.SelectedValue != null)
                if ((int)cbxMozooInvoice.SelectedValue > 1)
                    cbxMarjaInvoice.Visibility = Visibility.Visible;
                else
                    cbxMarjaInvoice.Visibility = Visibility.Collapsed;
            else
                cbxMarjaInvoice.Visibility = Visibility.Collapsed;
            cbxCodeCustomerInvoice.Visibility = Visibility.Visible;
            cbxCodeInvoice.Visibility = Visibility.Visible;
            cbxDateInvoice.Visibility = Visibility.Visible;
            cbxCodeParvaneGomrokiInvoice.Visibility = Visibility.Visible;
            cbxKootazhIdInvoice.Visibility = Visibility.Visible;
            cbxKootazhDateInvoice.Visibility = Visibility.Visible;
            cbxTax17Invoice.Visibility = Visibility.Visible;
            cbxSabtGharardadId.Visibility = Visibility.Visible;
            cbxShomareGhabzInvoice.Visibility = Visibility.Visible;
            cbxKindParvazInvoice.Visibility = Visibility.Visible;
            cbxCodeGomrokEzhar.Visibility = Visibility.Visible;
            cbxKindTasvieInvoice.Visibility = Visibility.Visible;

            // Kind 3 skips these header rules. It is handled by the last block of the method,
            // which hides most mappings.
            if ((int)cbxKindInvoice.SelectedValue != 3)
            {
                // With no Olgoo selected, the method stops here and leaves the line-item group as
                // it was.
                if (cbxOlgooInvoice.SelectedValue == null)
                    return;

                // KindParvaz stays visible for kind 1 only with Olgoo code 6. Kind 2 always hides
                // it.
                if (((int)cbxKindInvoice.SelectedValue == 1 && (int)cbxOlgooInvoice.SelectedValue != 6) ||
                (int)cbxKindInvoice.SelectedValue == 2)
                    cbxKindParvazInvoice.Visibility = Visibility.Hidden;
                // Per Olgoo code: Kootazh, Parvane and GomrokEzhar show only for 7, Ghabz only for
                // 5, Tax17 for every code except 7, and SabtGharardad only for 4. For example,
                // kind 1 with code 7 shows the Kootazh, Parvane and GomrokEzhar mappings but hides
                // Tax17, Ghabz, SabtGharardad and, by the rule above, KindParvaz.
                if ((int)cbxOlgooInvoice.SelectedValue != 7)
                {
                    cbxKootazhIdInvoice.Visibility = Visibility.Hidden;
                    cbxKootazhDateInvoice.Visibility = Visibility.Hidden;
                    cbxCodeGomrokEzhar.Visibility = Visibility.Hidden;
                    cbxCodeParvaneGomrokiInvoice.Visibility = Visibility.Hidden;
                }
                if ((int)cbxOlgooInvoice.SelectedValue != 5)
                    cbxShomareGhabzInvoice.Visibility = Visibility.Hidden;
                if ((int)cbxOlgooInvoice.SelectedValue == 7)
                    cbxTax17Invoice.Visibility = Visibility.Hidden;
                if ((int)cbxOlgooInvoice.SelectedValue != 4)
                    cbxSabtGharardadId.Visibility = Visibility.Hidden;
            }

            cbxCodeKala.Visibility = Visibility.Visible;
            cbxTedad.Visibility = Visibility.Visible;
            cbxMablagh.Visibility = Visibility.Visible;
            cbxMabTakhfif.Visibility = Visibility.Visible;
            cbxVaznKhales.Visibility = Visibility.Visible;
            cbxNoeArz.Visibility = Visibility.Visible;
            cbxNerkhArzBaRial.Visibility = Visibility.Visible;
            cbxArzeshArzi.Visibility = Visibility.Visible;
            cbxHagholAmalId.Visibility = Visibility.Visible;
            cbxOjratSakht.Visibility = Visibility.Visible;
            cbxSoodForooshande.Visibility = Visibility.Visible;
            cbxHagholAmal.Visibility = Visibility.Visible;
            cbxDiffBuySellArz.Visibility = Visibility.Visible;
            cbxAyarTala.Visibility = Visibility.Visible;
            cbxMizanArz.Visibility = Visibility.Visible;
            cbxMakhazMaliatArz.Visibility = Visibility.Visible;
            // Line-item rules begin here. With kind 1, only code 7 keeps VaznKhales and
            // ArzeshArzi; kind 2 hides both.
            if (((int)cbxKindInvoice.SelectedValue == 1 && (int)cbxOlgooInvoice.SelectedValue != 7) ||
                (int)cbxKindInvoice.SelectedValue == 2)
            {
                cbxVaznKhales.Visibility = Visibility.Hidden;
                cbxArzeshArzi.Visibility = Visibility.Hidden;
            }
            if ((int)cbxKindInvoice.SelectedValue == 1 && (int)cbxOlgooInvoice.SelectedValue == 5)
            {
                cbxNoeArz.Visibility = Visibility.Hidden;
                cbxNerkhArzBaRial.Visibility = Visibility.Hidden;
            }
            // Ojrat, Sood, HagholAmal and AyarTala are shown for kinds 1 and 2 only with Olgoo
            // code 3.
            if (((int)cbxKindInvoice.SelectedValue == 1 && (int)cbxOlgooInvoice.SelectedValue != 3) ||
               ((int)cbxKindInvoice.SelectedValue == 2 && (int)cbxOlgooInvoice.SelectedValue != 3))
            {
                cbxOjratSakht.Visibility = Visibility.Hidden;
                cbxSoodForooshande.Visibility = Visibility.Hidden;
                cbxHagholAmal.Visibility = Visibility.Hidden;
                cbxAyarTala.Visibility = Visibility.Hidden;
            }
            // MabTakhfif is hidden for kind 1 with code 7, and by the next rule also with code 6.
            if ((int)cbxKindInvoice.SelectedValue == 1 && (int)cbxOlgooInvoice.SelectedValue == 7)
            {
                cbxMabTakhfif.Visibility = Visibility.Hidden;
            }
            if ((int)cbxKindInvoice.SelectedValue == 1 && (int)cbxOlgooInvoice.SelectedValue == 6)
            {
                cbxMabTakhfif.Visibility = Visibility.Hidden;
            }
            // NoeArz and NerkhArzBaRial stay visible for kind 1 only with code 7 or 2, and kind 2
            // never shows them. With code 5 they are hidden by this rule and by the one above.
            if ((int)cbxKindInvoice.SelectedValue == 1 && (int)cbxOlgooInvoice.SelectedValue != 7 && (int)cbxOlgooInvoice.SelectedValue != 2 ||
                ((int)cbxKindInvoice.SelectedValue == 2))
            {
                cbxNoeArz.Visibility = Visibility.Hidden;
                cbxNerkhArzBaRial.Visibility = Visibility.Hidden;
            }
            // DiffBuySellArz, MizanArz and MakhazMaliatArz are shown for kind 1 only with code 2,
            // and never for kind 2.
            if ((int)cbxKindInvoice.SelectedValue == 2 || ((int)cbxKindInvoice.SelectedValue == 1 && (int)cbxOlgooInvoice.SelectedValue != 2))
            {
                cbxDiffBuySellArz.Visibility = Visibility.Hidden;
                cbxMizanArz.Visibility = Visibility.Hidden;
                cbxMakhazMaliatArz.Visibility = Visibility.Hidden;
            }
            // Kind 3 hides the Olgoo combo and most mappings. Kind, Mozoo, the invoice number,
            // SabtGharardadId, CodeGomrokEzhar, KindTasvie, DiffBuySellArz and AyarTala stay
            // visible, and Marja stays visible when Mozoo allows it.
            if ((int)cbxKindInvoice.SelectedValue == 3)
            {
                cbxOlgooInvoice.Visibility = Visibility.Hidden;
                cbxCodeCustomerInvoice.Visibility = Visibility.Hidden;
                cbxDateInvoice.Visibility = Visibility.Hidden;
                cbxKindParvazInvoice.Visibility = Visibility.Hidden;
                cbxCodeParvaneGomrokiInvoice.Visibility = Visibility.Hidden;
                cbxKootazhIdInvoice.Visibility = Visibility.Hidden;
                cbxKootazhDateInvoice.Visibility = Visibility.Hidden;
                cbxTax17Invoice.Visibility = Visibility.Hidden;
                cbxShomareGhabzInvoice.Visibility = Visibility.Hidden;
                cbxCodeKala.Visibility = Visibility.Hidden;
                cbxTedad.Visibility = Visibility.Hidden;
                cbxMablagh.Visibility = Visibility.Hidden;
                cbxMabTakhfif.Visibility = Visibility.Hidden;
                cbxVaznKhales.Visibility = Visibility.Hidden;
                cbxNoeArz.Visibility = Visibility.Hidden;
                cbxNerkhArzBaRial.Visibility = Visibility.Hidden;
                cbxArzeshArzi.Visibility = Visibility.Hidden;
                cbxHagholAmalId.Visibility = Visibility.Hidden;
                cbxOjratSakht.Visibility = Visibility.Hidden;
                cbxSoodForooshande.Visibility = Visibility.Hidden;
                cbxHagholAmal.Visibility = Visibility.Hidden;
                cbxMizanArz.Visibility = Visibility.Hidden;
                cbxMakhazMaliatArz.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Once every visible mapping passes CheckValues, swaps the mapping panel for a list of
        /// buttons, one per distinct invoice number found in the number column. Each button's Tag
        /// holds that number as a boxed long, which FactorButton_Click unboxes.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (CheckValues())
            {
                btnSave.IsEnabled = false;
                grdComboboxes.Visibility = Visibility.Collapsed;
                grdListFactors.Visibility = Visibility.Visible;
                datagridInvoice.Visibility = Visibility.Collapsed;
                stkSelectFileExcel.Visibility = Visibility.Collapsed;
                // CheckCodeInvoice has already required every cell in this column to be filled and
                // numeric before the values are parsed as long.
                var codesFactor = dataSource.Select(d => d[cbxCodeInvoice.SelectedIndex - 1].ToString()).ToList();
                var codesFactorInt = codesFactor.Select(long.Parse).ToList();
                // Rows that share a number belong to one invoice, so numbers 101, 101 and 102 give
                // two buttons and a count of 2. lblCountFactor keeps that count for the limit
                // checks in the send-all handlers. A HashSet does not promise to keep the original
                // order.
                codesFactorInt = RemoveDuplicates(codesFactorInt);
                lblCountFactor.Text = codesFactorInt.Count.ToString();
                foreach (var item in codesFactorInt)
                {
                    Button btnFactor = new Button();
                    btnFactor.Content = "فاکتور " + item;
                    btnFactor.Tag = item;
                    btnFactor.Style = (Style)Application.Current.Resources["factorButtonFromExcel"];
                    btnFactor.Click += FactorButton_Click;
                    stkBtnFactors.Children.Add(btnFactor);
                }
            }
        }

        /// <summary>
        /// Applies the usage limits, then builds the invoice for the clicked button. SendAllAuto is
        /// false here, so the user finishes the invoice in the form. The existing invoice count is
        /// read from the database once, before any limit is tested.
        /// </summary>
        private async void FactorButton_Click(object sender, RoutedEventArgs e)
        {
            int countInvoice = 0;
            using (UnitOfWork context = new UnitOfWork(AppSetting.DbName))
                countInvoice = context.InvoiceRepository.GetCount();
            try
            {
                // In demo mode at most one invoice may exist, and a counter under
                // HKEY_CURRENT_USER is also consulted. Registry.GetValue returns null only when
                // the key is missing, and then the counter is written as 1 so later attempts on
                // this machine find it. Registry errors are swallowed and never stop the click.
                if (AppSetting.Demo)
                {
                    if (countInvoice >= 1)
                    {
                        winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در نسخه آزمایش نرم افزار شما مجاز به ایجاد 1 صورت حساب می باشید" + Environment.NewLine + "لطفا نرم افزار را به صورت دائم فعال نمایید و از امکانات دائمی آن لذت ببرید", "error");
                        winMsg.ShowDialog();
                        return;
                    }
                    try
                    {
                        string subKey = @"Software\WinAppRegCount";
                        // نام رجیستری
                        string valueName = "Counter";
                        // مقدار پیش فرض
                        int defaultValue = 1;
                        // دریافت مقدار رجیستری با Registry.GetValue
                        var value = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\" + subKey, valueName, defaultValue);
                        if (value != null)
                        {
                            if ((int)value >= 1)
                            {
                                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در نسخه آزمایش نرم افزار شما مجاز به ایجاد 1 صورت حساب می باشید" + Environment.NewLine + "در این سیستم قبلا این 1 عدد ارسال شده است" + Environment.NewLine + "لطفا نرم افزار را به صورت دائم فعال نمایید و از امکانات دائمی آن لذت ببرید", "error");
                                winMsg.ShowDialog();
                                return;
                            }
                        }
                        else
                        {
                            try // ایجاد رجیستری با Registry.SetValue
                            {
                                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\" + subKey, valueName, defaultValue);
                            }
                            catch (Exception) { }
                        }
                    }
                    catch (Exception) { }
                }
                // When IsCounter is set or Invoice_Count_Plugin is positive, the stored invoice
                // count is capped. With a limit of 10 and 10 invoices saved, the click is refused.
                // With IsCounter set and a limit of 0, every click is refused.
                if (AppSetting.IsCounter || AppSetting.Invoice_Count_Plugin > 0)
                {
                    if (countInvoice >= AppSetting.Invoice_Count_Plugin)
                    {
                        winMessageDialog winMsg = new winMessageDialog(false, "خطا", "شما مجاز به ایجاد " + AppSetting.Invoice_Count_Plugin + " صورت حساب می باشید" + Environment.NewLine + "لطفا جهت ارسال صورتحساب، خرید نمایید", "error");
                        winMsg.ShowDialog();
                        return;
                    }
                }
                long numInvoice = (long)((Button)sender).Tag;
                // Set explicitly because the flag is shared window state that SendValuesToInvoice
                // reads.
                SendAllAuto = false;
                await SendValuesToInvoice(numInvoice);
            }
            catch (Exception ex)
            {
                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "خطا در باز کردن صورت حساب" + Environment.NewLine + ex.Message, "error");
                winMsg.ShowDialog();
            }
        }
        /// <summary>
        /// Builds one invoice from the dataSource rows whose number column equals numInvoice.
        /// Header fields come from the first such row, each row becomes one detail, and the first
        /// row supplies one payment when it has a KindPay value. The method contains no await, so
        /// it runs to completion synchronously and the returned Task is already finished. That is
        /// what lets the callers below run it without awaiting, or block on it inside
        /// Dispatcher.Invoke. Each form is filled through its controls and then driven by invoking
        /// its own click handlers.
        /// </summary>
        private async Task SendValuesToInvoice(long numInvoice)
        {
            // GetValueByInvoice reads the first row that carries this number, so header fields are
            // taken from that row only. Differing values in later rows of the same invoice are not
            // used.
            var customerCode = GetValueByInvoice(cbxCodeCustomerInvoice.SelectedIndex - 1, numInvoice);
            string codeInvoice = GetValueByInvoice(cbxCodeInvoice.SelectedIndex - 1, numInvoice).ToString();
            string invoiceDate = GetValueByInvoice(cbxDateInvoice.SelectedIndex - 1, numInvoice).ToString();
            // Dates pass through Utilities.DateFormated before they reach the form, and the
            // Kootazh date below is treated the same way.
            invoiceDate = Utilities.DateFormated(invoiceDate);
            // The form is opened in Excel mode with ID 0 and owned by the main window. OpenForm
            // runs before any field is set. Kind, Olgoo and Mozoo are then copied from this
            // window's selections.
            AddPages.AddInvoice addInvoice = new AddPages.AddInvoice();
            addInvoice.ShowInTaskbar = false;
            addInvoice.Owner = Application.Current.MainWindow;
            addInvoice.IDInvoice = 0;
            addInvoice.fromExcel = true;
            addInvoice.OpenForm();
            addInvoice.SendAllAuto = SendAllAuto;
            addInvoice.cbxKind.SelectedValue = cbxKindInvoice.SelectedValue;
            addInvoice.cbxOlgoo.SelectedValue = cbxOlgooInvoice.SelectedValue;
            addInvoice.cbxMozoo.SelectedValue = cbxMozooInvoice.SelectedValue;
            // An empty customer cell becomes 0, which cbxCustomerChangeValu receives as the long
            // 0.
            string customerId = customerCode != null ? customerCode.ToString() : "0";
            addInvoice.cbxCustomerChangeValu(long.Parse(customerId));
            addInvoice.txtCode.Text = codeInvoice != null ? codeInvoice : "";
            addInvoice.txtDate.Text = invoiceDate != null ? invoiceDate : "";
            // Each optional header field is copied only when its mapping is visible. Fields that
            // HidByOlgoo hid for this kind and code keep the form's own defaults.
            if (cbxCodeParvaneGomrokiInvoice.Visibility == Visibility.Visible)
            {
                var codeParvaneGomrok = GetValueByInvoice(cbxCodeParvaneGomrokiInvoice.SelectedIndex - 1, numInvoice);
                addInvoice.txtCodeParvaneGomroki.Text = codeParvaneGomrok != null ? codeParvaneGomrok.ToString() : "";
            }
            if (cbxKootazhIdInvoice.Visibility == Visibility.Visible)
            {
                var kootazhId = GetValueByInvoice(cbxKootazhIdInvoice.SelectedIndex - 1, numInvoice);
                addInvoice.txtKootazhId.Text = kootazhId != null ? kootazhId.ToString() : "";
            }
            if (cbxKootazhDateInvoice.Visibility == Visibility.Visible)
            {
                string kootazhDate = GetValueByInvoice(cbxKootazhDateInvoice.SelectedIndex - 1, numInvoice)?.ToString();
                if (kootazhDate != null)
                    kootazhDate = Utilities.DateFormated(kootazhDate);
                addInvoice.txtKootazhDate.Text = kootazhDate != null ? kootazhDate : "";
            }
            if (cbxTax17Invoice.Visibility == Visibility.Visible)
            {
                var tax17 = GetValueByInvoice(cbxTax17Invoice.SelectedIndex - 1, numInvoice);
                addInvoice.txtTax17.Text = tax17 != null ? tax17.ToString() : "";
            }
            if (cbxSabtGharardadId.Visibility == Visibility.Visible)
            {
                var sabtGharardadId = GetValueByInvoice(cbxSabtGharardadId.SelectedIndex - 1, numInvoice);
                addInvoice.txtSabtGharardadId.Text = sabtGharardadId != null ? sabtGharardadId.ToString() : "";
            }
            if (cbxCodeGomrokEzhar.Visibility == Visibility.Visible)
            {
                var codeGomrokEzhar = GetValueByInvoice(cbxCodeGomrokEzhar.SelectedIndex - 1, numInvoice);
                addInvoice.txtCodeGomrokEzharForooshande.Text = codeGomrokEzhar != null ? codeGomrokEzhar.ToString() : "";
            }
            if (cbxKindTasvieInvoice.Visibility == Visibility.Visible)
            {
                var kindTasvieInvoice = GetValueByInvoice(cbxKindTasvieInvoice.SelectedIndex - 1, numInvoice);
                // An empty KindTasvie cell defaults to 1. Convert.ToInt32 turns a numeric cell
                // such as 2.0 into 2.
                addInvoice.cbxKindTasvie.SelectedValue = kindTasvieInvoice != null ? Convert.ToInt32(kindTasvieInvoice) : 1;
            }
            if (cbxMarjaInvoice.Visibility == Visibility.Visible)
            {
                var marjaInvoice = GetValueByInvoice(cbxMarjaInvoice.SelectedIndex - 1, numInvoice);
                addInvoice.cbxMarja.Text = marjaInvoice != null ? marjaInvoice.ToString() : "";
            }
            if (cbxShomareGhabzInvoice.Visibility == Visibility.Visible)
            {
                var shomareGhabz = GetValueByInvoice(cbxShomareGhabzInvoice.SelectedIndex - 1, numInvoice);
                addInvoice.txtShomareGhabz.Text = shomareGhabz != null ? shomareGhabz.ToString() : "";
            }
            if (cbxKindParvazInvoice.Visibility == Visibility.Visible)
            {
                var kindParvazInvoice = GetValueByInvoice(cbxKindParvazInvoice.SelectedIndex - 1, numInvoice);
                // An empty KindParvaz cell becomes 0; otherwise the cell object itself is passed
                // as SelectedValue.
                addInvoice.cbxKindParvaz.SelectedValue = kindParvazInvoice != null ? kindParvazInvoice : 0;
            }
            // Rows are matched by parsing the number cell's text as long and comparing it with
            // numInvoice, so a cell holding 101 as text or as a number both match 101.
            var dataByNumInvoice = dataSource.Where(d => long.TryParse(d[cbxCodeInvoice.SelectedIndex - 1].ToString(), out long val) && val == numInvoice);
            foreach (object[] item in dataByNumInvoice)
            {
                // Each matching row becomes one detail form, opened with this invoice's kind and
                // Olgoo code. Fields are filled only for visible line-item mappings, then
                // ChangeValues runs and the form's save handler is invoked directly, without the
                // form being shown.
                AddPages.AddInvoiceDetail addDetailInvoice = new AddPages.AddInvoiceDetail();
                addDetailInvoice.IDDetail = 0;
                // Both casts need the kind and Olgoo combos to hold int values, as the ID and Code
                // columns bound in FillKind and FillOlgoo do.
                addDetailInvoice.KindInvoice = (int)cbxKindInvoice.SelectedValue;
                addDetailInvoice.OlgooInvoice = (int)cbxOlgooInvoice.SelectedValue;
                addDetailInvoice.fromExcel = true;
                addDetailInvoice.OpenForm();
                // An empty Kala cell would map to 0. However, when this mapping is visible,
                // CheckCodeKala has already refused empty codes and codes not in the database.
                if (cbxCodeKala.Visibility == Visibility.Visible)
                {
                    var codeKala = item[cbxCodeKala.SelectedIndex - 1];
                    string kalaId = codeKala != null ? codeKala.ToString() : "0";
                    addDetailInvoice.cbxKalaChangeValu(long.Parse(kalaId));
                    addDetailInvoice.cbxKalaSelectionChange();
                }
                if (cbxTedad.Visibility == Visibility.Visible)
                {
                    var tedad = item[cbxTedad.SelectedIndex - 1];
                    // Empty Tedad and Mablagh cells default to 1, MizanArz and MakhazMaliatArz
                    // default to 0, and the other line-item fields default to an empty box.
                    addDetailInvoice.txtTedad.Text = tedad != null ? tedad.ToString() : "1";
                }
                if (cbxMablagh.Visibility == Visibility.Visible)
                {
                    var mablagh = item[cbxMablagh.SelectedIndex - 1];
                    addDetailInvoice.txtMablagh.Text = mablagh != null ? mablagh.ToString() : "1";
                }
                if (cbxMabTakhfif.Visibility == Visibility.Visible)
                {
                    var takhfif = item[cbxMabTakhfif.SelectedIndex - 1];
                    addDetailInvoice.txtMabTakhfif.Text = takhfif != null ? takhfif.ToString() : "";
                }
                if (cbxVaznKhales.Visibility == Visibility.Visible)
                {
                    var vaznKhales = item[cbxVaznKhales.SelectedIndex - 1];
                    addDetailInvoice.txtVaznKhales.Text = vaznKhales != null ? vaznKhales.ToString() : "";
                }
                if (cbxNoeArz.Visibility == Visibility.Visible)
                {
                    var noeArz = item[cbxNoeArz.SelectedIndex - 1];
                    addDetailInvoice.txtNoeArz.Text = noeArz != null ? noeArz.ToString() : "";
                }
                if (cbxNerkhArzBaRial.Visibility == Visibility.Visible)
                {
                    var nerkhArzBaRial = item[cbxNerkhArzBaRial.SelectedIndex - 1];
                    addDetailInvoice.txtNerkhArzBaRial.Text = nerkhArzBaRial != null ? nerkhArzBaRial.ToString() : "";
                }
                if (cbxArzeshArzi.Visibility == Visibility.Visible)
                {
                    var arzeshArzi = item[cbxArzeshArzi.SelectedIndex - 1];
                    addDetailInvoice.txtArzeshArzi.Text = arzeshArzi != null ? arzeshArzi.ToString() : "";
                }
                if (cbxHagholAmalId.Visibility == Visibility.Visible)
                {
                    var hagholAmalId = item[cbxHagholAmalId.SelectedIndex - 1];
                    addDetailInvoice.txtHagholAmalId.Text = hagholAmalId != null ? hagholAmalId.ToString() : "";
                }
                if (cbxOjratSakht.Visibility == Visibility.Visible)
                {
                    var ojratSakht = item[cbxOjratSakht.SelectedIndex - 1];
                    addDetailInvoice.txtOjratSakht.Text = ojratSakht != null ? ojratSakht.ToString() : "";
                }
                if (cbxSoodForooshande.Visibility == Visibility.Visible)
                {
                    var soodForooshande = item[cbxSoodForooshande.SelectedIndex - 1];
                    addDetailInvoice.txtSoodForooshande.Text = soodForooshande != null ? soodForooshande.ToString() : "";
                }
                if (cbxHagholAmal.Visibility == Visibility.Visible)
                {
                    var hagholAmal = item[cbxHagholAmal.SelectedIndex - 1];
                    addDetailInvoice.txtHagholAmal.Text = hagholAmal != null ? hagholAmal.ToString() : "";
                }
                if (cbxDiffBuySellArz.Visibility == Visibility.Visible)
                {
                    var diffBuySellArz = item[cbxDiffBuySellArz.SelectedIndex - 1];
                    addDetailInvoice.txtDiffBuySellArz.Text = diffBuySellArz != null ? diffBuySellArz.ToString() : "";
                }
                if (cbxAyarTala.Visibility == Visibility.Visible)
                {
                    var ayarTala = item[cbxAyarTala.SelectedIndex - 1];
                    addDetailInvoice.txtAyarTala.Text = ayarTala != null ? ayarTala.ToString() : "";
                }
                if (cbxMizanArz.Visibility == Visibility.Visible)
                {
                    var mizanArz = item[cbxMizanArz.SelectedIndex - 1];
                    addDetailInvoice.txtMizanArzArzi.Text = mizanArz != null ? mizanArz.ToString() : "0";
                }
                if (cbxMakhazMaliatArz.Visibility == Visibility.Visible)
                {
                    var makhazMaliatArz = item[cbxMakhazMaliatArz.SelectedIndex - 1];
                    addDetailInvoice.txtMakhazMaliatArz.Text = makhazMaliatArz != null ? makhazMaliatArz.ToString() : "0";
                }
                // ChangeValues runs only after every field has been set, and then the detail
                // form's save handler is called as if its button had been clicked.
                addDetailInvoice.ChangeValues();
                addDetailInvoice.btnSave_Click(addDetailInvoice, new RoutedEventArgs());
            }
            // The payment is read from the first row of the invoice only, and it is added only
            // when that row's KindPay cell is filled.
            var dataByNumInvoiceForPay = dataSource.Where(d => long.TryParse(d[cbxCodeInvoice.SelectedIndex - 1].ToString(), out long val) && val == numInvoice);
            var firstItem = dataByNumInvoiceForPay.FirstOrDefault();
            if (firstItem[cbxKindPay.SelectedIndex - 1] != null)
            {
                AddPages.AddInvoicePay addPayInvoice = new AddPages.AddInvoicePay();
                addPayInvoice.IDPay = 0;
                addPayInvoice.KindInvoice = 1;
                addPayInvoice.fromExcel = true;
                addPayInvoice.OpenForm();
                var payKind = firstItem[cbxKindPay.SelectedIndex - 1];
                string payId = payKind != null ? payKind.ToString() : "0";
                addPayInvoice.cbxKindChangeValu(long.Parse(payId));
                var payAmount = firstItem[cbxSumPay.SelectedIndex - 1];
                // The amount is parsed as a double and turned back into text, so a cell holding
                // 1500 gives 1500. The date, card and reference fields are cleared before the
                // form's add handler is invoked.
                addPayInvoice.txtSumPay.Text = payAmount != null ? double.Parse(payAmount.ToString()).ToString() : "0";
                addPayInvoice.txtDatePay.Text = "";
                addPayInvoice.txtNumKart.Text = "";
                addPayInvoice.txtNumPeygiri.Text = "";
                addPayInvoice.txtNationalCode.Text = "";
                addPayInvoice.txtNumSwich.Text = "";
                addPayInvoice.txtNumPazirande.Text = "";
                addPayInvoice.txtNumPayane.Text = "";
                addPayInvoice.btnAddPay_Click(addPayInvoice, new RoutedEventArgs());
            }
            // In auto mode the invoice is marked to save, its send handler is invoked, and the
            // form is closed without being shown. Otherwise ShowDialog blocks here until the user
            // closes the invoice form.
            if (SendAllAuto)
            {
                addInvoice.SaveInvoice = true;
                addInvoice.btnSend_Click(addInvoice, new RoutedEventArgs());
                addInvoice.Close();
            }
            else
            {
                addInvoice.ShowDialog();
            }
        }

        /// <summary>
        /// After the confirmation, the demo check and the limit check, opens the invoices one after
        /// another for the user to complete. Each SendValuesToInvoice call ends in ShowDialog,
        /// which blocks, so the next invoice opens only after the previous form has been closed.
        /// </summary>
        private void btnSendAll_Click(object sender, RoutedEventArgs e)
        {
            winMessageDialog winMsgAll = new winMessageDialog(true, "هشدار", "آیا از ارسال همه صورت حساب ها به سامانه مودیان اطمینان دارید؟", "warning");
            winMsgAll.ShowDialog();
            if (winMsgAll.DialogResult == true)
            {
                if (AppSetting.Demo)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در نسخه آزمایشی نرم افزار، شما مجاز به استفاده از این قسمت نمی باشید" + Environment.NewLine + "لطفا نرم افزار را به صورت دائم فعال نمایید و از امکانات دائمی آن لذت ببرید", "error");
                    winMsg.ShowDialog();
                    return;
                }
                int countInvoice = 0;
                using (UnitOfWork context = new UnitOfWork(AppSetting.DbName))
                    countInvoice = context.InvoiceRepository.GetCount();
                if (AppSetting.IsCounter || AppSetting.Invoice_Count_Plugin > 0)
                {
                    // The limit counts the invoices about to be created, taken from lblCountFactor
                    // as btnSave_Click set it, plus those already stored. Five new invoices with 8
                    // stored against a limit of 12 are refused, because 13 exceeds 12.
                    if ((int.Parse(lblCountFactor.Text) + countInvoice) > AppSetting.Invoice_Count_Plugin)
                    {
                        winMessageDialog winMsg = new winMessageDialog(false, "خطا", "شما مجاز به ارسال این تعداد صورتحساب نمی باشید" + Environment.NewLine + "لطفا جهت ارسال صورتحساب، خرید نمایید", "error");
                        winMsg.ShowDialog();
                        return;
                    }
                }
                // The number list is rebuilt from dataSource the same way btnSave_Click builds it,
                // so the loop visits each distinct number once.
                var codesFactor = dataSource.Select(d => d[cbxCodeInvoice.SelectedIndex - 1].ToString()).ToList();
                var codesFactorInt = codesFactor.Select(long.Parse).ToList();
                codesFactorInt = RemoveDuplicates(codesFactorInt);
                lblCountFactor.Text = codesFactorInt.Count.ToString();
                foreach (var item in codesFactorInt)
                {
                    SendAllAuto = false;
                    SendValuesToInvoice(item);
                }
            }
        }
        /// <summary>
        /// Sends every invoice without showing the forms, after the same confirmation, demo and
        /// limit checks as btnSendAll_Click. While a background thread walks through the numbers,
        /// the buttons and the factor list are disabled and a progress bar sized to the invoice
        /// count is shown.
        /// </summary>
        private void btnSendAllAuto_Click(object sender, RoutedEventArgs e)
        {
            winMessageDialog winMsgAll = new winMessageDialog(true, "هشدار", "آیا از ارسال همه صورت حساب ها به سامانه مودیان اطمینان دارید؟", "warning");
            winMsgAll.ShowDialog();
            if (winMsgAll.DialogResult == true)
            {
                if (AppSetting.Demo)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در نسخه آزمایشی نرم افزار، شما مجاز به استفاده از این قسمت نمی باشید" + Environment.NewLine + "لطفا نرم افزار را به صورت دائم فعال نمایید و از امکانات دائمی آن لذت ببرید", "error");
                    winMsg.ShowDialog();
                    return;
                }
                int countInvoice = 0;
                using (UnitOfWork context = new UnitOfWork(AppSetting.DbName))
                    countInvoice = context.InvoiceRepository.GetCount();

                if (AppSetting.IsCounter || AppSetting.Invoice_Count_Plugin > 0)
                {
                    if ((int.Parse(lblCountFactor.Text) + countInvoice) > AppSetting.Invoice_Count_Plugin)
                    {
                        winMessageDialog winMsg = new winMessageDialog(false, "خطا", "شما مجاز به ارسال این تعداد صورتحساب نمی باشید" + Environment.NewLine + "لطفا جهت ارسال صورتحساب، خرید نمایید", "error");
                        winMsg.ShowDialog();
                        return;
                    }
                }
                var codesFactor = dataSource.Select(d => d[cbxCodeInvoice.SelectedIndex - 1].ToString()).ToList();
                var codesFactorInt = codesFactor.Select(long.Parse).ToList();
                codesFactorInt = RemoveDuplicates(codesFactorInt);
                lblCountFactor.Text = codesFactorInt.Count.ToString();
                btnSendAllAuto.IsEnabled = false;
                btnSendAll.IsEnabled = false;
                scrlFactors.IsEnabled = false;
                prgbarSendAuto.Visibility = Visibility.Visible;
                lblNumSend.Visibility = Visibility.Visible;
                prgbarSendAuto.Maximum = codesFactorInt.Count;
                // The worker only sequences the invoices. Each one is built and sent inside
                // Dispatcher.Invoke on the UI thread, because SendValuesToInvoice creates and
                // drives WPF forms. GetResult does not wait, since the Task is already complete
                // when SendValuesToInvoice returns.
                Thread THREAD = new Thread(() =>
                {
                    try
                    {
                        // ارسال همه صورتحساب به صورت خودکار
                        foreach (var item in codesFactorInt)
                        {
                            // The shared flag is set before each invoke, so SendValuesToInvoice
                            // sends and closes the form instead of showing it.
                            SendAllAuto = true;
                            this.Dispatcher.Invoke(() =>
                            {
                                lblNumSend.Text = "در حال ارسال فاکتور شماره " + item;
                                SendValuesToInvoice(item).GetAwaiter().GetResult();
                                // The progress bar rises by one per invoice, up to the Maximum
                                // that was set from the count.
                                prgbarSendAuto.Value += 1;
                                winMessageDialog winMsg = new winMessageDialog(false, "عملیات موفق", "ارسال شد", "success");
                                // The success dialog is shown and closed at once, so it never
                                // waits for the user between invoices.
                                winMsg.Show();
                                winMsg.Close();
                            });
                        }
                        this.Dispatcher.Invoke(() =>
                        {
                            btnSendAllAuto.IsEnabled = true;
                            btnSendAll.IsEnabled = true;
                            scrlFactors.IsEnabled = true;
                            lblPleaseWait.Visibility = Visibility.Collapsed;
                            lblNumSend.Visibility = Visibility.Collapsed;
                            winMessageDialog winMsg = new winMessageDialog(false, "عملیات موفق", "صورت حساب ها با موفقیت به سامانه ارسال گریدند" + Environment.NewLine + "لطفا کارپوشه خود را بررسی و از صحت اطلاعات اطمینان حاصل نمایید", "success");
                            winMsg.ShowDialog();
                            // Navigating the main frame to null and then to a new invoice page
                            // makes the page rebuild before this window closes.
                            var main = (MainWindow)Application.Current.MainWindow;
                            main.frmMain.NavigationService.Navigate(null);
                            main.frmMain.NavigationService.Navigate(new MainPages.usercontrolInvoice());
                            this.Close();
                        });
                    }
                    catch (Exception ex)
                    {
                        // An exception from any invoice stops the remaining ones. The error is
                        // shown and the window closes.
                        this.Dispatcher.Invoke(() =>
                        {
                            winMessageDialog winMsg = new winMessageDialog(false, "خطا", "خطا در ارسال اطلاعات" + Environment.NewLine + ex.Message, "error");
                            winMsg.ShowDialog();
                            this.Close();
                        });
                    }
                })
                {
                    IsBackground = true
                };
                THREAD.SetApartmentState(ApartmentState.MTA);
                THREAD.Start();
            }
        }

        /// <summary>
        /// Runs every mapping check in a fixed order and stops at the first one that fails; each
        /// check has already shown its own message. Exceptions from the checks, such as a parse
        /// failure, are caught and reported as an Excel file error.
        /// </summary>
        private bool CheckValues()
        {
            try
            {
                if (!CheckCodeCustomerIvoice())
                    return false;
                if (!CheckCodeInvoice())
                    return false;
                if (!CheckDateInvoice())
                    return false;
                if (!CheckCodeParvaneGomrokiInvoice())
                    return false;
                if (!CheckKootazhIdInvoice())
                    return false;
                if (!CheckKootazhDateInvoice())
                    return false;
                if (!CheckTax17Invoice())
                    return false;
                if (!CheckSabtGharardadId())
                    return false;
                if (!CheckShomareGhabzInvoice())
                    return false;
                if (!CheckKindParvazInvoice())
                    return false;
                if (!CheckKindTasvieInvoice())
                    return false;
                if (!CheckMarjaInvoice())
                    return false;
                if (!CheckCodeKala())
                    return false;
                if (!CheckTedad())
                    return false;
                if (!CheckMablagh())
                    return false;
                if (!CheckMabTakhfif())
                    return false;
                if (!CheckVaznKhales())
                    return false;
                if (!CheckNoeArz())
                    return false;
                if (!CheckNerkhArzBaRial())
                    return false;
                if (!CheckArzeshArzi())
                    return false;
                if (!CheckHagholAmalId())
                    return false;
                if (!CheckOjratSakht())
                    return false;
                if (!CheckSoodForooshande())
                    return false;
                if (!CheckHagholAmal())
                    return false;
                if (!CheckAyarTala())
                    return false;
                if (!CheckDiffBuySellArz())
                    return false;
                if (!CheckMizanArz())
                    return false;
                if (!CheckMakhazMaliatArz())
                    return false;
                if (!CheckKindPay())
                    return false;
                if (!CheckSumPay())
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "خطا در فایل اکسل" + Environment.NewLine + ex.Message, "error");
                winMsg.ShowDialog();
                return false;
            }
        }

        /// <summary>
        /// The Check methods share one shape. A hidden mapping passes, the placeholder at index 0
        /// fails with a message naming the field, and otherwise the column's cells are tested.
        /// Marja requires only that every cell be filled.
        /// </summary>
        private bool CheckMarjaInvoice()
        {
            if (cbxMarjaInvoice.Visibility == Visibility.Visible)
            {
                if (cbxMarjaInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < مرجع صورتحساب > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxMarjaInvoice.SelectedIndex - 1, "مرجع صورتحساب"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// SumPay cells may be empty, because a row without a payment is allowed. Any filled cell
        /// must pass Utilities.IsNumeric.
        /// </summary>
        private bool CheckSumPay()
        {
            if (cbxSumPay.Visibility == Visibility.Visible)
            {
                if (cbxSumPay.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < مبلغ پرداختی > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                foreach (var item in dataSource.Select(d => d[cbxSumPay.SelectedIndex - 1]))
                {
                    // Blank cells were stored as null when the sheet was read, so the null test is
                    // what lets empty payment cells through.
                    if (item != null)
                        if (item != "")
                            if (!Utilities.IsNumeric(item))
                            {
                                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون مبلغ پرداختی مقدار غیر عددی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                                winMsg.ShowDialog();
                                return false;
                            }
                }
            }
            return true;
        }

        /// <summary>
        /// KindPay cells may be empty. Each filled one must be numeric and must equal, as text, the
        /// ID of a KindPardakht record in the database.
        /// </summary>
        private bool CheckKindPay()
        {
            if (cbxKindPay.Visibility == Visibility.Visible)
            {
                if (cbxKindPay.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < کد روش پرداخت > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                foreach (var item in dataSource.Select(d => d[cbxKindPay.SelectedIndex - 1]))
                {
                    if (item != null)
                        if (item != "")
                            if (!Utilities.IsNumeric(item))
                            {
                                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون کد روش پرداخت مقدار غیر عددی وجود دارد" + Environment.NewLine + "1 : چک " + Environment.NewLine + "2 : تهاتر " + Environment.NewLine + "3 : وجه نقد " + Environment.NewLine + "4 : pos " + Environment.NewLine + "5 : درگاه پرداخت اینترنتی" + Environment.NewLine + "6 : کارت به کارت " + Environment.NewLine + "7 :  انتقال به حساب " + Environment.NewLine + "8 : سایر " + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                                winMsg.ShowDialog();
                                return false;
                            }
                }
                // The lookup table is read once per check, and IDs are compared as text against
                // each filled cell.
                List<KindPardakhtModel> kindPardakhts = new List<KindPardakhtModel>();
                using (UnitOfWork context = new UnitOfWork(AppSetting.DbName))
                    kindPardakhts = context.KindPardakhtRepository.GetAll().ToList();
                var idPardakhtField = kindPardakhts.Select(x => x.ID.ToString());
                // The comparison is by text: a numeric cell 3 gives the text 3 and matches ID 3,
                // while 3.5 gives 3.5 and matches no ID.
                if (!dataSource.Select(d => d[cbxKindPay.SelectedIndex - 1]?.ToString())
                                                    .Where(d => !string.IsNullOrEmpty(d))
                                                    .All(x => idPardakhtField.Contains(x)))
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون کد روش پرداخت کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "1 : چک " + Environment.NewLine + "2 : تهاتر " + Environment.NewLine + "3 : وجه نقد " + Environment.NewLine + "4 : pos " + Environment.NewLine + "5 : درگاه پرداخت اینترنتی" + Environment.NewLine + "6 : کارت به کارت " + Environment.NewLine + "7 :  انتقال به حساب " + Environment.NewLine + "8 : سایر لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Requires every cell in the mapped column to be filled and numeric. CheckSoodForooshande
        /// and CheckOjratSakht below follow the same steps.
        /// </summary>
        private bool CheckHagholAmal()
        {
            if (cbxHagholAmal.Visibility == Visibility.Visible)
            {
                if (cbxHagholAmal.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < حق العمل > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxHagholAmal.SelectedIndex - 1, "حق العمل"))
                    return false;
                if (!CheckIsNumeric(cbxHagholAmal.SelectedIndex - 1, "حق العمل"))
                    return false;
            }
            return true;
        }

        private bool CheckSoodForooshande()
        {
            if (cbxSoodForooshande.Visibility == Visibility.Visible)
            {
                if (cbxSoodForooshande.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < سود فروشنده > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxSoodForooshande.SelectedIndex - 1, "سود فروشنده"))
                    return false;
                if (!CheckIsNumeric(cbxSoodForooshande.SelectedIndex - 1, "سود فروشنده"))
                    return false;
            }
            return true;
        }

        private bool CheckOjratSakht()
        {
            if (cbxOjratSakht.Visibility == Visibility.Visible)
            {
                if (cbxOjratSakht.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < اجرت ساخت > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxOjratSakht.SelectedIndex - 1, "اجرت ساخت"))
                    return false;
                if (!CheckIsNumeric(cbxOjratSakht.SelectedIndex - 1, "اجرت ساخت"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Requires only that a column be chosen. Its cells are not tested, so empty values pass
        /// through to the detail form.
        /// </summary>
        private bool CheckHagholAmalId()
        {
            if(cbxHagholAmalId.Visibility == Visibility.Visible)
                if (cbxHagholAmalId.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < شناسه یکتای ثبت قرارداد حق العملکاری > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            return true;
        }

        /// <summary>
        /// ArzeshArzi, NerkhArzBaRial, VaznKhales, MabTakhfif, Mablagh and Tedad all require
        /// filled, numeric cells in the mapped column.
        /// </summary>
        private bool CheckArzeshArzi()
        {
            if (cbxArzeshArzi.Visibility == Visibility.Visible)
            {
                if (cbxArzeshArzi.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < ارزش ارزی > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxArzeshArzi.SelectedIndex - 1, "ارزش ارزی"))
                    return false;
                if (!CheckIsNumeric(cbxArzeshArzi.SelectedIndex - 1, "ارزش ارزی"))
                    return false;
            }
            return true;
        }

        private bool CheckNerkhArzBaRial()
        {
            if (cbxNerkhArzBaRial.Visibility == Visibility.Visible)
            {
                if (cbxNerkhArzBaRial.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < نرخ برابری ارز با ریال > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxNerkhArzBaRial.SelectedIndex - 1, "نرخ برابری ارز با ریال"))
                    return false;
                if (!CheckIsNumeric(cbxNerkhArzBaRial.SelectedIndex - 1, "نرخ برابری ارز با ریال"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only the column choice is checked, so NoeArz cells may hold any text or be empty.
        /// </summary>
        private bool CheckNoeArz()
        {
            if (cbxNoeArz.Visibility == Visibility.Visible)
                if (cbxNoeArz.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < نوع ارز > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            return true;
        }

        private bool CheckVaznKhales()
        {
            if (cbxVaznKhales.Visibility == Visibility.Visible)
            {
                if (cbxVaznKhales.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < وزن خالص > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxVaznKhales.SelectedIndex - 1, "وزن خالص"))
                    return false;
                if (!CheckIsNumeric(cbxVaznKhales.SelectedIndex - 1, "وزن خالص"))
                    return false;
            }
            return true;
        }

        private bool CheckMabTakhfif()
        {
            if (cbxMabTakhfif.Visibility == Visibility.Visible)
            {
                if (cbxMabTakhfif.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < مبلغ تخفیف > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxMabTakhfif.SelectedIndex - 1, "مبلغ تخفیف"))
                    return false;
                if (!CheckIsNumeric(cbxMabTakhfif.SelectedIndex - 1, "مبلغ تخفیف"))
                    return false;
            }
            return true;
        }

        private bool CheckMablagh()
        {
            if (cbxMablagh.Visibility == Visibility.Visible)
            {
                if (cbxMablagh.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < مبلغ واحد > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxMablagh.SelectedIndex - 1, "مبلغ واحد"))
                    return false;
                if (!CheckIsNumeric(cbxMablagh.SelectedIndex - 1, "مبلغ واحد"))
                    return false;
            }
            return true;
        }

        private bool CheckTedad()
        {
            if (cbxTedad.Visibility == Visibility.Visible)
            {
                if (cbxTedad.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < تعداد/مقدار > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxTedad.SelectedIndex - 1, "تعداد/مقدار"))
                    return false;
                if (!CheckIsNumeric(cbxTedad.SelectedIndex - 1, "تعداد/مقدار"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Besides being filled and numeric, every Kala cell must match, as text, the Code of a
        /// KalaModel stored in the database. If the codes 100, 205 and 205 appear and only 100
        /// exists, the message lists 205 once.
        /// </summary>
        private bool CheckCodeKala()
        {
            if (cbxCodeKala.Visibility == Visibility.Visible)
            {
                if (cbxCodeKala.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < کد حسابداری کالا/خدمت > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxCodeKala.SelectedIndex - 1, "کد حسابداری کالا/خدمت"))
                    return false;
                if (!CheckIsNumeric(cbxCodeKala.SelectedIndex - 1, "کد حسابداری کالا/خدمت"))
                    return false;
                List<KalaModel> kalaModel = new List<KalaModel>();
                using (UnitOfWork context = new UnitOfWork(AppSetting.DbName))
                    kalaModel = context.KalaRepository.GetAll().ToList();
                var kalaCodeField = kalaModel.Select(x => x.Code.ToString());
                // The query is lazy, so it runs once for Any and again when the message is built,
                // where Distinct lists each wrong code a single time.
                var nonExistingCodeKala = dataSource.Select(d => d[cbxCodeKala.SelectedIndex - 1].ToString())
                                                    .Where(x => !kalaCodeField.Contains(x));

                if (nonExistingCodeKala.Any())
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون کد حسابداری کالا/خدمت کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کدهای اشتباه : " + string.Join(", ", nonExistingCodeKala.Select(x => x.ToString()).Distinct()) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        private bool CheckDiffBuySellArz()
        {
            if (cbxDiffBuySellArz.Visibility == Visibility.Visible)
            {
                if (cbxDiffBuySellArz.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < نرخ خرید ارز > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxDiffBuySellArz.SelectedIndex - 1, "نرخ خرید ارز"))
                    return false;
                if (!CheckIsNumeric(cbxDiffBuySellArz.SelectedIndex - 1, "نرخ خرید ارز"))
                    return false;
            }
            return true;
        }

        private bool CheckMizanArz()
        {
            if (cbxMizanArz.Visibility == Visibility.Visible)
            {
                if (cbxMizanArz.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < میزان ارز > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxMizanArz.SelectedIndex - 1, "میزان ارز"))
                    return false;
                if (!CheckIsNumeric(cbxMizanArz.SelectedIndex - 1, "میزان ارز"))
                    return false;
            }
            return true;
        }

        private bool CheckMakhazMaliatArz()
        {
            if (cbxMakhazMaliatArz.Visibility == Visibility.Visible)
            {
                if (cbxMakhazMaliatArz.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < ماخذ مالیات بر ارزش افزوده در فروش ارز > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxMakhazMaliatArz.SelectedIndex - 1, "ماخذ مالیات بر ارزش افزوده در فروش ارز"))
                    return false;
                if (!CheckIsNumeric(cbxMakhazMaliatArz.SelectedIndex - 1, "ماخذ مالیات بر ارزش افزوده در فروش ارز"))
                    return false;
            }
            return true;
        }

        private bool CheckAyarTala()
        {
            if (cbxAyarTala.Visibility == Visibility.Visible)
            {
                if (cbxAyarTala.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < عیار طلا > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxAyarTala.SelectedIndex - 1, "عیار طلا"))
                    return false;
                if (!CheckIsNumeric(cbxAyarTala.SelectedIndex - 1, "عیار طلا"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// KindParvaz cells must be filled, numeric, and equal as text to the ID of a stored
        /// KindParvazInvoiceModel.
        /// </summary>
        private bool CheckKindParvazInvoice()
        {
            if (cbxKindParvazInvoice.Visibility == Visibility.Visible)
            {
                if (cbxKindParvazInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < کد نوع پرواز > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxKindParvazInvoice.SelectedIndex - 1, "کد نوع پرواز"))
                    return false;
                if (!CheckIsNumeric(cbxKindParvazInvoice.SelectedIndex - 1, "کد نوع پرواز"))
                    return false;
                List<KindParvazInvoiceModel> kindParvazInvoices = new List<KindParvazInvoiceModel>();
                using (UnitOfWork context = new UnitOfWork(AppSetting.DbName))
                    kindParvazInvoices = context.KindParvazInvoiceRepository.GetAll().ToList();
                var kindParvazIdField = kindParvazInvoices.Select(x => x.ID.ToString());
                if (!dataSource.Select(d => d[cbxKindParvazInvoice.SelectedIndex - 1].ToString()).All(x => kindParvazIdField.Contains(x)))
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون کد نوع پرواز کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کد 1 : پرواز داخلی" + Environment.NewLine + "کد 2 : پرواز خارجی" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ghabz, Tax17, SabtGharardad, Kootazh and Parvane mappings only require a column to be
        /// chosen. Their cells are passed on unchecked.
        /// </summary>
        private bool CheckShomareGhabzInvoice()
        {
            if (cbxShomareGhabzInvoice.Visibility == Visibility.Visible)
                if (cbxShomareGhabzInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < کد اشتراک قبض بهره بردار > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            return true;
        }

        private bool CheckTax17Invoice()
        {
            if (cbxTax17Invoice.Visibility == Visibility.Visible)
                if (cbxTax17Invoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < مالیات موضوع ماده 17 > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            return true;
        }

        private bool CheckSabtGharardadId()
        {
            if (cbxSabtGharardadId.Visibility == Visibility.Visible)
                if (cbxSabtGharardadId.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < شناسه ثبت قرارداد فروشنده > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            return true;
        }

        private bool CheckKootazhDateInvoice()
        {
            if (cbxKootazhDateInvoice.Visibility == Visibility.Visible)
                if (cbxKootazhDateInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < تاریخ کوتاژ اظهارنامه گمرکی > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            return true;
        }

        private bool CheckKootazhIdInvoice()
        {
            if (cbxKootazhIdInvoice.Visibility == Visibility.Visible)
                if (cbxKootazhIdInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < شماره کوتاژ اظهارنامه گمرکی > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            return true;
        }

        private bool CheckCodeParvaneGomrokiInvoice()
        {
            if (cbxCodeParvaneGomrokiInvoice.Visibility == Visibility.Visible)
                if (cbxCodeParvaneGomrokiInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < شماره پروانه گمرکی > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Invoice dates must be filled and must pass Utilities.IsDatePersia.
        /// </summary>
        private bool CheckDateInvoice()
        {
            if (cbxDateInvoice.Visibility == Visibility.Visible)
            {
                if (cbxDateInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < تاریخ فاکتور > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxDateInvoice.SelectedIndex - 1, "تاریخ فاکتور"))
                    return false;
                if (!CheckIsDate(cbxDateInvoice.SelectedIndex - 1, "تاریخ فاکتور"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// KindTasvie cells must be filled, numeric, and equal to 1 or 2 after int.Parse of their
        /// text. A cell such as 1.5 makes int.Parse throw, and CheckValues reports that as an Excel
        /// file error.
        /// </summary>
        private bool CheckKindTasvieInvoice()
        {
            if (cbxKindTasvieInvoice.Visibility == Visibility.Visible)
            {
                if (cbxKindTasvieInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < کد نوع تسویه صورتحساب > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxKindTasvieInvoice.SelectedIndex - 1, "کد نوع تسویه صورتحساب"))
                    return false;
                if (!CheckIsNumeric(cbxKindTasvieInvoice.SelectedIndex - 1, "کد نوع تسویه صورتحساب"))
                    return false;
                var modelkindTasvie = new List<int> { 1, 2 };
                if (!dataSource.Select(d => d[cbxKindTasvieInvoice.SelectedIndex - 1].ToString()).All(x => modelkindTasvie.Contains(int.Parse(x))))
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون کد نوع تسویه صورتحساب کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کد 1 : نقدی" + Environment.NewLine + "کد 2 : نسیه" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The invoice number column must be fully filled and numeric, because btnSave_Click and
        /// the send handlers parse it as long to group rows into invoices.
        /// </summary>
        private bool CheckCodeInvoice()
        {
            if (cbxCodeInvoice.Visibility == Visibility.Visible)
            {
                if (cbxCodeInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < شماره فاکتور حسابداری > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxCodeInvoice.SelectedIndex - 1, "شماره فاکتور حسابداری"))
                    return false;
                if (!CheckIsNumeric(cbxCodeInvoice.SelectedIndex - 1, "شماره فاکتور حسابداری"))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Customer codes must be filled, numeric, and equal as text to the Code of a stored
        /// customer. The message lists each missing code once.
        /// </summary>
        private bool CheckCodeCustomerIvoice()
        {
            if (cbxCodeCustomerInvoice.Visibility == Visibility.Visible)
            {
                if (cbxCodeCustomerInvoice.SelectedIndex == 0)
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "لطفا ستون حاوی < کد حسابداری طرف حساب > را انتخاب کنید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
                if (!CheckIsEmpty(cbxCodeCustomerInvoice.SelectedIndex - 1, "کد حسابداری طرف حساب"))
                    return false;
                if (!CheckIsNumeric(cbxCodeCustomerInvoice.SelectedIndex - 1, "کد حسابداری طرف حساب"))
                    return false;
                List<CustomerModel> customers = new List<CustomerModel>();
                using (UnitOfWork context = new UnitOfWork(AppSetting.DbName))
                    customers = context.CustomerRepository.GetAll().ToList();
                var customerCodeField = customers.Select(x => x.Code.ToString());
                var nonExistingCodeCustomer = dataSource.Select(d => d[cbxCodeCustomerInvoice.SelectedIndex - 1].ToString())
                                                    .Where(x => !customerCodeField.Contains(x));

                if (nonExistingCodeCustomer.Any())
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون کد حسابداری طرف حساب کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کدهای اشتباه : " + string.Join(", ", nonExistingCodeCustomer.Select(x => x.ToString()).Distinct()) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Scans every row and reports the first cell that Utilities.IsNumeric rejects, naming the
        /// column. Every caller runs CheckIsEmpty first, so empty cells have already been refused.
        /// </summary>
        private bool CheckIsNumeric(int columnIndex, string colName)
        {
            foreach (var item in dataSource)
            {
                if (!Utilities.IsNumeric(item[columnIndex]))
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون < " + colName + " > فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Performs the same scan as CheckIsNumeric, but tests each cell with
        /// Utilities.IsDatePersia.
        /// </summary>
        private bool CheckIsDate(int columnIndex, string colName)
        {
            foreach (var item in dataSource)
            {
                if (!Utilities.IsDatePersia(item[columnIndex]))
                {
                    winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون < " + colName + " > فایل اکسل مقدار غیر تاریخ وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    winMsg.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A cell counts as empty when it is null or its text is empty. One such cell in any row
        /// fails the whole column.
        /// </summary>
        private bool CheckIsEmpty(int columnIndex, string colName)
        {
            if (dataSource.Select(d => d[columnIndex]).Any(v => string.IsNullOrEmpty(v?.ToString())))
            {
                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "در ستون < " + colName + " > مقدار خالی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                winMsg.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drops repeated invoice numbers through a HashSet. The result follows whatever order the
        /// set enumerates in.
        /// </summary>
        private static List<long> RemoveDuplicates(List<long> list)
        {
            var distinctList = new HashSet<long>(list);
            var result = new List<long>(distinctList);
            return result;
        }

        /// <summary>
        /// Finds the first dataSource row whose number column parses to numInvoice and returns that
        /// row's cell at columnIndex. It returns null when no row matches, when the cell is empty,
        /// and after showing an error if the lookup throws, so callers treat null as empty.
        /// </summary>
        private object GetValueByInvoice(int columnIndex, long numInvoice)
        {
            try
            {
                var resultValue = dataSource.Where(d => long.TryParse(d[cbxCodeInvoice.SelectedIndex - 1].ToString(), out long val) && val == numInvoice).Select(d => d[columnIndex]).FirstOrDefault();
                if (resultValue != null)
                    return resultValue;
                else
                    return null;
            }
            catch (Exception ex)
            {
                winMessageDialog winMsg = new winMessageDialog(false, "خطا", "خطای دریافت اطلاعات فایل اکسل" + Environment.NewLine + ex.Message, "error");
                winMsg.ShowDialog();
                return null;
            }
        }

        /// <summary>
        /// Validates the current mapping before saving it, so a template never stores a mapping
        /// that CheckValues refuses for the loaded sheet.
        /// </summary>
        private void btnSaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (CheckValues())
            {
                WriteTemplateExcel();
                winMessageDialog winMsg = new winMessageDialog(false, "عملیات موفق", "فایل اکسل به عنوان قالب با موفقیت ذخیره شد", "success");
                winMsg.ShowDialog();
            }
        }

        /// <summary>
        /// Saves the SelectedIndex of each lookup and mapping combo under the ImportExcelInvoice
        /// section of Settings.ini, next to the executable. Positions are stored rather than header
        /// names, so a template fits only files whose columns come in the same order. For example,
        /// Tedad saved as 3 selects the third sheet column on the next import.
        /// </summary>
        private void WriteTemplateExcel()
        {
            string iniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            IniFile ini = new IniFile(iniPath);

            ini.IniWriteValue("ImportExcelInvoice", "KindInvoice", cbxKindInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "OlgooInvoice", cbxOlgooInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "MozooInvoice", cbxMozooInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "CodeCustomerInvoice", cbxCodeCustomerInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "CodeInvoice", cbxCodeInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "DateInvoice", cbxDateInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "CodeParvaneGomrokiInvoice", cbxCodeParvaneGomrokiInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "KootazhIdInvoice", cbxKootazhIdInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "KootazhDateInvoice", cbxKootazhDateInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "Tax17Invoice", cbxTax17Invoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "SabtGharardadId", cbxSabtGharardadId.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "ShomareGhabzInvoice", cbxShomareGhabzInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "KindParvazInvoice", cbxKindParvazInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "CodeKala", cbxCodeKala.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "Tedad", cbxTedad.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "Mablagh", cbxMablagh.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "MabTakhfif", cbxMabTakhfif.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "VaznKhales", cbxVaznKhales.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "NoeArz", cbxNoeArz.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "NerkhArzBaRial", cbxNerkhArzBaRial.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "ArzeshArzi", cbxArzeshArzi.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "HagholAmalId", cbxHagholAmalId.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "OjratSakht", cbxOjratSakht.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "SoodForooshande", cbxSoodForooshande.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "HagholAmal", cbxHagholAmal.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "KindPay", cbxKindPay.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "SumPay", cbxSumPay.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "DiffBuySellArz", cbxDiffBuySellArz.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "AyarTala", cbxAyarTala.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "CodeGomrokEzhar", cbxCodeGomrokEzhar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "KindTasvieInvoice", cbxKindTasvieInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "MarjaInvoice", cbxMarjaInvoice.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "MizanArz", cbxMizanArz.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelInvoice", "MakhazMaliatArz", cbxMakhazMaliatArz.SelectedIndex.ToString());
        }
        /// <summary>
        /// Restores the saved positions when Settings.ini exists. A missing key gives 0, which is
        /// the placeholder for mappings and the first entry for lookups. int.Parse throws on a
        /// stored value that is not a number.
        /// </summary>
        private void ReadTemplateExcel()
        {
            string iniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            if (File.Exists(iniPath))
            {
                IniFile ini = new IniFile(iniPath);

                cbxKindInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "KindInvoice", "0"));
                cbxKindInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "KindInvoice", "0"));
                // Kind is restored before Olgoo because cbxKindInvoice_SelectionChanged reloads
                // the Olgoo list and selects its first entry, which would overwrite an Olgoo
                // position set earlier.
                cbxOlgooInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "OlgooInvoice", "0"));
                cbxMozooInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "MozooInvoice", "0"));
                cbxCodeCustomerInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "CodeCustomerInvoice", "0"));
                cbxCodeInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "CodeInvoice", "0"));
                cbxDateInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "DateInvoice", "0"));
                cbxCodeParvaneGomrokiInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "CodeParvaneGomrokiInvoice", "0"));
                cbxKootazhIdInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "KootazhIdInvoice", "0"));
                cbxKootazhDateInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "KootazhDateInvoice", "0"));
                cbxTax17Invoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "Tax17Invoice", "0"));
                cbxSabtGharardadId.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "SabtGharardadId", "0"));
                cbxShomareGhabzInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "ShomareGhabzInvoice", "0"));
                cbxKindParvazInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "KindParvazInvoice", "0"));
                cbxCodeKala.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "CodeKala", "0"));
                cbxTedad.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "Tedad", "0"));
                cbxMablagh.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "Mablagh", "0"));
                cbxMabTakhfif.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "MabTakhfif", "0"));
                cbxVaznKhales.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "VaznKhales", "0"));
                cbxNoeArz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "NoeArz", "0"));
                cbxNerkhArzBaRial.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "NerkhArzBaRial", "0"));
                cbxArzeshArzi.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "ArzeshArzi", "0"));
                cbxHagholAmalId.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "HagholAmalId", "0"));
                cbxOjratSakht.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "OjratSakht", "0"));
                cbxSoodForooshande.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "SoodForooshande", "0"));
                cbxHagholAmal.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "HagholAmal", "0"));
                cbxKindPay.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "KindPay", "0"));
                cbxSumPay.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "SumPay", "0"));
                cbxDiffBuySellArz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "DiffBuySellArz", "0"));
                cbxAyarTala.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "AyarTala", "0"));
                cbxCodeGomrokEzhar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "CodeGomrokEzhar", "0"));
                cbxKindTasvieInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "KindTasvieInvoice", "0"));
                cbxMarjaInvoice.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "MarjaInvoice", "0"));
                cbxMizanArz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "MizanArz", "0"));
                cbxMakhazMaliatArz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelInvoice", "MakhazMaliatArz", "0"));
            }
        }
    }
}
