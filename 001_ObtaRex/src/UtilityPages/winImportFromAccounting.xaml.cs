/*
 * Imports invoices from a sheet of an accounting Excel workbook, inserts them into the local
 * database and sends them to the tax service. The chosen workbook is opened on a background
 * thread. Rows from row 2 down become object arrays in dataSource, and each header text fills a
 * grid column and every mapping combo box. In those combos item 0 is a placeholder and item n
 * stands for array slot n - 1. On save, CheckValues validates the mapped columns. SendAllInvoices
 * then builds one InvoiceDto per distinct invoice number, inserting customers, goods, invoices,
 * lines and payments through the shared dbAll and numbering them from the Max counters read at
 * load; SendToTaxAndSaveInDatabase posts the batch and writes each returned Uid and reference
 * number back by position. Combo selections can be stored in Settings.ini and restored from it.
 */
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;

namespace ObtaRex.UtilityPages
{
    public partial class winImportFromAccounting : Window
    {
        //---------- Instance ---------//
        ExcelPackage excelPackage;
        //-----------List----------//
        List<object[]> dataSource = new List<object[]>();
        /// <summary>
        /// Tax payloads built in the current send, one per invoice number, in processing order.
        /// InvoiceCopy gets its entry in the same AddInvoiceToListTaxAndDatabase call, so index i
        /// in both lists refers to the same invoice. SendToTaxAndSaveInDatabase relies on that
        /// pairing when it matches results to local rows.
        /// </summary>
        List<InvoiceDto> ListinvoicesDto = new List<InvoiceDto>();
        /// <summary>
        /// Goods inserted during the current send. They are searched by KalaName next to the
        /// repository lookup, so a new description that appears on several lines or invoices gets a
        /// single code. The list is replaced with an empty one at the start of every
        /// SendAllInvoices.
        /// </summary>
        List<Models.KalaModel> KalaCopy = new List<Models.KalaModel>();
        /// <summary>
        /// Customers inserted during the current send, searched by CustomerName next to the
        /// repository lookup so a new buyer named on several invoices is created once; reset at the
        /// start of every SendAllInvoices.
        /// </summary>
        List<Models.CustomerModel> CustomerCopy = new List<Models.CustomerModel>();
        /// <summary>
        /// Local invoice rows inserted in this send, in the same order as ListinvoicesDto. After a
        /// successful send, their IDs are used to reload each row and store the Uid and reference
        /// number the service returned for it.
        /// </summary>
        List<Models.InvoiceModel> InvoiceCopy = new List<Models.InvoiceModel>();
        //----------Variable---------//
        string CodeEghtesadiCompany, CodeShobeCompany, CodeGomrokEzharCompany, IdTaxCompany;
        /// <summary>
        /// Counter passed to the tax-id generator and stored as each invoice's Radif. It is read
        /// once in Window_Loaded and raised by one at the end of every
        /// AddInvoiceToListTaxAndDatabase call.
        /// </summary>
        long MaxRadifInvoice;
        /// <summary>
        /// Code for the next new customer. It is used as-is for Code and ID and then incremented,
        /// so new codes in one send are consecutive. Example: loaded as 40, two new buyers get 40
        /// and 41, and the field ends at 42.
        /// </summary>
        long MaxIdCustomer;
        /// <summary>
        /// Code for the next new goods item, used for both Code and ID and incremented after each
        /// insert, in the same way as MaxIdCustomer.
        /// </summary>
        long MaxIdKala;
        /// <summary>
        /// ID for the next invoice line; one is used and incremented for every row of every invoice
        /// body.
        /// </summary>
        int MaxIdInvoiceDetail;
        /// <summary>
        /// ID for the next local invoice row, used once per invoice whose header succeeds and then
        /// incremented.
        /// </summary>
        int MaxIdInvoice;
        // ---------
        UnitOfWork dbAll;

        //---------- main ---------//
        public winImportFromAccounting()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Puts the window into its no-file state, then reads the company codes that go into every
        /// invoice header and the counters that number new records. Both are read once here, and
        /// later steps use the values held in the fields.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the sheet list and mapping area start visible. Save stays disabled and the
            // template button hidden until btnSelectFile_Click has loaded a workbook.
            scrlComboboxes.Visibility = Visibility.Visible;
            btnSave.IsEnabled = false;
            lblPleaseWait.Visibility = Visibility.Collapsed;
            btnSaveTemplate.Visibility = Visibility.Collapsed;
            lblCountFactor.Visibility = Visibility.Collapsed;

