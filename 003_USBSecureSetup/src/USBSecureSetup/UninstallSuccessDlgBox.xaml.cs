/*
 * Final notice owned by the main window; its one button handler sets DialogResult to false, which
 * closes a dialog opened with ShowDialog.
 */
using System.Windows;


namespace USBSecureSetup
{
    public partial class UninstallSuccessDlgBox : Window
    {

        public UninstallSuccessDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

    }
}
