/*
 * A WPF dialog that collects one invoice payment (payment kind, amount and optional card and trace
 * details) and puts it into the InvoicePay list of the first open AddInvoice window. The caller
 * sets IDPay, KindInvoice and, for an edit, payForUpdate and IndexPayForUpdate, then calls
 * OpenForm, which loads the payment kinds, fills the inputs for an edit and sets which detail
 * fields are visible. btnAddPay_Click runs CheckInputData, builds an InvoicePayViewModel, and then
 * either appends it or replaces the edited entry. When KindInvoice is 3, every detail field is
 * required and stays visible.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using MahApps.Metro.IconPacks;
using System.Windows.Controls;
using ObtaRex.Models;
using ObtaRex.UtilityPages;
using ObtaRex.ViewModels;
using DataGrid = System.Windows.Controls.DataGrid;

namespace ObtaRex.AddPages
{
    /// <summary>
    /// Interaction logic for AddInvoicePay.xaml
    /// </summary>
    public partial class AddInvoicePay : Window
    {
        /// <summary>
        /// Zero means add mode, where each save appends and the window stays open; any other value
        /// means edit mode, where the entry at IndexPayForUpdate is replaced and the window closes.
        /// </summary>
        public int IDPay = 0;
        public int KindInvoice;
        public int IndexPayForUpdate;
        public InvoicePayViewModel payForUpdate;
        private static readonly Regex _regex = new Regex("[^0-9.-]+");
        /// <summary>
        /// Tracks whether the optional detail fields are shown. HideInputs resets it to false, and
        /// btnShowHideInputs_Click flips it.
        /// </summary>
        bool showItems = false;
        /// <summary>
        /// When true, the success notification after an add is skipped, while the inputs are still
        /// cleared.
        /// </summary>
        public bool fromExcel = false;

        public AddInvoicePay()
        {
            InitializeComponent();
            // The date picker opened in txtDatePay_GotFocus receives this name together with the
            // text box name "txtDatePay".
            this.Name = "winAddInvoicePay";
        }
        public void OpenForm()
        {
            // The kinds are loaded first, so that in edit mode FillInputs can select the saved
            // kind in place of the default index.
            FillKind();
            if (IDPay != 0)
                FillInputs();
            HideInputs();
            cbxKindSelect.Focus();
        }
        void HideInputs()
        {
            // Kind 3 requires every detail field in CheckInputData, so it keeps them visible and
            // hides the toggle. Every other kind starts with them hidden and the toggle shown.
            if (KindInvoice != 3)
            {
                btnShowHideInputs.Visibility = Visibility.Visible;
                btnShowHideInputs.ToolTip = "نمایش آیتم های اختیاری";
                lblDatePay.Visibility = Visibility.Hidden;
                txtDatePay.Visibility = Visibility.Hidden;
                lblNumKart.Visibility = Visibility.Hidden;
                txtNumKart.Visibility = Visibility.Hidden;
                lblNumPeygiri.Visibility = Visibility.Hidden;
                txtNumPeygiri.Visibility = Visibility.Hidden;
                lblNationalCode.Visibility = Visibility.Hidden;
                txtNationalCode.Visibility = Visibility.Hidden;
                lblNumSwich.Visibility = Visibility.Hidden;
                txtNumSwich.Visibility = Visibility.Hidden;
                lblNumPazirande.Visibility = Visibility.Hidden;
                txtNumPazirande.Visibility = Visibility.Hidden;
                lblNumPayane.Visibility = Visibility.Hidden;
                txtNumPayane.Visibility = Visibility.Hidden;
                showItems = false;
                return;
            }
            btnShowHideInputs.Visibility = Visibility.Hidden;
        }
        void FillInputs()
        {
            // Selection is by ID, because FillKind sets SelectedValuePath to "ID".
            cbxKindSelect.SelectedValue = payForUpdate.KindPardakht;
            txtDatePay.Text = payForUpdate?.DatePay;
            txtSumPay.Text = payForUpdate.SumPay.ToString();
            txtNumKart.Text = payForUpdate?.NumKart;
            txtNumPeygiri.Text = payForUpdate?.NumPeygiri;
            txtNationalCode.Text = payForUpdate?.NationalCode;
            txtNumSwich.Text = payForUpdate?.NumSwich;
            txtNumPazirande.Text = payForUpdate?.NumPazirande;
            txtNumPayane.Text = payForUpdate?.NumPayane;
        }
        void ClearInputs()
        {
            txtDatePay.Text = "";
            txtSumPay.Text = "";
            txtNumKart.Text = "";
            txtNumPeygiri.Text = "";
            txtNationalCode.Text = "";
            txtNumSwich.Text = "";
            txtNumPazirande.Text = "";
            txtNumPayane.Text = "";
        }
        private void FillKind()
        {
            using (var db = new UnitOfWork(AppSetting.DbName))
            {
                // The combo shows KindName and returns ID as SelectedValue. The list is bound
                // through dsKind, and the third kind is the default choice.
                var cats = db.KindPardakhtRepository.GetAll().ToList();
                cbxKindSelect.DisplayMemberPath = "KindName";
                cbxKindSelect.SelectedValuePath = "ID";
                dsKind.ItemsSource = cats;
                cbxKindSelect.SelectedIndex = 2;
            }
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove is only called while the left button is down, so other buttons cannot start
            // a drag of the window.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                this.DragMove();
            }
        }
        public void btnAddPay_Click(object sender, RoutedEventArgs e)
        {
            if (CheckInputData() == true)
            {
                // KindName is read through dynamic from the selected kind object and stored
                // alongside its ID in KindPardakhtName.
                var value = cbxKindSelect.SelectedItem;
                string name = ((dynamic)value).KindName;
                try
                {
                    InvoicePayViewModel payItem = new InvoicePayViewModel()
                    {
                        KindPardakht = (int)cbxKindSelect.SelectedValue,
                        KindPardakhtName = name,
                        DatePay = txtDatePay.Text,
                        SumPay = double.Parse(txtSumPay.Text),
                        NumKart = txtNumKart.Text,
                        NumPeygiri = txtNumPeygiri.Text,
                        NationalCode = txtNationalCode.Text,
                        NumSwich = txtNumSwich.Text,
                        NumPazirande = txtNumPazirande.Text,
                        NumPayane = txtNumPayane.Text,
                    };
                    // If no AddInvoice window is open, invoicePayList is null and the Add or the
                    // indexer throws, which is also reported by the catch.
                    var winParent = Application.Current.Windows.OfType<AddInvoice>().FirstOrDefault();
                    var invoicePayList = winParent?.InvoicePay;

                    if (IDPay == 0)
                    {
                        invoicePayList.Add(payItem);
                        // After an add, the inputs are cleared and the amount box is focused, so
                        // several payments can be entered one after another. The kind selection is
                        // kept.
                        ClearInputs();
                        if (!fromExcel)
                        {
                            winNotification win = new winNotification("پرداخت جدید با موفقیت در صورت حساب افزوده شد", "success");
                            win.ShowInTaskbar = false;
                            win.Owner = Application.Current.MainWindow;
                            win.Show();
                        }
                        txtSumPay.Focus();
                    }
                    else
                    {
                        // The row number (Radif) of the original entry is carried over, so the
                        // replacement keeps its place in the numbering.
                        payItem.Radif = payForUpdate.Radif;
                        invoicePayList[IndexPayForUpdate] = payItem;
                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    winMessageDialog winMessage =
                    new winMessageDialog(false, "خطا", "خطای ثبت اطلاعات" + Environment.NewLine + ex.Message, "error");
                    winMessage.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Checks the fields in a fixed order. The first failure shows an info dialog, moves
        /// keyboard focus to that field and returns false, so only one message appears per attempt.
        /// Both "" and "0" count as missing, but the comparison is on raw text, so "00" or " "
        /// passes. For KindInvoice 3, date, card number, trace number, national code, switch,
        /// acceptor and terminal are all required as well.
        /// </summary>
        bool CheckInputData()
        {
            if (cbxKindSelect.SelectedValue == null)
            {
                winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا روش پرداخت را انتخاب نمایید", "info");
                winMessage.ShowDialog();
                Keyboard.Focus(cbxKindSelect);
                return false;
            }
            if (txtSumPay.Text == "0" || txtSumPay.Text == "")
            {
                winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا مبلغ پرداخت را وارد نمایید", "info");
                winMessage.ShowDialog();
                Keyboard.Focus(txtSumPay);
                return false;
            }
            if (KindInvoice == 3)
            {
                if (txtDatePay.Text == "0" || txtDatePay.Text == "")
                {
                    winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا تاریخ را وارد نمایید", "info");
                    winMessage.ShowDialog();
                    Keyboard.Focus(txtDatePay);
                    return false;
                }
                if (txtNumKart.Text == "0" || txtNumKart.Text == "")
                {
                    winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا شماره کارت پرداخت کننده را وارد نمایید", "info");
                    winMessage.ShowDialog();
                    Keyboard.Focus(txtNumKart);
                    return false;
                }
                if (txtNumPeygiri.Text == "0" || txtNumPeygiri.Text == "")
                {
                    winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا شماره پیگیری/شماره مرجع را وارد نمایید", "info");
                    winMessage.ShowDialog();
                    Keyboard.Focus(txtNumPeygiri);
                    return false;
                }
                if (txtNationalCode.Text == "0" || txtNationalCode.Text == "")
                {
                    winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا شماره ملی پرداخت کننده را وارد نمایید", "info");
                    winMessage.ShowDialog();
                    Keyboard.Focus(txtNationalCode);
                    return false;
                }
                if (txtNumSwich.Text == "0" || txtNumSwich.Text == "")
                {
                    winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا شماره سوییچ پرداخت را وارد نمایید", "info");
                    winMessage.ShowDialog();
                    Keyboard.Focus(txtNumSwich);
                    return false;
                }
                if (txtNumPazirande.Text == "0" || txtNumPazirande.Text == "")
                {
                    winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا شماره پذیرنده فروشگاهی را وارد نمایید", "info");
                    winMessage.ShowDialog();
                    Keyboard.Focus(txtNumPazirande);
                    return false;
                }
                if (txtNumPayane.Text == "0" || txtNumPayane.Text == "")
                {
                    winMessageDialog winMessage = new winMessageDialog(false, "اطلاعیه", "لطفا شماره پایانه را وارد نمایید", "info");
                    winMessage.ShowDialog();
                    Keyboard.Focus(txtNumPayane);
                    return false;
                }
            }
            return true;
        }
        private void txtSumPay_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true discards the typed text. For example, "5" and "." are
            // accepted, while "a" and "-" are rejected.
            Regex regex = new Regex("[^0-9.]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }
        private void btnShowHideInputs_Click(object sender, RoutedEventArgs e)
        {
            Visibility v;
            // The new visibility v is worked out from the current state before showItems is
            // flipped. A click while hidden therefore shows all seven label and box pairs and
            // switches the icon to the collapse form.
            if (showItems)
            {
                v = Visibility.Hidden;
                btnShowHideInputs.ToolTip = "نمایش آیتم های اختیاری";
                icoShowHide.Kind = PackIconMaterialKind.UnfoldMoreHorizontal;
            }
            else
            {
                v = Visibility.Visible;
                btnShowHideInputs.ToolTip = "مخفی کردن آیتم های اختیاری";
                icoShowHide.Kind = PackIconMaterialKind.UnfoldLessHorizontal;
            }
            showItems = !showItems;
            lblDatePay.Visibility = v;
            txtDatePay.Visibility = v;
            lblNumKart.Visibility = v;
            txtNumKart.Visibility = v;
            lblNumPeygiri.Visibility = v;
            txtNumPeygiri.Visibility = v;
            lblNationalCode.Visibility = v;
            txtNationalCode.Visibility = v;
            lblNumSwich.Visibility = v;
            txtNumSwich.Visibility = v;
            lblNumPazirande.Visibility = v;
            txtNumPazirande.Visibility = v;
            lblNumPayane.Visibility = v;
            txtNumPayane.Visibility = v;
        }
        private void txtDatePay_GotFocus(object sender, RoutedEventArgs e)
        {
            // Utilities converts the box's current text into a DateTime that seeds the picker. The
            // picker is opened modally, owned by this window, each time the box gains focus.
            DateTime currentdate = Utilities.ConvertToMiladiWithTimeText(txtDatePay.Text);
            winDatePicker win = new winDatePicker(this.Name, "txtDatePay", currentdate);
            win.Owner = this;
            win.ShowDialog();
        }
        /// <summary>
        /// Lets other code set the payment kind by its ID. A code of 0 clears the selection, which
        /// makes CheckInputData stop on the kind check. Any other code is cast to int so that it
        /// matches the int ID values; for example, 4L selects the kind whose ID is 4.
        /// </summary>
        public void cbxKindChangeValu(long code)
        {
            cbxKindSelect.SelectedValue = (code != 0) ? (object)(int)code : null;
        }
        private void txtDatePay_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A box that already has focus does not raise GotFocus again, so a further click
            // reopens the picker through this handler.
            if (txtDatePay.IsFocused)
                txtDatePay_GotFocus(sender, e);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window and F12 submits, just as the buttons do. Handled stops the
            // key from reaching the focused control.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                btnExit_Click(sender, e);
                e.Handled = true;
            }
            if (e.Key == System.Windows.Input.Key.F12)
            {
                btnAddPay_Click(sender, e);
                e.Handled = true;
            }
        }
    }
}
