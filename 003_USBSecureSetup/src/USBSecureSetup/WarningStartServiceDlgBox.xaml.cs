/*
 * Confirmation shown before the service is started. Every text is translated through the main
 * window's GetLanguageString, and the login-scanner warning sits in its own red text box. The two
 * handlers return true to start the service or false to cancel, through DialogResult.
 */
using System;
using System.Windows;


namespace USBSecureSetup
{
    public partial class WarningStartServiceDlgBox : Window
    {
        /// <summary>
        /// Cast when the dialog is built, so the main window must already be a MainWindow when this
        /// dialog is created.
        /// </summary>
        public MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;

        public WarningStartServiceDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            TextBoxWarning.Text = myMainWindow.GetLanguageString("Achtung: Beim Starten des USBSecure-Dienstes werden USB-Geräte, die laut Konfiguration nicht erlaubt sind, deaktiviert.");
            // Six line breaks separate the first warning from the note about turning devices back
            // on in Device Manager.
            TextBoxWarning.Text += Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine;
            TextBoxWarning.Text += myMainWindow.GetLanguageString("Ausgeschaltete Geräte lassen sich manuell jederzeit wieder über den Geräte-Manager einschalten, wenn der USBSecure-Dienst beendet ist.");
            TextBoxWarning.Text += Environment.NewLine + Environment.NewLine ;
            TextBoxWarning.Text += myMainWindow.GetLanguageString("Kabelgebundene USB-Tastaturen und -Mäuse sind standardmäßig erlaubt.");
            TextBoxWarningRed.Text = myMainWindow.GetLanguageString("Dazu könnte auch ein Fingerabdruckscanner gehören, über den Ihre Anmeldung erfolgt. Bitte sorgen Sie dafür, dass Sie Ihr Anmeldekennwort kennen!");
            
            Title = myMainWindow.GetLanguageString("USBSecure-Dienst starten");
            ButtonOK.Content = myMainWindow.GetLanguageString("USBSecure-Dienst starten");
            ButtonCancel.Content = myMainWindow.GetLanguageString("Abbrechen");

         }
        /// <summary>
        /// Confirm: a ShowDialog caller receives true, while Button_Click_1 below gives false.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
