/*
 * Window with no logic beyond making the application's main window its owner.
 */
using System.Windows;


namespace USBSecureSetup
{
    public partial class StartDlgBox : Window
    {

        public StartDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

    }
}
