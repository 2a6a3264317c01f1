/*
 * Like StartDlgBox, a window whose code only makes the application's main window its owner.
 */
using System.Windows;


namespace USBSecureSetup
{
    public partial class StartEnglishDlgBox : Window
    {

        public StartEnglishDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

    }
}
