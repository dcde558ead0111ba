/*
 * Edits the date range used to filter invoices, reading and writing it through the static
 * FilterFromDate and FilterToDate fields on usercontrolInvoice. Filtering adds 00:00:00 to the
 * start and 23:59:59 to the end so the whole last day is included, and clearing writes empty
 * strings. Focusing or pressing either box opens a modal date picker seeded with the current
 * value. The dialog result reports whether the from-date text changed.
 */
using ObtaRex.MainPages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObtaRex.UtilityPages
{
    public partial class winFilterInvoicesList : Window
    {
        /// <summary>
        /// Set by from-date text changes and returned as the dialog result.
        /// </summary>
        private bool ChangedFilter = false;
        public winFilterInvoicesList()
        {
            InitializeComponent();
        }

        private void winFilterInvoiceList_Loaded(object sender, RoutedEventArgs e)
        {
            // Stored filters carry a time, so only their first 10 characters are shown, and an
            // empty filter stays empty.
            this.txtFromDate.Text = usercontrolInvoice.FilterFromDate != "" ? usercontrolInvoice.FilterFromDate.Substring(0, 10) : "";
            this.txtToDate.Text = usercontrolInvoice.FilterToDate != "" ? usercontrolInvoice.FilterToDate.Substring(0, 10) : "";
            // Setting the boxes above fires TextChanged, so the flag is reset to ignore loading.
            ChangedFilter = false;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void txtFromDate_GotFocus(object sender, RoutedEventArgs e)
        {
            // An empty box passes an empty string to the converter and does not get the time
            // suffix.
            string miladidatetimevalue = (txtFromDate.Text != "") ? txtFromDate.Text + " 00:00:00" : "";
            var dti = Utilities.ConvertToMiladiWithTimeText(miladidatetimevalue);
            winDatePicker winDatePicker = new winDatePicker(this.Name, "txtFromDate", dti);
            winDatePicker.Owner = this;
            winDatePicker.ShowDialog();
            // Whatever the box holds after the picker closes is cut to its first 10 characters.
            if (txtFromDate.Text != "") {
                txtFromDate.Text = txtFromDate.Text.Substring(0, 10);
            }
        }

        /// <summary>
        /// Routing presses here lets a click reopen the picker even when the box already has focus.
        /// </summary>
        private void txtFromDate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.txtFromDate_GotFocus(sender, e);
        }

        private void txtToDate_GotFocus(object sender, RoutedEventArgs e)
        {
            // The end date is seeded with the last second of the day, matching what filtering
            // stores.
            string miladidatetimevalue = (txtToDate.Text != "") ? txtToDate.Text + " 23:59:59" : "";
            var dti = Utilities.ConvertToMiladiWithTimeText(miladidatetimevalue);
            winDatePicker winDatePicker = new winDatePicker(this.Name, "txtToDate", dti);
            winDatePicker.Owner = this;
            winDatePicker.ShowDialog();
            if (txtToDate.Text != "") {
                txtToDate.Text = txtToDate.Text.Substring(0, 10);
            }
        }

        private void txtToDate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.txtToDate_GotFocus(sender, e);
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.txtFromDate.Text = "";
            this.txtToDate.Text = "";
            // The cleared filters are written even when the dialog result is false.
            usercontrolInvoice.FilterFromDate = this.txtFromDate.Text;
            usercontrolInvoice.FilterToDate = this.txtToDate.Text;
            // Setting DialogResult on a window shown with ShowDialog closes it.
            this.DialogResult = ChangedFilter;
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            usercontrolInvoice.FilterFromDate = this.txtFromDate.Text != "" ? this.txtFromDate.Text + " 00:00:00" : "";
            usercontrolInvoice.FilterToDate = this.txtToDate.Text != "" ? this.txtToDate.Text + " 23:59:59" : "";
            this.DialogResult = ChangedFilter;
        }

        private void txtFromDate_TextChanged(object sender, TextChangedEventArgs e)
        {
            ChangedFilter = true;
        }
    }
}
