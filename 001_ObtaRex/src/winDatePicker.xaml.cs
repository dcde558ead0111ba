/*
 * Lets the user pick a Persian date and time, then writes the result as text into a text box on
 * another open window. Both the window and the text box are found by the WPF Name strings given to
 * the constructor. The constructor fills the day, month, year and time fields from the given date,
 * and OK validates them, writes the text and closes. Enter maps to OK and Escape to Exit.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace ObtaRex
{
    /// <summary>
    /// Interaction logic for winDatePicker.xaml
    /// </summary>
    public partial class winDatePicker : Window
    {
        /// <summary>
        /// These names are only looked up when OK is pressed, so a target window closed in the
        /// meantime is simply not found.
        /// </summary>
        string fromwindow = string.Empty;
        string fromtextbox = string.Empty;
        public winDatePicker(string win,string textbox,DateTime date )
        {
            InitializeComponent();
            fromwindow = win;
            fromtextbox = textbox;
            int year = 0;
            int month = 0;
            int day = 0;
            DateTime mydate = DateTime.Now;
            // Years below 1000, such as default(DateTime), are treated as no date and replaced
            // with the current time.
            if (date.Year < 1000)
            {
                date = mydate;
            }
            PersianCalendar pc = new PersianCalendar();
            year = pc.GetYear(date);
            month = pc.GetMonth(date);
            day = pc.GetDayOfMonth(date);
            txtDay.Text=day.ToString();
            cbxMonth.SelectedValue = month.ToString();
            txtYear.Text=year.ToString();
            txtTime.Text = date.ToString("HH:mm");
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int month = int.Parse(((System.Windows.Controls.ComboBoxItem)cbxMonth.SelectedItem).Tag.ToString());
                // The result has the layout yyyy/MM/dd HH:mm:02. The time text is used as typed,
                // and the seconds are always 02.
                string result = int.Parse(txtYear.Text).ToString("0000") + "/" + month.ToString("00") + "/" + int.Parse(txtDay.Text).ToString("00") + " " + txtTime.Text + ":02";
                // The date is checked as a Persian date before anything is written. A non-numeric
                // year, day or month tag throws here and reaches the catch below.
                if (!Utilities.IsDatePersia(int.Parse(txtYear.Text).ToString("0000") + "/" + (month).ToString("00") + "/" + int.Parse(txtDay.Text).ToString("00")))
                {
                    winMessageDialog win = new winMessageDialog(false, "خطا", "تاریخ وارد شده نامعتبر است لطفا دوباره سعی کنید", "error");
                    win.ShowDialog();
                    return;
                }

                // If the window or its text box is not found, nothing is written, but the picker
                // still closes.
                Window targetWindow = Application.Current.Windows.OfType<Window>()
                                     .FirstOrDefault(w => w.Name == fromwindow);
                if (targetWindow != null)
                {
                    TextBox destinationTextBox = targetWindow.FindName(fromtextbox) as TextBox;
                    if (destinationTextBox != null)
                    {
                        destinationTextBox.Text = result;
                    }
                }

                this.Close();
            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "تاریخ و زمان وارد شده نامعتبر است لطفا دوباره سعی کنید", "error");
                win.ShowDialog();
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the picker only when the Exit button is enabled and visible.
            if (e.Key == Key.Escape && btnExit.IsEnabled && btnExit.Visibility == Visibility.Visible)
            {
                btnExit_Click(sender, e);
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Enter)
            {
                btnOk_Click(sender, e);
                e.Handled = true;
            }
        }
    }
}
