/*
 * Confirmation dialog owned by the main window: OK sets DialogResult to true and Cancel to false,
 * which ends a ShowDialog call with that result.
 */
using System.Windows;


namespace USBSecureSetup
{
    public partial class UninstallDlgBox : Window
    {

        public UninstallDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }


        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

    }
}
