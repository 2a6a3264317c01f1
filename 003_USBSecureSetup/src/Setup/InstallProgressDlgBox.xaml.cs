/*
 * Runs a fixed installation sequence as a string-keyed state machine driven by a one-second
 * DispatcherTimer, and then offers follow-up actions in a second dialog. Each tick of
 * InstallProgressDlgBox checks InstallStatus, runs one step through helpers on the application's
 * MainWindow, updates the label and progress bar, stores the next state and usually returns. Ticks
 * run on the UI thread, so the window does not repaint until a step's calls return. The Closing
 * handler refuses to close until the last state is reached, and the timer is stopped once the
 * window has closed. InstallSuccessDlgBox lets the user start the admin program or the service.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using IWshRuntimeLibrary;
using File = System.IO.File;

namespace USBSecureSetup
{
    public partial class InstallProgressDlgBox : Window
    {
        /// <summary>
        /// Current step of the sequence, moving preparation → createdevicesshare_ended →
        /// createdevicesRWshare_ended → installclientsoftware_ended → installadminsoftware_ended →
        /// installdesignersoftware_ended → install_ended; the Tick handler compares it against
        /// these literal strings.
        /// </summary>
        private string InstallStatus = "preparation";
        /// <summary>
        /// Field initializers run before the constructor body, so an application main window that
        /// is not a MainWindow makes this cast throw when the dialog is created.
        /// </summary>
        public MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;

        /// <summary>
        /// Number of timer ticks so far; only the value 2 is tested, and it starts the first real
        /// step.
        /// </summary>
        private int gl_counter;
        /// <summary>
        /// Both defaults are replaced in the constructor: the directory always, and the type by the
        /// argument.
        /// </summary>
        private string gl_InstallDir = "C:\\Program Files";
        private string gl_InstallType = "testinstall";

        /// <summary>
        /// Any installtype other than "testinstall" skips share creation, the server-name property
        /// and the device tool, but still walks through every state.
        /// </summary>
        public InstallProgressDlgBox(string installtype)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            // By handling the Closing event, we can tell us if user explicitly closes the window.
            // This includes Alt + F4, clicking the X in the upper right, or Control menu -> Close 
            Closing += MyWindow_Closing;

            gl_InstallType = installtype;
            myMainWindow.logg("============================================");
            myMainWindow.logg("Starting USBSecure Installation...");
            myMainWindow.logg("Install type: standalone --> " + gl_InstallType);

            // The German text is passed as the key to GetLanguageString, which supplies the
            // displayed string.
            LabelText.Content = myMainWindow.GetLanguageString("Installation wird durchgeführt...");
            ButtonCancel.Content = myMainWindow.GetLanguageString("Abbrechen");
            LabelAction.Content = "";

            // On a system where the "ProgramFiles(x86)" directory exists, such as 64-bit Windows,
            // that directory replaces ProgramFiles as the base for every path below.
            gl_InstallDir = Environment.GetEnvironmentVariable("ProgramFiles");
            if (Directory.Exists(Environment.GetEnvironmentVariable("ProgramFiles(x86)")))
                gl_InstallDir = Environment.GetEnvironmentVariable("ProgramFiles(x86)");

            myMainWindow.logg("Install directory: " + gl_InstallDir);

            // The timer is held only in this local; the Closed handler captures it so ticks stop
            // after the window is gone.
            var myTimer = new System.Windows.Threading.DispatcherTimer();
            myTimer.Tick += dispatcherTimer_Tick;
            myTimer.Interval = new TimeSpan(0, 0, 1); // Fires every second
            myTimer.Start();
            Closed += (s, e) => myTimer.Stop();
        }

        /// <summary>
        /// Every close request, including the Close() issued by the Tick handler, is cancelled
        /// until InstallStatus reaches "install_ended".
        /// </summary>
        private void MyWindow_Closing(object sender, CancelEventArgs e)
        {
            // Stop the window from closing
            if (InstallStatus != "install_ended")
                e.Cancel = true;
        }

        //---------------------------------------------------------------------
        // dispatcherTimer_Tick() - Timer interrupt handler.
        // wird 1x pro Sekunde von der Timebase aufgerufen.
        //---------------------------------------------------------------------
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Tick 1 only shows the preparation text at 6%; tick 2 starts the shares, ticks 3 to 6
            // run the remaining steps, and tick 7 closes the window.
            gl_counter++;
            string host_name = myMainWindow.own_hostname;

            // Still true on tick 2, so this text is set there too before the share step below
            // replaces it (for "testinstall").
            if (InstallStatus == "preparation")
            {
                LabelAction.Content = myMainWindow.GetLanguageString("Installation wird vorbereitet...");
                ProgressBarInstallation.Value = 6;
            }
            //+++++++++++++++++++++++++++++
            if (gl_counter == 2)
            {
                if (gl_InstallType == "testinstall")
                {
                    InstallStatus = "createdevicesshare";
                    LabelAction.Content = myMainWindow.GetLanguageString("Devices$ wird erstellt...");
                    ProgressBarInstallation.Value = 15;

                    // The parent folder is created first, then the Devices subfolder, then the
                    // path is passed to FreigabeDevicesErstellen.
                    myMainWindow.StartProcess("cmd.exe", "/c md \"" + gl_InstallDir + "\\USBSecureShares\"", true);
                    myMainWindow.StartProcess("cmd.exe", "/c md \"" + gl_InstallDir + "\\USBSecureShares\\Devices\"", true);
                    myMainWindow.FreigabeDevicesErstellen(gl_InstallDir + "\\USBSecureShares\\Devices");
                }

                ProgressBarInstallation.Value = 25;
                InstallStatus = "createdevicesshare_ended";
                return;
            }

            //+++++++++++++++++++++++++++++
            if (InstallStatus == "createdevicesshare_ended")
            {
                if (gl_InstallType == "testinstall")
                {
                    LabelAction.Content = myMainWindow.GetLanguageString("DevicesRW$ wird erstellt...");
                    // The parent md is issued again here, ahead of the DevicesRW subfolder.
                    myMainWindow.StartProcess("cmd.exe", "/c md \"" + gl_InstallDir + "\\USBSecureShares\"", true);
                    myMainWindow.StartProcess("cmd.exe", "/c md \"" + gl_InstallDir + "\\USBSecureShares\\DevicesRW\"", true);
                    myMainWindow.FreigabeDevicesRWErstellen(gl_InstallDir + "\\USBSecureShares\\DevicesRW");
                }

                ProgressBarInstallation.Value = 15;
                ProgressBarInstallation.Value = 25;
                InstallStatus = "createdevicesRWshare_ended";
                return;
            }

            //+++++++++++++++++++++++++++++
            if (InstallStatus == "createdevicesRWshare_ended")
            {
                LabelAction.Content = myMainWindow.GetLanguageString("Client-Software wird installiert...");
                ProgressBarInstallation.Value = 45;

                try
                {
                    // Example: for "testinstall" on host PC01 the suffix is "
                    // USBSECURE_SERVERNAME=PC01"; for other types, or an all-blank host name, it
                    // stays empty and no property is passed.
                    string usbsecure_servername = "";
                    string usbsecure_servername_setup = "";

                    if (gl_InstallType == "testinstall")
                        usbsecure_servername = host_name;
                    usbsecure_servername_setup = " USBSECURE_SERVERNAME=" + usbsecure_servername.Trim();
                    // A null host_name makes Trim throw; the catch below shows the message and the
                    // sequence still advances.
                    if (usbsecure_servername.Trim() == "")
                        usbsecure_servername_setup = "";

                    // When the MSI is missing the user is told and the step is logged, but the
                    // state still moves on, so the admin program is installed without the client.
                    if (File.Exists(myMainWindow.owndir + "\\Client\\USBSecure.msi"))
                    {
                        // msiexec /i installs the package and /qb shows only a basic progress UI;
                        // USB_CONFIGFILE and the optional server name are passed as public
                        // properties.
                        myMainWindow.StartProcess("msiexec.exe", "-qb -i \"" + myMainWindow.owndir + "\\Client\\USBSecure.msi\" USB_CONFIGFILE=.\\Client\\usb.cfg" + usbsecure_servername_setup, true);
                        myMainWindow.logg("Installing client software on " + myMainWindow.own_hostname + " --> msiexec.exe -qb -i \"" + myMainWindow.owndir + "\\Client\\USBSecure.msi\" USB_CONFIGFILE=.\\Client\\usb.cfg" + usbsecure_servername_setup);
                    }
                    else
                    {
                        MessageBox.Show(myMainWindow.GetLanguageString("Datei '") + myMainWindow.owndir + "\\Client\\USBSecure.msi" + myMainWindow.GetLanguageString("' fehlt."));
                        myMainWindow.logg("Datei '" + myMainWindow.owndir + "\\Client\\USBSecure.msi' missing.");
                    }
                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Ex.Message);
                }

                ProgressBarInstallation.Value = 55;
                InstallStatus = "installclientsoftware_ended";
                return;
            }
            //+++++++++++++++++++++++++++++
            if (InstallStatus == "installclientsoftware_ended")
            {
                LabelAction.Content = myMainWindow.GetLanguageString("USBSecure Admin wird installiert...");
                ProgressBarInstallation.Value = 80;

                // The admin program goes to <base>\USBSecure, the same folder the desktop shortcut
                // in the next step points to.
                myMainWindow.InstallAdminGui(gl_InstallDir + "\\USBSecure");
                myMainWindow.logg("Copying USBSecure Admin to " + gl_InstallDir + "\\USBSecure");

                if (gl_InstallType == "testinstall")
                    myMainWindow.InstallDeviceTool(gl_InstallDir + "\\USBSecure");

                InstallStatus = "installadminsoftware_ended";
                return;
            }

            //+++++++++++++++++++++++++++++
            if (InstallStatus == "installadminsoftware_ended")
            {
                LabelAction.Content = myMainWindow.GetLanguageString("USBSecure Admin wird installiert...");
                ProgressBarInstallation.Value = 90;

                string connectprogramdir = gl_InstallDir + "\\USBSecure";
                // %PUBLIC%\Desktop is the all-users desktop, so the shortcut appears for every
                // user of the machine.
                string PUBLIC_FOLDER = Environment.GetEnvironmentVariable("PUBLIC");

                IWshShortcut shortcut = new WshShell().CreateShortcut(PUBLIC_FOLDER + "\\Desktop\\USBSecure Admin.lnk") as IWshShortcut;
                string strIconLocation = connectprogramdir + "\\USBSecure-Admin.exe";
                shortcut.IconLocation = strIconLocation;
                shortcut.Arguments = "";
                shortcut.TargetPath = connectprogramdir + "\\USBSecure-Admin.exe";
                // Shortcut window style 1 opens the program in a normal window.
                shortcut.WindowStyle = 1;
                shortcut.Description = "USBSecure Admin";
                shortcut.WorkingDirectory = connectprogramdir;
                shortcut.Save();

                myMainWindow.logg("Creating Desktop icon");

                // No return here, so the finishing step below runs in this same tick and sets
                // 100%.
                InstallStatus = "installdesignersoftware_ended";
            }

            //+++++++++++++++++++++++++++++
            if (InstallStatus == "installdesignersoftware_ended")
            {
                LabelAction.Content = myMainWindow.GetLanguageString("Installation abschließen...");
                ProgressBarInstallation.Value = 100;
                myMainWindow.logg("Installation finished");
                InstallStatus = "install_ended";
                return;
            }

            //+++++++++++++++++++++++++++++
            if (InstallStatus == "install_ended")
                Close();
        }


        /// <summary>
        /// Only shows advice; the timer keeps running and the installation continues.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(myMainWindow.GetLanguageString("Es wird empfohlen, die Installation vollständig laufen zu lassen. Sie haben danach die Möglichkeit, USBSecure über die Schaltfläche 'Alles deinstallieren' wieder zu entfernen."));
        }
    }

    public partial class InstallSuccessDlgBox : Window
    {
        public MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;

        /// <summary>
        /// All visible texts are looked up through GetLanguageString using German keys.
        /// </summary>
        public InstallSuccessDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = myMainWindow.GetLanguageString("Installation erfolgreich");
            ButtonCancel.Content = myMainWindow.GetLanguageString("Beenden");
            TextBoxWelcome.Text = myMainWindow.GetLanguageString("Installation erfolgreich");
            TextboxExplain.Text = myMainWindow.GetLanguageString("Die Installation war erfolgreich. Sie haben jetzt den USBSecure-Client und die Admin-Software auf diesem Computer installiert.") + Environment.NewLine + Environment.NewLine + myMainWindow.GetLanguageString("Das könnten Sie als nächstes tun:");
            TextBoxStartService.Text = myMainWindow.GetLanguageString("Den USBSecure-Dienst starten und damit USBSecure einschalten.");
            TextBoxRun.Text = myMainWindow.GetLanguageString("Den USBSecure-Admin starten, um sich damit vertraut zu machen.");
        }

        /// <summary>
        /// The hand and arrow cursors make the text and image areas behave like links.
        /// </summary>
        private void TextBoxRun_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void TextBoxRun_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void TextBoxRun_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RunUSBSecureAdmin();
        }

        /// <summary>
        /// Looks for USBSecure-Admin.exe under ProgramFiles(x86) first and then ProgramFiles; if
        /// both paths hold the file, both are started.
        /// </summary>
        private void RunUSBSecureAdmin()
        {
            string secondinstalldir = Environment.GetEnvironmentVariable("ProgramFiles");
            string installdir = Environment.GetEnvironmentVariable("ProgramFiles(x86)");


            if (File.Exists(installdir + "\\USBSecure\\USBSecure-Admin.exe"))
                myMainWindow.StartProcess(installdir + "\\USBSecure\\USBSecure-Admin.exe", "", false);

            if (File.Exists(secondinstalldir + "\\USBSecure\\USBSecure-Admin.exe"))
                myMainWindow.StartProcess(secondinstalldir + "\\USBSecure\\USBSecure-Admin.exe", "", false);

            // Logged whether or not a file was found; the check below repeats both File.Exists
            // calls to decide on the error message.
            myMainWindow.logg("Starting USBSecure Admin");

            if (!File.Exists(installdir + "\\USBSecure\\USBSecure-Admin.exe") && !File.Exists(secondinstalldir + "\\USBSecure\\USBSecure-Admin.exe"))
            {
                myMainWindow.logg("USBSecure Admin not found");
                MessageBox.Show(myMainWindow.GetLanguageString("USBSecure-Admin.exe konnte im USBSecure-Verzeichnis nicht gefunden werden."));
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ImageboxRun_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RunUSBSecureAdmin();
        }

        private void ImageboxRun_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void ImageboxRun_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// The text and the image beside it both start the service through
        /// MainWindow.StartUsbSecureService.
        /// </summary>
        private void TextBoxStartService_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            myMainWindow.StartUsbSecureService();
        }

        private void ImageboxStartService_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            myMainWindow.StartUsbSecureService();
        }
    }
}