            // Company data comes from the main database, found by the database name of the company
            // currently set in AppSetting.
            using (var db = new UnitOfWork("Maindb"))
            {
                var companyDblast = db.CompanyRepository.GetByDbName(Models.AppSetting.DbName);
                // Without a matching company, a notice is shown and the window closes, and none of
                // the four company fields is set.
                if (companyDblast != null)
                {
                    // These values are copied into each header: CodeEghtesadiCompany into Tins,
                    // CodeShobeCompany into Sbc and CodeGomrokEzharCompany into Scc, each turned
                    // into null there when empty. IdTaxCompany feeds the tax-id generator.
                    CodeEghtesadiCompany = companyDblast.CodeEghtesadi;
                    CodeShobeCompany = companyDblast.CodeShobe;
                    CodeGomrokEzharCompany = companyDblast.CodeGomrokEzhar;
                    IdTaxCompany = companyDblast.IdTax;
                }
                else
                {
                    winMessageDialog win = new winMessageDialog(false, "اطلاعیه", "لطفا شرکت را انتخاب نمایید", "info");
                    win.ShowDialog();
                    this.Close();
                }
            }
            // This local variable shadows the dbAll field, so the field stays null until
            // SendAllInvoices creates it. This connection only reads the five counters and is
            // disposed at the end of the block.
            using (var dbAll = new UnitOfWork(Models.AppSetting.DbName))
            {
                // The counters are read from the company database so the first record of each kind
                // created in a send gets the value loaded here; each is then advanced in memory as
                // records are inserted.
                MaxRadifInvoice = dbAll.InvoiceRepository.GetMaxRadif();
                MaxIdCustomer = dbAll.CustomerRepository.GetMaxCode();
                MaxIdKala = dbAll.KalaRepository.GetMaxCode();
                MaxIdInvoiceDetail = dbAll.InvoiceDetailRepository.GetMaxCode();
                MaxIdInvoice = dbAll.InvoiceRepository.GetMaxCode();
            }
        }
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by this border. WPF's DragMove throws unless the left
            // mouse button is pressed, so the button is checked first.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // dbAll is null until a send has started, so the null-conditional call lets Exit work
            // before any send.
            dbAll?.Dispose();
            this.Close();
        }
        /// <summary>
        /// Lets the user pick a workbook and lists its sheets. The file dialog runs on the UI
        /// thread. Opening the package runs on a separate thread so the window keeps painting, and
        /// every control change returns to the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var openFileDialog = new OpenFileDialog();

                openFileDialog.Filter = "Excel Files (*.xlsx, *.xls, *.csv)| *.xlsx;*.xls;*.csv";
                openFileDialog.Title = "لطفا فایل اکسل را انتخاب نمایید";
                var result = openFileDialog.ShowDialog();
                if (result == true)
                {
                    // Selecting a file, saving and changing sheets are locked while loading, so
                    // nothing can act on a half-opened package. Both the success path and the
                    // error path inside the thread unlock them again.
                    btnSelectFile.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    lblPleaseWait.Visibility = Visibility.Visible;
                    cbxSheet.IsEnabled = false;

                    // The chosen path is read into a local before the thread starts; the lambda
                    // captures only this string.
                    string selectedFileName = openFileDialog.FileName;
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            // The opened package is kept in the excelPackage field, and
                            // cbxSheet_SelectionChanged reads worksheets from it for every later
                            // sheet change.
                            excelPackage = new ExcelPackage(new FileInfo(selectedFileName));
                            int numberOfSheets = excelPackage.Workbook.Worksheets.Count;

                            // The sheet names are added on the UI thread, because cbxSheet belongs
                            // to it. Dispatcher.Invoke waits until the additions are done.
                            this.Dispatcher.Invoke(delegate
                            {
                                cbxSheet.Items.Clear();
                                // Worksheets are addressed from 1 in this loop.
                                // cbxSheet_SelectionChanged adds 1 to the combo index to reach the
                                // same sheet, so combo item 0 is worksheet 1.
                                for (int sheetIndex = 1; sheetIndex <= numberOfSheets; sheetIndex++)
                                {
                                    cbxSheet.Items.Add(excelPackage.Workbook.Worksheets[sheetIndex].Name);
                                }

                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Collapsed;
                                // Setting index 0 raises cbxSheet_SelectionChanged, which loads
                                // the first sheet immediately; the template button becomes visible
                                // only after a successful open.
                                cbxSheet.SelectedIndex = 0;
                                btnSaveTemplate.Visibility = Visibility.Visible;
                            }
);
                        }
                        catch (Exception ex)
                        {
                            // Any exception while opening or reading the workbook shows an error
                            // dialog with the exception text and unlocks the controls, as the
                            // success path does.
                            this.Dispatcher.Invoke(delegate
                            {
                                winMessageDialog win = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + "!لطفا فایل اکسل بسته باشد" + Environment.NewLine + $"{ex.Message}", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                                win.ShowDialog();
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Collapsed;
                                cbxSheet.SelectedIndex = 0;
                            }
                           );
                        }
                    })
                    {
                        // As a background thread it does not keep the process running if the
                        // application exits during a load.
                        IsBackground = true
                    };
                    // Apartment state can only be set before Start, which is why it is set on the
                    // constructed thread before Start is called.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                // This catch only handles exceptions raised on the UI thread before the loader
                // thread starts. Errors inside the thread are handled by its own catch.
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + $"{ex.Message}", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                win.ShowDialog();
            }
        }
        /// <summary>
        /// Loads the chosen sheet into dataSource, then rebuilds the grid columns and every mapping
        /// combo box from the header row, and finally reapplies any stored template.
        /// </summary>
        private void cbxSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing cbxSheet.Items in btnSelectFile_Click moves the selection to -1 and raises
            // this handler; the guard ignores that case.
            if (cbxSheet.SelectedIndex >= 0)
            {
                lblPleaseWait.Visibility = Visibility.Visible;
                // Combo index 0 stands for worksheet 1, matching the 1-based loop that filled the
                // sheet list.
                int selectedSheet = cbxSheet.SelectedIndex + 1;
                // ItemsSource is cleared before Items.Clear because WPF does not allow changing
                // Items while ItemsSource is set. Detaching it also means the grid is not bound to
                // dataSource while the background thread refills that list.
                datagridInvoice.ItemsSource = null;
                datagridInvoice.Items.Clear();
                Thread thread = new Thread(() =>
                {
                    // dataSource is emptied and refilled on this thread. It goes back to the grid
                    // only inside the final Dispatcher.Invoke.
                    dataSource.Clear();
                    var sheet = excelPackage.Workbook.Worksheets[selectedSheet];
                    // A sheet with no used cells has no Dimension. The load then stops with
                    // dataSource empty, the grid detached, and the combos still holding the
                    // previous sheet's headers.
                    if (sheet.Dimension == null)
                    {
                        this.Dispatcher.Invoke(delegate { lblPleaseWait.Visibility = Visibility.Collapsed; });
                        return;
                    }
                    // Row 1 holds the headers, so data starts at row 2. Each row array has one
                    // slot per used column, and slot i holds column i + 1. Example: cells 12, "  "
                    // and "pen" are stored as {12, null, "pen"}.
                    for (int rowNumber = 2; rowNumber <= sheet.Dimension.End.Row; rowNumber++)
                    {
                        var rowValues = new List<object>();
                        for (int colNumber = 1; colNumber <= sheet.Dimension.End.Column; colNumber++)
                        {
                            var cell = sheet.Cells[rowNumber, colNumber];
                            // Whitespace-only cells are stored as null, like truly empty ones, so
                            // CheckIsEmpty and the "== null" defaults later treat them the same
                            // way.
                            if (cell.Value == null || cell.Value.ToString().Trim() == "")
                            {
                                rowValues.Add(null);
                            }
                            else
                            {
                                rowValues.Add(cell.Value);
                            }

                        }

                        dataSource.Add(rowValues.ToArray());
                    }

                    // The header row is read as one range from column 1 to the last used column.
                    // Its cells are checked only when Value comes back as an object[,]; each cell
                    // must then be a string.
                    var headerRow = sheet.Cells[1, 1, 1, sheet.Dimension.End.Column];
                    var value = headerRow.Value;
                    if (value != null)
                    {
                        if (value is object[,] arrayValues)
                        {
                            int numRows = arrayValues.GetLength(0);
                            int numCols = arrayValues.GetLength(1);

                            for (int col = 0; col < numCols; col++)
                            {
                                // A blank header cell is null and therefore not a string, so blank
                                // headers fail this check as well as numeric ones. Example:
                                // headers "No", 5 and "Date" fail on the 5.
                                if (!(arrayValues[0, col] is string))
                                {
                                    this.Dispatcher.Invoke(delegate
                                    {
                                        winMessageDialog win = new winMessageDialog(false, "خطا", "در مقدار سر ستون های فایل اکسل مقدار خالی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نموده و مجددا آن را انتخاب نمایید", "error");
                                        win.ShowDialog();
                                        this.Close();
                                    }
);
                                }
                            }
                        }
                    }

                    // Everything in this block touches controls, so it runs on the UI thread. Each
                    // mapping combo is emptied, given the placeholder at index 0, and then one
                    // item per header cell. That order is what makes SelectedIndex - 1 elsewhere
                    // equal the array slot of the chosen column.
                    this.Dispatcher.Invoke(delegate
                    {
                        datagridInvoice.Columns.Clear();
                        cbxIDFactor.Items.Clear();
                        cbxTarikhFactor.Items.Clear();
                        cbxNoeFactor.Items.Clear();
                        cbxOlgooFactor.Items.Clear();
                        cbxMozooFactor.Items.Clear();
                        cbxCodeNoeKharidar.Items.Clear();
                        cbxNameKharidar.Items.Clear();
                        cbxCodeMeliKharidar.Items.Clear();
                        cbxCodeEghtesadiKharidar.Items.Clear();
                        cbxCodePostiKharidar.Items.Clear();
                        cbxCodeShobeKharidar.Items.Clear();
                        cbxNoeParvaz.Items.Clear();
                        cbxPassportKharidar.Items.Clear();
                        cbxParvaneGomroki.Items.Clear();
                        cbxShomareKootazhEzharname.Items.Clear();
                        cbxTarikhKootazhEzharname.Items.Clear();
                        cbxGharardadForooshande.Items.Clear();
                        cbxShomareGhabz.Items.Clear();
                        cbxTotalGhablTakhfif.Items.Clear();
                        cbxTotalTakhfif.Items.Clear();
                        cbxTotalBaadTakhfif.Items.Clear();
                        cbxTotalMaliat.Items.Clear();
                        cbxTotalSaierMaliat.Items.Clear();
                        cbxTotalFactor.Items.Clear();
                        cbxTotalVaznKhalse.Items.Clear();
                        cbxTotalArzeshRiali.Items.Clear();
                        cbxTotalArzeshArzi.Items.Clear();
                        cbxNoeTasvie.Items.Clear();
                        cbxMablaghNaghdi.Items.Clear();
                        cbxMablaghNesie.Items.Clear();
                        cbxTotalSahmMaliat.Items.Clear();
                        cbxMaliat17.Items.Clear();
                        cbxShenaseYektaKala.Items.Clear();
                        cbxSharhKala.Items.Clear();
                        cbxTedad.Items.Clear();
                        cbxCodeVahed.Items.Clear();
                        cbxVaznKhalse.Items.Clear();
                        cbxFe.Items.Clear();
                        cbxMizanArz.Items.Clear();
                        cbxNoeArz.Items.Clear();
                        cbxNerkhArzBaRial.Items.Clear();
                        cbxArzeshRiali.Items.Clear();
                        cbxArzeshArzi.Items.Clear();
                        cbxGhablTakhfif.Items.Clear();
                        cbxTakhfif.Items.Clear();
                        cbxBaadTakhfif.Items.Clear();
                        cbxNerkhMaliat.Items.Clear();
                        cbxMablaghMaliat.Items.Clear();
                        cbxMozooSaierMaliat.Items.Clear();
                        cbxNerkhSaierMaliat.Items.Clear();
                        cbxMablaghSaierMaliat.Items.Clear();
                        cbxMozooSaierVojooh.Items.Clear();
                        cbxNerkhSaierVojooh.Items.Clear();
                        cbxMablaghSaierVojooh.Items.Clear();
                        cbxOjratSakht.Items.Clear();
                        cbxSoodForooshande.Items.Clear();
                        cbxHagholAmal.Items.Clear();
                        cbxTotalOjrat.Items.Clear();
                        cbxAyar.Items.Clear();
                        cbxTafavotNerkhArz.Items.Clear();
                        cbxSahmNaghdiAzPardakht.Items.Clear();
                        cbxSahmMaliatAzPardakht.Items.Clear();
                        cbxShenaseHagholAmal.Items.Clear();
                        cbxMablaghKala.Items.Clear();
                        cbxShomareSwitch.Items.Clear();
                        cbxShomarePazirande.Items.Clear();
                        cbxShomarePayane.Items.Clear();
                        cbxCodePardakht.Items.Clear();
                        cbxShomarePeygiri.Items.Clear();
                        cbxShomareKart.Items.Clear();
                        cbxCodeMeliPardakht.Items.Clear();
                        cbxTarikhPardakht.Items.Clear();
                        cbxMablaghPardakht.Items.Clear();

                        // Index 0 is the placeholder for "not mapped". Its SelectedIndex - 1 of -1
                        // is turned into null by GetCell and GetValueByInvoice, so an unmapped
                        // optional field ends up null or at its default.
                        cbxIDFactor.Items.Add("انتخاب کنید");
                        cbxTarikhFactor.Items.Add("انتخاب کنید");
                        cbxNoeFactor.Items.Add("انتخاب کنید");
                        cbxOlgooFactor.Items.Add("انتخاب کنید");
                        cbxMozooFactor.Items.Add("انتخاب کنید");
                        cbxCodeNoeKharidar.Items.Add("انتخاب کنید");
                        cbxNameKharidar.Items.Add("انتخاب کنید");
                        cbxCodeMeliKharidar.Items.Add("انتخاب کنید");
                        cbxCodeEghtesadiKharidar.Items.Add("انتخاب کنید");
                        cbxCodePostiKharidar.Items.Add("انتخاب کنید");
                        cbxCodeShobeKharidar.Items.Add("انتخاب کنید");
                        cbxNoeParvaz.Items.Add("انتخاب کنید");
                        cbxPassportKharidar.Items.Add("انتخاب کنید");
                        cbxParvaneGomroki.Items.Add("انتخاب کنید");
                        cbxShomareKootazhEzharname.Items.Add("انتخاب کنید");
                        cbxTarikhKootazhEzharname.Items.Add("انتخاب کنید");
                        cbxGharardadForooshande.Items.Add("انتخاب کنید");
                        cbxShomareGhabz.Items.Add("انتخاب کنید");
                        cbxTotalGhablTakhfif.Items.Add("انتخاب کنید");
                        cbxTotalTakhfif.Items.Add("انتخاب کنید");
                        cbxTotalBaadTakhfif.Items.Add("انتخاب کنید");
                        cbxTotalMaliat.Items.Add("انتخاب کنید");
                        cbxTotalSaierMaliat.Items.Add("انتخاب کنید");
                        cbxTotalFactor.Items.Add("انتخاب کنید");
                        cbxTotalVaznKhalse.Items.Add("انتخاب کنید");
                        cbxTotalArzeshRiali.Items.Add("انتخاب کنید");
                        cbxTotalArzeshArzi.Items.Add("انتخاب کنید");
                        cbxNoeTasvie.Items.Add("انتخاب کنید");
                        cbxMablaghNaghdi.Items.Add("انتخاب کنید");
                        cbxMablaghNesie.Items.Add("انتخاب کنید");
                        cbxTotalSahmMaliat.Items.Add("انتخاب کنید");
                        cbxMaliat17.Items.Add("انتخاب کنید");
                        cbxShenaseYektaKala.Items.Add("انتخاب کنید");
                        cbxSharhKala.Items.Add("انتخاب کنید");
                        cbxTedad.Items.Add("انتخاب کنید");
                        cbxCodeVahed.Items.Add("انتخاب کنید");
                        cbxVaznKhalse.Items.Add("انتخاب کنید");
                        cbxFe.Items.Add("انتخاب کنید");
                        cbxMizanArz.Items.Add("انتخاب کنید");
                        cbxNoeArz.Items.Add("انتخاب کنید");
                        cbxNerkhArzBaRial.Items.Add("انتخاب کنید");
                        cbxArzeshRiali.Items.Add("انتخاب کنید");
                        cbxArzeshArzi.Items.Add("انتخاب کنید");
                        cbxGhablTakhfif.Items.Add("انتخاب کنید");
                        cbxTakhfif.Items.Add("انتخاب کنید");
                        cbxBaadTakhfif.Items.Add("انتخاب کنید");
                        cbxNerkhMaliat.Items.Add("انتخاب کنید");
                        cbxMablaghMaliat.Items.Add("انتخاب کنید");
                        cbxMozooSaierMaliat.Items.Add("انتخاب کنید");
                        cbxNerkhSaierMaliat.Items.Add("انتخاب کنید");
                        cbxMablaghSaierMaliat.Items.Add("انتخاب کنید");
                        cbxMozooSaierVojooh.Items.Add("انتخاب کنید");
                        cbxNerkhSaierVojooh.Items.Add("انتخاب کنید");
                        cbxMablaghSaierVojooh.Items.Add("انتخاب کنید");
                        cbxOjratSakht.Items.Add("انتخاب کنید");
                        cbxSoodForooshande.Items.Add("انتخاب کنید");
                        cbxHagholAmal.Items.Add("انتخاب کنید");
                        cbxTotalOjrat.Items.Add("انتخاب کنید");
                        cbxAyar.Items.Add("انتخاب کنید");
                        cbxTafavotNerkhArz.Items.Add("انتخاب کنید");
                        cbxSahmNaghdiAzPardakht.Items.Add("انتخاب کنید");
                        cbxSahmMaliatAzPardakht.Items.Add("انتخاب کنید");
                        cbxShenaseHagholAmal.Items.Add("انتخاب کنید");
                        cbxMablaghKala.Items.Add("انتخاب کنید");
                        cbxShomareSwitch.Items.Add("انتخاب کنید");
                        cbxShomarePazirande.Items.Add("انتخاب کنید");
                        cbxShomarePayane.Items.Add("انتخاب کنید");
                        cbxCodePardakht.Items.Add("انتخاب کنید");
                        cbxShomarePeygiri.Items.Add("انتخاب کنید");
                        cbxShomareKart.Items.Add("انتخاب کنید");
                        cbxCodeMeliPardakht.Items.Add("انتخاب کنید");
                        cbxTarikhPardakht.Items.Add("انتخاب کنید");
                        cbxMablaghPardakht.Items.Add("انتخاب کنید");

                        // Each header cell produces a grid column bound by indexer to its slot in
                        // the row array, plus one entry in every combo. Example: the header in
                        // column C gets Binding "[2]" and sits at index 3 in each combo, and 3 - 1
                        // = 2 reads the same slot.
                        foreach (var headerCell in headerRow)
                        {
                            var column = new DataGridTextColumn();
                            column.Header = headerCell.Text;
                            column.Binding = new System.Windows.Data.Binding($"[{headerCell.Start.Column - 1}]");
                            // A minimum width keeps columns readable when headers are short;
                            // column order matches the sheet.
                            column.MinWidth = 100;
                            datagridInvoice.Columns.Add(column);

                            cbxIDFactor.Items.Add(headerCell.Text);
                            cbxTarikhFactor.Items.Add(headerCell.Text);
                            cbxNoeFactor.Items.Add(headerCell.Text);
                            cbxOlgooFactor.Items.Add(headerCell.Text);
                            cbxMozooFactor.Items.Add(headerCell.Text);
                            cbxCodeNoeKharidar.Items.Add(headerCell.Text);
                            cbxNameKharidar.Items.Add(headerCell.Text);
                            cbxCodeMeliKharidar.Items.Add(headerCell.Text);
                            cbxCodeEghtesadiKharidar.Items.Add(headerCell.Text);
                            cbxCodePostiKharidar.Items.Add(headerCell.Text);
                            cbxCodeShobeKharidar.Items.Add(headerCell.Text);
                            cbxNoeParvaz.Items.Add(headerCell.Text);
                            cbxPassportKharidar.Items.Add(headerCell.Text);
                            cbxParvaneGomroki.Items.Add(headerCell.Text);
                            cbxShomareKootazhEzharname.Items.Add(headerCell.Text);
                            cbxTarikhKootazhEzharname.Items.Add(headerCell.Text);
                            cbxGharardadForooshande.Items.Add(headerCell.Text);
                            cbxShomareGhabz.Items.Add(headerCell.Text);
                            cbxTotalGhablTakhfif.Items.Add(headerCell.Text);
                            cbxTotalTakhfif.Items.Add(headerCell.Text);
                            cbxTotalBaadTakhfif.Items.Add(headerCell.Text);
                            cbxTotalMaliat.Items.Add(headerCell.Text);
                            cbxTotalSaierMaliat.Items.Add(headerCell.Text);
                            cbxTotalFactor.Items.Add(headerCell.Text);
                            cbxTotalVaznKhalse.Items.Add(headerCell.Text);
                            cbxTotalArzeshRiali.Items.Add(headerCell.Text);
                            cbxTotalArzeshArzi.Items.Add(headerCell.Text);
                            cbxNoeTasvie.Items.Add(headerCell.Text);
                            cbxMablaghNaghdi.Items.Add(headerCell.Text);
                            cbxMablaghNesie.Items.Add(headerCell.Text);
                            cbxTotalSahmMaliat.Items.Add(headerCell.Text);
                            cbxMaliat17.Items.Add(headerCell.Text);
                            cbxShenaseYektaKala.Items.Add(headerCell.Text);
                            cbxSharhKala.Items.Add(headerCell.Text);
                            cbxTedad.Items.Add(headerCell.Text);
                            cbxCodeVahed.Items.Add(headerCell.Text);
                            cbxVaznKhalse.Items.Add(headerCell.Text);
                            cbxFe.Items.Add(headerCell.Text);
                            cbxMizanArz.Items.Add(headerCell.Text);
                            cbxNoeArz.Items.Add(headerCell.Text);
                            cbxNerkhArzBaRial.Items.Add(headerCell.Text);
                            cbxArzeshRiali.Items.Add(headerCell.Text);
                            cbxArzeshArzi.Items.Add(headerCell.Text);
                            cbxGhablTakhfif.Items.Add(headerCell.Text);
                            cbxTakhfif.Items.Add(headerCell.Text);
                            cbxBaadTakhfif.Items.Add(headerCell.Text);
                            cbxNerkhMaliat.Items.Add(headerCell.Text);
                            cbxMablaghMaliat.Items.Add(headerCell.Text);
                            cbxMozooSaierMaliat.Items.Add(headerCell.Text);
                            cbxNerkhSaierMaliat.Items.Add(headerCell.Text);
                            cbxMablaghSaierMaliat.Items.Add(headerCell.Text);
                            cbxMozooSaierVojooh.Items.Add(headerCell.Text);
                            cbxNerkhSaierVojooh.Items.Add(headerCell.Text);
                            cbxMablaghSaierVojooh.Items.Add(headerCell.Text);
                            cbxOjratSakht.Items.Add(headerCell.Text);
                            cbxSoodForooshande.Items.Add(headerCell.Text);
                            cbxHagholAmal.Items.Add(headerCell.Text);
                            cbxTotalOjrat.Items.Add(headerCell.Text);
                            cbxAyar.Items.Add(headerCell.Text);
                            cbxTafavotNerkhArz.Items.Add(headerCell.Text);
                            cbxSahmNaghdiAzPardakht.Items.Add(headerCell.Text);
                            cbxSahmMaliatAzPardakht.Items.Add(headerCell.Text);
                            cbxShenaseHagholAmal.Items.Add(headerCell.Text);
                            cbxMablaghKala.Items.Add(headerCell.Text);
                            cbxShomareSwitch.Items.Add(headerCell.Text);
                            cbxShomarePazirande.Items.Add(headerCell.Text);
                            cbxShomarePayane.Items.Add(headerCell.Text);
                            cbxCodePardakht.Items.Add(headerCell.Text);
                            cbxShomarePeygiri.Items.Add(headerCell.Text);
                            cbxShomareKart.Items.Add(headerCell.Text);
                            cbxCodeMeliPardakht.Items.Add(headerCell.Text);
                            cbxTarikhPardakht.Items.Add(headerCell.Text);
                            cbxMablaghPardakht.Items.Add(headerCell.Text);
                        }
                        // Every selection returns to the placeholder before ReadTemplateExcel may
                        // replace it with a stored index. A missing or partial template therefore
                        // leaves the other fields unmapped.
                        cbxIDFactor.SelectedIndex = 0;
                        cbxTarikhFactor.SelectedIndex = 0;
                        cbxNoeFactor.SelectedIndex = 0;
                        cbxOlgooFactor.SelectedIndex = 0;
                        cbxMozooFactor.SelectedIndex = 0;
                        cbxCodeNoeKharidar.SelectedIndex = 0;
                        cbxNameKharidar.SelectedIndex = 0;
                        cbxCodeMeliKharidar.SelectedIndex = 0;
                        cbxCodeEghtesadiKharidar.SelectedIndex = 0;
                        cbxCodePostiKharidar.SelectedIndex = 0;
                        cbxCodeShobeKharidar.SelectedIndex = 0;
                        cbxNoeParvaz.SelectedIndex = 0;
                        cbxPassportKharidar.SelectedIndex = 0;
                        cbxParvaneGomroki.SelectedIndex = 0;
                        cbxShomareKootazhEzharname.SelectedIndex = 0;
                        cbxTarikhKootazhEzharname.SelectedIndex = 0;
                        cbxGharardadForooshande.SelectedIndex = 0;
                        cbxShomareGhabz.SelectedIndex = 0;
                        cbxTotalGhablTakhfif.SelectedIndex = 0;
                        cbxTotalTakhfif.SelectedIndex = 0;
                        cbxTotalBaadTakhfif.SelectedIndex = 0;
                        cbxTotalMaliat.SelectedIndex = 0;
                        cbxTotalSaierMaliat.SelectedIndex = 0;
                        cbxTotalFactor.SelectedIndex = 0;
                        cbxTotalVaznKhalse.SelectedIndex = 0;
                        cbxTotalArzeshRiali.SelectedIndex = 0;
                        cbxTotalArzeshArzi.SelectedIndex = 0;
                        cbxNoeTasvie.SelectedIndex = 0;
                        cbxMablaghNaghdi.SelectedIndex = 0;
                        cbxMablaghNesie.SelectedIndex = 0;
                        cbxTotalSahmMaliat.SelectedIndex = 0;
                        cbxMaliat17.SelectedIndex = 0;
                        cbxShenaseYektaKala.SelectedIndex = 0;
                        cbxSharhKala.SelectedIndex = 0;
                        cbxTedad.SelectedIndex = 0;
                        cbxCodeVahed.SelectedIndex = 0;
                        cbxVaznKhalse.SelectedIndex = 0;
                        cbxFe.SelectedIndex = 0;
                        cbxMizanArz.SelectedIndex = 0;
                        cbxNoeArz.SelectedIndex = 0;
                        cbxNerkhArzBaRial.SelectedIndex = 0;
                        cbxArzeshRiali.SelectedIndex = 0;
                        cbxArzeshArzi.SelectedIndex = 0;
                        cbxGhablTakhfif.SelectedIndex = 0;
                        cbxTakhfif.SelectedIndex = 0;
                        cbxBaadTakhfif.SelectedIndex = 0;
                        cbxNerkhMaliat.SelectedIndex = 0;
                        cbxMablaghMaliat.SelectedIndex = 0;
                        cbxMozooSaierMaliat.SelectedIndex = 0;
                        cbxNerkhSaierMaliat.SelectedIndex = 0;
                        cbxMablaghSaierMaliat.SelectedIndex = 0;
                        cbxMozooSaierVojooh.SelectedIndex = 0;
                        cbxNerkhSaierVojooh.SelectedIndex = 0;
                        cbxMablaghSaierVojooh.SelectedIndex = 0;
                        cbxOjratSakht.SelectedIndex = 0;
                        cbxSoodForooshande.SelectedIndex = 0;
                        cbxHagholAmal.SelectedIndex = 0;
                        cbxTotalOjrat.SelectedIndex = 0;
                        cbxAyar.SelectedIndex = 0;
                        cbxTafavotNerkhArz.SelectedIndex = 0;
                        cbxSahmNaghdiAzPardakht.SelectedIndex = 0;
                        cbxSahmMaliatAzPardakht.SelectedIndex = 0;
                        cbxShenaseHagholAmal.SelectedIndex = 0;
                        cbxMablaghKala.SelectedIndex = 0;
                        cbxShomareSwitch.SelectedIndex = 0;
                        cbxShomarePazirande.SelectedIndex = 0;
                        cbxShomarePayane.SelectedIndex = 0;
                        cbxCodePardakht.SelectedIndex = 0;
                        cbxShomarePeygiri.SelectedIndex = 0;
                        cbxShomareKart.SelectedIndex = 0;
                        cbxCodeMeliPardakht.SelectedIndex = 0;
                        cbxTarikhPardakht.SelectedIndex = 0;
                        cbxMablaghPardakht.SelectedIndex = 0;
                        // The grid shows dataSource directly. Each row array is displayed through
                        // the indexer bindings created above.
                        datagridInvoice.ItemsSource = dataSource;
                        lblPleaseWait.Visibility = Visibility.Collapsed;

                        // The template is restored after the combos are filled, so the stored
                        // indexes point at real items. Setting cbxIDFactor here also raises
                        // cbxIDFactor_SelectionChanged, which updates the invoice count label.
                        ReadTemplateExcel();
                    }
);
                })
                {
                    IsBackground = true
                };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }
        //----------AddInvoiceToList -----------//
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation first. Sending starts only if the answer is yes and every
            // column check passes. A failed check has already shown its own dialog, so nothing
            // more happens here.
            winMessageDialog win = new winMessageDialog(true, "هشدار", "آیا از ارسال صورت حساب ها به سامانه مودیان اطمینان دارید؟", "warning") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
            win.ShowDialog();
            if (win.DialogResult == true)
            {
                if (CheckValues())
                {
                    SendAllInvoices();
                }
            }
        }
        /// <summary>
        /// Builds and sends all invoices as one batch. The invoice numbers come from the mapped ID
        /// column, the per-send lists and a new dbAll are prepared, and a worker thread then walks
        /// the numbers. The per-invoice work and the final send are run on the UI thread through
        /// Dispatcher.Invoke, because they read combo selections and show dialogs.
        /// </summary>
        private void SendAllInvoices()
        {
            // Every row's ID cell is turned into text and parsed with long.Parse; CheckIDFactor
            // has already required these cells to be filled and numeric.
            var codesFactor = dataSource.Select(d => d[cbxIDFactor.SelectedIndex - 1].ToString()).ToList();
            List<long> codesFactorInt = codesFactor.Select(long.Parse).ToList();
            // Several rows of one invoice share a number, so duplicates are dropped. Example: IDs
            // 5, 5, 7 give two invoices, 5 and 7. Their order is whatever the HashSet enumeration
            // yields.
            codesFactorInt = RemoveDuplicates(codesFactorInt);

            // All four lists start empty on each send. InvoiceCopy positions then line up with the
            // results of this batch only, which SendToTaxAndSaveInDatabase needs.
            ListinvoicesDto = new List<InvoiceDto>();
            KalaCopy = new List<Models.KalaModel>();
            CustomerCopy = new List<Models.CustomerModel>();
            InvoiceCopy = new List<Models.InvoiceModel>();
            // dbAll lives for the whole batch: every insert for every invoice goes through it. It
            // is disposed by SendToTaxAndSaveInDatabase on success or by the error paths.
            dbAll = new UnitOfWork(Models.AppSetting.DbName);

            Thread thread = new Thread(() =>
            {
                try
                {
                    foreach (var numInvoiceForSend in codesFactorInt)
                    {
                        // Dispatcher.Invoke is synchronous, so invoices are processed strictly one
                        // after another. An exception thrown inside, such as the rethrow after a
                        // header failure, comes back to this thread and reaches the catch below,
                        // which ends the whole batch.
                        Dispatcher.Invoke(() =>
                        {
                            btnSave.IsEnabled = false;
                            AddInvoiceToListTaxAndDatabase(numInvoiceForSend);
                        });
                    }

                    // The tax call also runs on the UI thread through this Invoke, so the window
                    // does not respond until the service returns.
                    Dispatcher.Invoke(() =>
                    {
                        lblPleaseWait.Visibility = Visibility.Collapsed;
                        // A false result means SendToTaxAndSaveInDatabase has already shown its
                        // message or received no result. The window then stays open with only the
                        // wait label hidden.
                        if (SendToTaxAndSaveInDatabase())
                        {
                            var win = new winMessageDialog(false, "عملیات موفق",
                                $"صورت حساب ها با موفقیت به سامانه ارسال گریدند{Environment.NewLine}لطفا کارپوشه خود را بررسی و از صحت اطلاعات اطمینان حاصل نمایید", "success")
                            {
                                ShowInTaskbar = false,
                                Owner = Application.Current.MainWindow
                            };
                            win.ShowDialog();

                            dbAll.Dispose();
                            var mw = (MainWindow)Application.Current.MainWindow;
                            // Navigating to null first empties the main frame, so the invoice page
                            // that follows is a new instance showing the records just saved.
                            mw.frmMain.NavigationService.Navigate(null);
                            mw.frmMain.NavigationService.Navigate(new MainPages.usercontrolInvoice());
                            Close();
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Any exception that escapes the loop shows one message, disposes dbAll and
                    // closes the window. Insert has been called for the invoices processed before
                    // the failure, but SendToTaxAndSaveInDatabase, with its Save and its tax call,
                    // is never reached.
                    Dispatcher.Invoke(() =>
                    {
                        var win = new winMessageDialog(false, "خطا",
                            $"خطا در ارسال اطلاعات{Environment.NewLine}{ex.Message}", "error")
                        {
                            ShowInTaskbar = false,
                            Owner = Application.Current.MainWindow
                        };
                        win.ShowDialog();
                        dbAll.Dispose();
                        Close();
                    });
                }
            })
            {
                IsBackground = true
            };
            // This worker runs in a multi-threaded apartment, unlike the loader threads. Its work
            // is marshalled through Dispatcher.Invoke, so it only drives the loop.
            thread.SetApartmentState(ApartmentState.MTA);
            thread.Start();
        }
        /// <summary>
        /// Turns all sheet rows sharing one invoice number into one InvoiceDto and the matching
        /// local records, in three guarded stages. The header stage also finds or creates the
        /// customer and inserts the invoice. The body stage adds one line per row, and the payment
        /// stage uses the first row only. A header failure rethrows and stops the batch; a body or
        /// payment failure shows a message, and the invoice is still appended with whatever was
        /// built.
        /// </summary>
        private void AddInvoiceToListTaxAndDatabase(long numInvoice)
        {
            // Holds the new invoice's ID once the header stage has inserted it. Body and payment
            // records link to the invoice through this value.
            int IdInvoice = 0;

            // The header is created outside the try so the final InvoiceDto can use it after the
            // body and payment stages.
            var dtoInvoiceHeader = new InvoiceHeaderDto();
            try
            {
                #region Value Excel by CheckBox

                // Each header value is read from the column chosen in its combo, taken from the
                // first row whose ID equals numInvoice. An unmapped combo gives null, and so does
                // an empty cell.
                var cIDFactor = GetValueByInvoice(cbxIDFactor.SelectedIndex - 1, numInvoice);
                var cTarikhFactor = GetValueByInvoice(cbxTarikhFactor.SelectedIndex - 1, numInvoice);
                var cNoeFactor = GetValueByInvoice(cbxNoeFactor.SelectedIndex - 1, numInvoice);
                var cOlgooFactor = GetValueByInvoice(cbxOlgooFactor.SelectedIndex - 1, numInvoice);
                var cMozooFactor = GetValueByInvoice(cbxMozooFactor.SelectedIndex - 1, numInvoice);
                var cCodeNoeKharidar = GetValueByInvoice(cbxCodeNoeKharidar.SelectedIndex - 1, numInvoice);
                var cNameKharidar = GetValueByInvoice(cbxNameKharidar.SelectedIndex - 1, numInvoice);
                var cCodeMeliKharidar = GetValueByInvoice(cbxCodeMeliKharidar.SelectedIndex - 1, numInvoice);
                var cCodeEghtesadiKharidar = GetValueByInvoice(cbxCodeEghtesadiKharidar.SelectedIndex - 1, numInvoice);
                var cCodePostiKharidar = GetValueByInvoice(cbxCodePostiKharidar.SelectedIndex - 1, numInvoice);
                var cCodeShobeKharidar = GetValueByInvoice(cbxCodeShobeKharidar.SelectedIndex - 1, numInvoice);
                var cNoeParvaz = GetValueByInvoice(cbxNoeParvaz.SelectedIndex - 1, numInvoice);
                var cPassportKharidar = GetValueByInvoice(cbxPassportKharidar.SelectedIndex - 1, numInvoice);
                var cParvaneGomroki = GetValueByInvoice(cbxParvaneGomroki.SelectedIndex - 1, numInvoice);
                var cShomareKootazhEzharname = GetValueByInvoice(cbxShomareKootazhEzharname.SelectedIndex - 1, numInvoice);
                var cTarikhKootazhEzharname = GetValueByInvoice(cbxTarikhKootazhEzharname.SelectedIndex - 1, numInvoice);
                var cGharardadForooshande = GetValueByInvoice(cbxGharardadForooshande.SelectedIndex - 1, numInvoice);
                var cShomareGhabz = GetValueByInvoice(cbxShomareGhabz.SelectedIndex - 1, numInvoice);
                var cTotalGhablTakhfif = GetValueByInvoice(cbxTotalGhablTakhfif.SelectedIndex - 1, numInvoice);
                var cTotalTakhfif = GetValueByInvoice(cbxTotalTakhfif.SelectedIndex - 1, numInvoice);
                var cTotalBaadTakhfif = GetValueByInvoice(cbxTotalBaadTakhfif.SelectedIndex - 1, numInvoice);
                var cTotalMaliat = GetValueByInvoice(cbxTotalMaliat.SelectedIndex - 1, numInvoice);
                var cTotalSaierMaliat = GetValueByInvoice(cbxTotalSaierMaliat.SelectedIndex - 1, numInvoice);
                var cTotalFactor = GetValueByInvoice(cbxTotalFactor.SelectedIndex - 1, numInvoice);
                var cTotalVaznKhalse = GetValueByInvoice(cbxTotalVaznKhalse.SelectedIndex - 1, numInvoice);
                var cTotalArzeshRiali = GetValueByInvoice(cbxTotalArzeshRiali.SelectedIndex - 1, numInvoice);
                var cTotalArzeshArzi = GetValueByInvoice(cbxTotalArzeshArzi.SelectedIndex - 1, numInvoice);
                var cNoeTasvie = GetValueByInvoice(cbxNoeTasvie.SelectedIndex - 1, numInvoice);
                var cMablaghNaghdi = GetValueByInvoice(cbxMablaghNaghdi.SelectedIndex - 1, numInvoice);
                var cMablaghNesie = GetValueByInvoice(cbxMablaghNesie.SelectedIndex - 1, numInvoice);
                var cTotalSahmMaliat = GetValueByInvoice(cbxTotalSahmMaliat.SelectedIndex - 1, numInvoice);
                var cMaliat17 = GetValueByInvoice(cbxMaliat17.SelectedIndex - 1, numInvoice);

                #endregion Value Excel by CheckBox

                //format data ---- TarikhFactor

                cTarikhFactor = Utilities.DateFormated(cTarikhFactor.ToString());

                // The formatted date text is converted to a DateTime and then to Unix
                // milliseconds. Those milliseconds are turned back into local time below to decide
                // whether the year needs ConvertToMiladi.
                var ConvertDateFactor = Utilities.ConvertToMiladiWithTimeText(cTarikhFactor.ToString());
                var UnixConvertDateFactor = new DateTimeOffset(ConvertDateFactor).ToUnixTimeMilliseconds();
                var TarikhFactor = cTarikhFactor.ToString();

                // The Gregorian text stored on the local invoice starts as this converted value,
                // in yyyy/MM/dd HH:mm:ss form, and is replaced below when the year check applies.
                var TarikhFactorForModelInvoice = ConvertDateFactor.ToString("yyyy/MM/dd HH:mm:ss");

                //date time now
                var PersianDateiForModelInvoice = Utilities.ConvertToShamsiText(DateTime.Now);
                // The creation time is taken three ways from DateTime.Now: two text forms for the
                // local record and Unix milliseconds for Indati2m.
                var MiladiDateForModelInvoice = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                var UnixTimeNowForTax = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();

                //If is not miladi
                DateTime testDate = DateTimeOffset.FromUnixTimeMilliseconds(UnixConvertDateFactor).LocalDateTime;
                // Only the first digit of the year is tested. A year such as 1402 goes through
                // ConvertToMiladi for both the tax date and the stored text, while a year such as
                // 2024 is kept as converted.
                if (testDate.Year.ToString().Substring(0, 1) == "1")
                {
                    testDate = Utilities.ConvertToMiladi(testDate);
                    // The stored text is converted from ConvertDateFactor itself, not from
                    // testDate, so it keeps the date's original time of day.
                    TarikhFactorForModelInvoice = Utilities.ConvertToMiladi(ConvertDateFactor).ToString("yyyy/MM/dd HH:mm:ss");
                }

                //get unix format time
                var UnixConvertDateFactorForTax = new DateTimeOffset(testDate).ToUnixTimeMilliseconds();

                //If not null
                long UnixConvertKootazhEzhar = 0;
                // The customs declaration date is optional. When it is present, it goes through
                // the same formatting and year steps as the invoice date. When absent,
                // UnixConvertKootazhEzhar stays 0 and Cdcd is sent as null.
                if (cTarikhKootazhEzharname != null)
                {
                    cTarikhKootazhEzharname = Utilities.DateFormated(cTarikhKootazhEzharname.ToString());

                    var ConvertDateKootazh = Utilities.ConvertToMiladiWithTimeText(cTarikhKootazhEzharname.ToString());
                    if (ConvertDateKootazh.Year.ToString().Substring(0, 1) == "1")
                    {
                        ConvertDateKootazh = Utilities.ConvertToMiladi(ConvertDateKootazh);
                    }
                    // SpecifyKind marks the value as UTC, so ToUnixTimeSeconds applies no local
                    // offset. For example, 2024-01-01 00:00 gives 1704067200.
                    UnixConvertKootazhEzhar = new DateTimeOffset(DateTime.SpecifyKind(ConvertDateKootazh, DateTimeKind.Utc)).ToUnixTimeSeconds();
                    // Dividing by 86400 and flooring leaves whole days since the Unix epoch:
                    // 1704067200 / 86400 = 19723. A time of 18:00 on the same day still gives
                    // 19723.
                    UnixConvertKootazhEzhar = (long)Math.Floor(((decimal)UnixConvertKootazhEzhar / 86400));
                }
                //Create New id Invoice
                var taxId = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(IdTaxCompany, MaxRadifInvoice, testDate);
                //Create Code Invoice
                var Radif = long.Parse(Utilities.ZeroIfEmpty(cIDFactor.ToString())).ToString("D10");
                //----
                dtoInvoiceHeader = new InvoiceHeaderDto()
                {
                    Taxid = taxId,
                    Indatim = UnixConvertDateFactorForTax,
                    Indati2m = UnixTimeNowForTax,
                    Inty = cNoeFactor == null ? null : int.Parse(cNoeFactor.ToString()),
                    Inno = Radif,
                    Inp = cOlgooFactor == null ? null : int.Parse(cOlgooFactor.ToString()),
                    Ins = cMozooFactor == null ? null : int.Parse(cMozooFactor.ToString()),
                    Tins = (CodeEghtesadiCompany == null || CodeEghtesadiCompany == "" ? null : CodeEghtesadiCompany),
                    Tob = cCodeNoeKharidar == null ? null : int.Parse(cCodeNoeKharidar.ToString()),
                    Bid = cCodeMeliKharidar == null ? null : cCodeMeliKharidar.ToString(),
                    Tinb = cCodeEghtesadiKharidar == null ? null : cCodeEghtesadiKharidar.ToString(),
                    Sbc = (CodeShobeCompany == null || CodeShobeCompany == "") ? null : CodeShobeCompany,
                    Bpc = cCodePostiKharidar == null ? null : cCodePostiKharidar.ToString(),
                    Bbc = cCodeShobeKharidar == null ? null : cCodeShobeKharidar.ToString(),
                    Ft = cNoeParvaz == null ? null : int.Parse(cNoeParvaz.ToString()),
                    Bpn = cPassportKharidar == null ? null : cPassportKharidar.ToString(),
                    Scln = cParvaneGomroki == null ? null : cParvaneGomroki.ToString(),
                    Scc = (CodeGomrokEzharCompany == null || CodeGomrokEzharCompany == "") ? null : CodeGomrokEzharCompany,
                    Cdcn = cShomareKootazhEzharname == null ? null : cShomareKootazhEzharname.ToString(),
                    Cdcd = UnixConvertKootazhEzhar == 0 ? null : int.Parse(UnixConvertKootazhEzhar.ToString()),
                    Crn = cGharardadForooshande == null ? null : cGharardadForooshande.ToString(),
                    Billid = cShomareGhabz == null ? null : cShomareGhabz.ToString(),
                    Tprdis = cTotalGhablTakhfif == null ? null : decimal.Parse(cTotalGhablTakhfif.ToString()),
                    Tdis = cTotalTakhfif == null ? null : decimal.Parse(cTotalTakhfif.ToString()),
                    Tadis = cTotalBaadTakhfif == null ? null : decimal.Parse(cTotalBaadTakhfif.ToString()),
                    Tvam = cTotalMaliat == null ? null : decimal.Parse(cTotalMaliat.ToString()),
                    Todam = cTotalSaierMaliat == null ? null : decimal.Parse(cTotalSaierMaliat.ToString()),
                    Tbill = cTotalFactor == null ? null : decimal.Parse(cTotalFactor.ToString()),
                    Tonw = cTotalVaznKhalse == null ? null : decimal.Parse(cTotalVaznKhalse.ToString()),
                    Torv = cTotalArzeshRiali == null ? null : decimal.Parse(cTotalArzeshRiali.ToString()),
                    Tocv = cTotalArzeshArzi == null ? null : decimal.Parse(cTotalArzeshArzi.ToString()),
                    Setm = cNoeTasvie == null ? null : int.Parse(cNoeTasvie.ToString()),
                    Cap = cMablaghNaghdi == null ? null : decimal.Parse(cMablaghNaghdi.ToString()),
                    Insp = cMablaghNesie == null ? null : decimal.Parse(cMablaghNesie.ToString()),
                    Tvop = cTotalSahmMaliat == null ? null : decimal.Parse(cTotalSahmMaliat.ToString()),
                    Tax17 = cMaliat17 == null ? null : decimal.Parse(cMaliat17.ToString())
                };

                //Add Local Database ( invoice header)
                var getCustom = dbAll.CustomerRepository.GetByName(cNameKharidar.ToString());
                // The buyer is looked up by name both in the database and in CustomerCopy. The
                // database match is used when both exist, and a new customer is created only when
                // neither finds the name. CheckNameKharidar required a name in every row, so
                // cNameKharidar is not null here.
                var getCustomDto = CustomerCopy.Where(c => c.CustomerName == cNameKharidar.ToString()).FirstOrDefault();
                var nowCustom = new Models.CustomerModel();
                // Every combination of the two lookups reaches one of the three branches below, so
                // this value is always replaced.
                long idCustomerForInvoice = 0;
                if (getCustom == null && getCustomDto == null)
                {
                    //color for customer
                    var ColorCode = new List<string>()
                    {
                        "#F44336",
                        "#E91E63",
                        "#9C27B0",
                        "#673AB7",
                        "#3F51B5",
                        "#2196F3",
                        "#03A9F4",
                        "#00BCD4",
                        "#009688",
                        "#4CAF50",
                        "#8BC34A",
                        "#CDDC39",
                        "#FFEB3B",
                        "#FFC107",
                        "#FF9800",
                        "#FF5722",
                        "#795548",
                        "#9E9E9E",
                        "#607D8B",
                        "#333333"
                    };
                    // One of the twenty listed colour strings is picked at random and becomes the
                    // new customer's BgColor.
                    Random rnd = new Random();
                    int randomIndex = rnd.Next(ColorCode.Count);
                    var ColorCodeCustomer = ColorCode[randomIndex];
                    // The new customer takes MaxIdCustomer as Code, the first character of the
                    // name as CharName, and Kind parsed as int from the buyer type column.
                    // Optional fields stay null when unmapped, and Tell and Address are always
                    // null.
                    nowCustom = new Models.CustomerModel()
                    {
                        CustomerName = cNameKharidar.ToString() != null ? cNameKharidar.ToString() : null,
                        Code = MaxIdCustomer,
                        CharName = cNameKharidar.ToString().Substring(0, 1),
                        NationalCode = cCodeMeliKharidar != null ? cCodeMeliKharidar.ToString() : null,
                        Kind = int.Parse(cCodeNoeKharidar.ToString()),
                        CodeEghtesadi = cCodeEghtesadiKharidar != null ? cCodeEghtesadiKharidar.ToString() : null,
                        CodePosti = cCodePostiKharidar != null ? cCodePostiKharidar.ToString() : null,
                        Tell = null,
                        Address = null,
                        BgColor = ColorCodeCustomer,
                        CodeShobe = cCodeShobeKharidar != null ? cCodeShobeKharidar.ToString() : null,
                        Status = 1,
                    };
                    //--------
                    nowCustom.ID = nowCustom.Code;
                    // The insert goes through the batch-wide dbAll. The counter is then raised and
                    // the model kept in CustomerCopy, so a later invoice in this send with the
                    // same buyer name reuses this code.
                    dbAll.CustomerRepository.Insert(nowCustom);
                    idCustomerForInvoice = nowCustom.Code;
                    MaxIdCustomer += 1;
                    CustomerCopy.Add(nowCustom);
                }
                else if (getCustom != null)
                {
                    // An existing customer supplies its Code, and nothing is inserted for it.
                    idCustomerForInvoice = getCustom.Code;
                }
                else if (getCustomDto != null)
                {
                    idCustomerForInvoice = getCustomDto.Code;
                }

                //Add Local Database ( InvoiceModel)

                var nowModelInv = new Models.InvoiceModel()
                {
                    ID = MaxIdInvoice,
                    Radif = (int)MaxRadifInvoice,
                    CustomerCode = idCustomerForInvoice,
                    Code = long.Parse(Utilities.ZeroIfEmpty(cIDFactor.ToString())),
                    Marja = "",

                    SabtGharardadId = cGharardadForooshande == null ? null : cGharardadForooshande.ToString(),

                    DateSodoorInvoice = cTarikhFactor.ToString(),
                    DateSodoorInvoiceMiladi = TarikhFactorForModelInvoice,
                    DateIjadInvoice = PersianDateiForModelInvoice,
                    DateIjadInvoiceMiladi = MiladiDateForModelInvoice,

                    Kind = cNoeFactor == null ? 1 : int.Parse(cNoeFactor.ToString()),
                    Olgoo = cOlgooFactor == null ? 1 : int.Parse(cOlgooFactor.ToString()),
                    Mozoo = cMozooFactor == null ? 1 : int.Parse(cMozooFactor.ToString()),
                    Tasvie = cNoeTasvie == null ? 2 : int.Parse(cNoeTasvie.ToString()),
                    KindParvaz = cNoeParvaz == null ? 1 : int.Parse(cNoeParvaz.ToString()),
                    Tax17 = cMaliat17 == null ? 0 : double.Parse(cMaliat17.ToString()),
                    CodeParvaneGomroki = cParvaneGomroki == null ? null : cParvaneGomroki.ToString(),
                    ShomareGhabz = cShomareGhabz == null ? null : cShomareGhabz.ToString(),

                    SumMabGhablTakhfif = cTotalGhablTakhfif == null ? 0 : double.Parse(cTotalGhablTakhfif.ToString()),
                    SumTakhfif = cTotalTakhfif == null ? 0 : double.Parse(cTotalTakhfif.ToString()),
                    SumMabBaadTakhfif = cTotalBaadTakhfif == null ? 0 : double.Parse(cTotalBaadTakhfif.ToString()),
                    SumMaliat = cTotalMaliat == null ? 0 : double.Parse(cTotalMaliat.ToString()),
                    SumSaierMaliat = cTotalSaierMaliat == null ? 0 : double.Parse(cTotalSaierMaliat.ToString()),
                    SumInvoice = cTotalFactor == null ? 0 : double.Parse(cTotalFactor.ToString()),
                    SumNaghd = cMablaghNaghdi == null ? 0 : double.Parse(cMablaghNaghdi.ToString()),
                    SumNesie = cMablaghNesie == null ? 0 : double.Parse(cMablaghNesie.ToString()),
                    SumMaliatAzPardakht = cTotalSahmMaliat == null ? 0 : double.Parse(cTotalSahmMaliat.ToString()),
                    KootazhId = cShomareKootazhEzharname == null ? null : cShomareKootazhEzharname.ToString(),
                    KootazhDate = cTarikhKootazhEzharname == null ? null : cTarikhKootazhEzharname.ToString(),
                    SumVaznKhales = cTotalVaznKhalse == null ? 0 : double.Parse(cTotalVaznKhalse.ToString()),
                    SumArzeshArzi = cTotalArzeshArzi == null ? 0 : double.Parse(cTotalArzeshArzi.ToString()),
                    SumArzeshRiali = cTotalArzeshRiali == null ? 0 : double.Parse(cTotalArzeshRiali.ToString()),
                    Status = 0,

                    TaxId = taxId,
                    RefrenceId = null,
                    UId = null
                };
                // The invoice row takes MaxIdInvoice as ID and the current MaxRadifInvoice as
                // Radif. Null columns fall back to fixed defaults: Kind, Olgoo, Mozoo and
                // KindParvaz to 1, Tasvie to 2, sums to 0. UId and RefrenceId start null and are
                // filled by SendToTaxAndSaveInDatabase after a successful send.
                dbAll.InvoiceRepository.Insert(nowModelInv);
                // InvoiceCopy gets this model at the same position that ListinvoicesDto gets the
                // payload at the end of this method.
                InvoiceCopy.Add(nowModelInv);
                IdInvoice = nowModelInv.ID;
                MaxIdInvoice += 1;
            }
            catch (Exception ex)
            {
                // A header failure shows a message, disposes dbAll and stops the run.
                winMessageDialog win = new winMessageDialog(false, "عملیات ناموفق", "خطا در اطلاعات سرآمد صورتحساب" + Environment.NewLine + $"{ex.Message}", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                win.ShowDialog();
                dbAll.Dispose();
                // A bare throw keeps the original exception and stack. Neither InvoiceCopy nor
                // ListinvoicesDto has an entry for this number, and SendAllInvoices ends the
                // batch.
                throw;
            }
            //********-------------------------------********//

            //----------Body----------//
            var invBodyDtos = new List<InvoiceBodyDto>();

            try
            {
                // Every row whose ID cell parses to numInvoice belongs to this invoice, taken in
                // sheet order; rows with a non-numeric ID are skipped by TryParse.
                var filterCIDFactor = dataSource.Where(d => long.TryParse(d[cbxIDFactor.SelectedIndex - 1].ToString(), out long value) && value == numInvoice);

                // Index numbers the lines of this invoice from 1 and becomes each detail's Radif.
                // Example: three rows for invoice 5 get 1, 2 and 3.
                int Index = 1;
                foreach (var TotalData in filterCIDFactor)
                {
                    #region Get values From Excel by checkbox

                    // GetCell reads straight from the current row, unlike the header's
                    // GetValueByInvoice, and gives null for an unmapped column.
                    var cShenaseYektaKala = GetCell(TotalData, cbxShenaseYektaKala.SelectedIndex - 1);
                    var cSharhKala = GetCell(TotalData, cbxSharhKala.SelectedIndex - 1);
                    var cTedad = GetCell(TotalData, cbxTedad.SelectedIndex - 1);
                    var cCodeVahed = GetCell(TotalData, cbxCodeVahed.SelectedIndex - 1);
                    var cVaznKhalse = GetCell(TotalData, cbxVaznKhalse.SelectedIndex - 1);
                    var cFe = GetCell(TotalData, cbxFe.SelectedIndex - 1);
                    var cMizanArz = GetCell(TotalData, cbxMizanArz.SelectedIndex - 1);
                    var cNoeArz = GetCell(TotalData, cbxNoeArz.SelectedIndex - 1);
                    var cNerkhArzBaRial = GetCell(TotalData, cbxNerkhArzBaRial.SelectedIndex - 1);
                    var cArzeshRiali = GetCell(TotalData, cbxArzeshRiali.SelectedIndex - 1);
                    var cArzeshArzi = GetCell(TotalData, cbxArzeshArzi.SelectedIndex - 1);
                    var cGhablTakhfif = GetCell(TotalData, cbxGhablTakhfif.SelectedIndex - 1);
                    var cTakhfif = GetCell(TotalData, cbxTakhfif.SelectedIndex - 1);
                    var cBaadTakhfif = GetCell(TotalData, cbxBaadTakhfif.SelectedIndex - 1);
                    var cNerkhMaliat = GetCell(TotalData, cbxNerkhMaliat.SelectedIndex - 1);
                    var cMablaghMaliat = GetCell(TotalData, cbxMablaghMaliat.SelectedIndex - 1);
                    var cMozooSaierMaliat = GetCell(TotalData, cbxMozooSaierMaliat.SelectedIndex - 1);
                    var cNerkhSaierMaliat = GetCell(TotalData, cbxNerkhSaierMaliat.SelectedIndex - 1);
                    var cMablaghSaierMaliat = GetCell(TotalData, cbxMablaghSaierMaliat.SelectedIndex - 1);
                    var cMozooSaierVojooh = GetCell(TotalData, cbxMozooSaierVojooh.SelectedIndex - 1);
                    var cNerkhSaierVojooh = GetCell(TotalData, cbxNerkhSaierVojooh.SelectedIndex - 1);
                    var cMablaghSaierVojooh = GetCell(TotalData, cbxMablaghSaierVojooh.SelectedIndex - 1);
                    var cOjratSakht = GetCell(TotalData, cbxOjratSakht.SelectedIndex - 1);
                    var cSoodForooshande = GetCell(TotalData, cbxSoodForooshande.SelectedIndex - 1);
                    var cHagholAmal = GetCell(TotalData, cbxHagholAmal.SelectedIndex - 1);
                    var cTotalOjrat = GetCell(TotalData, cbxTotalOjrat.SelectedIndex - 1);
                    var cAyar = GetCell(TotalData, cbxAyar.SelectedIndex - 1);
                    var cTafavotNerkhArz = GetCell(TotalData, cbxTafavotNerkhArz.SelectedIndex - 1);
                    var cSahmNaghdiAzPardakht = GetCell(TotalData, cbxSahmNaghdiAzPardakht.SelectedIndex - 1);
                    var cSahmMaliatAzPardakht = GetCell(TotalData, cbxSahmMaliatAzPardakht.SelectedIndex - 1);
                    var cShenaseHagholAmal = GetCell(TotalData, cbxShenaseHagholAmal.SelectedIndex - 1);
                    var cMablaghKala = GetCell(TotalData, cbxMablaghKala.SelectedIndex - 1);

                    #endregion Get values From Excel by checkbox

                    //Create New Obj Body
                    var dtoInvoiceBody = new InvoiceBodyDto()
                    {
                        Sstid = cShenaseYektaKala == null ? null : cShenaseYektaKala.ToString(),
                        Sstt = cSharhKala == null ? null : cSharhKala.ToString(),
                        Am = cTedad == null ? null : decimal.Parse(cTedad.ToString()),
                        Mu = cCodeVahed == null ? null : cCodeVahed.ToString(),
                        Nw = cVaznKhalse == null ? null : decimal.Parse(cVaznKhalse.ToString()),
                        Fee = cFe == null ? null : decimal.Parse(cFe.ToString()),
                        Cfee = cMizanArz == null ? null : decimal.Parse(cMizanArz.ToString()),
                        Cut = cNoeArz == null ? null : cNoeArz.ToString(),
                        Exr = cNerkhArzBaRial == null ? null : decimal.Parse(cNerkhArzBaRial.ToString()),
                        Ssrv = cArzeshRiali == null ? null : decimal.Parse(cArzeshRiali.ToString()),
                        Sscv = cArzeshArzi == null ? null : decimal.Parse(cArzeshArzi.ToString()),
                        Prdis = cGhablTakhfif == null ? null : decimal.Parse(cGhablTakhfif.ToString()),
                        Dis = cTakhfif == null ? null : decimal.Parse(cTakhfif.ToString()),
                        Adis = cBaadTakhfif == null ? null : decimal.Parse(cBaadTakhfif.ToString()),
                        Vra = cNerkhMaliat == null ? null : decimal.Parse(cNerkhMaliat.ToString()),
                        Vam = cMablaghMaliat == null ? null : decimal.Parse(cMablaghMaliat.ToString()),
                        Odt = cMozooSaierMaliat == null ? null : cMozooSaierMaliat.ToString(),
                        Odr = cNerkhSaierMaliat == null ? null : decimal.Parse(cNerkhSaierMaliat.ToString()),
                        Odam = cMablaghSaierMaliat == null ? null : decimal.Parse(cMablaghSaierMaliat.ToString()),
                        Olt = cMozooSaierVojooh == null ? null : cMozooSaierVojooh.ToString(),
                        Olr = cNerkhSaierVojooh == null ? null : decimal.Parse(cNerkhSaierVojooh.ToString()),
                        Olam = cMablaghSaierVojooh == null ? null : decimal.Parse(cMablaghSaierVojooh.ToString()),
                        Consfee = cOjratSakht == null ? null : decimal.Parse(cOjratSakht.ToString()),
                        Spro = cSoodForooshande == null ? null : decimal.Parse(cSoodForooshande.ToString()),
                        Bros = cHagholAmal == null ? null : decimal.Parse(cHagholAmal.ToString()),
                        Tcpbs = cTotalOjrat == null ? null : decimal.Parse(cTotalOjrat.ToString()),
                        Cop = cSahmNaghdiAzPardakht == null ? null : decimal.Parse(cSahmNaghdiAzPardakht.ToString()),
                        Vop = cSahmMaliatAzPardakht == null ? null : decimal.Parse(cSahmMaliatAzPardakht.ToString()),
                        Bsrn = cShenaseHagholAmal == null ? null : cShenaseHagholAmal.ToString(),
                        Tsstam = cMablaghKala == null ? null : decimal.Parse(cMablaghKala.ToString()),
                        Cui = cAyar == null ? null : decimal.Parse(cAyar.ToString())
                    };
                    // The body DTO is added before the local inserts, so an exception later in the
                    // same row still leaves this line in the payload.
                    invBodyDtos.Add(dtoInvoiceBody);

                    //Add Local Database (InvoioceDetailModel )
                    var getKala = dbAll.KalaRepository.GetByName(cSharhKala.ToString());
                    // Goods are matched by description text against the database and KalaCopy, the
                    // same way buyers are matched by name in the header stage.
                    var getKalaDto = KalaCopy.Where(kc => kc.KalaName == cSharhKala.ToString()).FirstOrDefault();
                    var nowKala = new Models.KalaModel();
                    long idKalaForDetail = 0;
                    if (getKala == null && getKalaDto == null)
                    {
                        //----------Color for Kala
                        var ColorCode = new List<string>()
                        {
                            "#F44336",
                            "#E91E63",
                            "#9C27B0",
                            "#673AB7",
                            "#3F51B5",
                            "#2196F3",
                            "#03A9F4",
                            "#00BCD4",
                            "#009688",
                            "#4CAF50",
                            "#8BC34A",
                            "#CDDC39",
                            "#FFEB3B",
                            "#FFC107",
                            "#FF9800",
                            "#FF5722",
                            "#795548",
                            "#9E9E9E",
                            "#607D8B",
                            "#333333"
                        };
                        Random rnd = new Random();
                        int randomIndex = rnd.Next(ColorCode.Count);
                        var ColorCodeKala = ColorCode[randomIndex];

                        // A new item takes MaxIdKala as Code and ID. The trimmed description
                        // becomes KalaName and its first character CharName, and the trimmed
                        // product ID becomes TaxId. Vahed falls back to 1627 when the unit cell is
                        // empty, and the rate fields fall back to 0.
                        nowKala = new Models.KalaModel()
                        {
                            Code = MaxIdKala,
                            CharName = cSharhKala == null ? "N" : cSharhKala.ToString().Substring(0, 1),
                            TaxId = cShenaseYektaKala == null ? null : cShenaseYektaKala.ToString().Trim(),
                            KalaName = cSharhKala == null ? "UnKnown" : cSharhKala.ToString().Trim(),
                            Kind = 1,
                            Vahed = cCodeVahed == null ? 1627 : int.Parse(cCodeVahed.ToString()),

                            NerkhArzesh = cNerkhMaliat == null ? 0 : double.Parse(cNerkhMaliat.ToString()),
                            NerkhVojooh = cNerkhSaierVojooh == null ? 0 : double.Parse(cNerkhSaierVojooh.ToString()),
                            MozooVojooh = cMozooSaierVojooh == null ? null : cMozooSaierVojooh.ToString(),
                            MozooSaierMaliat = cMozooSaierMaliat == null ? null : cMozooSaierMaliat.ToString(),
                            NerkhSaierMaliat = cNerkhSaierMaliat == null ? 0 : double.Parse(cNerkhSaierMaliat.ToString()),
                            BgColor = ColorCodeKala,
                            Status = 1,
                        };
                        //-------
                        nowKala.ID = nowKala.Code;
                        // After the insert the counter is raised and the item kept in KalaCopy, so
                        // later lines with the same description reuse its code within this send.
                        dbAll.KalaRepository.Insert(nowKala);
                        idKalaForDetail = nowKala.Code;
                        KalaCopy.Add(nowKala);
                        MaxIdKala++;
                    }
                    else if (getKala != null)
                    {
                        // An existing item supplies its Code, and nothing is inserted for it.
                        idKalaForDetail = getKala.Code;
                    }
                    else if (getKalaDto != null)
                    {
                        idKalaForDetail = getKalaDto.Code;
                    }

                    //Add InvoiceDetailModel
                    var nowModelInvoiceDetail = new Models.InvoiceDetailModel()
                    {
                        ID = MaxIdInvoiceDetail,
                        IDInvoice = IdInvoice,
                        Radif = Index,
                        IDKala = idKalaForDetail,

                        Tedad = cTedad == null ? 0 : double.Parse(cTedad.ToString()),
                        VaznKhales = cVaznKhalse == null ? 0 : double.Parse(cVaznKhalse.ToString()),
                        Mablagh = cFe == null ? 0 : double.Parse(cFe.ToString()),
                        MizanArz = cMizanArz == null ? 0 : double.Parse(cMizanArz.ToString()),
                        NoeArz = cNoeArz == null ? null : cNoeArz.ToString(),
                        NerkhArzBaRial = cNerkhArzBaRial == null ? 0 : double.Parse(cNerkhArzBaRial.ToString()),
                        ArzeshRiali = cArzeshRiali == null ? 0 : double.Parse(cArzeshRiali.ToString()),
                        ArzeshArzi = cArzeshArzi == null ? 0 : double.Parse(cArzeshArzi.ToString()),

                        MabGhablTakhfif = cGhablTakhfif == null ? 0 : double.Parse(cGhablTakhfif.ToString()),
                        MabTakhfif = cTakhfif == null ? 0 : double.Parse(cTakhfif.ToString()),
                        MabBaadTakhfif = cBaadTakhfif == null ? 0 : double.Parse(cBaadTakhfif.ToString()),

                        MabMaliat = cMablaghMaliat == null ? 0 : double.Parse(cMablaghMaliat.ToString()),
                        MabSaierMaliat = cMablaghSaierMaliat == null ? 0 : double.Parse(cMablaghSaierMaliat.ToString()),
                        MabSaierVojooh = cMablaghSaierVojooh == null ? 0 : double.Parse(cMablaghSaierVojooh.ToString()),
                        OjratSakht = cOjratSakht == null ? 0 : double.Parse(cOjratSakht.ToString()),
                        SoodForooshande = cSoodForooshande == null ? 0 : double.Parse(cSoodForooshande.ToString()),
                        HagholAmal = cHagholAmal == null ? 0 : double.Parse(cHagholAmal.ToString()),
                        SumOjrat = cTotalOjrat == null ? 0 : double.Parse(cTotalOjrat.ToString()),
                        Naghd = cSahmNaghdiAzPardakht == null ? 0 : double.Parse(cSahmNaghdiAzPardakht.ToString()),
                        SumMaliatAzPardakht = cSahmMaliatAzPardakht == null ? 0 : double.Parse(cSahmMaliatAzPardakht.ToString()),
                        HagholAmalId = cShenaseHagholAmal == null ? null : cShenaseHagholAmal.ToString(),
                        SumMablagh = cMablaghKala == null ? 0 : double.Parse(cMablaghKala.ToString()),
                        DiffBuySellArz = cTafavotNerkhArz == null ? 0 : double.Parse(cTafavotNerkhArz.ToString()),
                        AyarTala = cAyar == null ? 0 : double.Parse(cAyar.ToString())
                    };
                    // Each line is stored with the next MaxIdInvoiceDetail, linked to the invoice
                    // through IdInvoice and to the item through idKalaForDetail. Empty numeric
                    // cells become 0 and empty text cells null.
                    dbAll.InvoiceDetailRepository.Insert(nowModelInvoiceDetail);
                    Index += 1;
                    MaxIdInvoiceDetail++;
                }
            }
            catch (Exception ex)
            {
                // A body failure ends the loop at the failing row, and lines already built stay in
                // invBodyDtos. After the message, execution carries on to the payment stage rather
                // than leaving the method.
                winMessageDialog win = new winMessageDialog(false, "عملیات ناموفق", "خطا در اطلاعات بدنه صورتحساب" + Environment.NewLine + $"{ex.Message}", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                win.ShowDialog();
                dbAll.Dispose();
            }
            //********-------------------------------********//
            //----------Payment----------//
            var payments = new List<PaymentDto>();

            try
            {
                // Payment data is read only from the first row of the invoice.
                var filterCIDFactorPay = dataSource.Where(d => long.TryParse(d[cbxIDFactor.SelectedIndex - 1].ToString(), out long value) && value == numInvoice).FirstOrDefault();
                // A payment is built only when the payment-type combo is mapped and that first row
                // has a value in its column. Otherwise Payments is sent as an empty list and no
                // pay row is inserted.
                if (cbxCodePardakht.SelectedIndex > 0 && filterCIDFactorPay[cbxCodePardakht.SelectedIndex - 1] != null)
                {
                    // These reads go through GetValueByInvoice, which also picks the first
                    // matching row, so they see the same row as the test above.
                    var cShomareSwitch = GetValueByInvoice(cbxShomareSwitch.SelectedIndex - 1, numInvoice);
                    var cShomarePazirande = GetValueByInvoice(cbxShomarePazirande.SelectedIndex - 1, numInvoice);
                    var cShomarePayane = GetValueByInvoice(cbxShomarePayane.SelectedIndex - 1, numInvoice);
                    var cCodePardakht = GetValueByInvoice(cbxCodePardakht.SelectedIndex - 1, numInvoice);
                    var cShomarePeygiri = GetValueByInvoice(cbxShomarePeygiri.SelectedIndex - 1, numInvoice);
                    var cShomareKart = GetValueByInvoice(cbxShomareKart.SelectedIndex - 1, numInvoice);
                    var cCodeMeliPardakht = GetValueByInvoice(cbxCodeMeliPardakht.SelectedIndex - 1, numInvoice);
                    var cTarikhPardakht = GetValueByInvoice(cbxTarikhPardakht.SelectedIndex - 1, numInvoice);
                    var cMablaghPardakht = GetValueByInvoice(cbxMablaghPardakht.SelectedIndex - 1, numInvoice);

                    // 0 stands for no payment date, and Pdt is then sent as null. Pdt is in Unix
                    // seconds from ToUnixTimeSeconds, while the header times are in milliseconds.
                    long UnixConvertDatePermanent = 0;
                    if (cTarikhPardakht != null)
                    {
                        cTarikhPardakht = Utilities.DateFormated(cTarikhPardakht.ToString());
                        // DateFormated gives the Persian date as text; it is turned into the
                        // Gregorian date the same way as the invoice date above.
                        UnixConvertDatePermanent = new DateTimeOffset(Utilities.ConvertToMiladiWithTimeText(cTarikhPardakht.ToString())).ToUnixTimeSeconds();
                    }

                    // Pv and SumPay are parsed with long.Parse, so an amount such as 1500.5 raises
                    // FormatException, which the catch below reports.
                    var payDto = new PaymentDto()
                    {
                        Iinn = cShomareSwitch == null ? null : cShomareSwitch.ToString(),
                        Acn = cShomarePazirande == null ? null : cShomarePazirande.ToString(),
                        Trmn = cShomarePayane == null ? null : cShomarePayane.ToString(),
                        Pmt = cCodePardakht == null ? null : int.Parse(cCodePardakht.ToString()),
                        Trn = cShomarePeygiri == null ? null : cShomarePeygiri.ToString(),
                        Pcn = cShomareKart == null ? null : cShomareKart.ToString(),
                        Pid = cCodeMeliPardakht == null ? null : cCodeMeliPardakht.ToString(),
                        Pdt = UnixConvertDatePermanent == 0 ? null : UnixConvertDatePermanent,
                        Pv = cMablaghPardakht == null ? null : long.Parse(cMablaghPardakht.ToString()),
                    };
                    // The payload gets this single payment before the local insert, so a failing
                    // insert still leaves it in Payments.
                    payments.Add(payDto);

                    //Add Local Database ( InvoicePayModel )

                    var modelPay = new Models.InvoicePayModel()
                    {
                        IDInvoice = IdInvoice,
                        Radif = 1,
                        NumSwich = cShomareSwitch == null ? null : cShomareSwitch.ToString(),
                        NumPazirande = cShomarePazirande == null ? null : cShomarePazirande.ToString(),
                        NumPayane = cShomarePayane == null ? null : cShomarePayane.ToString(),
                        KindPardakht = cCodePardakht == null ? 1 : int.Parse(cCodePardakht.ToString()),
                        NumPeygiri = cShomarePeygiri == null ? null : cShomarePeygiri.ToString(),
                        NumKart = cShomareKart == null ? null : cShomareKart.ToString(),
                        NationalCode = cCodeMeliPardakht == null ? null : cCodeMeliPardakht.ToString(),
                        DatePay = cTarikhPardakht == null ? null : cTarikhPardakht.ToString(),
                        SumPay = cMablaghPardakht == null ? 0 : long.Parse(cMablaghPardakht.ToString())
                    };

                    // Each invoice gets at most one pay row, always with Radif 1, linked by
                    // IdInvoice. KindPardakht falls back to 1 and SumPay to 0.
                    dbAll.InvoicePayRepository.Insert(modelPay);
                }
            }
            catch (Exception ex)
            {
                // As with the body, a payment failure shows a message, and the invoice is still
                // appended below.
                winMessageDialog win = new winMessageDialog(false, "عملیات ناموفق", "خطا در اطلاعات پرداخت صورتحساب" + Environment.NewLine + $"{ex.Message}", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                win.ShowDialog();
                dbAll.Dispose();
            }

            //Create invoiceDto
            var nowInvoice = new InvoiceDto()
            {
                Header = dtoInvoiceHeader,
                Body = invBodyDtos,
                Payments = payments
            };
            // The invoice is appended even after a body or payment failure, with its header and
            // whatever lines and payments were built.
            ListinvoicesDto.Add(nowInvoice);
            // The counter goes up even when a body or payment block failed above, so the
            // next invoice never reuses this invoice's tax-id counter.
            MaxRadifInvoice += 1;
        }
        /// <summary>
        /// Keeps one copy of each number by passing the list through a HashSet. The order of the
        /// result is the HashSet's enumeration order, not a sorted order. Example: 5, 7, 5 gives
        /// two items.
        /// </summary>
        private static List<long> RemoveDuplicates(List<long> list)
        {
            return new List<long>(new HashSet<long>(list));
        }
        /// <summary>
        /// Maps a combo-derived index to one cell of a row. -1, which comes from the placeholder,
        /// gives null; any other index reads that array slot.
        /// </summary>
        private static object GetCell(object[] row, int columnIndex)
        {
            return columnIndex < 0 ? null : row[columnIndex];
        }
        /// <summary>
        /// Returns the cell at columnIndex from the first row whose ID column parses to numInvoice.
        /// It returns null when the column is unmapped, no row matches or the cell is empty. Any
        /// exception is shown in a dialog and also turned into null, so callers carry on as if the
        /// value were missing.
        /// </summary>
        private object GetValueByInvoice(int columnIndex, long numInvoice)
        {
            try
            {
                if (columnIndex < 0) return null;
                var val = dataSource.Where(d => long.TryParse(d[cbxIDFactor.SelectedIndex - 1].ToString(), out long value) && value == numInvoice)
                        .Select(d =>
                        {
                            return d[columnIndex];
                        })
                        .FirstOrDefault();

                if (val != null) return val;
                return null;
            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطای دریافت اطلاعات فایل اکسل" + Environment.NewLine + $"{ex.Message}", "error");
                win.ShowDialog();
                return null;
            }
        }
        /// <summary>
        /// Sends the whole ListinvoicesDto batch in one call. When a result list comes back, it
        /// saves through dbAll, disposes it, and records each returned Uid and ReferenceNumber on
        /// the local invoice rows. It returns true only on that path; a null result returns false,
        /// and so does an exception, after a message.
        /// </summary>
        private bool SendToTaxAndSaveInDatabase()
        {
            //------TaxApi------//
            try
            {
                // Body.Result is read straight from the response. A null Body therefore raises
                // NullReferenceException, which the catch below reports.
                var sendData = TaxApiService.Instance.TaxApis.SendInvoices(ListinvoicesDto, null).Body.Result;
                var i = 0;
                if (sendData != null)
                {
                    // Save on dbAll runs only after the service has answered with results. The
                    // Insert calls for the whole batch went through this same unit of work.
                    dbAll.CustomerRepository.Save();
                    dbAll.Dispose();

                    // A new unit of work is opened for the write-back because dbAll has just been
                    // disposed.
                    using (var db = new UnitOfWork(Models.AppSetting.DbName))
                    {
                        foreach (var d in sendData)
                        {
                            string UId = d.Uid;
                            string RefrenceId = d.ReferenceNumber;

                            // Results are paired with InvoiceCopy by position, so the i-th result
                            // is written to the i-th invoice added in this send. More results than
                            // copies raises ArgumentOutOfRangeException, which the catch below
                            // reports.
                            var CopyInvoice = InvoiceCopy[i];
                            i++;

                            // Each row is reloaded by ID, given its Uid and RefrenceId, updated
                            // and saved one at a time. Rows handled before a failure keep their
                            // values.
                            var getByInvoice = db.InvoiceRepository.GetById(CopyInvoice.ID);
                            getByInvoice.UId = UId;
                            getByInvoice.RefrenceId = RefrenceId;
                            db.InvoiceRepository.Update(getByInvoice);
                            db.InvoiceRepository.Save();
                        }
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در ارسال اطلاعات به سامانه" + Environment.NewLine + $"{ex.Message}" + Environment.NewLine + $"عدم پاسخ سامانه ! لطفا ابتدا کارپوشه را بررسی و مجدد ارسال نمایید", "error");
                win.ShowDialog();
                return false;
            }
        }

        /// <summary>
        /// Runs the column checks in a fixed order and stops at the first failure; each check has
        /// already shown its own dialog. Only the listed columns are checked. An exception from any
        /// check, such as int.Parse on 2.5 or reading slot -1 when a required combo is left on the
        /// placeholder, shows one general validation message and returns false.
        /// </summary>
        private bool CheckValues()
        {
            try
            {
                // This check runs first, so a sheet with nothing mapped gets one clear message
                // instead of an exception from the next check.
                if (!CheckSelectAll()) { return false; }
                if (!CheckIDFactor()) { return false; }
                if (!CheckTarikhFactor()) { return false; }
                if (!CheckNoeFactor()) { return false; }
                if (!CheckOlgooFactor()) { return false; }
                if (!CheckMozooFactor()) { return false; }
                if (!CheckCodeNoeKharidar()) { return false; }
                if (!CheckNameKharidar()) { return false; }
                if (!CheckTotalGhablTakhfif()) { return false; }
                if (!CheckTotalTakhfif()) { return false; }
                if (!CheckTotalBaadTakhfif()) { return false; }
                if (!CheckTotalMaliat()) { return false; }
                if (!CheckTotalSaierMaliat()) { return false; }
                if (!CheckTotalFactor()) { return false; }
                if (!CheckNoeTasvie()) { return false; }
                if (!CheckMablaghNaghdi()) { return false; }
                if (!CheckMablaghNesie()) { return false; }
                if (!CheckShenaseYektaKala()) { return false; }
                if (!CheckSharhKala()) { return false; }
                if (!CheckCodeVahed()) { return false; }
                if (!CheckFe()) { return false; }
                if (!CheckGhablTakhfif()) { return false; }
                if (!CheckTakhfif()) { return false; }
                if (!CheckBaadTakhfif()) { return false; }
                if (!CheckNerkhMaliat()) { return false; }
                if (!CheckMablaghMaliat()) { return false; }
                if (!CheckMablaghKala()) { return false; }
                return true;
            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در اعتبار سنجی مقادیر فایل اکسل" + Environment.NewLine + $"{ex.Message}", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                win.ShowDialog();
                return false;
            }
        }
        /// <summary>
        /// Fails only when every listed combo is still on the placeholder. One mapped column is
        /// enough to pass, and unmapped required columns are left to the checks that follow.
        /// </summary>
        private bool CheckSelectAll()
        {
            if (cbxIDFactor.SelectedIndex == 0
                    && cbxTarikhFactor.SelectedIndex == 0
                    && cbxNoeFactor.SelectedIndex == 0
                    && cbxOlgooFactor.SelectedIndex == 0
                    && cbxMozooFactor.SelectedIndex == 0
                    && cbxCodeNoeKharidar.SelectedIndex == 0
                    && cbxNameKharidar.SelectedIndex == 0
                    && cbxCodeMeliKharidar.SelectedIndex == 0
                    && cbxCodeEghtesadiKharidar.SelectedIndex == 0
                    && cbxCodePostiKharidar.SelectedIndex == 0
                    && cbxCodeShobeKharidar.SelectedIndex == 0
                    && cbxNoeParvaz.SelectedIndex == 0
                    && cbxPassportKharidar.SelectedIndex == 0
                    && cbxParvaneGomroki.SelectedIndex == 0
                    && cbxShomareKootazhEzharname.SelectedIndex == 0
                    && cbxTarikhKootazhEzharname.SelectedIndex == 0
                    && cbxGharardadForooshande.SelectedIndex == 0
                    && cbxShomareGhabz.SelectedIndex == 0
                    && cbxTotalGhablTakhfif.SelectedIndex == 0
                    && cbxTotalTakhfif.SelectedIndex == 0
                    && cbxTotalBaadTakhfif.SelectedIndex == 0
                    && cbxTotalMaliat.SelectedIndex == 0
                    && cbxTotalSaierMaliat.SelectedIndex == 0
                    && cbxTotalFactor.SelectedIndex == 0
                    && cbxTotalVaznKhalse.SelectedIndex == 0
                    && cbxTotalArzeshRiali.SelectedIndex == 0
                    && cbxTotalArzeshArzi.SelectedIndex == 0
                    && cbxNoeTasvie.SelectedIndex == 0
                    && cbxMablaghNaghdi.SelectedIndex == 0
                    && cbxMablaghNesie.SelectedIndex == 0
                    && cbxTotalSahmMaliat.SelectedIndex == 0
                    && cbxMaliat17.SelectedIndex == 0
                    && cbxShenaseYektaKala.SelectedIndex == 0
                    && cbxSharhKala.SelectedIndex == 0
                    && cbxTedad.SelectedIndex == 0
                    && cbxCodeVahed.SelectedIndex == 0
                    && cbxVaznKhalse.SelectedIndex == 0
                    && cbxFe.SelectedIndex == 0
                    && cbxMizanArz.SelectedIndex == 0
                    && cbxNoeArz.SelectedIndex == 0
                    && cbxNerkhArzBaRial.SelectedIndex == 0
                    && cbxArzeshRiali.SelectedIndex == 0
                    && cbxArzeshArzi.SelectedIndex == 0
                    && cbxGhablTakhfif.SelectedIndex == 0
                    && cbxTakhfif.SelectedIndex == 0
                    && cbxBaadTakhfif.SelectedIndex == 0
                    && cbxNerkhMaliat.SelectedIndex == 0
                    && cbxMablaghMaliat.SelectedIndex == 0
                    && cbxMozooSaierMaliat.SelectedIndex == 0
                    && cbxNerkhSaierMaliat.SelectedIndex == 0
                    && cbxMablaghSaierMaliat.SelectedIndex == 0
                    && cbxMozooSaierVojooh.SelectedIndex == 0
                    && cbxNerkhSaierVojooh.SelectedIndex == 0
                    && cbxMablaghSaierVojooh.SelectedIndex == 0
                    && cbxOjratSakht.SelectedIndex == 0
                    && cbxSoodForooshande.SelectedIndex == 0
                    && cbxHagholAmal.SelectedIndex == 0
                    && cbxTotalOjrat.SelectedIndex == 0
                    && cbxAyar.SelectedIndex == 0
                    && cbxTafavotNerkhArz.SelectedIndex == 0
                    && cbxSahmNaghdiAzPardakht.SelectedIndex == 0
                    && cbxSahmMaliatAzPardakht.SelectedIndex == 0
                    && cbxShenaseHagholAmal.SelectedIndex == 0
                    && cbxMablaghKala.SelectedIndex == 0
                    && cbxShomareSwitch.SelectedIndex == 0
                    && cbxShomarePazirande.SelectedIndex == 0
                    && cbxShomarePayane.SelectedIndex == 0
                    && cbxCodePardakht.SelectedIndex == 0
                    && cbxShomarePeygiri.SelectedIndex == 0
                    && cbxShomareKart.SelectedIndex == 0
                    && cbxCodeMeliPardakht.SelectedIndex == 0
                    && cbxTarikhPardakht.SelectedIndex == 0
                    && cbxMablaghPardakht.SelectedIndex == 0)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "لطفا مقدار تمامی ستون ها را انتخاب کنید", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                win.ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// The invoice number column must be filled and numeric in every row. The same check also
        /// gates the count in cbxIDFactor_SelectionChanged.
        /// </summary>
        private bool CheckIDFactor()
        {
            if (!CheckIsEmpty(cbxIDFactor.SelectedIndex - 1, "شماره فاکتور")) { return false; }
            if (!CheckIsNumeric(cbxIDFactor.SelectedIndex - 1, "شماره فاکتور")) { return false; }
            return true;
        }
        /// <summary>
        /// The invoice date must be filled in every row and accepted by Utilities.IsDatePersia.
        /// </summary>
        private bool CheckTarikhFactor()
        {
            if (!CheckIsEmpty(cbxTarikhFactor.SelectedIndex - 1, "تاریخ فاکتور")) { return false; }
            if (!CheckIsDate(cbxTarikhFactor.SelectedIndex - 1, "تاریخ فاکتور")) { return false; }
            return true;
        }
        /// <summary>
        /// Every row's type code must parse to 1, 2 or 3. The emptiness and number checks run
        /// first, so int.Parse here only meets values that IsNumeric accepted.
        /// </summary>
        private bool CheckNoeFactor()
        {
            if (!CheckIsEmpty(cbxNoeFactor.SelectedIndex - 1, "کد نوع صورتحساب")) { return false; }
            if (!CheckIsNumeric(cbxNoeFactor.SelectedIndex - 1, "کد نوع صورتحساب")) { return false; }
            var modelNoeFactor = new List<int>()
                {
                    1,2,3
                };
            // All stops at the first code outside the list, and the message then lists the allowed
            // codes.
            if (!dataSource.Select(d => d[cbxNoeFactor.SelectedIndex - 1].ToString()).All(x => modelNoeFactor.Contains(int.Parse(x))))
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون کد نوع صورتحساب کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کدهای مجاز : " + string.Join(", ", modelNoeFactor.Select(x => x.ToString())) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                win.ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Pattern codes must parse to a value from 1 to 7 in every row, with the same checks in
        /// the same order as CheckNoeFactor.
        /// </summary>
        private bool CheckOlgooFactor()
        {
            if (!CheckIsEmpty(cbxOlgooFactor.SelectedIndex - 1, "کد الگو صورتحساب")) { return false; }
            if (!CheckIsNumeric(cbxOlgooFactor.SelectedIndex - 1, "کد الگو صورتحساب")) { return false; }
            var modelOlgooFactor = new List<int>()
                {
                    1,2,3,4,5,6,7
                };
            if (!dataSource.Select(d => d[cbxOlgooFactor.SelectedIndex - 1].ToString()).All(x => modelOlgooFactor.Contains(int.Parse(x))))
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون کد الگو صورتحساب کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کدهای مجاز : " + string.Join(", ", modelOlgooFactor.Select(x => x.ToString())) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                win.ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Subject codes must parse to a value from 1 to 4 in every row.
        /// </summary>
        private bool CheckMozooFactor()
        {
            if (!CheckIsEmpty(cbxMozooFactor.SelectedIndex - 1, "کد موضوع صورتحساب")) { return false; }
            if (!CheckIsNumeric(cbxMozooFactor.SelectedIndex - 1, "کد موضوع صورتحساب")) { return false; }
            var modelMozooFactor = new List<int>()
                {
                    1,2,3,4
                };
            if (!dataSource.Select(d => d[cbxMozooFactor.SelectedIndex - 1].ToString()).All(x => modelMozooFactor.Contains(int.Parse(x))))
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون کد موضوع صورتحساب کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کدهای مجاز : " + string.Join(", ", modelMozooFactor.Select(x => x.ToString())) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                win.ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Buyer type codes are compared as text with the IDs of all KindCustomer rows. A cell read
        /// as the number 1 becomes "1" and matches ID 1. The parsed value later becomes the new
        /// customer's Kind.
        /// </summary>
        private bool CheckCodeNoeKharidar()
        {
            if (!CheckIsEmpty(cbxCodeNoeKharidar.SelectedIndex - 1, "کد نوع خریدار")) { return false; }
            if (!CheckIsNumeric(cbxCodeNoeKharidar.SelectedIndex - 1, "کد نوع خریدار")) { return false; }
            var KindCustomerModel = new List<Models.KindCustomerModel>();
            // A short-lived unit of work is opened just to read the allowed list, and the list is
            // read again each time the check runs.
            using (var db = new UnitOfWork(Models.AppSetting.DbName))
            {
                KindCustomerModel = db.KindCustomerRepository.GetAll().ToList();
            }
            var kindCustomerField = KindCustomerModel.Select(x => x.ID.ToString());
            if (!dataSource.Select(d => d[cbxCodeNoeKharidar.SelectedIndex - 1].ToString()).All(x => kindCustomerField.Contains(x)))
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون کد نوع خریدار کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کدهای مجاز : " + string.Join(", ", kindCustomerField.Select(x => x.ToString())) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                win.ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// The buyer name needs a value in every row, because the customer lookup calls ToString on
        /// it and uses its first character for CharName.
        /// </summary>
        private bool CheckNameKharidar()
        {
            if (!CheckIsEmpty(cbxNameKharidar.SelectedIndex - 1, "نام خریدار")) { return false; }
            return true;
        }
        /// <summary>
        /// This check and the totals checks after it share one pattern: the mapped column must be
        /// filled in every row and pass Utilities.IsNumeric. Because they scan all rows, a total
        /// has to appear on every line of an invoice, even though the header reads only the first.
        /// </summary>
        private bool CheckTotalGhablTakhfif()
        {
            if (!CheckIsEmpty(cbxTotalGhablTakhfif.SelectedIndex - 1, "مجموع مبلغ قبل از کسر تخفیف")) { return false; }
            if (!CheckIsNumeric(cbxTotalGhablTakhfif.SelectedIndex - 1, "مجموع مبلغ قبل از کسر تخفیف")) { return false; }
            return true;
        }
        private bool CheckTotalTakhfif()
        {
            if (!CheckIsEmpty(cbxTotalTakhfif.SelectedIndex - 1, "مجموع تخفیفات")) { return false; }
            if (!CheckIsNumeric(cbxTotalTakhfif.SelectedIndex - 1, "مجموع تخفیفات")) { return false; }
            return true;
        }
        private bool CheckTotalBaadTakhfif()
        {
            if (!CheckIsEmpty(cbxTotalBaadTakhfif.SelectedIndex - 1, "مجموع مبلغ پس از کسر تخفیف")) { return false; }
            if (!CheckIsNumeric(cbxTotalBaadTakhfif.SelectedIndex - 1, "مجموع مبلغ پس از کسر تخفیف")) { return false; }
            return true;
        }
        private bool CheckTotalMaliat()
        {
            if (!CheckIsEmpty(cbxTotalMaliat.SelectedIndex - 1, "مجموع مالیات بر ارزش افزوده")) { return false; }
            if (!CheckIsNumeric(cbxTotalMaliat.SelectedIndex - 1, "مجموع مالیات بر ارزش افزوده")) { return false; }
            return true;
        }
        private bool CheckTotalSaierMaliat()
        {
            if (!CheckIsEmpty(cbxTotalSaierMaliat.SelectedIndex - 1, "مجموع سایر مالیات، عوارض و وجوه قانونی")) { return false; }
            if (!CheckIsNumeric(cbxTotalSaierMaliat.SelectedIndex - 1, "مجموع سایر مالیات، عوارض و وجوه قانونی")) { return false; }
            return true;
        }
        private bool CheckTotalFactor()
        {
            if (!CheckIsEmpty(cbxTotalFactor.SelectedIndex - 1, "مجموع صورتحساب")) { return false; }
            if (!CheckIsNumeric(cbxTotalFactor.SelectedIndex - 1, "مجموع صورتحساب")) { return false; }
            return true;
        }
        /// <summary>
        /// The settlement code must parse to 1, 2 or 3 in every row. The local model's fallback of
        /// 2 applies only when the column is unmapped.
        /// </summary>
        private bool CheckNoeTasvie()
        {
            if (!CheckIsEmpty(cbxNoeTasvie.SelectedIndex - 1, "کد روش تسویه")) { return false; }
            if (!CheckIsNumeric(cbxNoeTasvie.SelectedIndex - 1, "کد روش تسویه")) { return false; }
            var modelNoeTasvie = new List<int>()
            {
                1,2,3
            };
            if (!dataSource.Select(d => d[cbxNoeTasvie.SelectedIndex - 1].ToString()).All(x => modelNoeTasvie.Contains(int.Parse(x))))
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون کد روش تسویه کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine + "کدهای مجاز : " + string.Join(", ", modelNoeTasvie.Select(x => x.ToString())) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                win.ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// The cash amount follows the filled-and-numeric rule on every row.
        /// </summary>
        private bool CheckMablaghNaghdi()
        {
            if (!CheckIsEmpty(cbxMablaghNaghdi.SelectedIndex - 1, "مبلغ پرداختی نقدی")) { return false; }
            if (!CheckIsNumeric(cbxMablaghNaghdi.SelectedIndex - 1, "مبلغ پرداختی نقدی")) { return false; }
            return true;
        }
        /// <summary>
        /// The credit amount follows the same rule as the cash amount.
        /// </summary>
        private bool CheckMablaghNesie()
        {
            if (!CheckIsEmpty(cbxMablaghNesie.SelectedIndex - 1, "مبلغ نسیه")) { return false; }
            if (!CheckIsNumeric(cbxMablaghNesie.SelectedIndex - 1, "مبلغ نسیه")) { return false; }
            return true;
        }
        /// <summary>
        /// The product ID must be filled and numeric, although it is used as text afterwards: Sstid
        /// takes its ToString, and a new item's TaxId a trimmed copy.
        /// </summary>
        private bool CheckShenaseYektaKala()
        {
            if (!CheckIsEmpty(cbxShenaseYektaKala.SelectedIndex - 1, "شناسه کالا / خدمت")) { return false; }
            if (!CheckIsNumeric(cbxShenaseYektaKala.SelectedIndex - 1, "شناسه کالا / خدمت")) { return false; }
            return true;
        }
        /// <summary>
        /// The description needs a value in every row, because goods are matched, named and given
        /// their CharName by it.
        /// </summary>
        private bool CheckSharhKala()
        {
            if (!CheckIsEmpty(cbxSharhKala.SelectedIndex - 1, "شرح کالا / خدمت")) { return false; }
            return true;
        }
        /// <summary>
        /// Unit codes are checked against the Vahed table. Unlike the other list checks, the
        /// message also names the rejected codes, each once through Distinct. Example: with codes
        /// 10, 42, 42 and no 42 in the table, 42 is reported once.
        /// </summary>
        private bool CheckCodeVahed()
        {
            if (!CheckIsEmpty(cbxCodeVahed.SelectedIndex - 1, "کد واحد اندازه گیری")) { return false; }
            if (!CheckIsNumeric(cbxCodeVahed.SelectedIndex - 1, "کد واحد اندازه گیری")) { return false; }
            var vahedModel = new List<Models.VahedModel>();
            using (var db = new UnitOfWork(Models.AppSetting.DbName))
            {
                vahedModel = db.VahedRepository.GetAll().ToList();
            }

            var vahedCodeField = vahedModel.Select(x => x.ID.ToString());

            // filteredData is a deferred query, so Any, Distinct and the join each run it over
            // dataSource again.
            var filteredData = dataSource
                .Select(d => d[cbxCodeVahed.SelectedIndex - 1].ToString())
                .Where(x => !vahedCodeField.Contains(x));

            if (filteredData.Any())
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون کد واحد اندازه گیری کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine +
                    "کدهای اشتباه : " + string.Join(", ", filteredData.Distinct().Select(x => x.ToString())) + Environment.NewLine + "کدهای مجاز : " + string.Join(", ", vahedCodeField.Select(x => x.ToString())) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                win.ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// The unit price, the three discount amounts, the VAT rate and amount, and the line total
        /// checked after this all follow the filled-and-numeric rule on every row.
        /// </summary>
        private bool CheckFe()
        {
            if (!CheckIsEmpty(cbxFe.SelectedIndex - 1, "مبلغ واحد")) { return false; }
            if (!CheckIsNumeric(cbxFe.SelectedIndex - 1, "مبلغ واحد")) { return false; }
            return true;
        }
        private bool CheckGhablTakhfif()
        {
            if (!CheckIsEmpty(cbxGhablTakhfif.SelectedIndex - 1, "مبلغ قبل از تخفیف")) { return false; }
            if (!CheckIsNumeric(cbxGhablTakhfif.SelectedIndex - 1, "مبلغ قبل از تخفیف")) { return false; }
            return true;
        }
        private bool CheckTakhfif()
        {
            if (!CheckIsEmpty(cbxTakhfif.SelectedIndex - 1, "مبلغ تخفیف")) { return false; }
            if (!CheckIsNumeric(cbxTakhfif.SelectedIndex - 1, "مبلغ تخفیف")) { return false; }
            return true;
        }
        private bool CheckBaadTakhfif()
        {
            if (!CheckIsEmpty(cbxBaadTakhfif.SelectedIndex - 1, "مبلغ بعد از تخفیف")) { return false; }
            if (!CheckIsNumeric(cbxBaadTakhfif.SelectedIndex - 1, "مبلغ بعد از تخفیف")) { return false; }
            return true;
        }
        private bool CheckNerkhMaliat()
        {
            if (!CheckIsEmpty(cbxNerkhMaliat.SelectedIndex - 1, "نرخ مالیات بر ارزش افزوده")) { return false; }
            if (!CheckIsNumeric(cbxNerkhMaliat.SelectedIndex - 1, "نرخ مالیات بر ارزش افزوده")) { return false; }
            return true;
        }
        private bool CheckMablaghMaliat()
        {
            if (!CheckIsEmpty(cbxMablaghMaliat.SelectedIndex - 1, "مبلغ مالیات بر ارزش افزوده")) { return false; }
            if (!CheckIsNumeric(cbxMablaghMaliat.SelectedIndex - 1, "مبلغ مالیات بر ارزش افزوده")) { return false; }
            return true;
        }
        private bool CheckMablaghKala()
        {
            if (!CheckIsEmpty(cbxMablaghKala.SelectedIndex - 1, "مبلغ کل کالا / خدمت")) { return false; }
            if (!CheckIsNumeric(cbxMablaghKala.SelectedIndex - 1, "مبلغ کل کالا / خدمت")) { return false; }
            return true;
        }
        /// <summary>
        /// A cell counts as empty when it is null or its text is empty. Whitespace-only cells were
        /// turned into null while loading, so they fail too. The first hit shows one dialog naming
        /// colName.
        /// </summary>
        private bool CheckIsEmpty(int columnIndex, string colName)
        {
            if (dataSource.Select(d => d[columnIndex]).Any(v => string.IsNullOrEmpty(v?.ToString())))
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون < " + colName + " > مقدار خالی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                win.ShowDialog();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fails at the first row whose cell Utilities.IsNumeric rejects, and later rows are not
        /// inspected.
        /// </summary>
        private bool CheckIsNumeric(int columnIndex, string colName)
        {
            foreach (var d in dataSource)
            {
                if (!Utilities.IsNumeric(d[columnIndex]))
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون < " + colName + " > فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                    win.ShowDialog();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Works like CheckIsNumeric but asks Utilities.IsDatePersia, stopping at the first
        /// rejected row.
        /// </summary>
        private bool CheckIsDate(int columnIndex, string colName)
        {
            foreach (var d in dataSource)
            {
                if (!Utilities.IsDatePersia(d[columnIndex]))
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "در ستون < " + colName + " > فایل اکسل مقدار غیر تاریخ وجود دارد" + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
                    win.ShowDialog();
                    return false;
                }
            }
            return true;
        }
        //----------Template Excel-----------//
        private void btnSaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            // Stores the current mapping, and the success message appears once WriteTemplateExcel
            // returns without throwing.
            WriteTemplateExcel();
            winMessageDialog win = new winMessageDialog(false, "عملیات موفق", "فایل اکسل به عنوان قالب با موفقیت ذخیره شد", "success") { ShowInTaskbar = false, Owner = Application.Current.MainWindow };
            win.ShowDialog();
        }
        /// <summary>
        /// Writes each combo's SelectedIndex under section ImportExcelAcc of Settings.ini in the
        /// application folder, one key per field. Indexes are stored, not header texts, so a
        /// template fits later sheets only when their columns come in the same order. Example: if
        /// the invoice date was the third header, TarikhFactor is stored as 3 and reapplied to
        /// whatever header is third next time.
        /// </summary>
        private void WriteTemplateExcel()
        {
            var ini = new IniFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini"));
            ini.IniWriteValue("ImportExcelAcc", "IDFactor", cbxIDFactor.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TarikhFactor", cbxTarikhFactor.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NoeFactor", cbxNoeFactor.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "OlgooFactor", cbxOlgooFactor.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MozooFactor", cbxMozooFactor.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "CodeNoeKharidar", cbxCodeNoeKharidar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NameKharidar", cbxNameKharidar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "CodeMeliKharidar", cbxCodeMeliKharidar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "CodeEghtesadiKharidar", cbxCodeEghtesadiKharidar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "CodePostiKharidar", cbxCodePostiKharidar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "CodeShobeKharidar", cbxCodeShobeKharidar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NoeParvaz", cbxNoeParvaz.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "PassportKharidar", cbxPassportKharidar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ParvaneGomroki", cbxParvaneGomroki.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShomareKootazhEzharname", cbxShomareKootazhEzharname.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TarikhKootazhEzharname", cbxTarikhKootazhEzharname.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "GharardadForooshande", cbxGharardadForooshande.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShomareGhabz", cbxShomareGhabz.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalGhablTakhfif", cbxTotalGhablTakhfif.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalTakhfif", cbxTotalTakhfif.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalBaadTakhfif", cbxTotalBaadTakhfif.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalMaliat", cbxTotalMaliat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalSaierMaliat", cbxTotalSaierMaliat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalFactor", cbxTotalFactor.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalVaznKhalse", cbxTotalVaznKhalse.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalArzeshRiali", cbxTotalArzeshRiali.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalArzeshArzi", cbxTotalArzeshArzi.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NoeTasvie", cbxNoeTasvie.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MablaghNaghdi", cbxMablaghNaghdi.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MablaghNesie", cbxMablaghNesie.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalSahmMaliat", cbxTotalSahmMaliat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "Maliat17", cbxMaliat17.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShenaseYektaKala", cbxShenaseYektaKala.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "SharhKala", cbxSharhKala.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "Tedad", cbxTedad.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "CodeVahed", cbxCodeVahed.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "VaznKhalse", cbxVaznKhalse.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "Fe", cbxFe.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MizanArz", cbxMizanArz.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NoeArz", cbxNoeArz.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NerkhArzBaRial", cbxNerkhArzBaRial.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ArzeshRiali", cbxArzeshRiali.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ArzeshArzi", cbxArzeshArzi.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "GhablTakhfif", cbxGhablTakhfif.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "Takhfif", cbxTakhfif.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "BaadTakhfif", cbxBaadTakhfif.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NerkhMaliat", cbxNerkhMaliat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MablaghMaliat", cbxMablaghMaliat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MozooSaierMaliat", cbxMozooSaierMaliat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NerkhSaierMaliat", cbxNerkhSaierMaliat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MablaghSaierMaliat", cbxMablaghSaierMaliat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MozooSaierVojooh", cbxMozooSaierVojooh.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "NerkhSaierVojooh", cbxNerkhSaierVojooh.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MablaghSaierVojooh", cbxMablaghSaierVojooh.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "OjratSakht", cbxOjratSakht.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "SoodForooshande", cbxSoodForooshande.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "HagholAmal", cbxHagholAmal.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TotalOjrat", cbxTotalOjrat.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "Ayar", cbxAyar.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TafavotNerkhArz", cbxTafavotNerkhArz.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "SahmNaghdiAzPardakht", cbxSahmNaghdiAzPardakht.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "SahmMaliatAzPardakht", cbxSahmMaliatAzPardakht.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShenaseHagholAmal", cbxShenaseHagholAmal.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MablaghKala", cbxMablaghKala.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShomareSwitch", cbxShomareSwitch.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShomarePazirande", cbxShomarePazirande.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShomarePayane", cbxShomarePayane.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "CodePardakht", cbxCodePardakht.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShomarePeygiri", cbxShomarePeygiri.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "ShomareKart", cbxShomareKart.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "CodeMeliPardakht", cbxCodeMeliPardakht.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "TarikhPardakht", cbxTarikhPardakht.SelectedIndex.ToString());
            ini.IniWriteValue("ImportExcelAcc", "MablaghPardakht", cbxMablaghPardakht.SelectedIndex.ToString());
        }
        /// <summary>
        /// Reapplies stored indexes when Settings.ini exists, and does nothing otherwise. A key not
        /// present in the file falls back to "0", the placeholder. Each key is parsed with
        /// int.Parse.
        /// </summary>
        private void ReadTemplateExcel()
        {
            var pathSettingFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            if (File.Exists(pathSettingFile))
            {
                var ini = new IniFile(pathSettingFile);
                // Assigning cbxIDFactor here raises cbxIDFactor_SelectionChanged, which validates
                // the ID column and updates the invoice count before the other fields are set.
                cbxIDFactor.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "IDFactor", "0"));
                cbxTarikhFactor.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TarikhFactor", "0"));
                cbxNoeFactor.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NoeFactor", "0"));
                cbxOlgooFactor.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "OlgooFactor", "0"));
                cbxMozooFactor.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MozooFactor", "0"));
                cbxCodeNoeKharidar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "CodeNoeKharidar", "0"));
                cbxNameKharidar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NameKharidar", "0"));
                cbxCodeMeliKharidar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "CodeMeliKharidar", "0"));
                cbxCodeEghtesadiKharidar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "CodeEghtesadiKharidar", "0"));
                cbxCodePostiKharidar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "CodePostiKharidar", "0"));
                cbxCodeShobeKharidar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "CodeShobeKharidar", "0"));
                cbxNoeParvaz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NoeParvaz", "0"));
                cbxPassportKharidar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "PassportKharidar", "0"));
                cbxParvaneGomroki.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ParvaneGomroki", "0"));
                cbxShomareKootazhEzharname.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShomareKootazhEzharname", "0"));
                cbxTarikhKootazhEzharname.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TarikhKootazhEzharname", "0"));
                cbxGharardadForooshande.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "GharardadForooshande", "0"));
                cbxShomareGhabz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShomareGhabz", "0"));
                cbxTotalGhablTakhfif.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalGhablTakhfif", "0"));
                cbxTotalTakhfif.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalTakhfif", "0"));
                cbxTotalBaadTakhfif.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalBaadTakhfif", "0"));
                cbxTotalMaliat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalMaliat", "0"));
                cbxTotalSaierMaliat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalSaierMaliat", "0"));
                cbxTotalFactor.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalFactor", "0"));
                cbxTotalVaznKhalse.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalVaznKhalse", "0"));
                cbxTotalArzeshRiali.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalArzeshRiali", "0"));
                cbxTotalArzeshArzi.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalArzeshArzi", "0"));
                cbxNoeTasvie.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NoeTasvie", "0"));
                cbxMablaghNaghdi.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MablaghNaghdi", "0"));
                cbxMablaghNesie.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MablaghNesie", "0"));
                cbxTotalSahmMaliat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalSahmMaliat", "0"));
                cbxMaliat17.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "Maliat17", "0"));
                cbxShenaseYektaKala.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShenaseYektaKala", "0"));
                cbxSharhKala.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "SharhKala", "0"));
                cbxTedad.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "Tedad", "0"));
                cbxCodeVahed.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "CodeVahed", "0"));
                cbxVaznKhalse.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "VaznKhalse", "0"));
                cbxFe.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "Fe", "0"));
                cbxMizanArz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MizanArz", "0"));
                cbxNoeArz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NoeArz", "0"));
                cbxNerkhArzBaRial.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NerkhArzBaRial", "0"));
                cbxArzeshRiali.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ArzeshRiali", "0"));
                cbxArzeshArzi.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ArzeshArzi", "0"));
                cbxGhablTakhfif.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "GhablTakhfif", "0"));
                cbxTakhfif.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "Takhfif", "0"));
                cbxBaadTakhfif.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "BaadTakhfif", "0"));
                cbxNerkhMaliat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NerkhMaliat", "0"));
                cbxMablaghMaliat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MablaghMaliat", "0"));
                cbxMozooSaierMaliat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MozooSaierMaliat", "0"));
                cbxNerkhSaierMaliat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NerkhSaierMaliat", "0"));
                cbxMablaghSaierMaliat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MablaghSaierMaliat", "0"));
                cbxMozooSaierVojooh.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MozooSaierVojooh", "0"));
                cbxNerkhSaierVojooh.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "NerkhSaierVojooh", "0"));
                cbxMablaghSaierVojooh.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MablaghSaierVojooh", "0"));
                cbxOjratSakht.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "OjratSakht", "0"));
                cbxSoodForooshande.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "SoodForooshande", "0"));
                cbxHagholAmal.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "HagholAmal", "0"));
                cbxTotalOjrat.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TotalOjrat", "0"));
                cbxAyar.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "Ayar", "0"));
                cbxTafavotNerkhArz.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TafavotNerkhArz", "0"));
                cbxSahmNaghdiAzPardakht.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "SahmNaghdiAzPardakht", "0"));
                cbxSahmMaliatAzPardakht.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "SahmMaliatAzPardakht", "0"));
                cbxShenaseHagholAmal.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShenaseHagholAmal", "0"));
                cbxMablaghKala.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MablaghKala", "0"));
                cbxShomareSwitch.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShomareSwitch", "0"));
                cbxShomarePazirande.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShomarePazirande", "0"));
                cbxShomarePayane.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShomarePayane", "0"));
                cbxCodePardakht.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "CodePardakht", "0"));
                cbxShomarePeygiri.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShomarePeygiri", "0"));
                cbxShomareKart.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "ShomareKart", "0"));
                cbxCodeMeliPardakht.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "CodeMeliPardakht", "0"));
                cbxTarikhPardakht.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "TarikhPardakht", "0"));
                cbxMablaghPardakht.SelectedIndex = int.Parse(ini.IniReadValue("ImportExcelAcc", "MablaghPardakht", "0"));
            }
        }
        //--------------

        private void cbxIDFactor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The count runs only for a real column that passes CheckIDFactor; a failing column
            // shows that check's dialog instead. The label gives the number of distinct invoice
            // numbers. Example: IDs 5, 5, 7, 9 give 3.
            if (cbxIDFactor.SelectedIndex > 0 && CheckIDFactor())
            {
                lblCountFactor.Visibility = Visibility.Visible;
                // The numbers are parsed and deduplicated the same way SendAllInvoices does, so
                // this count matches the number of invoices a send would process.
                List<long> listCodeFactor = dataSource.Select(d => d[cbxIDFactor.SelectedIndex - 1].ToString()).ToList().Select(long.Parse).ToList();
                listCodeFactor = RemoveDuplicates(listCodeFactor);
                lblCountFactor.Text = "تعداد " + listCodeFactor.Count.ToString() + " عدد فاکتور شناسایی شد";
            }
        }
    }
}
