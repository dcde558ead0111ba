/*
 * A password-only login dialog. It checks the entered password through UserRepository.Login on
 * Maindb and sets DialogResult true on success, which App reads to decide whether MainWindow
 * opens.
 */
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObtaRex
{
    /// <summary>
    /// Interaction logic for windowLogin.xaml
    /// </summary>
    public partial class windowLogin : Window
    {
        public windowLogin()
        {
            InitializeComponent();
        }



        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window also closes it, so ShowDialog returns false.
            DialogResult = false;
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // NetworkCredential turns the SecureString from the password box into a plain string
            // for comparison.
            string password = new NetworkCredential(string.Empty, txtPass.SecurePassword).Password;
            // An empty password gets an info message and never reaches the database.
            if (password == "")
            {
                new winMessageDialog(false, "اطلاعات", "لطفا رمز عبور را وارد نمایید", "info").ShowDialog();
                return;
            }
            using (var unit = new UnitOfWork("Maindb"))
            {
                if (unit.UserRepository.Login(password))
                {
                    DialogResult = true;
                    this.Close();
                }
                else
                    new winMessageDialog(false, "رمز اشتباه", "رمز عبور اشتباه است لطفا رمز عبور صحیح را وارد نمایید", "error").ShowDialog();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtPass);
        }

        /// <summary>
        /// Window-level preview handling catches Enter and Escape from any focused child and
        /// forwards them as Click events on the login and exit buttons.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnLogin.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            if (e.Key == Key.Escape)
                btnExit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }
}
