using System.Windows;
using System.Windows.Media;
using MahApps.Metro.IconPacks;

namespace ObtaRex
{
    /// <summary>
    /// A small notice in the corner of the screen that does not block the window behind it. It is
    /// opened with Show and closed with its button. kindNotification is matched against
    /// "warning", "info", "error" and "success", as in winMessageDialog.
    /// </summary>
    public partial class winNotification : Window
    {
        public winNotification(string message, string kindNotification)
        {
            InitializeComponent();
            txtMessage.Text = message;
            if (kindNotification == "warning")
            {
                imgIcon.Kind = PackIconMaterialKind.Alert;
                borderNotification.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC107"));
            }
            if (kindNotification == "error")
            {
                imgIcon.Kind = PackIconMaterialKind.Cancel;
                borderNotification.Background = (Brush)Application.Current.FindResource("RedBrush");
            }
            if (kindNotification == "success")
            {
                imgIcon.Kind = PackIconMaterialKind.CheckCircle;
                borderNotification.Background = (Brush)Application.Current.FindResource("GreenBrush");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Left = SystemParameters.WorkArea.Right - ActualWidth - 10;
            Top = SystemParameters.WorkArea.Bottom - ActualHeight - 10;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
