/*
 * Shows the About dialog, owned by the application's main window, and closes it through its
 * button, which sets DialogResult to true. Clicking the tools text block opens one of two web
 * addresses through the shell, chosen by whether the main window's USBSecure_Language is "german".
 * Hovering the license text block shows a hand cursor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;


namespace USBSecureAdmin
{
    /// <summary>
    /// Interaction logic for AboutDlgBox.xaml
    /// </summary>
    public partial class AboutDlgBox : Window
    {
        public AboutDlgBox()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }

        private void TextBlockMoreTools_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (((MainWindow)Application.Current.MainWindow).USBSecure_Language == "german")
            {
                Process.Start("http://www.device-tools-de.example");
            }
            else
            {
                Process.Start("http://www.device-tools.example");
            }

        }

        private void TextBlockLicense_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void TextBlockLicense_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

  }
}
