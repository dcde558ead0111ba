/*
 * A themed modal message box. The question flag decides whether a Cancel button appears, and
 * kindDialog picks the icon and accent colour. Callers read ShowDialog's result, which is true for
 * OK and false for Cancel. Any kindDialog other than warning, info, error or success keeps the
 * icon and colours defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.IconPacks;
using System.Windows.Media;

namespace ObtaRex
{
    /// <summary>
    /// Interaction logic for winMessageDialog.xaml
    /// </summary>
    public partial class winMessageDialog : Window
    {
        /// <summary>
        /// Remembered so that the Escape handler can tell a question from a plain notice.
        /// </summary>
        bool _question;
        public winMessageDialog(bool question, string header, string message, string kindDialog)
        {
            InitializeComponent();
            _question = question;
            btnOk.Focus();
            // A plain notice has a single confirm button, so Cancel is collapsed and OK gets the
            // confirm caption.
            if (!question)
            {
                btnCancel.Visibility = Visibility.Collapsed;
                btnOk.Content = "تایید";
            }
            txtHeader.Text = header;
            txtMessage.Text = message;
            {
                if (kindDialog == "warning")
                {
                    imgIcon.Kind = PackIconMaterialKind.Alert;
                    // Warning and info use fixed hex colours. Error and success take named brushes
                    // from application resources, and FindResource throws if those keys are
                    // missing.
                    btnOk.Background = new System.Windows.Media.SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFC107"));
                    borderHeader.Background = new System.Windows.Media.SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFC107"));
                }

                if (kindDialog == "info")
                {
                    imgIcon.Kind = PackIconMaterialKind.InformationOutline;
                    btnOk.Background = new System.Windows.Media.SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#2196F3"));
                    borderHeader.Background = new System.Windows.Media.SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#2196F3"));
                }

                if (kindDialog == "error")
                {
                    imgIcon.Kind = PackIconMaterialKind.Cancel;
                    btnOk.Background = (Brush)Application.Current.FindResource("RedBrush");
                    borderHeader.Background = (Brush)Application.Current.FindResource("RedBrush");
                }

                if (kindDialog == "success")
                {
                    imgIcon.Kind = PackIconMaterialKind.CheckCircle;
                    btnOk.Background = (Brush)Application.Current.FindResource("GreenBrush");
                    borderHeader.Background = (Brush)Application.Current.FindResource("GreenBrush");
                }
            }
        }


        /// <summary>
        /// The window is moved by dragging this border, and only with the left mouse button.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Escape cancels only in question mode. Raising Click on btnCancel reuses its handler, so
        /// the result becomes false.
        /// </summary>
        private void btnOk_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Escape) && _question)
                btnCancel.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }
}
