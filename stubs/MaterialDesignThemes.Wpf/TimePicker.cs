// Stand-in for the time picker of MaterialDesignThemes (Material Design in XAML), which no
// registry here serves. It holds only what the program's files use: a plain text box whose Text
// holds the time as typed ("HH:mm" in winDatePicker), and Is24Hours, which is stored only.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class TimePicker : TextBox
    {
        public static readonly DependencyProperty Is24HoursProperty = DependencyProperty.Register(
            nameof(Is24Hours), typeof(bool), typeof(TimePicker), new PropertyMetadata(false));

        public bool Is24Hours
        {
            get { return (bool)GetValue(Is24HoursProperty); }
            set { SetValue(Is24HoursProperty, value); }
        }
    }
}
