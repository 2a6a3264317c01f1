/*
 * Lets the user edit configuration text and save it as usb.cfg. The relative name resolves against
 * the process's current directory. Any existing file is overwritten using Encoding.Default, and
 * the window stays open after saving; cancel only closes it.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace USBSecureAdmin
{
    // Dialog box for .cfg generation is "open". Closing is possible

    public partial class CreateFileWindow : Window
    {
        public MainWindow mainWindowRef;

        public CreateFileWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }

        private void ButtonAbbrechen_Click(object sender, RoutedEventArgs e)  // Close "dialog box"
        {
            this.Close();
        }

        private void ButtonUebernehmen_Click(object sender, RoutedEventArgs e)  // Use changes
        {
            string output = "usb.cfg";
            string tempstr = String.Empty;
            StreamWriter sw = new StreamWriter(File.Open(output, FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default);
            // Line endings are normalised in two passes so none is doubled: "a\r\nb\nc" becomes
            // "a\nb\nc" and then "a\r\nb\r\nc" on Windows.
            tempstr = TextBoxcfgErstellen.Text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            sw.Write(tempstr);
            sw.Close();
        }
    }
}
