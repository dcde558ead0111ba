/*
 * A WPF window that creates or edits a KalaModel record through UnitOfWork repositories. The
 * caller sets IDKala and then calls OpenForm, which fills the kind, unit and status lists and then
 * either blanks the inputs and proposes a code (IDKala 0) or loads the stored record and locks its
 * code. Saving validates the inputs, builds a model, inserts or updates it, shows a fresh
 * usercontrolKala in the main window's frame and closes. A toggle button shrinks the window to a
 * small strip near the main window and restores it again, and Escape and Ctrl+S are mapped to exit
 * and save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObtaRex.MainPages;
using ObtaRex.Models;
using ObtaRex.UtilityPages;

namespace ObtaRex.AddPages
{
    /// <summary>
    /// Interaction logic for AddKala.xaml
    /// </summary>
    public partial class AddKala : Window
    {
        /// <summary>
        /// FillVahedCombo replaces this with a new collection holding the loaded VahedModel list
        /// each time it runs.
        /// </summary>
        public ObservableCollection<VahedModel> vahed = new ObservableCollection<VahedModel>();

        /// <summary>
        /// 0 selects create mode; any other value is the ID of the record to edit, and it must be
        /// set before OpenForm runs.
        /// </summary>
        public long IDKala = 0;
        /// <summary>
        /// True while btnMinimize_Click has shrunk the window to its strip; every click flips it.
        /// </summary>
        bool minimized = false;

        public AddKala()
        {
            InitializeComponent();
        }

        public void OpenForm()
        {
            // The lists are loaded first because ClearInputs and FillInputs pick entries by
            // SelectedValue or SelectedIndex, which only match once the items are present.
            FillKindCombo();
            FillVahedCombo();
            FillKindStatus();
            if (IDKala == 0)
            {
                ClearInputs();
            }
            else
            {
                // Inserts store ID equal to Code, so locking the code box in edit mode keeps the
                // edited record's Code matching the IDKala it is saved under.
                btnMinimize.Visibility = Visibility.Collapsed;
                txtCodeHesabdari.IsReadOnly = true;
                FillInputs();
            }
        }

        private void FillInputs()
        {
            using var unitOfWork = new UnitOfWork(AppSetting.DbName);
            var res = unitOfWork.KalaRepository.GetById(IDKala);
            txtCodeHesabdari.Text = res.Code.ToString();
            txtIdTax.Text = res.TaxId;
            txtName.Text = res.KalaName;
            // SelectedValue is matched against each item's ID, because Fill*Combo set
            // SelectedValuePath to "ID".
            cmbKind.SelectedValue = res.Kind;
            cbxVahedSelect.SelectedValue = res.Vahed;
            txtTax.Text = res.NerkhArzesh.ToString();
            txtNerkhSaierVojooh.Text = res.NerkhVojooh.ToString();
            txtSaierVojooh.Text = res.MozooVojooh;
            txtSaierMaliat.Text = res.MozooSaierMaliat;
            txtBarcode.Text = res.Barcode;
            txtNerkhSaierMaliat.Text = res.NerkhSaierMaliat.ToString();
            cmbStatus.SelectedValue = res.Status;
            txtNerkhPishfarzOjrat.Text = res.NerkhPishfarzOjrat;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CheckInputs())
                {
                    // New records get one of these 20 colours at random as BgColor; the update
                    // path below overwrites it with the stored colour, so an edit keeps the
                    // original.
                    List<string> bgColors = new List<string>
                        { "#F44336", "#E91E63", "#9C27B0", "#673AB7", "#3F51B5", "#2196F3", "#03A9F4", "#00BCD4", "#009688", "#4CAF50", "#8BC34A", "#CDDC39", "#FFEB3B", "#FFC107", "#FF9800", "#FF5722", "#795548", "#9E9E9E", "#607D8B", "#333333" };

                    Random random = new Random();
                    int index = random.Next(bgColors.Count);
                    string randomColor = bgColors[index];

                    // Any parse failure here throws: non-numeric code or rate text, or a null kind
                    // or status selection. It lands in the catch below and the window stays open.
                    // CharName takes the first character of the untrimmed name, so a leading space
                    // becomes that character. NerkhPishfarzOjrat is kept as text rather than
                    // parsed.
                    var newKala = new KalaModel
                    {
                        Code = long.Parse(txtCodeHesabdari.Text),
                        CharName = txtName.Text.Substring(0, 1),
                        TaxId = txtIdTax.Text.Trim(),
                        KalaName = txtName.Text.Trim(),
                        Kind = int.Parse(cmbKind.SelectedValue.ToString()!),
                        Vahed = int.Parse(cbxVahedSelect.SelectedValue.ToString()!),
                        NerkhArzesh = double.Parse(Utilities.ZeroIfEmpty(txtTax.Text)),
                        NerkhVojooh = double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierVojooh.Text)),
                        MozooVojooh = txtSaierVojooh.Text,
                        MozooSaierMaliat = txtSaierMaliat.Text,
                        NerkhSaierMaliat = double.Parse(Utilities.ZeroIfEmpty(txtNerkhSaierMaliat.Text)),
                        BgColor = randomColor,
                        Barcode = txtBarcode.Text.Trim(),
                        NerkhPishfarzOjrat = Utilities.ZeroIfEmpty(txtNerkhPishfarzOjrat.Text.Trim()),
                        Status = int.Parse(cmbStatus.SelectedValue.ToString()!)
                    };

                    if (IDKala == 0)
                    {
                        using var unitOfWork = new UnitOfWork(AppSetting.DbName);
                        // The accounting code doubles as the key. CheckInputs has already rejected
                        // a code that CheckCode reports as existing.
                        newKala.ID = newKala.Code;
                        unitOfWork.KalaRepository.Insert(newKala);
                        unitOfWork.KalaRepository.Save();
                    }
                    else
                    {
                        // The first unit of work only reads the stored colour and is disposed
                        // before a second one performs the update with the newly built model.
                        using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
                        {
                            var res = unitOfWork.KalaRepository.GetById(IDKala);
                            newKala.BgColor = res.BgColor;
                            newKala.ID = IDKala;
                        }

                        using (var unitOfWork2 = new UnitOfWork(AppSetting.DbName))
                        {
                            unitOfWork2.KalaRepository.Update(newKala);
                            unitOfWork2.KalaRepository.Save();
                        }
                    }

                    MainWindow parentContainer = (MainWindow)Application.Current.MainWindow!;
                    // Navigating to null and then to a new usercontrolKala makes the frame show a
                    // newly constructed page instead of keeping the current instance.
                    parentContainer.frmMain.NavigationService.Navigate(null);
                    parentContainer.frmMain.NavigationService.Navigate(new usercontrolKala());

                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, the database or navigation ends up here and is shown
                // with its message in an error dialog.
                winMessageDialog winMessageDialog = new(false, "خطا", "خطای اطلاعات ورودی" + Environment.NewLine + ex.Message,
                    "error");
                winMessageDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing an info dialog and focusing
        /// the offending box (the unit combo gets no focus). Only exactly empty text fails, so
        /// whitespace passes. Kind and status are not checked here.
        /// </summary>
        private bool CheckInputs()
        {
            if (txtCodeHesabdari.Text == "")
            {
                winMessageDialog winMessageDialog = new(false, "اطلاعات", "لطفا کد در سیستم حسابداری را وارد نمایید",
                    "info");
                winMessageDialog.ShowDialog();
                Keyboard.Focus(txtCodeHesabdari);
                return false;
            }

            if (txtName.Text == "")
            {
                winMessageDialog winMessageDialog = new(false, "اطلاعات", "لطفا نام کالا را وارد نمایید", "info");
                winMessageDialog.ShowDialog();
                Keyboard.Focus(txtName);
                return false;
            }

            if (txtIdTax.Text == "")
            {
                winMessageDialog winMessageDialog = new(false, "اطلاعات", "لطفا شناسه یکتا کالا را وارد نمایید", "info");
                winMessageDialog.ShowDialog();
                Keyboard.Focus(txtIdTax);
                return false;
            }

            if (cbxVahedSelect.SelectedValue == null)
            {
                winMessageDialog winMessageDialog = new(false, "اطلاعات", "لطفا واحد کالا را وارد نمایید", "info");
                winMessageDialog.ShowDialog();
                return false;
            }

            using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                // long.Parse throws on non-numeric text such as "12a"; btnSave_Click's catch shows
                // that error. In edit mode the duplicate result is ignored, because the code is
                // the record's own.
                bool ch = unitOfWork.KalaRepository.CheckCode(long.Parse(txtCodeHesabdari.Text));
                if (ch == true && IDKala == 0)
                {
                    winMessageDialog winMessageDialog =
                        new(false, "اطلاعات", "کد سیستم حسابداری وارد شده تکراری می باشد لطفا از کد دیگری استفاده نمایید",
                            "info");
                    winMessageDialog.ShowDialog();
                    Keyboard.Focus(txtCodeHesabdari);
                    return false;
                }
            }

            return true;
        }

        public void ClearInputs()
        {
            txtName.Text = "";
            // This blank is replaced below by the value from GetMaxCode.
            txtCodeHesabdari.Text = "";
            txtIdTax.Text = "";
            cmbKind.SelectedIndex = 0;
            // Preselects the unit whose ID is 1627, and status is set to the second entry of the
            // status list.
            cbxVahedSelect.SelectedValue = 1627;
            txtTax.Text = "0";
            txtSaierVojooh.Text = "";
            txtNerkhSaierVojooh.Text = "0";
            txtSaierMaliat.Text = "";
            txtNerkhSaierMaliat.Text = "0";
            cmbStatus.SelectedIndex = 1;
            txtNerkhPishfarzOjrat.Text = "0";

            using (var unitOfWork = new UnitOfWork(AppSetting.DbName))
            {
                var newCode = unitOfWork.KalaRepository.GetMaxCode();
                txtCodeHesabdari.Text = newCode.ToString();
            }
        }

        public void FillVahedCombo()
        {
            using var unitOfWork = new UnitOfWork(AppSetting.DbName);
            List<VahedModel> vahedList = unitOfWork.VahedRepository.GetAll().ToList();

            // The unit list is given to dsVahed, while display and value paths are set on
            // cbxVahedSelect, so its selection compares against VahedModel.ID.
            dsVahed.ItemsSource = vahedList;

            cbxVahedSelect.DisplayMemberPath = "VahedName";
            cbxVahedSelect.SelectedValuePath = "ID";
            vahed = new ObservableCollection<VahedModel>(vahedList);
        }

        public void FillKindCombo()
        {
            using var unitOfWork = new UnitOfWork(AppSetting.DbName);
            List<KindKalaModel> kindList = unitOfWork.KindKalaRepository.GetAll().ToList();

            cmbKind.ItemsSource = kindList;
            cmbKind.DisplayMemberPath = "KindName";
            cmbKind.SelectedValuePath = "ID";
        }

        public void FillKindStatus()
        {
            using var unitOfWork = new UnitOfWork(AppSetting.DbName);
            List<StatusModel> statusList = unitOfWork.StatusRepository.GetAll().ToList();

            cmbStatus.ItemsSource = statusList;
            cmbStatus.DisplayMemberPath = "StatusName";
            cmbStatus.SelectedValuePath = "ID";
        }

        private void btnSearchTaxId_Click(object sender, RoutedEventArgs e)
        {
            // The search window is modal and owned by the main window; its TaxIdValue and TaxValue
            // are copied into the boxes unconditionally once it closes.
            winStuffSearch winStuffSearch = new winStuffSearch();
            winStuffSearch.ShowInTaskbar = false;
            winStuffSearch.Owner = Application.Current.MainWindow;
            winStuffSearch.ShowDialog();
            txtIdTax.Text = winStuffSearch.TaxIdValue;
            txtTax.Text = winStuffSearch.TaxValue;
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            double mainLeft = Application.Current.MainWindow.Left;
            // The main window's bottom edge, used to dock the strip when the main window is not
            // maximized.
            double mainTop = Application.Current.MainWindow.Top +
                             Application.Current.MainWindow.ActualHeight;

            // Restoring brings back the 800x500 size and recentres on the primary screen only if
            // an edge lies off screen. For example, on a 1920x1080 screen with Top at 900, 900+500
            // exceeds 1080, so the window moves to Left 560, Top 290.
            if (minimized)
            {
                icoMinimize.Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.WindowMinimize;
                this.Height = 500;
                this.Width = 800;

                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;

                double windowLeft = Left;
                double windowTop = Top;
                double windowWidth = Width;
                double windowHeight = Height;

                double targetLeft = (screenWidth / 2) - (windowWidth / 2);
                double targetTop = (screenHeight / 2) - (windowHeight / 2);

                // بررسی برای قرار گرفتن پنجره در محدوده صفحه
                if (windowLeft < 0 || windowTop < 0 || windowLeft + windowWidth > screenWidth ||
                    windowTop + windowHeight > screenHeight)
                {
                    Left = targetLeft;
                    Top = targetTop;
                }
            }
            else
            {
                icoMinimize.Kind = MahApps.Metro.IconPacks.PackIconMaterialKind.WindowMaximize;
                // When the main window is maximized, the strip sits 10 px from the left and 70 px
                // above the main window's height. Otherwise it aligns with the main window's left
                // edge, and mainTop - 55 puts the 55 px strip's lower edge on that window's
                // bottom.
                if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                {
                    this.Left = 10;
                    this.Top = Application.Current.MainWindow.ActualHeight - 70;
                }
                else
                {
                    this.Left = mainLeft;
                    this.Top = mainTop - 55;
                }

                // The strip size is applied after positioning. The restore branch sets its size
                // before the bounds check, so that check uses 800x500.
                this.Height = 55;
                this.Width = 250;
            }

            minimized = !minimized;
        }

        /// <summary>
        /// PreviewKeyDown sees keys before the focused text box does. Marking them handled stops
        /// Escape or Ctrl+S from reaching the control.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btnExit_Click(sender, e);
                e.Handled = true;
            }

            // Modifiers must equal Control exactly, so Ctrl+Shift+S does not save.
            if (e.Key == Key.S && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                btnSave_Click(sender, e);
                e.Handled = true;
            }
        }
    }
}
