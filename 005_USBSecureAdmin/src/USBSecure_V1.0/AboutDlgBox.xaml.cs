/*
 * Code-behind of the About dialog. It attaches itself to the main window, opens a web page that
 * depends on the language from a text link, shows a hand cursor over the license text and closes
 * with a positive result when the button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace USBSecure_V1._0
{
    /// <summary>
    /// Interaction logic for AboutDlgBox.xaml
    /// </summary>
    public partial class AboutDlgBox : Window
    {
        public AboutDlgBox()
        {
            
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            
            
        }

        private void TextBlockMoreTools_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The language is read from the main window on every click, and any value other than
            // "german" selects the second page.
            if (((MainWindow)Application.Current.MainWindow).USBSecure_Language == "german")
            {
                System.Diagnostics.Process.Start("http://www.toolmaker-de.example");
            }
            else
            {
                System.Diagnostics.Process.Start("http://www.toolmaker.example");
            }
            
        }

        private void TextBlockLicense_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void TextBlockLicense_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }


    }
}
