/*
 * A WPF dialog window that adds a new customer or edits a stored one. The caller sets IDCustomer
 * and then calls OpenForm, which fills the kind and status combo boxes and then either resets the
 * inputs with a proposed code (zero means add) or loads the stored record. Saving runs
 * CheckInputs, builds a CustomerModel from the controls, and inserts or updates it through a
 * short-lived UnitOfWork. It then reloads the customer page in the main window's frame and closes.
 * An economic-code lookup against the tax API can prefill fields, and a toggle shrinks the window
 * to a small strip beside the main window.
 */
using ObtaRex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ObtaRex.AddPages
{
    public partial class AddCustomer : Window
    {
        /// <summary>
        /// Zero selects add mode and any other value is the ID of the record to edit. It must be
        /// set before OpenForm, because OpenForm, CheckInputs and btnSave_Click all branch on it.
        /// </summary>
        public long IDCustomer = 0;
        /// <summary>
        /// Each btnMinimize_Click reads this flag to pick shrink or restore, then flips it.
        /// </summary>
        bool minimized = false;

        public AddCustomer()
        {
            InitializeComponent();
        }
        public void OpenForm()
        {
            // The combos get their ItemsSource before ClearInputs or FillInputs set SelectedIndex
            // or SelectedValue, since a selection needs items to match.
            FillKindCombo();
            FillKindStatus();

            if (IDCustomer == 0)
            {
                ClearInputs();
            }
            else
            {
                // In edit mode the strip toggle is hidden and the code cannot be changed. The
                // update always uses IDCustomer as the ID, whatever the code box holds.
                btnMinimize.Visibility = Visibility.Collapsed;
                txtCodeHesabdari.IsReadOnly = true;
                FillInputs();
            }
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, so only left-button presses start
            // a drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // On failure CheckInputs has already shown its message and moved focus, so nothing
                // is saved.
                if (CheckInputs())
                {
                    List<string> allColors = new List<string>() {
                    "#F44336", "#E91E63", "#9C27B0", "#673AB7", "#3F51B5", "#2196F3", "#03A9F4", "#00BCD4", "#009688", "#4CAF50", "#8BC34A", "#CDDC39", "#FFEB3B", "#FFC107", "#FF9800", "#FF5722", "#795548", "#9E9E9E", "#607D8B", "#333333"
                    };
                    // Next(Count) returns 0 to 19 for these 20 entries. The picked color is kept
                    // only for new records; the edit path replaces it with the stored color.
                    Random random = new Random();
                    int index = random.Next(allColors.Count);
                    string selectedColor = allColors[index];

                    // long.Parse and int.Parse throw on empty or non-numeric text, and a null
                    // combo selection throws on ToString. All of these land in the catch below.
                    // Substring(0,1) needs a non-empty name, which CheckInputs requires.
                    CustomerModel obj = new CustomerModel()
                    {
                        CustomerName = txtName.Text,
                        Code = long.Parse(txtCodeHesabdari.Text),
                        CharName = txtName.Text.Substring(0,1),
                        NationalCode = txtNationalCode.Text.Trim(),
                        Kind = int.Parse(cmbKind.SelectedValue.ToString()),
                        CodeEghtesadi = txtCodeEghtesadi.Text.Trim(),
                        CodePosti = txtPostalCode.Text.Trim(),
                        Tell = txtTell.Text.Trim(),
                        Address = txtAddress.Text,
                        BgColor = selectedColor,
                        CodeShobe=txtCodeShobe.Text.Trim(),
                        ShomareGharardad=txtGharardad.Text.Trim(),
                        PassportId=txtPassportId.Text.Trim(),
                        Status= int.Parse(cmbStatus.SelectedValue.ToString())
                    };

                    if (IDCustomer == 0)
                    {
                        using(var unitOfwork = new UnitOfWork(AppSetting.DbName))
                        {
                            // A new record's ID is its accounting code, so the duplicate-code
                            // check in CheckInputs also keeps IDs distinct.
                            obj.ID = obj.Code;
                            unitOfwork.CustomerRepository.Insert(obj);
                            unitOfwork.CustomerRepository.Save();
                        }
                    }
                    else
                    {
                        using (var unitOfwork = new UnitOfWork(AppSetting.DbName))
                        {
                            // The stored record is read only to carry its BgColor over, so editing
                            // never changes a customer's color.
                            CustomerModel obj2 = unitOfwork.CustomerRepository.GetById(IDCustomer);
                            obj.BgColor = obj2.BgColor;
                            obj.ID = IDCustomer;
                        }
                        // The update runs in a second unit of work, opened after the read's unit
                        // of work is disposed.
                        using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                        {
                            unitOfWork.CustomerRepository.Update(obj);
                            unitOfWork.CustomerRepository.Save();
                        }
                    }
                    MainWindow win = (MainWindow)App.Current.MainWindow;
                    // The frame is cleared first and then given a fresh customer page, so the list
                    // is rebuilt from the database and shows the saved data.
                    win.frmMain.NavigationService.Navigate(null);
                    win.frmMain.NavigationService.Navigate(new MainPages.usercontrolCustomer());
                    this.Close();


                }
            }
            catch (Exception ex)
            {
                // Any parse or database error leaves the window open with the user's input intact.
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطای اطلاعات ورودی" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows a dialog, focuses the
        /// field and returns false. A duplicate code blocks saving only in add mode. A duplicate
        /// national code only warns, and saving continues unless the dialog's DialogResult is
        /// false.
        /// </summary>
        private bool CheckInputs()
        {
            if (txtCodeHesabdari.Text == "")
            {
                winMessageDialog win = new winMessageDialog(false, "اطلاعات", "لطفا کد در سیستم حسابداری را وارد نمایید", "info");
                win.ShowDialog();
                Keyboard.Focus(txtCodeHesabdari);
                return false;
            }
            if (txtName.Text == "")
            {
                winMessageDialog win = new winMessageDialog(false, "اطلاعات", "لطفا نام طرف حساب را وارد نمایید", "info");
                win.ShowDialog();
                Keyboard.Focus(txtName);
                return false;
            }
            using (var unitOfwork = new UnitOfWork(AppSetting.DbName))
            {
                // long.Parse throws on a non-numeric code. There is no catch here, so when called
                // from btnSave_Click the error reaches that method's catch.
                if (unitOfwork.CustomerRepository.CheckCode(long.Parse(txtCodeHesabdari.Text)) && IDCustomer == 0)
                {
                    winMessageDialog win = new winMessageDialog(false, "اطلاعات", "کد سیستم حسابداری وارد شده تکراری می باشد لطفا از کد دیگری استفاده نمایید", "info");
                    win.ShowDialog();
                    Keyboard.Focus(txtCodeHesabdari);
                    return false;
                }
                // CheckNationalCode runs before the empty test, but an empty national code never
                // triggers the warning.
                if (unitOfwork.CustomerRepository.CheckNationalCode(txtNationalCode.Text) && IDCustomer == 0 && txtNationalCode.Text!=""&& txtNationalCode.Text!=null)
                {
                    winMessageDialog win = new winMessageDialog(true, "هشدار", "کد ملی وارد شده تکراری میباشد"+Environment.NewLine+"آیا مایل به ذخیره می باشید؟", "warning");
                    win.ShowDialog();
                    if (win.DialogResult == false)
                    {
                        Keyboard.Focus(txtNationalCode);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Kind is reset to the first item and status to the second.
        /// </summary>
        public void ClearInputs()
        {
            txtName.Text = "";
            txtCodeHesabdari.Text = "";
            txtNationalCode.Text = "";
            cmbKind.SelectedIndex = 0;
            txtCodeEghtesadi.Text = "";
            txtPostalCode.Text = "";
            txtTell.Text = "";
            txtAddress.Text = "";
            txtPassportId.Text = "";
            txtGharardad.Text = "";
            cmbStatus.SelectedIndex = 1;
            // The code box is then overwritten with whatever GetMaxCode returns, as the proposed
            // code for a new record.
            using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                long id = (unitOfWork.CustomerRepository.GetMaxCode());
                txtCodeHesabdari.Text = id.ToString();
            }

        }
        /// <summary>
        /// SelectedValuePath is ID, so cmbKind.SelectedValue yields the kind ID that btnSave_Click
        /// parses with int.Parse.
        /// </summary>
        public void FillKindCombo()
        {
            using (var unitOfwork = new UnitOfWork(AppSetting.DbName))
            {
                List<KindCustomerModel> lst = unitOfwork.KindCustomerRepository.GetAll().ToList();
                cmbKind.ItemsSource = lst;
                cmbKind.DisplayMemberPath = "KindName";
                cmbKind.SelectedValuePath = "ID";
            }
        }
        /// <summary>
        /// SelectedValue matches combo items by their ID, so the combos must already be filled.
        /// </summary>
        private void FillInputs()
        {
            using (var unitOfwork = new UnitOfWork(AppSetting.DbName))
            {
                CustomerModel obj = unitOfwork.CustomerRepository.GetById(IDCustomer);
                txtName.Text = obj.CustomerName;
                txtCodeHesabdari.Text = obj.Code.ToString();
                txtNationalCode.Text = obj.NationalCode;
                cmbKind.SelectedValue = obj.Kind;
                txtCodeEghtesadi.Text = obj.CodeEghtesadi;
                txtPostalCode.Text = obj.CodePosti;
                txtTell.Text = obj.Tell;
                txtAddress.Text = obj.Address;
                txtCodeShobe.Text = obj.CodeShobe;
                txtPassportId.Text = obj.PassportId;
                txtGharardad.Text = obj.ShomareGharardad;
                cmbStatus.SelectedValue = obj.Status;
            }
        }
        /// <summary>
        /// Works like FillKindCombo: the status ID becomes SelectedValue and StatusName is
        /// displayed.
        /// </summary>
        public void FillKindStatus()
        {
            using (var unitOfwork = new UnitOfWork(AppSetting.DbName))
            {
                List<StatusModel> lst = unitOfwork.StatusRepository.GetAll().ToList();
                cmbStatus.ItemsSource = lst;
                cmbStatus.DisplayMemberPath = "StatusName";
                cmbStatus.SelectedValuePath = "ID";
            }
        }

        private void btnSearchCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The trimmed economic code is sent to the tax API, and a null result is treated
                // as not found.
                var s = TaxCollectData.Library.Business.TaxApiService.Instance.TaxApis.GetEconomicCodeInformation(txtCodeEghtesadi.Text.Trim());

                if (s != null)
                {
                    // Fields are taken by position from the result's ToString text. For "X{name=A,
                    // status=ACTIVE}" the split gives "X", "name=A", " status=ACTIVE", "", so
                    // arr[1] yields "A" and arr[2] yields "ACTIVE". A value containing a comma or
                    // '=' shifts or truncates fields, and too few parts throw
                    // IndexOutOfRangeException, which is caught below.
                    string[] arr = s.ToString().Split(',', '{','}');

                    string name = arr[1].Split('=')[1].Trim();
                    string status = arr[2].Split('=')[1].Trim();
                    string hagHaghi = arr[3].Split('=')[1].Trim();
                    string codePosti = arr[4].Split('=')[1].Trim();
                    string address = arr[5].Split('=')[1].Trim();
                    string melli = arr[6].Split('=')[1].Trim();


                    // Fields are filled only for an ENABLED or ACTIVE status. A LEGAL result also
                    // sets kind ID 2; otherwise the kind is left unchanged.
                    if (status == "ENABLED" || status == "ACTIVE")
                    {
                        txtName.Text = name;
                        txtNationalCode.Text = melli;
                        if (hagHaghi == "LEGAL")
                            cmbKind.SelectedValue = 2;
                    }
                    else
                    {
                        winMessageDialog win = new winMessageDialog(false, "کد غیرفعال", "کد اقتصادی وارد شده غیر فعال است", "warning");
                        win.ShowDialog();
                    }
                }
                else
                {
                    winMessageDialog win = new winMessageDialog(false, "کد اقتصادی اشتباه", "کد اقتصادی وارد شده معتبر نمی باشد و موجود نیست" + Environment.NewLine + "برای کسب اطلاعات بیشتر از سایت سازمان امور مالیاتی استعلام کنید", "error");
                    win.ShowDialog();
                    // After the dialog closes, the tax authority's inquiry page opens through the
                    // shell.
                    System.Diagnostics.Process.Start("https://tax.gov.ir/action/do/InquiryNationalID");
                }
            }
            catch (Exception ex)
            {
                // Connection and API errors, and parse errors from the positional split, all end
                // up in this dialog.
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطای اتصال به سامانه مودیان" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
            }
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            // These give the main window's bottom-left corner and are read before any resizing;
            // only the shrink path uses them.
            double left = Application.Current.MainWindow.Left;
            double top = Application.Current.MainWindow.Top + Application.Current.MainWindow.ActualHeight;

            if (minimized)
            {
                icoMinimize.Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.WindowMinimize;
                // Restores the full 800x500 size. If the window now lies partly off the primary
                // screen, it is centred: on 1920x1080 a window at Left 1500 has right edge 2300 >
                // 1920, so it moves to Left 560, Top 290.
                this.Height = 500;
                this.Width = 800;


                //گرفتن ابعاد صفحه نمایش
                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;
                //مشخص کردن ابعاد پنجره
                double windowWidth = this.Width;
                double windowHeight = this.Height;
                //گرفتن وضعیت پنجره
                double windowLeft = this.Left;
                double windowTop = this.Top;
                double windowRight = windowLeft + windowWidth;
                double windowBottom = windowTop + windowHeight;
                //اگه خارج از صفحه نمایش داده شد به وسط صفحه منتقل 

                double newLeft = screenWidth / 2 - windowWidth / 2;
                double newTop = screenHeight / 2 - windowHeight / 2;

                if (windowLeft < 0 || windowTop < 0 || windowRight > screenWidth || windowBottom > screenHeight)
                {

                    this.Left = newLeft;
                    this.Top = newTop;

                }

            }
            else
            {
                // Shrinking switches the icon to maximize, so the button offers a restore.
                icoMinimize.Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.WindowMaximize;
                //اگر به صورت تمام صفحه باشد
                if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    // With the main window maximized, the strip goes 10 pixels from the left edge
                    // and 70 pixels above the main window's height.
                    this.Left = 10;
                    this.Top = Application.Current.MainWindow.ActualHeight - 70;
                }
                else
                {
                    // Otherwise the strip aligns with the main window's left edge and sits 55
                    // pixels above its bottom, matching the strip height set below.
                    this.Left = left;
                    this.Top = top - 55;
                }

                this.Height = 55;
                this.Width = 250;

            }
            minimized = !minimized;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled stops further handling of the key. Modifiers must equal Control exactly, so
            // Ctrl+Shift+S does not save.
            if (e.Key == Key.Escape)
            {
                btnExit_Click(sender, e);
                e.Handled = true;
            }
            if (e.Key == Key.S && Keyboard.Modifiers == ModifierKeys.Control)
            {
                btnSave_Click(sender, e);
                e.Handled = true;
            }
        }
    }
}
