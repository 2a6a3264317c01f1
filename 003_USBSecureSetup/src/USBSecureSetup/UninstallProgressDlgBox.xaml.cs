/*
 * Removes the installation in timed stages while a progress bar moves forward. The constructor
 * logs the start, stops the service with net.exe and starts a one-second DispatcherTimer. Each
 * tick then moves InstallStatus one stage further: uninstall the client MSI and the admin tool
 * (30), delete the shares and share folders (60), finish (99), then close the window. Each stage
 * returns from the tick, so every external step starts on its own tick, at least a second after
 * the one before. All commands go through the main window's StartProcessNoWindow.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace USBSecureSetup
{
    public partial class UninstallProgressDlgBox : Window
    {
        /// <summary>
        /// Tick count; only the value 2 is tested, which starts the uninstall on the second tick,
        /// about 2 s in.
        /// </summary>
        private int gl_counter;
        public MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;
        /// <summary>
        /// Stage name compared as an exact string in the tick handler, so a renamed stage must
        /// change both where it is set and where it is tested.
        /// </summary>
        private string InstallStatus = "preparation";

        public UninstallProgressDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            myMainWindow.logg("============================================");
            myMainWindow.logg("Starting USBSecure Uninstall...");
            // The service is asked to stop before the timer starts, and so before any processes,
            // files or shares are removed.
            myMainWindow.StartProcessNoWindow("net.exe", "stop USBSecure", true);
            myMainWindow.logg("Stopping USBSecure service --> net.exe stop USBSecure");
            LabelAction.Content = "";
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();
            Closed += (s, e) => dispatcherTimer.Stop();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            string Temp;

            gl_counter += 1;
            string tserver = myMainWindow.own_hostname;
            // On tick 1 only this label is set; on tick 2 the block below overwrites it at once.
            if (InstallStatus == "preparation") LabelAction.Content = myMainWindow.GetLanguageString("Client-Software wird deinstalliert...");
            if (gl_counter == 2)
            {
                LabelAction.Content = myMainWindow.GetLanguageString("USBSecure Admin wird deinstalliert...");
                ProgressBarInstallation.Value = 30;
                // The admin GUI and DeviceTool are force-ended before msiexec runs; /T also ends
                // their child processes.
                myMainWindow.StartProcessNoWindow("taskkill.exe", "/F /T /IM USBSecure-Admin.exe", true);
                myMainWindow.StartProcessNoWindow("taskkill.exe", "/F /T /IM DeviceTool.exe", true);
                Temp = Environment.GetEnvironmentVariable("PUBLIC");
                // Deletes the shortcut from the all-users desktop under %PUBLIC%.
                myMainWindow.StartProcessNoWindow("cmd.exe", @"/c del """ + Temp + @"\Desktop\USBSecure Admin.lnk""", true);
                myMainWindow.logg("Removing USBSecure Admin");
                try
                {
                  // /qn runs msiexec with no UI; /x removes the product from the USBSecure.msi in
                  // the Client folder under the main window's owndir.
                  string previous_quiet = "/qn";
                  string uninstSwitches = " " + previous_quiet;
                  string param = @"/x """ + myMainWindow.owndir + @"\Client\USBSecure.msi""" + uninstSwitches;
                  myMainWindow.logg("Starting: msiexec.exe " + param);
                  myMainWindow.StartProcessNoWindow("msiexec.exe", param, true);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
                // Set even when starting msiexec threw, so the share removal still follows on the
                // next tick.
                InstallStatus = "uninstallclientsoftware_ended";
                return;
            }
            if (InstallStatus == "uninstallclientsoftware_ended")
            {
                LabelAction.Content = myMainWindow.GetLanguageString("Verzeichnisse und Freigaben werden gel" + (char)246 + "scht...");
                ProgressBarInstallation.Value = 60;
                myMainWindow.StartProcessNoWindow("net.exe", "share Devices$ /d /yes", true);
                myMainWindow.StartProcessNoWindow("net.exe", "share DevicesRW$ /d /yes", true);
                // Both Program Files locations are removed, which covers share folders under
                // either the 64-bit or the 32-bit path.
                myMainWindow.StartProcessNoWindow("cmd.exe",@"/c rd /S /Q """ + Environment.GetEnvironmentVariable("ProgramFiles") + @"\USBSecureShares""",true);
                myMainWindow.StartProcessNoWindow("cmd.exe",@"/c rd /S /Q """ + Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\USBSecureShares""",true);
                myMainWindow.logg("Deleting shares and folders");
                InstallStatus = "uninstalladminsoftware_ended";
                return;
            }
            if (InstallStatus == "uninstalladminsoftware_ended")
            {
                LabelAction.Content = myMainWindow.GetLanguageString("Deinstallation wird abgeschlossen...");
                ProgressBarInstallation.Value = 99;
                InstallStatus = "deletefolders_ended";
                return;
            }
            if (InstallStatus == "deletefolders_ended")
            {
                // Fifth tick; closing also stops the timer through the Closed handler.
                this.Close();
            }
        }
    }
}
