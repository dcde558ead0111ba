/*
 * Loads the company list from Maindb when the window opens, selects the company whose DbName
 * matches AppSetting.DbName, and shows each screen in frmMain. Choosing another company changes
 * the shared AppSetting state and rebuilds the current screen so it reads from the new database.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ObtaRex.MainPages;
using ObtaRex.Models;
using ObtaRex.UtilityPages;

namespace ObtaRex
{
    /// <summary>
    /// The main window: the company chooser, a button for each screen, and frmMain, the frame
    /// that shows the screen chosen.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The companies of Maindb. Choosing one opens its database file.
        /// </summary>
        public ObservableCollection<CompanyModel> CompanyItems { get; } = new ObservableCollection<CompanyModel>();

        public MainWindow()
        {
            InitializeComponent();
            // The combo box is bound before Window_Loaded fills the collection, so the companies
            // added there appear without rebinding.
            cbxCompany.ItemsSource = CompanyItems;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            using (var unit = new UnitOfWork("Maindb"))
            {
                // A missing setting gives null here, so the window keeps its normal size.
                if (unit.ApplicationSettingRepository.GetByKey("maximize_mainwindow")?.Value == "true")
                    WindowState = WindowState.Maximized;
                // ToList reads all rows before the unit of work is disposed.
                foreach (var company in unit.CompanyRepository.GetAll().ToList())
                    CompanyItems.Add(company);
            }
            // This fires SelectionChanged, but the handler returns early because the DbName
            // already matches; with no match, nothing is selected.
            cbxCompany.SelectedItem = CompanyItems.FirstOrDefault(c => c.DbName == AppSetting.DbName);
        }

        /// <summary>
        /// Opens the chosen company's database and shows the current screen again from it.
        /// </summary>
        private void cbxCompany_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Returns on no selection or on the company already open, so reselecting it keeps the
            // current tax token.
            if (!(cbxCompany.SelectedItem is CompanyModel company) || company.DbName == AppSetting.DbName)
                return;
            AppSetting.DbName = company.DbName;
            // The token belonged to the previous company, so RequestTheToken must run again for
            // the new one.
            AppSetting.ConnectToTax = false;
            AppSetting.TokenTax = null;
            // A new instance of the same screen type is built, which needs a parameterless
            // constructor; frmMain has no content before the first screen button is pressed.
            if (frmMain.Content != null)
                frmMain.Navigate(Activator.CreateInstance(frmMain.Content.GetType()));
        }

        private void btnCompany_Click(object sender, RoutedEventArgs e)
        {
            frmMain.Navigate(new usercontrolCompany());
        }

        private void btnCustomer_Click(object sender, RoutedEventArgs e)
        {
            frmMain.Navigate(new usercontrolCustomer());
        }

        private void btnKala_Click(object sender, RoutedEventArgs e)
        {
            frmMain.Navigate(new usercontrolKala());
        }

        private void btnInvoice_Click(object sender, RoutedEventArgs e)
        {
            frmMain.Navigate(new usercontrolInvoice());
        }

        private void btnNotifications_Click(object sender, RoutedEventArgs e)
        {
            new winAlarmNotifications { Owner = this, ShowInTaskbar = false }.ShowDialog();
        }

        private void btnRemote_Click(object sender, RoutedEventArgs e)
        {
            new winSelectRemote { Owner = this, ShowInTaskbar = false }.ShowDialog();
        }
    }
}
