/*
 * Drives the invoice window's user actions: child dialogs add, edit and delete detail, payment and
 * shipping-goods rows, and selection handlers for subject, pattern, customer and reference invoice
 * update the shared InvoiceHeader and reset the form through ClearForm. Choosing a reference
 * invoice loads it through FillInvoiceAllInfo, which fills the controls, the header, the shipping
 * goods and the detail and payment collections from the database. Send and Save set SaveInvoice,
 * ask for confirmation unless SendAllAuto is set, and run CheckInputs. If the checks pass they
 * call SendInvoice, which dispatches on the selected kind and pattern values. CheckInputs runs
 * shared checks first, then a per-kind, per-pattern check that mirrors the same dispatch.
 */
#region Using Directives

using ObtaRex.Models;
using ObtaRex.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Net.Http;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MaterialDesignThemes.Wpf;

using Microsoft.Win32;

using Newtonsoft.Json;

using TaxCollectData.Library.Dto.Cansel.Response;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Inquiry.Response;
using TaxCollectData.Library.Dto.Send;
using TaxCollectData.Library.Dto.Send.ERespose;

#endregion

namespace ObtaRex.AddPages
{
    public partial class AddInvoice
    {

        /// <summary>
        /// Opens the detail dialog on the selected row. The row, its position in InvoiceBody and
        /// its Radif are handed over so the dialog can work on that entry. Nothing happens when no
        /// row is selected.
        /// </summary>
        private void btnEditRow_Click(object sender, RoutedEventArgs e)
        {
            InvoiceDetailViewModel row = (InvoiceDetailViewModel)datagridInvoiceDetail.SelectedItem;

            // The index is computed before the null check but is only used when a row is selected.
            int index = InvoiceBody.IndexOf(row);
            if (row != null)
            {
                // KindInvoice and OlgooInvoice are cast from SelectedValue, so both combos need a
                // selection here or the cast throws.
                AddInvoiceDetail wAddInvoiceDetail = new AddInvoiceDetail
                {
                    ShowInTaskbar = false,
                    Owner = this,
                    IDDetail = row.Radif,
                    KindInvoice = (int)cbxKind.SelectedValue,
                    OlgooInvoice = (int)cbxOlgoo.SelectedValue,
                    IndexDetailForUpdate = index,
                    detailForUpdate = row
                };
                // OpenForm is called after all properties are assigned, so it sees the row, index
                // and ids set above.
                wAddInvoiceDetail.OpenForm();

                // ShowDialog blocks until the dialog closes, so the refresh below runs only after
                // editing ends and redraws any changes made to the row.
                wAddInvoiceDetail.ShowDialog();
                datagridInvoiceDetail.Items.Refresh();

            }
        }

        /// <summary>
        /// Removes a shipping-goods row from BarnameKala, but only after the user confirms in a
        /// modal message that names the goods.
        /// </summary>
        private void btnDeleteRowBarname_Click(object sender, RoutedEventArgs e)
        {
            InvoiceViewModel.BarnameKalaList row = (InvoiceViewModel.BarnameKalaList)datagridKalaBarname.SelectedItem;
            if (row != null)
            {
                winMessageDialog WMessage = new(true, "هشدار", "آیا از حذف  " + row.KalaName + "  اطمینان دارید ؟", "warning");
                WMessage.ShowDialog();
                // DialogResult is true only when the user confirmed; false or null leaves the row
                // in place.
                if (WMessage.DialogResult == true)
                {
                    BarnameKala.Remove(row);
                    datagridKalaBarname.Items.Refresh();
                }
            }
        }

        private void cbxOlgoo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while the window is still being built; the IsInitialized
            // guard keeps HidByOlgoo and ClearForm from running before the controls are ready.
            if (cbxOlgoo.IsInitialized)
            {
                // Visibility is adjusted for the new pattern before the fields are cleared.
                HidByOlgoo();
                ClearForm();
            }
        }

