/*
 * Modal choice dialog owned by the main window: OK sets DialogResult to true and Cancel sets it to
 * false, which closes a ShowDialog call with that result.
 */
using System.Windows;


namespace USBSecureSetup
{
    public partial class SingleInstallTypeDlgBox : Window
    {

        public SingleInstallTypeDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }


    }
}
