/*
 * Lets the user type configuration text and write it to usb.cfg. Cancel closes the window, while
 * saving leaves it open.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace USBSecure_V1._0
{
    /// <summary>
    /// Interaction logic for CreateFileWindow.xaml
    /// </summary>
    public partial class CreateFileWindow : Window
    {
        public MainWindow mainWindowRef = null;

        public CreateFileWindow()
        {
            
            InitializeComponent();

            Owner = Application.Current.MainWindow;

        }

        private void ButtonAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            // Schreiben der Configdatei
            string FileName = "usb.cfg";
            string TmpString = string.Empty;
            // The relative name resolves against the process's current directory, and
            // FileMode.Create replaces any existing file.
            StreamWriter sw = new StreamWriter(File.Open(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default);

            // Line endings are normalized in two steps: "a\r\nb\nc" becomes "a\nb\nc", and then
            // every \n becomes Environment.NewLine.
            TmpString = (TextBoxcfgErstellen.Text).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            sw.Write(TmpString);
            sw.Close();
        }
    }
}