        /// <summary>
        /// Choosing a subject unlocks the rest of the form and always discards any chosen reference
        /// invoice, both in the combo and in InvoiceHeader.Marja. A null SelectedValue is ignored.
        /// </summary>
        private void cbxMozoo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxMozoo.IsInitialized && cbxMozoo.SelectedValue != null)
            {
                cbxKind.IsEnabled = true;
                cbxOlgoo.IsEnabled = true;
                cbxCustomerSelect.IsEnabled = true;
                btnAddDetail.IsEnabled = true;
                btnAddPay.IsEnabled = true;
                datagridInvoiceDetail.IsEnabled = true;
                datagridInvoicePay.IsEnabled = true;
                lblAlertBeckSell.Visibility = Visibility.Hidden;
                cbxMarja.SelectedValue = null;
                cbxMarja.Text = null;
                InvoiceHeader.Marja = null;
                // Subject value 1 hides the reference combo; every other value shows it, and
                // CheckInputs then demands a reference for those subjects.
                if ((int)cbxMozoo.SelectedValue == 1)
                {
                    cbxMarja.Visibility = Visibility.Hidden;
                    cbxMarja.Text = null;
                }
                else
                {
                    cbxMarja.Visibility = Visibility.Visible;
                }
                // Subject value 4 additionally shows the alert label, which was hidden at the
                // start of this handler.
                if ((int)cbxMozoo.SelectedValue == 4)
                {
                    lblAlertBeckSell.Visibility = Visibility.Visible;
                }

                // ClearForm runs last, so any field entered under the previous subject is reset.
                ClearForm();
            }
        }

        /// <summary>
        /// Opens the payment dialog for a new row. IDPay 0 and the missing row and index mark it as
        /// an add rather than an edit.
        /// </summary>
        private void btnAddPay_Click(object sender, RoutedEventArgs e)
        {
            AddInvoicePay wInvoicePay = new AddInvoicePay
            {
                ShowInTaskbar = false,
                Owner = this,
                IDPay = 0,
                KindInvoice = (int)cbxKind.SelectedValue
            };
            wInvoicePay.OpenForm();

            wInvoicePay.ShowDialog();
        }

        private void btnEditPayRow_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as detail editing: the selected payment row, its Radif and its index in
            // InvoicePay are passed to the dialog.
            InvoicePayViewModel? row = (InvoicePayViewModel)datagridInvoicePay.SelectedItem;
            int index = InvoicePay.IndexOf(row);
            if (row != null)
            {
                AddInvoicePay wInvoicePay = new AddInvoicePay
                {
                    ShowInTaskbar = false,
                    Owner = this,
                    IDPay = row.Radif,
                    KindInvoice = (int)cbxKind.SelectedValue,
                    IndexPayForUpdate = index,
                    payForUpdate = row
                };
                wInvoicePay.OpenForm();

                wInvoicePay.ShowDialog();
                datagridInvoiceDetail.Items.Refresh();
            }
        }

        /// <summary>
        /// Deletes the selected payment row after a confirmation that names its payment kind;
        /// cancelling leaves InvoicePay unchanged.
        /// </summary>
        private void btnDeletePayRow_Click(object sender, RoutedEventArgs e)
        {
            var row = (InvoicePayViewModel)datagridInvoicePay.SelectedItem;
            if (row != null)
            {
                winMessageDialog WMessage = new(true, "هشدار", "آیا از حذف  " + row.KindPardakhtName + "  اطمینان دارید ؟", "warning");
                WMessage.ShowDialog();
                if (WMessage.DialogResult == true)
                {
                    InvoicePay.Remove(row);
                    datagridInvoicePay.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Forwards to the public method so other code can trigger the same customer reload without
        /// an event.
        /// </summary>
        private void cbxCustomerSelect_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            cbxCustomerSelectionChange();
        }

        /// <summary>
        /// Reloads the selected customer and copies its identifying fields into InvoiceHeader.
        /// _customer is reset first, so an empty selection leaves it null while the header keeps
        /// its previous customer values.
        /// </summary>
        public void cbxCustomerSelectionChange()
        {
            _customer = null;
            if (cbxCustomerSelect.SelectedValue != null)
            {
                using (UnitOfWork WUnitOfWork = new(AppSetting.DbName))
                {
                    // SelectedValue is parsed through its string form, e.g. a selected value 1025
                    // becomes "1025" and then 1025L for the lookup.
                    long codeCustomer = long.Parse(cbxCustomerSelect.SelectedValue.ToString());
                    _customer = WUnitOfWork.CustomerRepository.GetByCode(codeCustomer);
                    InvoiceHeader.IDCustomer = _customer.Code;
                    InvoiceHeader.KindCustomer = _customer.Kind;
                    InvoiceHeader.NationalCodeCustomer = _customer.NationalCode;
                    InvoiceHeader.CodeEghtesadiCustomer = _customer.CodeEghtesadi;
                    InvoiceHeader.CodePostiCustomer = _customer.CodePosti;
                    InvoiceHeader.CodeShobeCustomer = _customer.CodeShobe;
                    InvoiceHeader.PassportIdCustomer = _customer.PassportId;
                    // For pattern 4 the contract id box is prefilled from the customer's
                    // ShomareGharardad, which CheckPeymankari later requires to be non-empty.
                    if ((int)cbxOlgoo.SelectedValue == 4)
                    {
                        txtSabtGharardadId.Text = _customer.ShomareGharardad;
                    }
                }
            }
        }

        /// <summary>
        /// A code of 0 is treated as "no customer" and clears the selection instead of looking for
        /// a customer with code 0.
        /// </summary>
        public void cbxCustomerChangeValu(long code)
        {
            cbxCustomerSelect.SelectedValue = code != 0 ? code : null;
        }

        private void txtDate_GotFocus(object sender, RoutedEventArgs e)
        {
            // The current text is converted to a DateTime to seed the picker, which receives the
            // window name and the target control name so it knows where to write the result.
            DateTime d = Utilities.ConvertToMiladiWithTimeText(txtDate.Text);
            winDatePicker wdate = new winDatePicker(this.Name, "txtDate", d)
            {
                Owner = this
            };
            wdate.ShowDialog();
        }

        /// <summary>
        /// Mouse-down also opens the picker, so clicking a box that already has focus still shows
        /// the dialog.
        /// </summary>
        private void txtDate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            txtDate_GotFocus(sender, e);
        }

        /// <summary>
        /// Same flow as the issue date, targeting the customs-declaration date box.
        /// </summary>
        private void txtKootazhDate_GotFocus(object sender, RoutedEventArgs e)
        {
            DateTime d = Utilities.ConvertToMiladiWithTimeText(txtKootazhDate.Text);
            winDatePicker wdate = new winDatePicker(this.Name, "txtKootazhDate", d)
            {
                Owner = this
            };
            wdate.ShowDialog();
        }

        private void txtKootazhDate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            txtKootazhDate_GotFocus(sender, e);
        }

        /// <summary>
        /// Each key release reopens the dropdown and rebuilds the reference list from the database.
        /// Typed text filters through GetByFilterForMarja, and an empty box loads the full list
        /// from GetForListMarja.
        /// </summary>
        private void cbxMarja_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            cbxMarja.IsDropDownOpen = true;
            if (cbxMarja.Text != "")
            {
                using (UnitOfWork WUnitOfWork = new(AppSetting.DbName))
                {
                    IEnumerable<InvoiceViewModel.ForListMarja>? forList = WUnitOfWork.InvoiceRepository.GetByFilterForMarja(cbxMarja.Text);
                    // A new ObservableCollection replaces ItemsSource each time instead of
                    // updating the old list.
                    itemcbxMarja = new ObservableCollection<InvoiceViewModel.ForListMarja>(forList);
                    cbxMarja.ItemsSource = itemcbxMarja;
                }
            }
            else
            {
                using (UnitOfWork WUnitOfWork = new(AppSetting.DbName))
                {
                    IEnumerable<InvoiceViewModel.ForListMarja>? forList = WUnitOfWork.InvoiceRepository.GetForListMarja();
                    itemcbxMarja = new ObservableCollection<InvoiceViewModel.ForListMarja>(forList);
                    cbxMarja.ItemsSource = itemcbxMarja;
                }
            }
        }

        /// <summary>
        /// Selecting a reference invoice loads it by tax id, resets the form and records the tax id
        /// as InvoiceHeader.Marja.
        /// </summary>
        private void cbxMarja_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxMarja.SelectedValue != null)
            {
                InvoiceModel invoice = new InvoiceModel();
                using (UnitOfWork WUnitOfWork = new(AppSetting.DbName))
                {
                    invoice = WUnitOfWork.InvoiceRepository.GetByTaxId(cbxMarja.SelectedValue.ToString());
                    ClearForm();
                    // Marja is assigned after ClearForm, so it survives whatever ClearForm resets.
                    InvoiceHeader.Marja = cbxMarja.SelectedValue.ToString();
                }
                // The stored invoice is copied into the form only when the lookup found it and
                // _firstOpenForMarja is false.
                if (invoice != null && _firstOpenForMarja == false)
                {
                    FillInvoiceAllInfo(invoice);
                    // After copying, the issue date is replaced by the current time in the Persian
                    // calendar, since the copied invoice carries its own old date.
                    DateTime dtime = DateTime.Now;
                    PersianCalendar pc = new PersianCalendar();
                    int year = pc.GetYear(dtime);
                    int month = pc.GetMonth(dtime);
                    int day = pc.GetDayOfMonth(dtime);
                    // Builds "yyyy/MM/dd HH:mm:ss" with zero padding and a 24-hour clock; e.g. 21
                    // March 2023 09:05:07 becomes "1402/01/01 09:05:07".
                    var datetime = year.ToString("0000") + "/" + month.ToString("00") + "/" + day.ToString("00") + " " + dtime.Hour.ToString("00") + ":" + dtime.Minute.ToString("00") + ":" + dtime.Second.ToString("00");
                    txtDate.Text = datetime;
                }
            }
        }

        /// <summary>
        /// Copies a stored invoice into the window in four passes: first the visible controls, then
        /// InvoiceHeader, then shipping goods parsed from JSON, and finally the detail and payment
        /// rows read from the database by the invoice's ID.
        /// </summary>
        private void FillInvoiceAllInfo(InvoiceModel invoiceInfo)
        {
            // Kind, pattern and customer are set first because changing them can raise their
            // SelectionChanged handlers, and the pattern handler calls ClearForm, which must not
            // wipe fields filled later.
            cbxKind.SelectedValue = invoiceInfo.Kind;
            cbxOlgoo.SelectedValue = invoiceInfo.Olgoo;
            cbxCustomerSelect.SelectedValue = invoiceInfo.CustomerCode;
            txtCode.Text = invoiceInfo.Code.ToString();
            txtDate.Text = invoiceInfo.DateSodoorInvoice;
            txtSabtGharardadId.Text = invoiceInfo.SabtGharardadId;
            txtCodeGomrokEzharForooshande.Text = invoiceInfo.CodeGomrokEzharForooshande;
            txtTax17.Text = invoiceInfo.Tax17.ToString();
            txtCodeParvaneGomroki.Text = invoiceInfo.CodeParvaneGomroki;
            txtKootazhId.Text = invoiceInfo.KootazhId;
            txtKootazhDate.Text = invoiceInfo.KootazhDate;
            txtShomareGhabz.Text = invoiceInfo.ShomareGhabz;
            cbxKindParvaz.SelectedValue = invoiceInfo.KindParvaz;
            txtShomareBarname.Text = invoiceInfo.ShomareBarname;
            txtShomareBarnameMarja.Text = invoiceInfo.ShomareBarnameMarja;
            txtCodeMeliFrestande.Text = invoiceInfo.CodeMeliFrestande;
            txtCodeMeliGirande.Text = invoiceInfo.CodeMeliGirande;
            txtCodeMeliRanande.Text = invoiceInfo.CodeMeliRanande;
            txtSumVaznKhales.Text = invoiceInfo.SumVaznKhales.ToString();
            txtShomareNavgan.Text = invoiceInfo.ShomareNavgan;
            // NoeBarname is stored 1-based while the combo index is 0-based: value 1 selects index
            // 0, and value 0 gives -1, which clears the selection.
            cbxNoeBarname.SelectedIndex = invoiceInfo.NoeBarname - 1;
            cbxKeshvarMabda.SelectedValue = invoiceInfo.KeshvarMabda;
            cbxShahrMabda.SelectedValue = invoiceInfo.ShahrMabda;
            cbxKeshvarMaghsad.SelectedValue = invoiceInfo.KeshvarMaghsad;
            cbxShahrMaghsad.SelectedValue = invoiceInfo.ShahrMaghsad;
            // A missing RuleOfSend selects the first entry; otherwise the stored number is used
            // directly as the index.
            cbxRuleOfSend.SelectedIndex = invoiceInfo.RuleOfSend == null ? 0 : (int)invoiceInfo.RuleOfSend;
            txtNote1.Text = invoiceInfo.Note1;
            txtNote2.Text = invoiceInfo.Note2;

            //header

            InvoiceHeader.IDCustomer = invoiceInfo.CustomerCode;
            InvoiceHeader.Code = invoiceInfo.Code;
            InvoiceHeader.DateSodoorInvoice = invoiceInfo.DateSodoorInvoice;
            InvoiceHeader.DateSodoorInvoiceMiladi = invoiceInfo.DateSodoorInvoiceMiladi;
            InvoiceHeader.DateIjadInvoice = invoiceInfo.DateIjadInvoice;
            InvoiceHeader.DateIjadInvoiceMiladi = invoiceInfo.DateIjadInvoiceMiladi;
            InvoiceHeader.Kind = invoiceInfo.Kind;
            InvoiceHeader.Olgoo = invoiceInfo.Olgoo;
            InvoiceHeader.Tasvie = invoiceInfo.Tasvie;
            InvoiceHeader.KindParvaz = invoiceInfo.KindParvaz;
            InvoiceHeader.Tax17 = invoiceInfo.Tax17;
            InvoiceHeader.CodeParvaneGomroki = invoiceInfo.CodeParvaneGomroki;
            InvoiceHeader.ShomareGhabz = invoiceInfo.ShomareGhabz;
            InvoiceHeader.SumMabGhablTakhfif = invoiceInfo.SumMabGhablTakhfif;
            InvoiceHeader.SumTakhfif = invoiceInfo.SumTakhfif;
            InvoiceHeader.SumMabBaadTakhfif = invoiceInfo.SumMabBaadTakhfif;
            InvoiceHeader.SumMaliat = invoiceInfo.SumMaliat;
            InvoiceHeader.SumSaierMaliat = invoiceInfo.SumSaierMaliat;
            InvoiceHeader.SumInvoice = invoiceInfo.SumInvoice;
            InvoiceHeader.SumNaghd = invoiceInfo.SumNaghd;
            InvoiceHeader.SumNesie = invoiceInfo.SumNesie;
            InvoiceHeader.SumMaliatAzPardakht = invoiceInfo.SumMaliatAzPardakht;
            InvoiceHeader.KootazhId = invoiceInfo.KootazhId;
            InvoiceHeader.KootazhDate = invoiceInfo.KootazhDate;
            InvoiceHeader.SumVaznKhales = invoiceInfo.SumVaznKhales;
            InvoiceHeader.SumArzeshArzi = invoiceInfo.SumArzeshArzi;
            InvoiceHeader.SumArzeshRiali = invoiceInfo.SumArzeshRiali;
            InvoiceHeader.ShomareBarname = invoiceInfo.ShomareBarname;
            InvoiceHeader.ShomareBarnameMarja = invoiceInfo.ShomareBarnameMarja;
            InvoiceHeader.CodeMeliFrestande = invoiceInfo.CodeMeliFrestande;
            InvoiceHeader.CodeMeliGirande = invoiceInfo.CodeMeliGirande;
            InvoiceHeader.CodeMeliRanande = invoiceInfo.CodeMeliRanande;
            InvoiceHeader.ShomareNavgan = invoiceInfo.ShomareNavgan;
            InvoiceHeader.NoeBarname = invoiceInfo.NoeBarname;
            InvoiceHeader.KeshvarMabda = invoiceInfo.KeshvarMabda;
            InvoiceHeader.ShahrMabda = invoiceInfo.ShahrMabda;
            InvoiceHeader.KeshvarMaghsad = invoiceInfo.KeshvarMaghsad;
            InvoiceHeader.ShahrMaghsad = invoiceInfo.ShahrMaghsad;
            InvoiceHeader.KalaBarname = invoiceInfo.KalaBarname;
            InvoiceHeader.RuleOfSend = invoiceInfo.RuleOfSend;
            InvoiceHeader.Note1 = invoiceInfo.Note1;
            InvoiceHeader.Note2 = invoiceInfo.Note2;
            InvoiceHeader.Status = invoiceInfo.Status;
            InvoiceHeader.TaxId = invoiceInfo.TaxId;
            InvoiceHeader.RefrenceId = invoiceInfo.RefrenceId;
            InvoiceHeader.UId = invoiceInfo.UId;
            //other
            cbxKindTasvie.SelectedValue = invoiceInfo.Tasvie;
            // The cash amount is shown as text, so CheckInputs' settlement-type 3 check sees the
            // copied value.
            txtMablaghNaghd.Text = invoiceInfo.SumNaghd.ToString();

            var barnamaKala = new List<ShippingGoodDto>();
            // KalaBarname holds the shipping goods as a JSON array of ShippingGoodDto. Null or
            // empty text clears the list; otherwise each element's Sgt and Sgid become the name
            // and identifier of a grid row.
            if (InvoiceHeader.KalaBarname == "" || InvoiceHeader.KalaBarname == null)
            {
                BarnameKala.Clear();
            }
            else
            {
                barnamaKala = JsonConvert.DeserializeObject<List<ShippingGoodDto>>(InvoiceHeader.KalaBarname);
                foreach (var item in barnamaKala)
                {
                    InvoiceViewModel.BarnameKalaList Barname = new InvoiceViewModel.BarnameKalaList
                    {
                        KalaName = item.Sgt,
                        KalaShenase = item.Sgid
                    };
                    BarnameKala.Add(Barname);
                }
            }
            //datagrid


            using (UnitOfWork WUnitOfWork = new(AppSetting.DbName))
            {
                // Detail and payment rows are looked up by the stored invoice's database ID, not
                // its tax id, and appended to the bound collections.
                List<InvoiceDetailViewModel>? detail = WUnitOfWork.InvoiceDetailRepository.GetByIDInvoice(invoiceInfo.ID);
                foreach (InvoiceDetailViewModel item in detail)
                {
                    InvoiceBody.Add(item);
                }
                List<InvoicePayViewModel>? pay = WUnitOfWork.InvoicePayRepository.GetByIDInvoice(invoiceInfo.ID);
                foreach (InvoicePayViewModel item in pay)
                {
                    InvoicePay.Add(item);
                }
            }
        }

        /// <summary>
        /// Sends the invoice to the tax system. SaveInvoice is set to false first because
        /// CheckInputs uses it to decide whether a failed token request blocks the action.
        /// </summary>
        public void btnSend_Click(object sender, RoutedEventArgs e)
        {
            SaveInvoice = false;
            bool sendyes = true;
            if (SendAllAuto == false)
            {
                winMessageDialog WMessage = new(true, "هشدار", "آیا از ارسال صورت حساب به سامانه مودیان اطمینان دارید؟", "warning");
                WMessage.ShowDialog();
                // DialogResult is cast straight to bool, so the dialog must return true or false
                // here.
                sendyes = (bool)WMessage.DialogResult;
            }
            if (sendyes)
            {
                if (CheckInputs())
                {
                    // Sending goes ahead only when AppSetting.ConnectToTax is set; otherwise an
                    // error is shown and the window stays open with its data.
                    if (AppSetting.ConnectToTax == true)
                    {
                        SendInvoice();
                        // In demo mode each new invoice (IDInvoice 0) increments a per-user
                        // registry counter. Registry.GetValue returns the default 1 when the value
                        // is missing but the key exists, so the first write stores 2. If the key
                        // itself is missing the result is null and nothing is written. Any
                        // registry error is ignored, so the send is never blocked by it.
                        if (AppSetting.Demo == true)
                        {
                            if (IDInvoice == 0)
                            {
                                try
                                {
                                    string regPath = "Software\\WinAppRegCount";
                                    string keyName = "Counter";
                                    int default_value = 1;
                                    var value = Registry.GetValue("HKEY_CURRENT_USER\\" + regPath, keyName, default_value);
                                    if (value != null)
                                    {
                                        int newValue = (int)value + 1;
                                        Registry.SetValue("HKEY_CURRENT_USER\\" + regPath, keyName, newValue);
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                        // During automatic bulk sending the list page is not reloaded; otherwise
                        // the main frame is cleared and the invoice list page is loaded fresh.
                        if (SendAllAuto == false)
                        {
                            MainWindow wmain = (MainWindow)Application.Current.MainWindow;
                            // Navigating to null before the new page ensures a fresh list instance
                            // is shown.
                            wmain.frmMain.NavigationService.Navigate(null);
                            wmain.frmMain.NavigationService.Navigate(new MainPages.usercontrolInvoice());
                        }
                        this.Close();
                        return;
                    }
                    else
                    {
                        winMessageDialog WMessage = new(false, "خطا", "اتصال به سامانه برقرار نمی باشد." + Environment.NewLine + "لطفا اتصال را بررسی نمایید", "error");
                        WMessage.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Saves locally. It follows the send flow with SaveInvoice true, but skips the connection
        /// check and always returns to a freshly loaded invoice list.
        /// </summary>
        public void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveInvoice = true;
            bool sendyes = true;
            if (SendAllAuto == false)
            {
                winMessageDialog WMessage = new(true, "هشدار", "آیا از ذخیره صورت حساب در نرم افزار اطمینان دارید؟", "warning");
                WMessage.ShowDialog();
                sendyes = (bool)WMessage.DialogResult;
            }
            if (sendyes)
            {
                if (CheckInputs())
                {
                    SendInvoice();
                    if (AppSetting.Demo == true)
                    {
                        if (IDInvoice == 0)
                        {
                            try
                            {
                                string regPath = "Software\\WinAppRegCount";
                                string keyName = "Counter";
                                int default_value = 1;
                                var value = Registry.GetValue("HKEY_CURRENT_USER\\" + regPath, keyName, default_value);
                                if (value != null)
                                {
                                    int newValue = (int)value + 1;
                                    Registry.SetValue("HKEY_CURRENT_USER\\" + regPath, keyName, newValue);
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                    MainWindow wmain = (MainWindow)Application.Current.MainWindow;
                    wmain.frmMain.NavigationService.Navigate(null);
                    wmain.frmMain.NavigationService.Navigate(new MainPages.usercontrolInvoice());
                    this.Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Validates the form in stages, each running only if the previous one passed. Only the
        /// first failure is shown as a message. Any exception, such as a cast of an empty combo's
        /// SelectedValue, is caught and reported, and the method returns false.
        /// </summary>
        public bool CheckInputs()
        {
            bool checkYes;
            try
            {
                try
                {
                    // The code is passed through Utilities.ZeroIfEmpty before long.Parse; a
                    // non-numeric code such as "12a" throws here and returns false at once.
                    long temp = long.Parse(Utilities.ZeroIfEmpty(txtCode.Text));
                }
                catch (Exception)
                {
                    winMessageDialog WMessage = new(false, "اطلاعات", "لطفا شماره فاکتور را به صورت عددی وارد نمایید", "info");
                    WMessage.ShowDialog();
                    return false;
                }
                // The shared checks, in order: company economic code present, customer chosen with
                // an id of at least 1, settlement type chosen, and for settlement type 3 a cash
                // amount other than "" or "0".
                if (InvoiceHeader.CodeEghtesadiCompany == "" || InvoiceHeader.CodeEghtesadiCompany == null)
                {
                    winMessageDialog WMessage = new(false, "اطلاعات", "لطفا شماره اقتصادی فروشنده را از قسمت تعریف شرکت وارد نمایید", "info");
                    WMessage.ShowDialog();
                    checkYes = false;
                }
                else if (InvoiceHeader.IDCustomer < 1 || cbxCustomerSelect.SelectedValue == null)
                {
                    winMessageDialog WMessage = new(false, "اطلاعات", "لطفا طرف حساب را انتخاب وارد نمایید", "info");
                    WMessage.ShowDialog();
                    checkYes = false;
                }
                else if (cbxKindTasvie.SelectedIndex == -1)
                {
                    winMessageDialog WMessage = new(false, "اطلاعات", "لطفا نوع تسویه صورتحساب را انتخاب نمایید", "info");
                    WMessage.ShowDialog();
                    checkYes = false;
                }
                else if ((int)cbxKindTasvie.SelectedValue == 3)
                {
                    if (txtMablaghNaghd.Text == "" || txtMablaghNaghd.Text == "0")
                    {
                        winMessageDialog WMessage = new(false, "اطلاعات", "لطفا مبلغ نقدی تسویه صورتحساب را صحیح وارد نمایید", "info");
                        WMessage.ShowDialog();
                        checkYes = false;
                    }
                    else
                    {
                        checkYes = true;
                    }
                }
                else
                {
                    checkYes = true;
                }
                if (checkYes)
                {
                    // Kind 3 skips the date, reference, row-count and payment-sum checks; it is
                    // checked instead for at least one payment row below.
                    if ((int)cbxKind.SelectedValue != 3)
                    {
                        if (txtDate.Text == "" && (int)cbxKind.SelectedValue != 3)
                        {
                            winMessageDialog WMessage = new(false, "اطلاعات", "لطفا مقدار تاریخ صدور صورتحساب را وارد نمایید", "info");
                            WMessage.ShowDialog();
                            checkYes = false;
                        }
                        else if ((int)cbxMozoo.SelectedValue != 1 && cbxMarja.SelectedValue == null && string.IsNullOrEmpty(cbxMarja.Text))
                        {
                            winMessageDialog WMessage = new(false, "اطلاعات", "لطفا صورت حساب مرجع را انتخاب نمایید", "info");
                            WMessage.ShowDialog();
                            checkYes = false;
                        }
                        else if (InvoiceBody.Count == 0)
                        {
                            winMessageDialog WMessage = new(false, "اخطار", "لطفا حداقل یک ردیف کالا/خدمت وارد نمایید", "warning");
                            WMessage.ShowDialog();
                            checkYes = false;
                        }
                        else if (double.Parse(lblSumPay.Text) > InvoiceHeader.SumInvoice)
                        {
                            winMessageDialog WMessage = new(false, "اخطار", "مبلغ دریافتی نباید بیشتر از مبلغ فاکتور باشد", "warning");
                            WMessage.ShowDialog();
                            checkYes = false;
                        }
                        else
                        {
                            checkYes = true;
                        }
                    }
                    if (checkYes)
                    {
                        if ((int)cbxKind.SelectedValue == 3 && InvoicePay.Count == 0)
                        {
                            winMessageDialog WMessage = new(false, "اخطار", "لطفا حداقل بک ردیف پرداخت را وارد نمایید", "warning");
                            WMessage.ShowDialog();
                            checkYes = false;
                        }
                        else
                        {
                            checkYes = true;
                        }
                        if (checkYes)
                        {
                            // RequestTheToken is the left operand, so it is called on both paths,
                            // but a failure only blocks the action when sending (SaveInvoice
                            // false); a save continues.
                            if (!AppSetting.RequestTheToken() && !SaveInvoice)
                            {
                                winMessageDialog WMessage = new(false, "خطا", "خطا در دریافت توکن از سامانه" + Environment.NewLine + "لطفا بعدا تلاش نمایید", "error");
                                WMessage.ShowDialog();
                                checkYes = false;
                            }
                            else
                            {
                                // Runs the pattern-specific check through the same kind/pattern
                                // dispatch as SendInvoice. Combinations without a case, including
                                // every kind 3 invoice, keep the result true from the earlier
                                // stages.
                                switch ((int)cbxKind.SelectedValue)
                                {
                                    case 1:
                                        switch ((int)cbxOlgoo.SelectedValue)
                                        {
                                            case 1:
                                                checkYes = CheckForush();
                                                break;
                                            case 2:
                                                checkYes = CheckForushArzi();
                                                break;
                                            case 3:
                                                checkYes = CheckTala();
                                                break;
                                            case 4:
                                                checkYes = CheckPeymankari();
                                                break;
                                            case 5:
                                                checkYes = CheckKhadamati();
                                                break;
                                            case 6:
                                                checkYes = CheckHavapeyma();
                                                break;
                                            case 7:
                                                checkYes = CheckSaderat();
                                                break;
                                            case 8:
                                                checkYes = CheckBarname();
                                                break;
                                            default:
                                                break;
                                        }
                                        break;
                                    case 2:
                                        switch ((int)cbxOlgoo.SelectedValue)
                                        {
                                            case 1:
                                                checkYes = CheckForushKind2();
                                                break;
                                            case 3:
                                                checkYes = CheckTala2();
                                                break;
                                            default:
                                                break;
                                        }
                                        break;
                                    case 3:
                                    default:
                                        break;
                                }
                            }

                        }

                    }

                }

            }
            catch (Exception e)
            {
                // The exception message is appended under the generic error text, so the user sees
                // which operation failed.
                winMessageDialog WMessage = new(false, "خطا", "خطای  بررسی اطلاعات ورودی" + Environment.NewLine + e.Message, "error");
                WMessage.ShowDialog();
                checkYes = false;
            }
            return checkYes;
        }

        /// <summary>
        /// Pattern 1 of kind 1 adds no rule beyond the shared checks.
        /// </summary>
        private bool CheckForush()
        {
            return true;
        }

        /// <summary>
        /// Pattern 2 requires the customer's national identifier, copied into InvoiceHeader when
        /// the customer was selected; the message points the user to the customer definition, not
        /// to this form.
        /// </summary>
        private bool CheckForushArzi()
        {
            if (InvoiceHeader.NationalCodeCustomer == "" || InvoiceHeader.NationalCodeCustomer == null)
            {
                winMessageDialog WMessage = new(false, "اطلاعات", "لطفا شناسه ملی/شماره ملی/شناسه مشارکت مدنی/کد فراگیر اتباع غیر ابرانی از قسمت تعریف طرف حساب وارد نمایید", "info");
                WMessage.ShowDialog();
                return false;
            }
            return true;
        }

        private bool CheckTala()
        {
            return true;
        }

        /// <summary>
        /// Pattern 4 requires the contract id box to be filled; selecting a customer prefills it
        /// from the customer record.
        /// </summary>
        private bool CheckPeymankari()
        {
            if (txtSabtGharardadId.Text == "")
            {
                winMessageDialog WMessage = new(false, "اطلاعات", "لطفا شناسه یکتا ثبت قرارداد فروشنده را وارد نمایید", "info");
                WMessage.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pattern 5 requires the bill subscription code box to be filled.
        /// </summary>
        private bool CheckKhadamati()
        {
            if (txtShomareGhabz.Text == "")
            {
                winMessageDialog WMessage = new(false, "اطلاعات", "لطفا کد اشتراک قبض بهره بردار را وارد نمایید", "info");
                WMessage.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pattern 6 applies the same national identifier rule as pattern 2.
        /// </summary>
        private bool CheckHavapeyma()
        {
            if (InvoiceHeader.NationalCodeCustomer == "" || InvoiceHeader.NationalCodeCustomer == null)
            {
                winMessageDialog WMessage = new(false, "اطلاعات", "لطفا شناسه ملی/شماره ملی/شناسه مشارکت مدنی/کد فراگیر اتباع غیر ابرانی از قسمت تعریف طرف حساب وارد نمایید", "info");
                WMessage.ShowDialog();
                return false;
            }
            return true;
        }

        private bool CheckSaderat()
        {
            return true;
        }

        /// <summary>
        /// Pattern 8 requires the waybill number, sender national code and receiver national code,
        /// checked in that order; only the first missing one is reported.
        /// </summary>
        private bool CheckBarname()
        {
            if (txtShomareBarname.Text == "")
            {
                winMessageDialog WMessage = new(false, "اطلاعات", "لطفا شماره بارنامه را وارد نمایید", "info");
                WMessage.ShowDialog();
                return false;
            }
            else if (txtCodeMeliFrestande.Text == "")
            {
                winMessageDialog WMessage = new(false, "اطلاعات", "لطفا کد ملی فرستنده را وارد نمایید", "info");
                WMessage.ShowDialog();
                return false;
            }
            else if (txtCodeMeliGirande.Text == "")
            {
                winMessageDialog WMessage = new(false, "اطلاعات", "لطفا کد ملی گیرنده را وارد نمایید", "info");
                WMessage.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Kind 2 patterns 1 and 3 add no rule beyond the shared checks.
        /// </summary>
        private bool CheckTala2()
        {
            return true;
        }

        private bool CheckForushKind2()
        {
            return true;
        }

        /// <summary>
        /// Dispatches to the sender for the chosen kind and pattern, matching the branching in
        /// CheckInputs. Kind 3 uses one routine for every pattern. Kind 2 handles only patterns 1
        /// and 3. Any other combination does nothing, so callers still close the window afterwards.
        /// </summary>
        public void SendInvoice()
        {
            //نوع صورتحساب
            switch ((int)cbxKind.SelectedValue)
            {
                case 1:
                    //الگوی صورتحساب
                    switch ((int)cbxOlgoo.SelectedValue)
                    {
                        case 1:
                            SendForush();
                            break;
                        case 2:
                            SendForushArzi();
                            break;
                        case 3:
                            SendTala();
                            break;
                        case 4:
                            SendPeymankari();
                            break;
                        case 5:
                            SendKhadamati();
                            break;
                        case 6:
                            SendHavapeyma();
                            break;
                        case 7:
                            SendSaderat();
                            break;
                        case 8:
                            SendBarname();
                            break;
                        default:
                            break;
                    }
                    break;
                case 2:
                    //الگوی صورتحساب
                    switch ((int)cbxOlgoo.SelectedValue)
                    {
                        case 1:
                            SendForushKind2();
                            break;
                        case 3:
                            SendTala2();
                            break;
                        default:
                            break;
                    }
                    break;
                case 3:
                    SendKind3();
                    break;
                default:
                    break;
            }

        }
    }
}
