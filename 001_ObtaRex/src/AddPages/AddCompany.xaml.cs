/*
 * Creates a company record in the main database, or edits one, from a WPF dialog. The caller sets
 * IDCompany and firstTime and then calls OpenForm before showing the window, because OpenForm
 * reads both to load the status list and existing fields. Saving validates the name and builds or
 * loads the model in one unit of work. For a new company it creates a database file before
 * inserting the row. It then updates the main window's company collection, reloads the company
 * page, and closes with a true result; any exception shows an error and keeps the dialog open.
 */
using System;
using System.Linq;
using System.Windows;
using ObtaRex.MainPages;
using ObtaRex.Models;

namespace ObtaRex.AddPages
{
    /// <summary>
    /// Adds a company (IDCompany 0) or edits one in Maindb. A new company also gets its own
    /// database file, named by its DbName.
    /// </summary>
    public partial class AddCompany : Window
    {
        /// <summary>
        /// Zero selects create mode in both OpenForm and btnSave_Click, so it must be set before
        /// OpenForm runs.
        /// </summary>
        public int IDCompany = 0;
        /// <summary>
        /// True when the program cannot go on without a company, so the form cannot be cancelled.
        /// </summary>
        public bool firstTime = false;

        public AddCompany()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the status list and, for an existing company, the fields.
        /// </summary>
        public void OpenForm()
        {
            // Hiding the exit path only works if firstTime was assigned before this call.
            btnExit.IsEnabled = !firstTime;
            using (var unit = new UnitOfWork("Maindb"))
            {
                cmbStatus.ItemsSource = unit.StatusRepository.GetAll().ToList();
                // New companies default to status 1; for an existing company this is overwritten
                // further down.
                cmbStatus.SelectedValue = 1;
                if (IDCompany == 0)
                    return;
                CompanyModel company = unit.CompanyRepository.GetById(IDCompany);
                txtCompanyName.Text = company.CompanyName;
                txtIdTax.Text = company.IdTax;
                txtCodeEghtesadi.Text = company.CodeEghtesadi;
                txtTell.Text = company.Tell;
                txtPostalCode.Text = company.PostalCode;
                txtCodeShobe.Text = company.CodeShobe;
                txtSabtGharardadId.Text = company.SabtGharardadId;
                txtCodeGomrokEzhar.Text = company.CodeGomrokEzhar;
                txtCodeEghtesadiAzhans.Text = company.CodeEghtesadiAzhans;
                txtAddress.Text = company.Address;
                txtPvKey.Text = company.PvKey;
                txtPubKey.Text = company.PubKey;
                cmbStatus.SelectedValue = company.Status;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Rejecting a blank trimmed name also ensures that the Substring(0, 1) below always
            // has a character to take.
            if (txtCompanyName.Text.Trim() == "")
            {
                new winMessageDialog(false, "اطلاعات", "لطفا نام شرکت را وارد نمایید", "info").ShowDialog();
                return;
            }
            try
            {
                CompanyModel company;
                using (var unit = new UnitOfWork("Maindb"))
                {
                    // A new DbName is "Company" followed by 14 digits of local time, from year
                    // down to second.
                    company = IDCompany == 0
                        ? new CompanyModel { BgColor = "LightSeaGreen", DbName = "Company" + DateTime.Now.ToString("yyyyMMddHHmmss") }
                        : unit.CompanyRepository.GetById(IDCompany);
                    company.CompanyName = txtCompanyName.Text.Trim();
                    company.CharName = company.CompanyName.Substring(0, 1);
                    company.IdTax = txtIdTax.Text.Trim();
                    company.CodeEghtesadi = txtCodeEghtesadi.Text.Trim();
                    company.Tell = txtTell.Text.Trim();
                    company.PostalCode = txtPostalCode.Text.Trim();
                    company.CodeShobe = txtCodeShobe.Text.Trim();
                    company.SabtGharardadId = txtSabtGharardadId.Text.Trim();
                    company.CodeGomrokEzhar = txtCodeGomrokEzhar.Text.Trim();
                    company.CodeEghtesadiAzhans = txtCodeEghtesadiAzhans.Text.Trim();
                    company.Address = txtAddress.Text.Trim();
                    company.PvKey = txtPvKey.Text.Trim();
                    company.PubKey = txtPubKey.Text.Trim();
                    // The unbox to int relies on OpenForm having preselected a status value.
                    company.Status = (int)cmbStatus.SelectedValue;
                    if (IDCompany == 0)
                    {
                        // The file is made first, so a company row never names a missing file.
                        new NewDatabaseContext(company.DbName);
                        // Only new companies are inserted; an edited company was loaded from this
                        // same unit, and Save writes its changes.
                        unit.CompanyRepository.Insert(company);
                    }
                    unit.CompanyRepository.Save();
                }

                if (Application.Current.MainWindow is MainWindow main)
                {
                    // Matching by ID replaces an edited company in place so its list position is
                    // kept; a company not yet listed is appended.
                    var shown = main.CompanyItems.FirstOrDefault(c => c.ID == company.ID);
                    if (shown != null)
                        main.CompanyItems[main.CompanyItems.IndexOf(shown)] = company;
                    else
                        main.CompanyItems.Add(company);
                    // Navigating to null first drops the current page, so the company page is
                    // rebuilt with the updated data.
                    main.frmMain.NavigationService.Navigate(null);
                    main.frmMain.NavigationService.Navigate(new usercontrolCompany());
                }
                // This is reached only when nothing above threw, and it closes the dialog with a
                // success result.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                new winMessageDialog(false, "خطا", "خطای اطلاعات ورودی" + Environment.NewLine + ex.Message, "error").ShowDialog();
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // The caller gets false, which means nothing was saved; when firstTime is set, this
            // button is disabled.
            DialogResult = false;
        }
    }
}
