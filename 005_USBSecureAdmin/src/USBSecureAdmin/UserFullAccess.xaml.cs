/*
 * Window owned by the application's main window; its code only sets that owner and closes the
 * window from its close button.
 */
using System.Windows;
using System.Windows.Controls;

namespace USBSecureAdmin
{
    public partial class UserFullAccess : Window
    {
        public MainWindow mainWindowRefUFA;

        public UserFullAccess()
        {
            InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
