/*
 * Edits a single invoice in a dialog: header fields, a grid of line items (InvoiceBody), a grid of
 * payments (InvoicePay) and a grid of waybill goods (BarnameKala). Handlers on the three
 * collections keep each row's Radif numbered from 1. The body and payment handlers also recompute
 * totals into InvoiceHeader and the summary labels. A caller sets IDInvoice, LockItem and
 * fromExcel, then calls OpenForm. OpenForm fills the lookup combos from the database, binds the
 * grids, clears the form, and either applies defaults or loads a saved invoice. HidByOlgoo shows
 * or hides header fields according to the selected kind, olgoo and mozoo.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaxCollectData.Library;
using ObtaRex.Models;
using ObtaRex.ViewModels;
using System.Collections.Generic;
using System.Collections.Specialized;
using TaxCollectData.Library.Dto.Content;

namespace ObtaRex.AddPages
{
    public partial class AddInvoice : Window
    {
        /// <summary>
        /// Zero means a new invoice; any other value is looked up with InvoiceRepository.GetById in
        /// OpenForm, so it must be set before OpenForm is called.
        /// </summary>
        public int IDInvoice = 0;
        /// <summary>
        /// Read by OpenForm only after a saved invoice has loaded; when true, save and send are
        /// disabled. OpenForm sets it back to false for a new invoice.
        /// </summary>
        public bool LockItem = false;
        /// <summary>
        /// When true, FillMarja leaves cbxMarja without items, and OpenForm stops right after
        /// applying the defaults for a new invoice.
        /// </summary>
        public bool fromExcel = false;
        /// <summary>
        /// Bound to datagridInvoiceDetail in OpenForm; every add or remove renumbers rows and
        /// recomputes the header totals.
        /// </summary>
        public ObservableCollection<InvoiceDetailViewModel> InvoiceBody = new ObservableCollection<InvoiceDetailViewModel>();
        /// <summary>
        /// Bound to datagridInvoicePay; every change recomputes the payment total shown in
        /// lblSumPay.
        /// </summary>
        public ObservableCollection<InvoicePayViewModel> InvoicePay = new ObservableCollection<InvoicePayViewModel>();
        /// <summary>
        /// Receives the company codes and keys in ClearForm and the line-item totals in
        /// InvoiceBody_CollectionChanged.
        /// </summary>
        public InvoiceViewModel.ForInvoice InvoiceHeader = new InvoiceViewModel.ForInvoice();
        /// <summary>
        /// Last Radif handed out in each collection: an Add continues from it, and a Remove
        /// renumbers every row from 1 and leaves it at the row count. ClearForm resets _radif and
        /// _radifpay to zero.
        /// </summary>
        int _radif = 0, _radifpay = 0, _radifBarname = 0;
        /// <summary>
        /// Bound to datagridKalaBarname; its rows are only numbered, not totalled.
        /// </summary>
        public ObservableCollection<InvoiceViewModel.BarnameKalaList> BarnameKala =
            new ObservableCollection<InvoiceViewModel.BarnameKalaList>();

        InvoiceHeaderDto headerDto = new InvoiceHeaderDto();
        List<InvoiceBodyDto> bodyDto = new List<InvoiceBodyDto>();
        List<PaymentDto> paymentDto = new List<PaymentDto>();
        private CustomerModel _customer;

        /// <summary>
        /// The handlers are attached before OpenForm adds any rows, so numbering starts with the
        /// first item.
        /// </summary>
        public AddInvoice()
        {
            InitializeComponent();
            Name = "winAddInvoice";
            InvoiceBody.CollectionChanged += InvoiceBody_CollectionChanged;
            InvoicePay.CollectionChanged += InvoicePay_CollectionChanged;
            BarnameKala.CollectionChanged += BarnameKala_CollectionChanged;
        }

        /// <summary>
        /// Three adds number the rows 1, 2, 3. Removing row 2 renumbers the rest to 1, 2, and the
        /// counter becomes 2, so the next add gets 3. Replace, Move and Reset actions leave the
        /// numbers as they are.
        /// </summary>
        private void BarnameKala_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var items in e.NewItems)
                {
                    // An item of another type is skipped and uses up no number.
                    if (items is InvoiceViewModel.BarnameKalaList item)
                    {
                        item.Radif = ++_radifBarname;
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                _radifBarname = 0;
                foreach (var item in BarnameKala)
                {
                    item.Radif = ++_radifBarname;
                }
            }
        }

        /// <summary>
        /// Numbers rows the same way as the waybill handler, then recomputes the payment total on
        /// every action, including the Reset that Clear raises.
        /// </summary>
        private void InvoicePay_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var items in e.NewItems)
                {
                    if (items is InvoicePayViewModel item)
                    {
                        item.Radif = ++_radifpay;
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                _radifpay = 0;
                foreach (var item in InvoicePay)
                {
                    item.Radif = ++_radifpay;
                }
            }

            // Sums every row, not just the changed ones, so the total stays right after any kind
            // of change.
            double sumPay = 0;
            foreach (var item in InvoicePay)
            {
                sumPay += item.SumPay;
            }

            // Positive values get group separators and up to two decimals, but the negative
            // section has no decimals: 1234.567 shows as 1,234.57 and -1234.56 as -1,235.
            lblSumPay.Text = sumPay.ToString("#,##0.##;-#,##0");
        }

        /// <summary>
        /// Numbers rows like the other handlers, then rebuilds nine totals from all rows.
        /// </summary>
        private void InvoiceBody_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var items in e.NewItems)
                {
                    if (items is InvoiceDetailViewModel item)
                    {
                        item.Radif = ++_radif;
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                _radif = 0;
                foreach (var item in InvoiceBody)
                {
                    item.Radif = ++_radif;
                }
            }

            double sumMabGhablTakhfif = 0;
            double sumTakhfif = 0;
            double sumMabBaadTakhfif = 0;
            double sumMaliat = 0;
            double sumSaierMaliat = 0;
            double sumInvoice = 0;
            double sumVaznKhales = 0;
            double sumArzeshRiali = 0;
            double sumArzeshArzi = 0;
            foreach (var item in InvoiceBody)
            {
                sumMabGhablTakhfif += item.MabGhablTakhfif;
                sumTakhfif += item.MabTakhfif;
                sumMabBaadTakhfif += item.MabBaadTakhfif;
                sumMaliat += item.MabMaliat;
                // Both extra-tax amounts go into one total: a row with MabSaierMaliat 500 and
                // MabSaierVojooh 200 adds 700.
                sumSaierMaliat += item.MabSaierMaliat + item.MabSaierVojooh;
                sumInvoice += item.SumMablagh;
                sumVaznKhales += item.VaznKhales;
                sumArzeshRiali += item.ArzeshRiali;
                sumArzeshArzi += item.ArzeshArzi;
            }

            // All nine totals are stored on the header, but only discount, tax and invoice total
            // are shown in labels.
            InvoiceHeader.SumMabGhablTakhfif = sumMabGhablTakhfif;
            InvoiceHeader.SumTakhfif = sumTakhfif;
            InvoiceHeader.SumMabBaadTakhfif = sumMabBaadTakhfif;
            InvoiceHeader.SumMaliat = sumMaliat;
            InvoiceHeader.SumSaierMaliat = sumSaierMaliat;
            InvoiceHeader.SumInvoice = sumInvoice;
            InvoiceHeader.SumVaznKhales = sumVaznKhales;
            InvoiceHeader.SumArzeshRiali = sumArzeshRiali;
            InvoiceHeader.SumArzeshArzi = sumArzeshArzi;
            lblSumMabTakhfif.Text = sumTakhfif.ToString("#,##0.##;-#,##0");
            lblSumMabMaliat.Text = sumMaliat.ToString("#,##0.##;-#,##0");
            lblSumInvoice.Text = (sumInvoice).ToString("#,##0.##;-#,##0");
        }

        /// <summary>
        /// Replaced with a fresh collection each time FillKharidarComboBox runs.
        /// </summary>
        private ObservableCollection<CustomerViewModel.ForList> itemcbxCustomer
            = new ObservableCollection<CustomerViewModel.ForList>();
        /// <summary>
        /// Replaced in FillMarja; left empty when fromExcel is true.
        /// </summary>
        private ObservableCollection<InvoiceViewModel.ForListMarja> itemcbxMarja
            = new ObservableCollection<InvoiceViewModel.ForListMarja>();
        /// <summary>
        /// The lookup combos are filled before ClearForm, so the selections ClearForm makes have
        /// items to choose from. The grids are bound before ClearForm empties their collections.
        /// </summary>
        public void OpenForm()
        {
            FillKharidarComboBox();
            FillMarja();

            FillKind();
            FillOlgoo();
            FillMozoo();
            FillParvaz();
            FillKindTasvie();

            datagridInvoiceDetail.ItemsSource = InvoiceBody;
            datagridInvoicePay.ItemsSource = InvoicePay;
            datagridKalaBarname.ItemsSource = BarnameKala;
            btnMinimize.Visibility = Visibility.Collapsed;
            ClearForm();

            // A new invoice gets the first kind, olgoo and mozoo.
            if (IDInvoice == 0)
            {
                cbxKind.SelectedIndex = 0;
                cbxOlgoo.SelectedIndex = 0;
                cbxMozoo.SelectedIndex = 0;
                LockItem = false;

                if (fromExcel == true)
                {                    
                    btnMinimize.Visibility = Visibility.Collapsed;
                    return;                   
                }
            }
            else
            {
                btnMinimize.Visibility = Visibility.Collapsed;
                InvoiceModel item = new InvoiceModel();
                // Reads the invoice through a short-lived unit of work on AppSetting.DbName.
                using (var db = new UnitOfWork(AppSetting.DbName))
                {
                    item = db.InvoiceRepository.GetById(IDInvoice);
                }

                if (item != null)
                {
                    InvoiceHeader.Radif = item.Radif;
                    cbxMozoo.SelectedValue = item.Mozoo;
                    // The flag is true only while cbxMarja.SelectedValue is set for the loaded
                    // invoice, and is lowered right after.
                    _firstOpenForMarja = true;
                    cbxMarja.SelectedValue = item.Marja;
                    _firstOpenForMarja = false;
                    FillInvoiceAllInfo(item);

                    // The lock applies only to a saved invoice that loaded successfully.
                    if (LockItem == true)
                    {
                        LockItems();
                        return;
                    }
                }
                else
                {
                    // An ID that matches no invoice shows an error dialog and closes the window.
                    winMessageDialog win = new winMessageDialog(false, "خطا",
                        "اطلاعات ورودی نامعتبر است", "error");
                    win.ShowDialog();
                    this.Close();
                }
            }
        }
        
        /// <summary>
        /// Only the save and send buttons are disabled; the grids and header inputs stay editable.
        /// </summary>
        private void LockItems()
        {
            btnSend.IsEnabled = false;
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Every managed control is first reset to its default visibility, so switching kind or
        /// olgoo never leaves a field hidden by an earlier choice. Then the fields that do not
        /// apply are hidden. Hidden keeps the layout space; the panels use Collapsed.
        /// </summary>
        private void HidByOlgoo()
        {
            if (cbxKind.SelectedValue == null) return;

            cbxKindParvaz.Visibility = Visibility.Visible;
            txtCodeParvaneGomroki.Visibility = Visibility.Visible;
            txtKootazhId.Visibility = Visibility.Visible;
            txtKootazhDate.Visibility = Visibility.Visible;
            txtTax17.Visibility = Visibility.Visible;
            txtShomareGhabz.Visibility = Visibility.Visible;
            btnAddPay.Visibility = Visibility.Visible;
            btnAddDetail.Visibility = Visibility.Visible;
            cbxOlgoo.Visibility = Visibility.Visible;
            cbxMozoo.Visibility = Visibility.Visible;
            cbxMarja.Visibility = Visibility.Visible;
            cbxCustomerSelect.Visibility = Visibility.Visible;
            txtDate.Visibility = Visibility.Visible;
            txtSabtGharardadId.Visibility = Visibility.Visible;
            txtCodeGomrokEzharForooshande.Visibility = Visibility.Visible;
            pnlSaderat_Parvaz_Khadamat.Visibility = Visibility.Collapsed;

            pnlBarname1.Visibility = Visibility.Collapsed;
            pnlBarname2.Visibility = Visibility.Collapsed;
            brdrKalaBarname.Visibility = Visibility.Collapsed;
            btnAddKalaBarname.Visibility = Visibility.Collapsed;

            cbxRuleOfSend.Visibility = Visibility.Visible;
            txtNote1.Visibility = Visibility.Visible;
            txtNote2.Visibility = Visibility.Visible;

            // Rules for any kind other than 3; kind 3 is handled below.
            if ((int)cbxKind.SelectedValue != 3)
            {
                // Without an olgoo selection, the defaults set above stay in place.
                if (cbxOlgoo.SelectedValue == null) return;
                int selectedOlgoo = (int)cbxOlgoo.SelectedValue;

                // The flight-kind combo stays visible only for kinds other than 1 and 2, or for
                // kind 1 with olgoo 6: kind 1 with olgoo 5 hides it, and kind 1 with olgoo 6 keeps
                // it.
                if (((int)cbxKind.SelectedValue == 1 && selectedOlgoo != 6)
                    || (int)cbxKind.SelectedValue == 2)
                {
                    cbxKindParvaz.Visibility = Visibility.Hidden;
                }


                // Olgoo 7 keeps the customs and kootazh fields but hides txtTax17 and the
                // add-payment button. Olgoo 5 keeps the receipt number, and olgoo 4 keeps the
                // contract registration ID.
                if (selectedOlgoo != 7)
                {
                    txtKootazhId.Visibility = Visibility.Hidden;
                    txtKootazhDate.Visibility = Visibility.Hidden;
                    txtCodeGomrokEzharForooshande.Visibility = Visibility.Hidden;
                    txtCodeParvaneGomroki.Visibility = Visibility.Hidden;
                }
                if (selectedOlgoo != 5)
                {
                    txtShomareGhabz.Visibility = Visibility.Hidden;
                }
                if (selectedOlgoo == 7)
                {
                    txtTax17.Visibility = Visibility.Hidden;
                    btnAddPay.Visibility = Visibility.Hidden;
                }
                if (selectedOlgoo != 4)
                {
                    txtSabtGharardadId.Visibility = Visibility.Hidden;
                }
                // Mozoo 1 hides the marja combo.
                if (cbxMozoo.SelectedValue != null && (int)cbxMozoo.SelectedValue == 1)
                {
                    cbxMarja.Visibility = Visibility.Hidden;
                }

                if (selectedOlgoo == 5 || selectedOlgoo == 6 || selectedOlgoo == 7)
                {
                    pnlSaderat_Parvaz_Khadamat.Visibility = Visibility.Visible;
                }

                // Olgoo 8 shows the waybill panels and grid, and binds new country and city lists
                // every time this branch runs.
                if (selectedOlgoo == 8)
                {
                    pnlBarname1.Visibility = Visibility.Visible;
                    pnlBarname2.Visibility = Visibility.Visible;
                    brdrKalaBarname.Visibility = Visibility.Visible;
                    btnAddKalaBarname.Visibility = Visibility.Visible;

                    CountriesManager cmCountry = new CountriesManager();
                    cbxKeshvarMabda.DisplayMemberPath = "CountryName";
                    cbxKeshvarMabda.SelectedValuePath = "CountryCode";
                    dsCountriesMabda.ItemsSource = cmCountry.Countries;
                    cbxKeshvarMaghsad.DisplayMemberPath = "CountryName";
                    cbxKeshvarMaghsad.SelectedValuePath = "CountryCode";
                    dsCountriesMaghsad.ItemsSource = cmCountry.Countries;

                    CitiesManager cmCity = new CitiesManager();
                    cbxShahrMabda.DisplayMemberPath = "CityName";
                    cbxShahrMabda.SelectedValuePath = "CityCode";
                    dsCitiesMabda.ItemsSource = cmCity.Cities;
                    cbxShahrMaghsad.DisplayMemberPath = "CityName";
                    cbxShahrMaghsad.SelectedValuePath = "CityCode";
                    dsCitiesMaghsad.ItemsSource = cmCity.Cities;
                }
                
            }

            // Kind 3 hides the add-detail button and most header inputs, including the customer
            // and date.
            if ((int)cbxKind.SelectedValue == 3)
            {
                btnAddDetail.Visibility = Visibility.Hidden;
                cbxOlgoo.Visibility = Visibility.Hidden;
                cbxMozoo.Visibility = Visibility.Hidden;
                cbxMarja.Visibility = Visibility.Hidden;
                cbxCustomerSelect.Visibility = Visibility.Hidden;
                txtDate.Visibility = Visibility.Hidden;
                cbxKindParvaz.Visibility = Visibility.Hidden;
                txtCodeParvaneGomroki.Visibility = Visibility.Hidden;
                txtKootazhId.Visibility = Visibility.Hidden;
                txtKootazhDate.Visibility = Visibility.Hidden;
                txtTax17.Visibility = Visibility.Hidden;
                txtShomareGhabz.Visibility = Visibility.Hidden;
                txtSabtGharardadId.Visibility = Visibility.Hidden;
                txtCodeGomrokEzharForooshande.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Resets header inputs and waybill fields, empties the three collections and reloads the
        /// company's codes and keys from Maindb, matched by AppSetting.DbName.
        /// </summary>
        private void ClearForm()
        {
            _radif = 0;
            _radifpay = 0;
            cbxKindParvaz.SelectedIndex = 0;
            cbxCustomerSelect.SelectedValue = null;
            txtCode.Text = "";
            txtDate.Text = "";
            txtTax17.Text = "";
            txtCodeParvaneGomroki.Text = "";
            txtKootazhId.Text = "";
            txtKootazhDate.Text = "";
            txtShomareGhabz.Text = "";
            txtSabtGharardadId.Text = "";
            txtCodeGomrokEzharForooshande.Text = "";
            //Khadamat - Barname pnl-------------------
            txtShomareBarname.Text = "";
            txtShomareBarnameMarja.Text = "";
            txtCodeMeliFrestande.Text = "";
            txtCodeMeliGirande.Text = "";
            txtShomareNavgan.Text = "";
            txtCodeMeliRanande.Text = "";
            txtSumVaznKhales.Text = "";
            cbxKeshvarMabda.SelectedValue = null;
            cbxShahrMabda.SelectedValue = null;
            cbxKeshvarMaghsad.SelectedValue = null;
            cbxShahrMaghsad.SelectedValue = null;
            // Payment kind defaults to ID 1, the same value FillKindTasvie selects.
            cbxKindTasvie.SelectedValue = 1;
            cbxNoeBarname.SelectedIndex = 0;
            cbxRuleOfSend.SelectedIndex = 0;
            txtNote1.Text = "";
            txtNote2.Text = "";

            // Clear raises Reset rather than Add or Remove, so no renumbering happens. The body
            // and payment handlers still recompute their totals to zero, and the counters reset
            // above make the next added row number 1.
            InvoiceBody.Clear();
            InvoicePay.Clear();
            BarnameKala.Clear();


            // Drops any customer link left from an earlier fill.
            InvoiceHeader.IDCustomer = 0;
            using (var db = new UnitOfWork("Maindb"))
            {
                CompanyModel company = db.CompanyRepository.GetByDbName(AppSetting.DbName);
                if (company != null)
                {
                    InvoiceHeader.CodeEghtesadiCompany = company.CodeEghtesadi;
                    InvoiceHeader.CodeShobeCompany = company.CodeShobe;
                    InvoiceHeader.CodeEghtesadiAzhans = company.CodeEghtesadiAzhans;
                    InvoiceHeader.IdTaxCompany = company.IdTax;
                    InvoiceHeader.PvKeyCompany= company.PvKey; 
                    InvoiceHeader.PubKeyCompany= company.PubKey; 
                }
                else
                {
                    winMessageDialog win = new winMessageDialog(false, "اطلاعیه",
                        "لطفا شرکت را انتخاب نمایید", "info");
                    win.ShowDialog();
                    this.Close();
                }
            }
        }



        /// <summary>
        /// Lets the borderless window be dragged by its border.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Reloads the olgoo list for the selected kind ID and selects its first entry.
        /// </summary>
        private void cbxKind_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                List<OlgooInvoiceModel> olgooInvoices =
                    db.OlgooInvoiceRepository.GetByKind(int.Parse(cbxKind.SelectedValue.ToString())).ToList();

                cbxOlgoo.DisplayMemberPath = "OlgooName";
                cbxOlgoo.SelectedValuePath = "Code";
                cbxOlgoo.ItemsSource = olgooInvoices;
            }

            cbxOlgoo.SelectedIndex = 0;

            // HidByOlgoo is skipped while the combo is still initializing, when the controls it
            // touches may not exist yet.
            if(cbxKind.IsInitialized)
            HidByOlgoo();
        }

        /// <summary>
        /// Mozoo items show MozooName and give their ID as the selected value.
        /// </summary>
        private void FillMozoo()
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                List<MozooInvoiceModel> mozooInvoices = db.MozooInvoiceRepository
                    .GetAll().ToList();
                cbxMozoo.DisplayMemberPath = "MozooName";
                cbxMozoo.SelectedValuePath = "ID";
                cbxMozoo.ItemsSource = mozooInvoices;
            }
        }
        /// <summary>
        /// Starts with the olgoo list for kind 1; cbxKind_SelectionChanged replaces it when the
        /// kind changes.
        /// </summary>
        private void FillOlgoo()
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                List<OlgooInvoiceModel> olgooInvoices = db.OlgooInvoiceRepository
                    .GetByKind(1).ToList();
                cbxOlgoo.DisplayMemberPath = "OlgooName";
                cbxOlgoo.SelectedValuePath = "Code";
                cbxOlgoo.ItemsSource = olgooInvoices;
            }
        }
        /// <summary>
        /// Flight-kind items show ParvazName and give their ID as the selected value.
        /// </summary>
        private void FillParvaz()
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                List<KindParvazInvoiceModel> parvazInvoices = db.KindParvazInvoiceRepository
                    .GetAll().ToList();
                cbxKindParvaz.DisplayMemberPath = "ParvazName";
                cbxKindParvaz.SelectedValuePath = "ID";
                cbxKindParvaz.ItemsSource = parvazInvoices;
            }
        }

   
        /// <summary>
        /// Kind items give their ID as the selected value, which HidByOlgoo and btnAddDetail_Click
        /// cast to int.
        /// </summary>
        private void FillKind()
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                List<KindInvoiceModel> kindInvoices = db.KindInvoiceRepository.GetAll().ToList();
                cbxKind.ItemsSource = kindInvoices;
                cbxKind.DisplayMemberPath = "KindName";
                cbxKind.SelectedValuePath = "ID";
            }
        }
        /// <summary>
        /// The customer list is bound through dsCustomer, while the display and value paths are set
        /// on cbxCustomerSelect.
        /// </summary>
        private void FillKharidarComboBox()
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                IEnumerable<CustomerViewModel.ForList> customers = db.CustomerRepository
                    .GetAllForList(0, 1000000, 1);

                itemcbxCustomer
                    = new ObservableCollection<CustomerViewModel.ForList>(customers);

                cbxCustomerSelect.DisplayMemberPath = "CustomerName";
                cbxCustomerSelect.SelectedValuePath = "Code";
                dsCustomer.ItemsSource = itemcbxCustomer;
            }
        }
        /// <summary>
        /// Each reference is shown and selected by its TaxId. For Excel imports the list is not
        /// loaded.
        /// </summary>
        private void FillMarja()
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                if (fromExcel==false)
                {
                    IEnumerable<InvoiceViewModel.ForListMarja> marjas = db.InvoiceRepository.GetForListMarja();
                    itemcbxMarja = new ObservableCollection<InvoiceViewModel.ForListMarja>(marjas);
                    cbxMarja.DisplayMemberPath = "TaxId";
                    cbxMarja.SelectedValuePath = "TaxId";
                    cbxMarja.ItemsSource = itemcbxMarja;
                }
            }
        }

        /// <summary>
        /// Guards the marja selection made for a loaded invoice in OpenForm.
        /// </summary>
        bool _firstOpenForMarja = false;
        bool minimized = false;
        public bool SaveInvoice = false;
        public bool SendAllAuto = false;
        
        /// <summary>
        /// Selects payment kind ID 1 by default.
        /// </summary>
        private void FillKindTasvie()
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                List<KindTasvieInvoiceModel> kindTasvieInvoices = db.KindTasvieInvoiceRepository.GetAll().ToList();
                cbxKindTasvie.DisplayMemberPath = "KindTasvieName";
                cbxKindTasvie.SelectedValuePath = "ID";
                cbxKindTasvie.ItemsSource = kindTasvieInvoices;
                cbxKindTasvie.SelectedValue = 1;
            }
        }

        #region Invoice Detail

        /// <summary>
        /// handle add sath
        /// </summary>
        private void btnAddDetail_Click(object sender, RoutedEventArgs e)
        {
            // Opens the detail editor as a modal window owned by this one, for a new row (IDDetail
            // 0). Kind and olgoo are unboxed to int, so both combos must have a selection.
            AddInvoiceDetail win = new AddInvoiceDetail();

            win.ShowInTaskbar = false;
            win.Owner = this;
            win.IDDetail = 0;
            win.KindInvoice = (int)cbxKind.SelectedValue;
            win.OlgooInvoice = (int)cbxOlgoo.SelectedValue;
            win.OpenForm();
            win.ShowDialog();
        }
     

        /// <summary>
        /// Asks for confirmation by item name before removing the row. The Remove triggers
        /// renumbering and new totals, and the grid is then refreshed so the new Radif values are
        /// drawn.
        /// </summary>
        private void btnDeleteRow_Click(object sender, RoutedEventArgs e)
        {
            InvoiceDetailViewModel item = (InvoiceDetailViewModel)datagridInvoiceDetail.SelectedItem;

            if (item != null)
            {
                winMessageDialog win = new winMessageDialog(true, "هشدار",
                    "آیا از حذف  " + item.KalaName + "  اطمینان دارید ؟", "warning");
                win.ShowDialog();
                if (win.DialogResult == true)
                {
                    InvoiceBody.Remove(item);
                    datagridInvoiceDetail.Items.Refresh();
                }
            }
        }
        #endregion
    }
}
