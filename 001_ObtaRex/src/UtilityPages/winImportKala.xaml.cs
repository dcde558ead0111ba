/*
 * Imports goods records from an Excel workbook. The user picks a file, chooses a sheet, maps sheet
 * columns to goods fields through combo boxes, and each row is saved as a KalaModel through
 * UnitOfWork. Loading the file fills the sheet list. Selecting a sheet reads its rows into the
 * shared dataSource list, rebuilds the grid and every mapping combo from the header row, then
 * restores a mapping saved in Settings.ini. CheckValues must pass before the rows are inserted or
 * the current mapping is saved as a template. In each mapping combo, item 0 is a placeholder, so a
 * selection k above zero refers to column k-1 of each row array.
 */
using ObtaRex.Models;
using ObtaRex.MainPages;
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ObtaRex.UtilityPages
{
    /// <summary>
    /// Interaction logic for winImportKala.xaml
    /// </summary>
    public partial class winImportKala : Window
    {
        /// <summary>
        /// Holds one object array per data row of the chosen sheet, indexed from 0 by sheet column,
        /// with blank or whitespace-only cells stored as null. It is cleared and refilled on each
        /// sheet selection. The grid, CheckValues and the insert loop in btnSave_Click all read it.
        /// </summary>
        private List<object[]> dataSource = new List<object[]>();
        /// <summary>
        /// The workbook opened by btnSelectFile_Click. cbxSheet_SelectionChanged reads it again on
        /// every sheet switch, and it is replaced when another file is loaded.
        /// </summary>
        private ExcelPackage excelPackage;

        /// <summary>
        /// Save starts disabled and the template button hidden. btnSelectFile_Click enables Save
        /// after the load attempt and shows the template button only when the workbook opened.
        /// </summary>
        public winImportKala()
        {
            InitializeComponent();
            btnSave.IsEnabled = false;
            lblPleaseWait.Visibility = Visibility.Hidden;
            btnSaveTemplate.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Lets the window be moved by dragging with the left button. DragMove is valid only while
        /// that button is down, hence the check.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loads the chosen workbook on a background thread, then lists its sheets. Controls are
        /// disabled while loading and re-enabled from the dispatcher on both the success and error
        /// paths.
        /// </summary>
        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new()
                {
                    Filter = "Excel Files (*.xlsx, *.xls, *.csv)| *.xlsx;*.xls;*.csv",
                    Title = "لطفا فایل اکسل را انتخاب نمایید"
                };
                if (openFileDialog.ShowDialog() == true)
                {
                    btnSelectFile.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    lblPleaseWait.Visibility = Visibility.Visible;
                    cbxSheet.IsEnabled = false;
                    // The file name is copied into a local, which the worker lambda captures.
                    string selectedFileName = openFileDialog.FileName;
                    Thread thrDataExcel = new(() =>
                    {
                        try
                        {
                            // Any exception from opening the package or counting its sheets lands
                            // in the catch below. That path shows the exception text and restores
                            // the controls.
                            excelPackage = new ExcelPackage(new System.IO.FileInfo(selectedFileName));
                            int numberOfSheets = excelPackage.Workbook.Worksheets.Count;
                            Dispatcher.Invoke(() =>
                            {
                                cbxSheet.Items.Clear();
                                // Sheets are read with indexes 1 to Count.
                                // cbxSheet_SelectionChanged relies on the same 1-based numbering
                                // when it adds one to the combo index.
                                for (int i = 1; i <= numberOfSheets; i++)
                                {
                                    cbxSheet.Items.Add(excelPackage.Workbook.Worksheets[i].Name);
                                }
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Hidden;
                                // Clearing the items dropped the selection, so setting index 0
                                // raises cbxSheet_SelectionChanged, which reads the first sheet.
                                // The template button becomes visible only on this success path.
                                cbxSheet.SelectedIndex = 0;
                                btnSaveTemplate.Visibility = Visibility.Visible;
                            });
                        }
                        catch (Exception ex)
                        {
                            // On the error path the sheet list is not cleared, and the template
                            // button keeps whatever visibility it had before.
                            Dispatcher.Invoke(() =>
                            {
                                winMessageDialog msg = new(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + "!لطفا فایل اکسل بسته باشد" + Environment.NewLine + ex.Message, "error");
                                msg.ShowDialog();
                                btnSelectFile.IsEnabled = true;
                                btnSave.IsEnabled = true;
                                cbxSheet.IsEnabled = true;
                                lblPleaseWait.Visibility = Visibility.Hidden;
                                cbxSheet.SelectedIndex = 0;
                            });
                        }
                    })
                    { IsBackground = true };
                    // The worker is an STA background thread, so it does not keep the process
                    // running once the application exits.
                    thrDataExcel.SetApartmentState(ApartmentState.STA);
                    thrDataExcel.Start();
                }
            }
            catch (Exception ex)
            {
                // Catches failures from showing the dialog or starting the thread. Exceptions
                // inside the worker are handled by its own catch.
                winMessageDialog msg = new winMessageDialog(false, "خطا", "خطای فایل اکسل" + Environment.NewLine + ex.Message, "error");
                msg.ShowDialog();
            }
        }

        /// <summary>
        /// Inserts every row of dataSource as a goods record once CheckValues passes. Codes come
        /// from the mapped column. When cbxCode is on its placeholder, they come instead from a
        /// counter that starts at the value KalaRepository.GetMaxCode returns and rises by one per
        /// row.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (CheckValues())
            {
                try
                {
                    // لیست رنگ های موجود در برنامه
                    List<string> colorsList = ["#F44336", "#E91E63", "#9C27B0", "#673AB7",
                    "#3F51B5", "#2196F3", "#03A9F4", "#00BCD4", "#009688", "#4CAF50", "#8BC34A",
                    "#CDDC39", "#FFEB3B", "#FFC107", "#FF9800", "#FF5722", "#795548", "#9E9E9E",
                    "#607D8B", "#333333"];
                    // One Random instance serves the whole loop, and each row gets a colour drawn
                    // from the twenty entries above.
                    Random rand = new();
                    // Worked example: if GetMaxCode returns 40 and three rows are imported with
                    // the code column unmapped, the rows receive ID and Code 40, 41 and 42. With a
                    // mapped code column, the counter still increments but is not used.
                    long endfreecode = 1;
                    if (cbxCode.SelectedIndex == 0)
                    {
                        using UnitOfWork db = new(AppSetting.DbName);
                        // The database is queried here only when codes are generated. A mapped
                        // code column has already been checked against stored codes in
                        // CheckValues.
                        endfreecode = db.KalaRepository.GetMaxCode();
                    }
                    // This busy state is set before the thread starts and reset on both the error
                    // and success paths below.
                    txtButtonSave.Text = "در حال ذخیره اطلاعات ...";
                    btnSave.IsEnabled = false;
                    lblPleaseWait.Visibility = Visibility.Visible;
                    // The thread body immediately marshals the whole import through
                    // Dispatcher.Invoke. As a result, the combo reads, database inserts and
                    // dialogs all run on the window's thread, and the background thread only
                    // schedules them.
                    Thread thrGet = new(() =>
                    {
                        Dispatcher.Invoke(new System.Action(() =>
                        {
                            winMessageDialog msgGet = new(false, "عملیات درحال انجام", "درحال ارسال", "warning");
                            msgGet.Show();
                            msgGet.Close();
                            try
                            {
                            // Each row is saved in its own UnitOfWork with an immediate Save. Rows
                            // inserted before a failing row therefore stay in the database when
                            // the catch below ends the loop.
                            foreach (var items in dataSource)
                            {
                                // به صورت رندوم از بین رنگ های موجود در برنامه انتخاب می گردد
                                int randomIndex = rand.Next(colorsList.Count);
                                string randomColor = colorsList[randomIndex];
                                // A combo at index k above 0 reads items[k-1]; at index 0 a fixed
                                // default is used: 1 for Kind, 1627 for Vahed, 0 for the rates and
                                // empty text for the subject and barcode fields. Name and TaxId
                                // have no default because CheckValues requires their columns.
                                // CharName is the first character of the name, which depends on
                                // the non-empty name that CheckValues enforces.
                                KalaModel item = new()
                                {
                                    ID = cbxCode.SelectedIndex != 0 ? long.Parse(items[cbxCode.SelectedIndex - 1].ToString()) : endfreecode,
                                    Code = cbxCode.SelectedIndex != 0 ? long.Parse(items[cbxCode.SelectedIndex - 1].ToString()) : endfreecode,
                                    CharName = items[cbxName.SelectedIndex - 1]?.ToString().Substring(0, 1),
                                    BgColor = randomColor,
                                    TaxId = items[cbxIdTax.SelectedIndex - 1].ToString(),
                                    KalaName = items[cbxName.SelectedIndex - 1]?.ToString(),
                                    Kind = cbxKind.SelectedIndex != 0 ? int.Parse(Utilities.OneIfEmpty(items[cbxKind.SelectedIndex - 1].ToString())) : 1,
                                    Vahed = cbxVahed.SelectedIndex != 0 ? int.Parse(Utilities.VahedCodeIfEmpty(items[cbxVahed.SelectedIndex - 1].ToString())) : 1627,
                                    NerkhArzesh = cbxTax.SelectedIndex != 0 ? double.Parse(Utilities.ZeroIfEmpty(items[cbxTax.SelectedIndex - 1].ToString())) : 0,
                                    NerkhVojooh = cbxNerkhSaierVojooh.SelectedIndex != 0 ? double.Parse(Utilities.ZeroIfEmpty(items[cbxNerkhSaierVojooh.SelectedIndex - 1].ToString())) : 0,
                                    MozooVojooh = cbxSaierVojooh.SelectedIndex != 0 ? items[cbxSaierVojooh.SelectedIndex - 1]?.ToString() : "",
                                    NerkhSaierMaliat = cbxNerkhSaierMaliat.SelectedIndex != 0 ? double.Parse(Utilities.ZeroIfEmpty(items[cbxNerkhSaierMaliat.SelectedIndex - 1].ToString())) : 0,
                                    MozooSaierMaliat = cbxSaierMaliat.SelectedIndex != 0 ? items[cbxSaierMaliat.SelectedIndex - 1]?.ToString() : "",
                                    Barcode = cbxBarcode.SelectedIndex != 0 ? items[cbxBarcode.SelectedIndex - 1]?.ToString() : "",
                                    Status = 1
                                };
                                using UnitOfWork db = new(AppSetting.DbName);
                                db.KalaRepository.Insert(item);
                                db.KalaRepository.Save();
                                // The counter advances for every row whether or not codes are
                                // generated, so generated codes stay consecutive.
                                endfreecode++;
                            }
                            }
                            catch (Exception ex)
                            {
                                // Restores the button and label, then returns, which skips the
                                // success message, the page replacement and Close.
                                btnSave.IsEnabled = true;
                                txtButtonSave.Text = "انتقال اطلاعات به کالا";
                                lblPleaseWait.Visibility = Visibility.Hidden;
                                winMessageDialog msgError = new(false, "خطا", "ذخیره اطلاعات با خطا مواجه شد" + Environment.NewLine + ex.Message, "error");
                                msgError.ShowDialog();
                                return;
                            }
                            // This success path runs only if every row was inserted.
                            btnSave.IsEnabled = true;
                            txtButtonSave.Text = "انتقال اطلاعات به کالا";
                            lblPleaseWait.Visibility = Visibility.Hidden;
                            winMessageDialog msg = new(false, "عملیات موفق", "انتقال اطلاعات کالا با موفقیت انجام پذیرفت", "success");
                            msg.ShowDialog();
                            // Navigates the main window's frame to nothing, then to a new
                            // usercontrolKala instance, replacing the page it was showing.
                            MainWindow frm = (MainWindow)Application.Current.MainWindow;
                            frm.frmMain.NavigationService.Navigate(null);
                            frm.frmMain.NavigationService.Navigate(new usercontrolKala());
                            Close();
                        }));
                    })
                    { IsBackground = true };
                    thrGet.SetApartmentState(ApartmentState.STA);
                    thrGet.Start();
                }
                catch (Exception ex)
                {
                    // Reached if something throws before the thread starts, such as the GetMaxCode
                    // query.
                    btnSave.IsEnabled = true;
                    txtButtonSave.Text = "انتقال اطلاعات به کالا";
                    lblPleaseWait.Visibility = Visibility.Hidden;
                    winMessageDialog msg = new(false, "خطا", "ذخیره اطلاعات با خطا مواجه شد" + Environment.NewLine + ex.Message, "error");
                    msg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Validates the column mapping and the sheet values before an import or a template save.
        /// At the first problem it shows a dialog and returns false. The name, tax ID and VAT rate
        /// columns are mandatory, and optional columns are checked only when mapped. Any exception
        /// during the checks is reported and also yields false.
        /// </summary>
        private bool CheckValues()
        {
            try
            {
                // RowIndex numbers data rows from 1, one less than the sheet row, because row 1 is
                // the header. For example, a bad value in sheet row 4 is reported as row 3. Each
                // block resets it after its loop.
                int RowIndex = 1;
                //Check Name Col
                if (cbxName.SelectedIndex == 0)
                {
                    winMessageDialog msg = new(false, "انتخاب مقدار", "لطفا ستون حاوی نام کالا/خدمت را انتخاب نمایید", "info");
                    msg.ShowDialog();
                    return false;
                }
                //Check TaxID Col
                if (cbxIdTax.SelectedIndex == 0)
                {
                    winMessageDialog msg = new(false, "انتخاب مقدار", "لطفا ستون حاوی شناسه یکتا کالا/خدمت را انتخاب نمایید", "info");
                    msg.ShowDialog();
                    return false;
                }
                //Check NerkhArzeshAfzoode Col
                if (cbxTax.SelectedIndex == 0)
                {
                    winMessageDialog msg = new(false, "انتخاب مقدار", "لطفا ستون حاوی نرخ ارزش افزوده را انتخاب نمایید", "info");
                    msg.ShowDialog();
                    return false;
                }
                //Check Code Row
                if (cbxCode.SelectedIndex != 0)
                {
                    // Every mapped code must pass Utilities.IsNumeric, because btnSave_Click feeds
                    // it to long.Parse.
                    int CodeIndex = cbxCode.SelectedIndex - 1;
                    foreach (var items in dataSource)
                    {
                        if (!Utilities.IsNumeric(items[CodeIndex]))
                        {
                            winMessageDialog msgCode = new(false, "خطا", "در ستون کد در سیستم حسابداری فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine +
                                string.Format("شماره ردیف : {0}", RowIndex) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                            msgCode.ShowDialog();
                            return false;
                        }
                        RowIndex++;
                    }
                    RowIndex = 1;
                    List<KalaModel> kalas = [];
                    using (UnitOfWork db = new(AppSetting.DbName))
                    {
                        kalas = [.. db.KalaRepository.GetAll()];
                    }
                    // Codes are compared as strings against every stored goods code. For example,
                    // stored codes 10 and 11 against file codes 11 and 12 give a duplicate list of
                    // 11, and the import is refused.
                    var kalaCodeField = kalas.Select(x => x.Code.ToString());
                    var kalaCodes = dataSource.Select(d => d[cbxCode.SelectedIndex - 1].ToString());
                    var duplicateCodesInDB = kalaCodeField.Intersect(kalaCodes);
                    if (duplicateCodesInDB.Any())
                    {
                        winMessageDialog msg = new(false, "خطا", "در ستون کد در سیستم حسابداری مقدار تکراری با اطلاعات نرم افزار وجود دارد" + Environment.NewLine
                            + "شماره های تکراری موجود در نرم افزار : " + string.Join(", ", duplicateCodesInDB.Select(x => x.ToString())) + Environment.NewLine +
                            "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                        msg.ShowDialog();
                        return false;
                    }
                    // Rows are grouped on the raw cell objects, so matching uses each value's own
                    // Equals, and every row in a group of two or more is collected. The foreach
                    // body returns on its first pass, so it acts as an any-check. The message
                    // lists each duplicated code once through Distinct.
                    var duplicateRows = dataSource.GroupBy(x => x[cbxCode.SelectedIndex - 1]).Where(g => g.Count() > 1).SelectMany(g => g);
                    foreach (var duplicateRow in duplicateRows)
                    {
                        winMessageDialog msg = new(false, "خطا", "در ستون کد در سیستم حسابداری فایل اکسل مقدار تکراری وجود دارد" + Environment.NewLine
                            + "شماره تکراری فایل اکسل : " + string.Join(", ", duplicateRows.Select(row => row[cbxCode.SelectedIndex - 1]).Distinct()) + Environment.NewLine +
                            "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                        msg.ShowDialog();
                        return false;
                    }
                }
                //Check Col Name Empty Value
                if (dataSource.Select(v => v[cbxName.SelectedIndex - 1]).Any(v => string.IsNullOrEmpty(v != null ? v.ToString() : null)))
                {
                    winMessageDialog msgName = new(false, "خطا", "در ستون نام کالا / خدمت مقدار خالی وجود دارد" + Environment.NewLine +
                        "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    msgName.ShowDialog();
                    return false;
                }
                //Check Col TaxID Empty Value
                if (dataSource.Select(v => v[cbxIdTax.SelectedIndex - 1]).Any(v => string.IsNullOrEmpty(v != null ? v.ToString() : null)))
                {
                    winMessageDialog msgName = new(false, "خطا", "در ستون شناسه یکتا کالا / خدمت مقدار خالی وجود دارد" + Environment.NewLine +
                        "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                    msgName.ShowDialog();
                    return false;
                }
                //Check Kind Row
                if (cbxKind.SelectedIndex != 0)
                {
                    // Kind codes must be numeric and must also appear among the ID values from
                    // KindKalaRepository.GetAll(), compared as text. The error lists each wrong
                    // code once, next to all allowed codes.
                    int KindIndex = cbxKind.SelectedIndex - 1;
                    foreach (var items in dataSource)
                    {
                        if (!Utilities.IsNumeric(items[KindIndex]))
                        {
                            winMessageDialog msgKind = new(false, "خطا", "در ستون کد نوع فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine +
                                string.Format("شماره ردیف : {0}", RowIndex) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                            msgKind.ShowDialog();
                            return false;
                        }
                        RowIndex++;
                    }
                    RowIndex = 1;
                    List<KindKalaModel> kindKalas = [];
                    using (UnitOfWork db = new(AppSetting.DbName))
                    {
                        kindKalas = [.. db.KindKalaRepository.GetAll()];
                    }
                    var kindKalaField = kindKalas.Select(x => x.ID.ToString());
                    var kindValues = dataSource.Select(d => d[cbxKind.SelectedIndex - 1].ToString()).Where(x => !kindKalaField.Contains(x));
                    if (kindValues.Any())
                    {
                        winMessageDialog msg = new(false, "خطا", "در ستون کد نوع کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine
                            + "کدهای اشتباه : " + string.Join(", ", kindValues.Distinct().Select(x => x.ToString())) + Environment.NewLine +
                            "کدهای مجاز : " + string.Join(", ", kindKalaField.Select(x => x.ToString())) + Environment.NewLine +
                            "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                        msg.ShowDialog();
                        return false;
                    }
                }
                //Check Vahed Row
                if (cbxVahed.SelectedIndex != 0)
                {
                    // Applies the same two-step check as for kind codes, this time against the IDs
                    // from VahedRepository.
                    int VahedIndex = cbxVahed.SelectedIndex - 1;
                    foreach (var items in dataSource)
                    {
                        if (!Utilities.IsNumeric(items[VahedIndex]))
                        {
                            winMessageDialog msgVahed = new(false, "خطا", "در ستون کد واحد اندازه گیری فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine +
                                string.Format("شماره ردیف : {0}", RowIndex) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                            msgVahed.ShowDialog();
                            return false;
                        }
                        RowIndex++;
                    }
                    RowIndex = 1;
                    List<VahedModel> vaheds = [];
                    using (UnitOfWork db = new(AppSetting.DbName))
                    {
                        vaheds = [.. db.VahedRepository.GetAll()];
                    }
                    var vahedCodeField = vaheds.Select(x => x.ID.ToString());
                    var vahedCodes = dataSource.Select(d => d[cbxVahed.SelectedIndex - 1].ToString()).Where(x => !vahedCodeField.Contains(x));
                    if (vahedCodes.Any())
                    {
                        winMessageDialog msg = new(false, "خطا", "در ستون کد واحد اندازه گیری کدی یافت شد که در نرم افزار وجود ندارد" + Environment.NewLine
                            + "کدهای اشتباه : " + string.Join(", ", vahedCodes.Distinct().Select(x => x.ToString())) + Environment.NewLine +
                            "کدهای مجاز : " + string.Join(", ", vahedCodeField.Select(x => x.ToString())) + Environment.NewLine +
                            "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                        msg.ShowDialog();
                        return false;
                    }
                }
                //Check Col NerkhArzeshAfzoode Value Empty
                if (cbxTax.SelectedIndex != 0)
                {
                    // The VAT rate column was required above, so this block always runs once
                    // reached. Empty cells are rejected before the numeric test, because
                    // btnSave_Click parses this column with double.Parse.
                    if (dataSource.Select(v => v[cbxTax.SelectedIndex - 1]).Any(v => string.IsNullOrEmpty(v != null ? v.ToString() : null)))
                    {
                        winMessageDialog msgVahed = new(false, "خطا", "در ستون نرخ ارزش افزوده مقدار خالی وجود دارد" + Environment.NewLine +
                            "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                        msgVahed.ShowDialog();
                        return false;
                    }
                    int TaxIndex = cbxTax.SelectedIndex - 1;
                    foreach (var items in dataSource)
                    {
                        if (!Utilities.IsNumeric(items[TaxIndex]))
                        {
                            winMessageDialog msgTax = new(false, "خطا", "در ستون نرخ ارزش افزوده فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine +
                                string.Format("شماره ردیف : {0}", RowIndex) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                            msgTax.ShowDialog();
                            return false;
                        }
                        RowIndex++;
                    }
                    RowIndex = 1;
                }
                //Check NerkhSaierMaliat Row
                if (cbxNerkhSaierMaliat.SelectedIndex != 0)
                {
                    // Rates in this column must be numeric because btnSave_Click passes them to
                    // double.Parse. This message carries no row number.
                    int NSMIndex = cbxNerkhSaierMaliat.SelectedIndex - 1;
                    foreach (var items in dataSource)
                    {
                        if (!Utilities.IsNumeric(items[NSMIndex]))
                        {
                            winMessageDialog msgNSM = new(false, "خطا", "در ستون نرخ سایر مالیات فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine +
                                "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                            msgNSM.ShowDialog();
                            return false;
                        }
                    }
                }
                //Check NerkhSaierVojooh Row
                if (cbxNerkhSaierVojooh.SelectedIndex != 0)
                {
                    // Applies the same numeric rule to the column mapped in cbxNerkhSaierVojooh,
                    // with the row number included in the message.
                    int NSVIndex = cbxNerkhSaierVojooh.SelectedIndex - 1;
                    foreach (var items in dataSource)
                    {
                        if (!Utilities.IsNumeric(items[NSVIndex]))
                        {
                            winMessageDialog msgNSV = new(false, "خطا", "در ستون نرخ سایر وجوه قانونی فایل اکسل مقدار غیر عددی وجود دارد" + Environment.NewLine +
                                string.Format("شماره ردیف : {0}", RowIndex) + Environment.NewLine + "لطفا خطا را از فایل اکسل برطرف نمایید و مجددا آن را انتخاب نمایید", "error");
                            msgNSV.ShowDialog();
                            return false;
                        }
                        RowIndex++;
                    }
                    RowIndex = 1;
                }
                // Columns mapped in cbxSaierVojooh, cbxSaierMaliat and cbxBarcode are copied as
                // text and are not validated here.
                return true;
            }
            catch (Exception ex)
            {
                winMessageDialog msg = new(false, "خطا", "خطای بررسی مقادیر" + Environment.NewLine + ex.Message, "error");
                msg.ShowDialog();
                return false;
            }
        }

        /// <summary>
        /// Reads the selected sheet into dataSource on a background thread. It then rebuilds the
        /// grid columns and every mapping combo from the header row on the dispatcher, and
        /// reapplies the saved template.
        /// </summary>
        private void cbxSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard skips the event raised when cbxSheet.Items.Clear() drops the selection to
            // -1.
            if (cbxSheet.SelectedIndex >= 0)
            {
                lblPleaseWait.Visibility = Visibility.Visible;
                // Combo index 0 is worksheet 1, matching how btnSelectFile_Click filled the list.
                int selectedSheet = cbxSheet.SelectedIndex + 1;
                // The grid is detached before the worker clears and refills dataSource. It is
                // rebound to the list only from the dispatcher afterwards.
                datagridKala.ItemsSource = null;
                datagridKala.Items.Clear();
                Thread thrGetSheet = new(() =>
                {
                    dataSource.Clear();
                    ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets[selectedSheet];
                    // A sheet with no used range leaves dataSource empty and skips the header and
                    // combo rebuild, so the mapping combos keep their previous contents.
                    if (worksheet.Dimension == null)
                    {
                        Dispatcher.Invoke(new System.Action(() =>
                        {
                            datagridKala.ItemsSource = dataSource;
                            lblPleaseWait.Visibility = Visibility.Hidden;
                        }));
                        return;
                    }
                    // Row 1 is treated as the header, so data starts at row 2. An empty sheet has
                    // no Dimension and is handled just above.
                    for (int row = 2; row <= worksheet.Dimension.End.Row; row++)
                    {
                        List<object> rowData = [];
                        // Columns always start at 1 and run to the last used column, so array
                        // index k holds sheet column k+1. Every row array therefore has the same
                        // length.
                        for (int col = 1; col <= worksheet.Dimension.End.Column; col++)
                        {
                            var cell = worksheet.Cells[row, col];
                            // Whitespace-only cells are normalised to null so the empty checks in
                            // CheckValues catch them.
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
                    // The header is row 1 across the same column span as the data arrays, so the
                    // header in sheet column c describes array index c-1.
                    var headerRow = worksheet.Cells[1, 1, 1, worksheet.Dimension.End.Column];
                    var headerValue = headerRow.Value;
                    if (headerValue != null)
                    {
                        // Headers are checked only when the range value comes back as a
                        // two-dimensional array. Any header that is not a string, whether empty or
                        // numeric, triggers the error dialog and Close.
                        if (headerValue is object[,] headerCells)
                        {
                            int rowCount = headerCells.GetLength(0);
                            int colCount = headerCells.GetLength(1);

                            for (int col = 0; col < colCount; col++)
                            {
                                if (!(headerCells[0, col] is string))
                                {
                                    Dispatcher.Invoke(new System.Action(() =>
                                    {
                                        winMessageDialog msg = new(false, "خطا", "در مقدار سر ستون های فایل اکسل مقدار خالی وجود دارد" + Environment.NewLine +
                                    "لطفا خطا را از فایل اکسل برطرف نموده و مجددا آن را انتخاب نمایید", "error");
                                        msg.ShowDialog();
                                        this.Close();
                                    }));
                                }
                            }
                        }
                    }
                    Dispatcher.Invoke(new System.Action(() =>
                    {
                        // All eleven mapping combos get the same list: a placeholder at index 0,
                        // then one entry per header. That is why every lookup elsewhere subtracts
                        // one from SelectedIndex.
                        datagridKala.Columns.Clear();
                        cbxCode.Items.Clear();
                        cbxName.Items.Clear();
                        cbxIdTax.Items.Clear();
                        cbxKind.Items.Clear();
                        cbxVahed.Items.Clear();
                        cbxTax.Items.Clear();
                        cbxSaierVojooh.Items.Clear();
                        cbxNerkhSaierVojooh.Items.Clear();
                        cbxSaierMaliat.Items.Clear();
                        cbxNerkhSaierMaliat.Items.Clear();
                        cbxBarcode.Items.Clear();
                        cbxCode.Items.Add("مقدار پیشفرض");
                        cbxName.Items.Add("انتخاب کنید");
                        cbxIdTax.Items.Add("انتخاب کنید");
                        cbxKind.Items.Add("مقدار پیشفرض");
                        cbxVahed.Items.Add("مقدار پیشفرض");
                        cbxTax.Items.Add("انتخاب کنید");
                        cbxSaierVojooh.Items.Add("مقدار پیشفرض");
                        cbxNerkhSaierVojooh.Items.Add("مقدار پیشفرض");
                        cbxSaierMaliat.Items.Add("مقدار پیشفرض");
                        cbxNerkhSaierMaliat.Items.Add("مقدار پیشفرض");
                        cbxBarcode.Items.Add("مقدار پیشفرض");
                        foreach (var cell in headerRow)
                        {
                            DataGridTextColumn column = new()
                            {
                                Header = cell.Text,
                                Binding = new Binding(string.Format("[{0}]", cell.Start.Column - 1)),
                                MinWidth = 100
                            };
                            datagridKala.Columns.Add(column);
                            cbxCode.Items.Add(cell.Text);
                            cbxName.Items.Add(cell.Text);
                            cbxIdTax.Items.Add(cell.Text);
                            cbxKind.Items.Add(cell.Text);
                            cbxVahed.Items.Add(cell.Text);
                            cbxTax.Items.Add(cell.Text);
                            cbxSaierVojooh.Items.Add(cell.Text);
                            cbxNerkhSaierVojooh.Items.Add(cell.Text);
                            cbxSaierMaliat.Items.Add(cell.Text);
                            cbxNerkhSaierMaliat.Items.Add(cell.Text);
                            cbxBarcode.Items.Add(cell.Text);
                        }
                        // Every combo is reset to its placeholder first, so a missing Settings.ini
                        // leaves each mapping at its default.
                        cbxCode.SelectedIndex = 0;
                        cbxName.SelectedIndex = 0;
                        cbxIdTax.SelectedIndex = 0;
                        cbxKind.SelectedIndex = 0;
                        cbxVahed.SelectedIndex = 0;
                        cbxTax.SelectedIndex = 0;
                        cbxSaierVojooh.SelectedIndex = 0;
                        cbxNerkhSaierVojooh.SelectedIndex = 0;
                        cbxSaierMaliat.SelectedIndex = 0;
                        cbxNerkhSaierMaliat.SelectedIndex = 0;
                        cbxBarcode.SelectedIndex = 0;
                        datagridKala.ItemsSource = dataSource;
                        lblPleaseWait.Visibility = Visibility.Hidden;
                        // Runs last, because the saved indexes only line up once the combos hold
                        // the new headers.
                        ReadTemplateExcel();
                    }));
                })
                { IsBackground = true };
                thrGetSheet.SetApartmentState(ApartmentState.STA);
                thrGetSheet.Start();
            }
        }

        /// <summary>
        /// Saves the mapping as a template only when it passes CheckValues against the currently
        /// loaded sheet.
        /// </summary>
        private void btnSaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (CheckValues())
            {
                WriteTemplateExcel();
                winMessageDialog msg = new(false, "عملیات موفق", "فایل اکسل به عنوان قالب با موفقیت ذخیره شد", "success");
                msg.ShowDialog();
            }
        }

        /// <summary>
        /// Stores each mapping combo's SelectedIndex under the ImportExcelKala section of
        /// Settings.ini in the application folder. Positions are saved rather than header names, so
        /// a template fits only sheets whose columns are in the same order. For example, mapping
        /// the name to the second header stores cbxName=2.
        /// </summary>
        private void WriteTemplateExcel()
        {
            const string sSection = "ImportExcelKala";  // Section Name
            string sIniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            IniFile iConfingWriter = new(sIniPath);
            iConfingWriter.IniWriteValue(sSection, "cbxCode", cbxCode.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxName", cbxName.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxIdTax", cbxIdTax.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxKind", cbxKind.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxVahed", cbxVahed.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxTax", cbxTax.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxSaierVojooh", cbxSaierVojooh.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxNerkhSaierVojooh", cbxNerkhSaierVojooh.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxSaierMaliat", cbxSaierMaliat.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxNerkhSaierMaliat", cbxNerkhSaierMaliat.SelectedIndex.ToString());
            iConfingWriter.IniWriteValue(sSection, "cbxBarcode", cbxBarcode.SelectedIndex.ToString());
        }

        /// <summary>
        /// Restores the indexes written by WriteTemplateExcel when Settings.ini exists, using 0
        /// (the placeholder) for any missing key. It is called at the end of every sheet load, so
        /// each new sheet picks up the last saved mapping.
        /// </summary>
        private void ReadTemplateExcel()
        {
            const string sSection = "ImportExcelKala";  // Section Name
            string sIniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini");
            if (System.IO.File.Exists(sIniPath))
            {
                IniFile iIniReader = new(sIniPath);
                // Each stored value goes through int.Parse before being applied as a combo index.
                cbxCode.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxCode", "0"));
                cbxName.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxName", "0"));
                cbxIdTax.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxIdTax", "0"));
                cbxKind.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxKind", "0"));
                cbxVahed.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxVahed", "0"));
                cbxTax.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxTax", "0"));
                cbxSaierVojooh.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxSaierVojooh", "0"));
                cbxNerkhSaierVojooh.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxNerkhSaierVojooh", "0"));
                cbxSaierMaliat.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxSaierMaliat", "0"));
                cbxNerkhSaierMaliat.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxNerkhSaierMaliat", "0"));
                cbxBarcode.SelectedIndex = int.Parse(iIniReader.IniReadValue(sSection, "cbxBarcode", "0"));
            }
        }
    }
}
