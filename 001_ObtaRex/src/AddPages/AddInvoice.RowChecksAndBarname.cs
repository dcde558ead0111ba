/*
 * Partial AddInvoice window handlers that check the rows of InvoiceBody and add Kala entries to
 * BarnameKala. Two check buttons scan every row and list matching Radif numbers in a modal warning
 * dialog. One button toggles a popup and fills its combo box with active Kala records; the other
 * button reads that combo box's selected Code, so it depends on the popup being filled first.
 */
using ObtaRex.Models;
using ObtaRex.ViewModels;
using MahApps.Metro.IconPacks;
using OfficeOpenXml.FormulaParsing.Excel.Functions.DateTime;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using ComboBox = System.Windows.Controls.ComboBox;


namespace ObtaRex.AddPages
{
    /// <summary>
    /// Interaction logic for AddInvoice.xaml
    /// </summary>
    public partial class AddInvoice : Window
    {
        #region Services

        private void btnCheckTedadDecimal_Click(object sender, RoutedEventArgs e)
        {
            // Round-to-8 differs only when Tedad has more than eight fractional digits, e.g.
            // 1.123456789 becomes 1.12345679 and the row is listed.
            var rowsOver8Decimals = InvoiceBody.Where(item => Math.Round(item.Tedad, 8) != item.Tedad).ToList();
            // Any Tedad with more than one fractional digit is listed here, e.g. 2.55; 2.5 rounds
            // to itself and is not.
            var results = InvoiceBody.Where(item => Math.Round(item.Tedad, 1) != item.Tedad).ToList();

            string rad1 = "";
            string rad2 = "";
            // The separator starts empty and becomes "," after the first entry, so rows 3 and 7
            // give "3  ,7  ".
            string dot = "";
            foreach (var item in rowsOver8Decimals)
            {
                rad1 += dot + item.Radif + "  ";
                dot = ",";
            }
            // Reset so the second list does not start with a comma.
            dot = "";
            foreach (var item in results)
            {
                rad2 += dot + item.Radif.ToString() + "  ";
                dot = ",";
            }
            // An empty list is replaced by placeholder text so the dialog never shows a blank
            // section.
            rad1 = rad1 == "" ? "-- بدون ردیف --" : rad1;
            rad2 = rad2 == "" ? "-- بدون ردیف --" : rad2;


            winMessageDialog win = new winMessageDialog(false, "هشدار", "شماره ردیف های دارای تعداد با اعشار بالای 8 رقم : " + Environment.NewLine + rad1 + Environment.NewLine + "شماره ردیف های دارای تعداد اعشاری : " + Environment.NewLine + rad2, "warning");
            win.ShowInTaskbar = false;
            win.Owner = Application.Current.MainWindow;
            win.ShowDialog();
        }
        private void btnCheckMablaghGhablTakhfif_Click(object sender, RoutedEventArgs e)
        {
            string rad = "";
            string dot = "";
            foreach (var item in InvoiceBody)
            {
                double multipliedValue = item.Tedad * item.Mablagh;
                // G29 prints the double with enough digits to expose binary rounding, e.g. 3 *
                // 0.9666666666666666 can print as 2.9999999999999996, whose fraction starts with
                // seven 9s and flags the row.
                string[] afterFormating = multipliedValue.ToString("G29").Split('.');
                if (afterFormating.Length == 2 && afterFormating[1].Length > 7 && afterFormating[1].Substring(0, 7) == "9999999")
                {
                    rad += dot + item.Radif + "  ";
                    dot = ",";
                }
            }
            rad = rad == "" ? "-- بدون ردیف --" : rad;
            winMessageDialog win = new winMessageDialog(false, "هشدار", "شماره ردیف های دارای مبلغ قبل از تخفیف متفاوت با محاسبات سامانه : " + Environment.NewLine + rad + Environment.NewLine, "warning");
            win.ShowInTaskbar = false;
            win.Owner = Application.Current.MainWindow;
            win.ShowDialog();
        }
        private void btnAddKalaBarname_Click(object sender, RoutedEventArgs e)
        {
            // The Kala list is reloaded on every click, whether the popup is opening or closing.
            popAddKalaToBarname.IsOpen = !popAddKalaToBarname.IsOpen;
            ObservableCollection<KalaModel> kalaList = new ObservableCollection<KalaModel>();
            using (var work = new UnitOfWork(AppSetting.DbName))
            {
                // The collection copies the repository results while the unit of work is still
                // open.
                kalaList = new ObservableCollection<KalaModel>(work.KalaRepository.GetAllActive());
                cbxBarnameKalaSelect.DisplayMemberPath = "KalaName";
                // Code becomes SelectedValue, which btnAddToBarname_Click parses as a long.
                cbxBarnameKalaSelect.SelectedValuePath = "Code";
                dsBarnameKala.ItemsSource = kalaList;
            }
        }
        private void btnAddToBarname_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                KalaModel k = new KalaModel();
                using (var work = new UnitOfWork(AppSetting.DbName))
                {
                    // With nothing selected the click does nothing and shows no message.
                    if (cbxBarnameKalaSelect.SelectedValue != null)
                    {
                        k = work.KalaRepository.GetByCode(long.Parse(cbxBarnameKalaSelect.SelectedValue.ToString()));
                        var barnameKalaList = new InvoiceViewModel.BarnameKalaList();
                        barnameKalaList.KalaName = k.KalaName;
                        barnameKalaList.KalaShenase = k.TaxId;

                        // No duplicate check: the same Kala can be added more than once.
                        BarnameKala.Add(barnameKalaList);
                        // Clearing the selection readies the combo box for the next pick.
                        cbxBarnameKalaSelect.SelectedIndex = 0;
                        cbxBarnameKalaSelect.SelectedValue = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse or lookup exceptions end up here and are shown to the user instead of
                // propagating.
                var win = new winMessageDialog(false, "خطا", "خطای ثبت اطلاعات" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
            }
        }


        #endregion Services

    }
}
