/*
 * Window owned by the main window whose button starts the admin GUI from the folder above the
 * installed service executable.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;

using System.Windows;
using System.Windows.Controls;


namespace USBSecureSetup
{

    public partial class UniversalDlgBox : Window
    {

        public UniversalDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
        private void ButtonRunAdminGui_Click(object sender, RoutedEventArgs e)
        {
            // Builds the folder from the service's ImagePath: for a quoted
            // C:\App\Svc\USBSecure.exe the replacements give C:\App\Svc\, and adding ..\ points at
            // C:\App\. Only Process.Start is inside the try.
            string path = Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\services\\USBSecure", "ImagePath", null).ToString();
            path = path.Replace("\\USBSecure.exe", "\\");
            path = path.Replace("\"", "");
            path += @"..\";
            try
            {
                Process.Start(path + "USBSecure-Admin.exe", "");
            }
            catch (Exception ve)
            {
                MessageBox.Show(ve.Message + "   " + path + "USBSecure-Admin.exe");
            }
        }
    }
}
