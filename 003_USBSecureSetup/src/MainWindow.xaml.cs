/*
 * Drives a WPF setup wizard that installs a device-control product either on one machine or across
 * a network, by launching msiexec, cmd, net and cacls as child processes and waiting for each to
 * finish. The constructor localises every label through GetLanguageString, works out the setup
 * folder (owndir) from the running assembly, and starts two dispatcher timers. The button handlers
 * open modal dialogs in sequence, and the dialogs call back into the public helpers here to create
 * shares, copy admin files and start the service. The fields are shared state: owndir roots every
 * source path and the log file, and gl_SingleInstallType decides whether StartUsbSecureService
 * asks before starting. Progress goes to an append-only log beside the setup files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Reflection;
using USBSecureSetup;
using IWshRuntimeLibrary;
using System.Windows.Threading;

namespace USBSecureSetup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Machine name read from COMPUTERNAME in the constructor; it is only used in log text.
        /// </summary>
        public string own_hostname = "";
        /// <summary>
        /// Folder holding the running setup executable, with no trailing backslash. Every source
        /// path (Client, Admin, Server, Tools, the PDFs, servername.txt) and the log file are built
        /// by appending "\\name" to it. It stays empty if the assembly path has no backslash.
        /// </summary>
        public string owndir = "";
        /// <summary>
        /// Time the window was built; dispatcherTimer3000_Tick measures the 30-minute threshold for
        /// the help prompt from here.
        /// </summary>
        public DateTime gl_starttime;
        /// <summary>
        /// Holds "testinstall", "prodinstall" or empty. ButtonSingleInstall_Click sets it before
        /// the progress dialog runs, Button1Durchfuehren_Click clears it, and StartUsbSecureService
        /// reads it to decide whether a warning dialog comes first.
        /// </summary>
        public string gl_SingleInstallType = "";
        /// <summary>
        /// UI language switch. Only "german" is compared explicitly; any other value makes
        /// GetLanguageString translate and the layout tweaks below apply.
        /// </summary>
        public string USBSecure_Language = "english";

        public MainWindow()
        {
            // InitializeComponent must run first, because every named control assigned below is
            // created by it.
            InitializeComponent();
            gl_starttime = DateTime.Now;

            // The texts are written in German and passed through GetLanguageString, so under the
            // default "english" setting each one is swapped for its English counterpart.
            LabelHeadline.Content = GetLanguageString("Garnelor USBSecure - Installation");
            RadioButtonSingle.Content = GetLanguageString("Einzelplatz-Installation");
            RadioButtonNetwork.Content = GetLanguageString("Netzwerk-Installation");
            TextboxSingleInstall.Text = GetLanguageString("Wählen Sie die Einzelplatz-Installation, um sich schnell einen Überblick über die Funktionalität von USBSecure zu verschaffen oder eine produktive Einzelplatz-Installation durchzuführen.");
            LabelStep1Headline.Content = GetLanguageString("Schritt 1: Erstellen der zentralen Freigaben");
            LabelStep2Headline.Content = GetLanguageString("Schritt 2: Installieren der Client-Software");
            LabelStep3Headline.Content = GetLanguageString("Schritt 3: Installieren der Administrator-Software");
            TextboxStep1.Text = GetLanguageString("USBSecure benötigt im Netzwerkbetrieb zwei zentrale Freigaben mit Namen devices$ und devicesRW$, in der die Konfigurationsdateien für die Zugriffe auf USB-Geräte (und andere Schnittstellen) gespeichert werden. USBSecure benötigt keinen Server - als Server dienen die beiden Freigaben.");
            TextboxStep2.Text = GetLanguageString("USBSecure läuft als Windows-Dienst auf den Arbeitsplatz-Rechnern. Auf dem Rechner wird ein MSI-Paket installiert. Das MSI-Paket eignet sich auch zur flächendeckenden Installation mit Ihrer Softwareverteilung.");
            TextboxStep3.Text = GetLanguageString("Der Administrator hat über eine grafische Benutzeroberfläche die Möglichkeit, die zentralen Konfigurationsdateien zu bearbeiten. Mit diesem Schritt wird eine Exe-Datei in das USBSecure-Verzeichnis dieses Rechners kopiert und eine Verknüpfung im Startmenü sowie auf dem Desktop erstellt.");
            Button1Durchfuehren.Content = GetLanguageString("Jetzt durchführen...");
            Button2Durchfuehren.Content = GetLanguageString("Jetzt durchführen...");
            Button3Durchfuehren.Content = GetLanguageString("Jetzt durchführen...");
            ButtonSingleInstall.Content = GetLanguageString("Jetzt durchführen...");
            ButtonSingleUninstall.Content = GetLanguageString("Alles deinstallieren...");

            LabelAdminClient.Content = GetLanguageString("Admin-Client");
            LabelContact.Content = GetLanguageString("Benötigen Sie Hilfe bei der Installation?                                      ");
            TextBlockContact.Text = GetLanguageString("Kontaktieren Sie uns...");

            // The second network-mode highlight starts hidden; RadioButtonNetwork_Checked shows it
            // again.
            Rectangle1b.Visibility = Visibility.Hidden;

            // The help contact prompt stays hidden until dispatcherTimer3000_Tick finds that more
            // than 30 minutes have passed.
            LabelContact.Visibility = Visibility.Hidden;
            TextBlockContact.Visibility = Visibility.Hidden;
            TextBlockManual.Text = GetLanguageString("Installationsanleitung");

            // The English link text is a different length, so the manual link gets a fixed margin
            // for that language only.
            if (USBSecure_Language == "english")
            {
                TextBlockManual.Margin = new Thickness(0, 534, 135, 0);
            }

            // Sets the topology link text directly instead of translating it, and pulls its right
            // margin in by 10 units (a right margin of 40 becomes 30) to fit the English wording.
            if (USBSecure_Language != "german")
            {
                Thickness margin = TextBlockTopology.Margin;
                TextBlockTopology.Text = "Topology overview";
                TextBlockTopology.Margin = new Thickness(margin.Left, margin.Top, margin.Right - 10, margin.Bottom);
            }


            
            // Reads the environment variable directly, so the result is null if it is not set;
            // logg only concatenates it.
            own_hostname = Environment.GetEnvironmentVariable("COMPUTERNAME");
            // Strips the file name from the assembly path to get the setup folder:
            // "C:\\Setup\\Setup.exe" gives a last backslash at index 8 and owndir "C:\\Setup".
            string MyFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int MyLastSlashPos = MyFilePath.LastIndexOf("\\");
            if (MyLastSlashPos > -1)
            {
                owndir = MyFilePath.Substring(0, MyLastSlashPos);
            }

            // One-shot timer: after one second its handler makes the window visible and stops
            // itself.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();

            // Repeating three-second timer that polls elapsed time to reveal the contact prompt.
            // It is never stopped, so it keeps ticking for the life of the window.
            DispatcherTimer dispatcherTimer3000 = new DispatcherTimer();
            dispatcherTimer3000.Tick += new EventHandler(dispatcherTimer3000_Tick);
            dispatcherTimer3000.Interval = new TimeSpan(0, 0, 3);
            dispatcherTimer3000.Start();
            
        }

        /// <summary>
        /// Runs once, one second after construction: it forces the window visible and then stops
        /// the timer that raised it, so the tick does not repeat.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.Visibility = Visibility.Visible;
            (sender as DispatcherTimer).Stop();
        }



        /// <summary>
        /// Step 1 of the network install. It clears the single-install type first, so a later
        /// StartUsbSecureService call starts the service without the test-install warning. It then
        /// opens the share dialog with the computer field pre-filled from servername.txt, which is
        /// empty when the file is absent.
        /// </summary>
        private void Button1Durchfuehren_Click(object sender, RoutedEventArgs e)
        {

            gl_SingleInstallType = "";
            ShareDlgBox ShareDialog = new ShareDlgBox();
            ShareDialog.TextBoxComputer.Text = ServerNameHolen();
            ShareDialog.ShowDialog();

        }

        /// <summary>
        /// Step 2: installs the client MSI on this machine, passing the server name from
        /// servername.txt to msiexec as a public property when there is one.
        /// </summary>
        private void Button2Durchfuehren_Click(object sender, RoutedEventArgs e)
        {
            string MyServername = "";
            string cmdLine = "";
            

            MyServername = ServerNameHolen();

            // Double quotes are removed from the name so it cannot end the quoted property value
            // early. With "SRV01" in the file the arguments become -i
            // "<owndir>\\Client\\USBSecure.msi" USBSECURE_SERVERNAME="SRV01".
            cmdLine = " USBSECURE_SERVERNAME=\"" + MyServername.Replace("\"", "") + "\"";

            // A blank or all-space name drops the property completely, so msiexec runs with only
            // the package path.
            if (MyServername.Trim() == "")
            {
                cmdLine = "";
            }

           
            if (System.IO.File.Exists(owndir + "\\Client\\USBSecure.msi"))
            {
                logg("Installing client software on " + own_hostname + " --> msiexec.exe -i \"" + owndir + "\\Client\\USBSecure.msi\"" + cmdLine);
                // Waits for msiexec to exit before returning, which blocks the UI thread during
                // the install. The msiexec exit code is not checked.
                StartProcess("msiexec.exe", "-i \"" + owndir + "\\Client\\USBSecure.msi\"" + cmdLine , true);
            }
            else
            {
                logg("File 'USBSecure.msi' missing");
                MessageBox.Show(GetLanguageString("Datei 'USBSecure.msi' fehlt."));
            }
            
        }

        /// <summary>
        /// Step 3: copies the admin GUI next to the installed service and puts a shortcut to it on
        /// the public desktop. It needs the client from step 2, because the target folder is taken
        /// from the service's registry entry.
        /// </summary>
        private void Button3Durchfuehren_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string MyServername = "";
                MyServername = ServerNameHolen();

                if (MyServername.Trim() == "")
                {
                    MyServername = own_hostname;
                }

                if (System.IO.File.Exists(owndir + "\\Admin\\USBSecure-Admin.exe"))
                {
                    string MyImagePath = "";
                    // If the service key or its ImagePath value is missing, GetValue returns null
                    // and ToString throws NullReferenceException. The catch below turns that into
                    // the "run step 2 first" message.
                    MyImagePath = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\services\\USBSecure", "ImagePath", null).ToString();

                    // Turns the service binary path into its parent's parent folder.
                    // "C:\\App\\bin\\USBSecure.exe" becomes "C:\\App\\bin\\..\\", which is
                    // C:\\App.
                    string MyDir = MyImagePath.Replace("\\USBSecure.exe", "\\");
                    MyDir = MyDir + "..\\";
                    logg("Copying USBSecure Admin to " + MyDir);
                    // The executable, its .config and its .chm help file are copied one after
                    // another with cmd's copy, each waited on, and exit codes are not checked.
                    StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Admin\\USBSecure-Admin.exe\" " + MyDir, true);
                    StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Admin\\USBSecure-Admin.exe.config\" " + MyDir, true);
                    StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Admin\\USBSecure-Admin.chm\" " + MyDir, true);

                    // Desktop
                    Type t = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
                    // Creates the COM object whose class is the code's cast target, WshShell, from
                    // the Windows Script Host library, and uses it to write a .lnk file.
                    WshShell mywshshell = (WshShell)Activator.CreateInstance(t);
                    IWshShortcut myShortcut =
                    mywshshell.CreateShortcut(Environment.GetEnvironmentVariable("PUBLIC") + "\\Desktop\\USBSecure Administrator.lnk") as IWshShortcut;
                    // Applies the same rewrite as the copy step, so the icon and target point at
                    // C:\\App\\bin\\..\\USBSecure-Admin.exe, the file just copied. Quotes that may
                    // wrap ImagePath are removed because a shortcut path must not contain them.
                    string icon_path = MyImagePath.Replace("\\USBSecure.exe", "\\..\\USBSecure-Admin.exe");
                    icon_path = icon_path.Replace("\"", "");
                    myShortcut.IconLocation = icon_path;
                    myShortcut.Arguments = "";
                    myShortcut.TargetPath = MyImagePath.Replace("\\USBSecure.exe", "\\..\\USBSecure-Admin.exe").Replace("\"", "");
                    // Window style 1 opens the shortcut's target in a normal window.
                    myShortcut.WindowStyle = 1;
                    myShortcut.Description = "USBSecure Administrator";
                    myShortcut.WorkingDirectory = "";

                    // Save writes the .lnk file; with no write access to the public desktop it
                    // throws, and the general catch shows that message.
                    myShortcut.Save();

                    UniversalDlgBox UniversalDialog = new UniversalDlgBox();
                    UniversalDialog.Title = GetLanguageString("Admin-GUI kopiert");
                    UniversalDialog.TextBoxText.Text = GetLanguageString("Die Software 'USBSecure Administrator' wurde erfolgreich installiert.\n\nBitte beachten Sie, dass Sie die Software als Administrator ausführen müssen, um Konfigurationsänderungen durchzuführen (rechte Maustaste / Als Administrator ausführen).");
                    UniversalDialog.ButtonRunAdminGui.Content = GetLanguageString("USBSecure Administrator starten");
                    UniversalDialog.ShowDialog();



                    
                }
                else
                {
                    
                        MessageBox.Show(GetLanguageString("Datei 'USBSecure-Admin.exe' fehlt."));

                }
            }
            catch (NullReferenceException)
            {
                // Reached when the service registry value is absent, meaning the client has not
                // been installed yet.
                MessageBox.Show(GetLanguageString("USBSecure wurde auf diesem Rechner noch nicht installiert. Führen Sie zunächst Schritt 2 aus."));
            }
            catch (Exception Ex)
            {
                // Any other failure, such as a copy or shortcut error surfacing as an exception,
                // is shown with its raw message.
                MessageBox.Show(Ex.Message);
            }
            
        }

        /// <summary>
        /// Returns the server name stored in servername.txt in the setup folder, or an empty string
        /// if that file does not exist. Only the file's last line is returned (see
        /// TextAusDateiLesen).
        /// </summary>
        public string ServerNameHolen()
        {
            string MyServername = "";

            if (System.IO.File.Exists(owndir + "\\servername.txt"))
            {
                MyServername = TextAusDateiLesen(owndir + "\\servername.txt");
            }
            
            return MyServername;
        }

        /// <summary>
        /// Runs a console program hidden, with no window and no shell, and optionally blocks until
        /// it exits. The exit code is never read, so callers cannot tell whether a command worked.
        /// A missing executable makes Start throw to the caller.
        /// </summary>
        public void StartProcess(string befehl, string argumente, Boolean wait)
        {
            Process MyProcess = new Process();
            ProcessStartInfo MyStartInfo = new ProcessStartInfo();
            MyProcess.StartInfo = MyStartInfo;
            MyStartInfo.CreateNoWindow = true;
            MyStartInfo.UseShellExecute = false;
            MyStartInfo.FileName = befehl;
            MyStartInfo.WindowStyle = ProcessWindowStyle.Normal;
            MyStartInfo.Arguments = argumente;

            MyProcess.Start();
            if (wait)
            {
                MyProcess.WaitForExit();
            }
            MyProcess.Close();
        }

        /// <summary>
        /// Same as StartProcess except that CreateNoWindow is false, so console tools such as
        /// net.exe show a window while they run.
        /// </summary>
        public void StartProcessWithWindow(string befehl, string argumente, Boolean wait)
        {
            Process MyProcess = new Process();
            ProcessStartInfo MyStartInfo = new ProcessStartInfo();
            MyProcess.StartInfo = MyStartInfo;
            MyStartInfo.CreateNoWindow = false;
            MyStartInfo.UseShellExecute = false;
            MyStartInfo.FileName = befehl;
            MyStartInfo.WindowStyle = ProcessWindowStyle.Normal;
            MyStartInfo.Arguments = argumente;
    
            MyProcess.Start();
            if (wait)
            {
                MyProcess.WaitForExit();
            }
            MyProcess.Close();
        }

        /// <summary>
        /// Reads the whole file in the system's default ANSI code page and keeps only the last line
        /// read: a file holding "SRV01\\r\\nSRV02" gives "SRV02". An empty file, a missing file or
        /// any read error gives "". Errors are swallowed, so the reader is not closed if reading
        /// throws part-way.
        /// </summary>
        private static string TextAusDateiLesen(string datei)
        {
            string zeile = "";
            try
            {
                StreamReader sr = new StreamReader(datei, Encoding.Default);
                while (sr.Peek() != -1)
                {
                    zeile = sr.ReadLine();
                }
                sr.Close();
            }
            catch (Exception)
            {
            }
            
            return zeile;
        }



        /// <summary>
        /// Returns the IPv4 subnet mask of the first adapter whose name contains "lan"
        /// (case-insensitive) that has an IPv4 address, in enumeration order. Adapters without such
        /// a name are skipped even if they have IPv4 addresses.
        /// </summary>
        public string GetSubnetMask()
        {
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && adapter.Name.ToLower().Contains("lan"))
                        {
                            return ip.IPv4Mask.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Fallback when no matching adapter is found or enumeration throws: a /24 mask.
            return "255.255.255.0";
        }



        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Maps a German UI string to English by exact, case-sensitive comparison against a fixed
        /// list and returns the first match. In German mode the input comes back unchanged. Any
        /// string not in the list, including a slightly different spelling or spacing, is also
        /// returned unchanged, so a new German text shows untranslated until an entry is added
        /// here.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string ReturnText = ToTranslate;

            if (USBSecure_Language == "german")
            {
                return ToTranslate;
            }


            // MainWindow

            if (ToTranslate == "Garnelor USBSecure - Installation")
            {
                ReturnText = "Garnelor USBSecure - installation";
                return ReturnText;
            }
            if (ToTranslate == "Schritt 1: Erstellen der zentralen Freigaben")
            {
                ReturnText = "Step 1: Create the central shares";
                return ReturnText;
            }
            if (ToTranslate == "USBSecure benötigt im Netzwerkbetrieb zwei zentrale Freigaben mit Namen devices$ und devicesRW$, in der die Konfigurationsdateien für die Zugriffe auf USB-Geräte (und andere Schnittstellen) gespeichert werden. USBSecure benötigt keinen Server - als Server dienen die beiden Freigaben.")
            {
                ReturnText = "USBSecure requires two central shares named devices$ and devicesRW$ in network mode, where the configuration files for accessing USB devices (and other interfaces) are stored. USBSecure does not require a server - only the two shares are required.";
                return ReturnText;
            }
            if (ToTranslate == "USBSecure läuft als Windows-Dienst auf den Arbeitsplatz-Rechnern. Auf dem Rechner wird ein MSI-Paket installiert. Das MSI-Paket eignet sich auch zur flächendeckenden Installation mit Ihrer Softwareverteilung.")
            {
                ReturnText = "USBSecure runs as a Windows service on the workstation computers. An MSI package will be installed on the computer. The MSI package is also suitable for network-wide installation with your software distribution.";
                return ReturnText;
            }
            if (ToTranslate == "Schritt 2: Installieren der Client-Software")
            {
                ReturnText = "Step 2: Client software installation";
                return ReturnText;
            }
            if (ToTranslate == "Schritt 3: Installieren der Administrator-Software")
            {
                ReturnText = "Step 3: Installation of administrator software";
                return ReturnText;
            }
            if (ToTranslate == "Der Administrator hat über eine grafische Benutzeroberfläche die Möglichkeit, die zentralen Konfigurationsdateien zu bearbeiten. Mit diesem Schritt wird eine Exe-Datei in das USBSecure-Verzeichnis dieses Rechners kopiert und eine Verknüpfung im Startmenü sowie auf dem Desktop erstellt.")
            {
                ReturnText = "The administrator can edit the central configuration files through a graphical user interface. This step copies an .exe file to the USBSecure directory of this computer and creates a shortcut in the start menu and on the desktop.";
                return ReturnText;
            }
            if (ToTranslate == "Jetzt durchführen...")
            {
                ReturnText = "Start now...";
                return ReturnText;
            }
            if (ToTranslate == "Admin-Client")
            {
                ReturnText = "Admin";
                return ReturnText;
            }
            // The trailing spaces are part of the key, so the caller must pass exactly this padded
            // text for the match to succeed.
            if (ToTranslate == "Benötigen Sie Hilfe bei der Installation?                                      ")
            {
                ReturnText = " Need help with USBSecure installation?                                  ";
                return ReturnText;
            }
            if (ToTranslate == "Kontaktieren Sie uns...")
            {
                ReturnText = "Please contact us...";
                return ReturnText;
            }
            if (ToTranslate == "Einzelplatz-Installation")
            {
                ReturnText = "Standalone installation";
                return ReturnText;
            }
            if (ToTranslate == "Netzwerk-Installation")
            {
                ReturnText = "Network installation";
                return ReturnText;
            }
            if (ToTranslate == "Wählen Sie die Einzelplatz-Installation, um sich schnell einen Überblick über die Funktionalität von USBSecure zu verschaffen oder eine produktive Einzelplatz-Installation durchzuführen.")
            {
                ReturnText = "Choose standalone installation to quickly get an overview of USBSecure's functionality or to perform a productive standalone installation. All necessary components will be installed on this computer.";
                return ReturnText;
            }
            if (ToTranslate == "Alles deinstallieren...")
            {
                ReturnText = "Uninstall...";
                return ReturnText;
            }
            if (ToTranslate == "Einzelplatz-Installation")
            {
                ReturnText = "Standalone installation";
                return ReturnText;
            }

            // Single install box
            if (ToTranslate == "Bitte wählen Sie die Art der Installation:")
            {
                ReturnText = "Please select the type of installation:";
                return ReturnText;
            }
            if (ToTranslate == "Wählen Sie die Test-Installation, um alle Komponenten kennenzulernen. Dabei werden auch zwei Windows-Freigaben (Shares) auf diesem Computer erstellt, die bei einer produktiven Einzelplatz-Installation (s.u.) nicht benötigt werden.")
            {
                ReturnText = "Select the test installation to get to know all components. This also creates two Windows shares on this computer, which are not required for a productive standalone installation (see below).";
                return ReturnText;
            }
            if (ToTranslate == "Test-Installation mit allen Komponenten (empfohlen)")
            {
                ReturnText = "Test installation with all components (recommended)";
                return ReturnText;
            }
            if (ToTranslate == "Produktiv-Installation mit den notwendigen Komponenten")
            {
                ReturnText = "Productive installation with the required components";
                return ReturnText;
            }
            if (ToTranslate == "Es werden genau die Komponenten installiert, die für eine produktive Einzelplatz-Installation benötigt werden.")
            {
                ReturnText = "Exactly those components are installed that are required for a productive stand-alone installation.";
                return ReturnText;
            }
            if (ToTranslate == "Installieren")
            {
                ReturnText = "Install now";
                return ReturnText;
            }
            if (ToTranslate == "Abbrechen")
            {
                ReturnText = "Cancel";
                return ReturnText;
            }
            if (ToTranslate == "Installation wird vorbereitet...")
            {
                ReturnText = "Preparing installation...";
                return ReturnText;
            }
            if (ToTranslate == "Devices$ wird erstellt...")
            {
                ReturnText = "Creating Devices$ share...";
                return ReturnText;
            }
            if (ToTranslate == "DevicesRW$ wird erstellt...")
            {
                ReturnText = "Creating DevicesRW$ share...";
                return ReturnText;
            }
            if (ToTranslate == "Client-Software wird installiert...")
            {
                ReturnText = "Installing client software...";
                return ReturnText;
            }
            if (ToTranslate == "USBSecure Admin wird installiert...")
            {
                ReturnText = "Installing USBSecure Admin...";
                return ReturnText;
            }
            if (ToTranslate == "Installation abschließen...")
            {
                ReturnText = "Completing the installation...";
                return ReturnText;
            }
            if (ToTranslate == "Es wird empfohlen, die Installation vollständig laufen zu lassen. Sie haben danach die Möglichkeit, USBSecure über die Schaltfläche 'Alles deinstallieren' wieder zu entfernen.")
            {
                ReturnText = "It is recommended to let the installation run completely. Afterwards, you have the option to remove USBSecure again via the 'Uninstall' button.";
                return ReturnText;
            }

            // USBSecureAdmin
            if (ToTranslate == "Admin-GUI kopiert")
            {
                ReturnText = "Admin GUI copied";
                return ReturnText;
            }
            if (ToTranslate == "Die Software 'USBSecure Administrator' wurde erfolgreich installiert.\n\nBitte beachten Sie, dass Sie die Software als Administrator ausführen müssen, um Konfigurationsänderungen durchzuführen (rechte Maustaste / Als Administrator ausführen).")
            {
                ReturnText = "The 'USBSecure Administrator' software has been successfully installed.\n\nPlease note that you must run the software as administrator to make configuration changes (right mouse button / Run as administrator).";
                return ReturnText;
            }
            if (ToTranslate == "USBSecure Administrator starten")
            {
                ReturnText = "Run USBSecure Administrator";
                return ReturnText;
            }

            // InstallDlgBox
            if (ToTranslate == "Installation wird durchgeführt...")
            {
                ReturnText = "Installing software";
                return ReturnText;
            }
            if (ToTranslate == "Installation erfolgreich")
            {
                ReturnText = "Installation successful";
                return ReturnText;
            }
            if (ToTranslate == "Die Installation war erfolgreich. Sie haben jetzt den USBSecure-Client und die Admin-Software auf diesem Computer installiert.")
            {
                ReturnText = "The installation was successful. You have now installed the USBSecure client and admin software on this computer.";
                return ReturnText;
            }
            if (ToTranslate == "Das könnten Sie als nächstes tun:")
            {
                ReturnText = "Here's what you could do next:";
                return ReturnText;
            }
            if (ToTranslate == "Den USBSecure-Dienst starten und damit USBSecure einschalten.")
            {
                ReturnText = "Start the USBSecure service and run USBSecure.";
                return ReturnText;
            }
            if (ToTranslate == "Den USBSecure-Admin starten, um sich damit vertraut zu machen.")
            {
                ReturnText = "Start the USBSecure admin to get to know the software.";
                return ReturnText;
            }
            if (ToTranslate == "Beenden")
            {
                ReturnText = "Finish";
                return ReturnText;
            }

            // SingleInstallDlgBox
            if (ToTranslate == "Achtung: Beim Starten des USBSecure-Dienstes werden USB-Geräte, die laut Konfiguration nicht erlaubt sind, deaktiviert.")
            {
                ReturnText = "Caution: When the USBSecure service is started, USB devices that are not allowed according to the configuration are disabled.";
                return ReturnText;
            }
            if (ToTranslate == "Ausgeschaltete Geräte lassen sich manuell jederzeit wieder über den Geräte-Manager einschalten, wenn der USBSecure-Dienst beendet ist.")
            {
                ReturnText = "Devices that are turned off can be manually turned on again via the Device Manager at any time after the USBSecure service is stopped.";
                return ReturnText;
            }
            if (ToTranslate == "Kabelgebundene USB-Tastaturen und -Mäuse sind standardmäßig erlaubt.")
            {
                ReturnText = "Wired USB keyboards and mice are allowed by default.";
                return ReturnText;
            }
            if (ToTranslate == "USBSecure-Dienst starten")
            {
                ReturnText = "Start USBSecure service";
                return ReturnText;
            }
            if (ToTranslate == "Dazu könnte auch ein Fingerabdruckscanner gehören, über den Ihre Anmeldung erfolgt. Bitte sorgen Sie dafür, dass Sie Ihr Anmeldekennwort kennen!")
            {
                ReturnText = "This could also include a fingerprint scanner, which is used to log you in. Please make sure that you know your login password!";
                return ReturnText;
            }

            // UninstallDlgBox
            if (ToTranslate == "Wenn Sie fortfahren, wird USBSecure mit allen Komponenten restlos deinstalliert. Alle vorgenommenen Konfigurations-Einstellungen werden dabei gelöscht.")
            {
                ReturnText = "If you continue, USBSecure will be completely uninstalled with all components. All configuration settings made will be deleted.";
                return ReturnText;
            }
            if (ToTranslate == "USBSecure deinstallieren")
            {
                ReturnText = "Uninstall USBSecure";
                return ReturnText;
            }
            if (ToTranslate == "USBSecure entfernen")
            {
                ReturnText = "Uninstall USBSecure";
                return ReturnText;
            }
            if (ToTranslate == "Deinstallation")
            {
                ReturnText = "Uninstall";
                return ReturnText;
            }
            if (ToTranslate == "Alles entfernen")
            {
                ReturnText = "Uninstall everything";
                return ReturnText;
            }

            // UninstallProgressDlgBox
            if (ToTranslate == "Client-Software wird deinstalliert...")
            {
                ReturnText = "Uninstalling client software...";
                return ReturnText;
            }
            if (ToTranslate == "USBSecure Admin wird deinstalliert...")
            {
                ReturnText = "Uninstalling admin software...";
                return ReturnText;
            }
            if (ToTranslate == "Verzeichnisse und Freigaben werden gelöscht...")
            {
                ReturnText = "Deleting folders and shares...";
                return ReturnText;
            }
            if (ToTranslate == "Deinstallation wird abgeschlossen...")
            {
                ReturnText = "Completing uninstall...";
                return ReturnText;
            }

            // UninstallSuccessDlgBox
            if (ToTranslate == "Deinstallation wird durchgeführt")
            {
                ReturnText = "Uninstalling software";
                return ReturnText;
            }
            if (ToTranslate == "Deinstallation erfolgreich")
            {
                ReturnText = "Uninstall successful";
                return ReturnText;
            }
            if (ToTranslate == "Die Deinstallation war erfolgreich. USBSecure wurde entfernt.")
            {
                ReturnText = "The uninstallation was successful. USBSecure has been removed.";
                return ReturnText;
            }

            // Link 'Installationsanleitung'
            if (ToTranslate == "Installationsanleitung")
            {
                ReturnText = "Installation guide";
                return ReturnText;
            }


             // Errors
             if (ToTranslate == "Datei 'USBSecure.msi' fehlt.")
            {
                ReturnText = "File 'USBSecure.msi' missing.";
                return ReturnText;
            }

            if (ToTranslate == "Datei 'USBSecure-Admin.exe' fehlt.")
            {
                ReturnText = "File 'USBSecure-Admin.exe' missing.";
                return ReturnText;
            }

            if (ToTranslate == "USBSecure wurde auf diesem Rechner noch nicht installiert. Führen Sie zunächst Schritt 2 aus.")
            {
                ReturnText = "USBSecure has not yet been installed on this computer. Please first perform step 2.";
                return ReturnText;
            }

            // These two fragments translate the pieces of a "file '<name>' missing" message that
            // is assembled from parts around a file name.
            if (ToTranslate == "Datei '")
            {
                ReturnText = "File '";
                return ReturnText;
            }

            if (ToTranslate == "' fehlt.")
            {
                ReturnText = "' missing.";
                return ReturnText;
            }

            if (ToTranslate == "USBSecure-Admin.exe konnte im USBSecure-Verzeichnis nicht gefunden werden.")
            {
                ReturnText = "USBSecure-Admin.exe could not be found in the USBSecure directory.";
                return ReturnText;
            }

            if (ToTranslate == "Bitte tragen Sie den Namen des Computers ein, auf dem sich die Freigabe devices$ befindet.")
            {
                ReturnText = "Please enter the name of the computer where the devices$ share is located.";
                return ReturnText;
            }

            if (ToTranslate == "")
            {
                ReturnText = "";
                return ReturnText;
            }

            if (ToTranslate == "")
            {
                ReturnText = "";
                return ReturnText;
            }

            if (ToTranslate == "")
            {
                ReturnText = "";
                return ReturnText;
            }

            return ReturnText;
            
        }

        /// <summary>
        /// Together with MouseLeave, this gives the topology text a hand cursor so it looks like a
        /// link. The cursor is set on the whole window.
        /// </summary>
        private void TextBlockTopology_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void TextBlockTopology_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Opens the topology PDF from the setup folder in the language-specific file name, using
        /// Process.Start with default start info. A missing file or a missing viewer shows the
        /// exception message instead of crashing.
        /// </summary>
        private void TextBlockTopology_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (USBSecure_Language == "german")
            {
                try
                {
                    string filename = owndir + "\\USBSecure-Topologie.pdf";
                    Process MyProcess = new Process();

                    MyProcess.StartInfo.FileName = filename;
                    MyProcess.Start();
                }
                catch (Exception e2)
                {
                    MessageBox.Show(e2.Message);
                }
            }
            else
            {
                try
                {
                    string filename = owndir + "\\USBSecure-Topology.pdf";
                    Process MyProcess = new Process();

                    MyProcess.StartInfo.FileName = filename;
                    MyProcess.Start();
                }
                catch (Exception e2)
                {
                    MessageBox.Show(e2.Message);
                }
            }
        }

        /// <summary>
        /// Single-machine install: asks for test or productive mode, then runs the matching
        /// progress dialog followed by the success dialog.
        /// </summary>
        private void ButtonSingleInstall_Click(object sender, RoutedEventArgs e)
        {

            SingleInstallTypeDlgBox SingleInstallDialog = new SingleInstallTypeDlgBox();
            SingleInstallDialog.Title = GetLanguageString("Einzelplatz-Installation");
            SingleInstallDialog.LabelType.Content = GetLanguageString("Bitte wählen Sie die Art der Installation:");
            SingleInstallDialog.RadioButtonTestInstallation.Content = GetLanguageString("Test-Installation mit allen Komponenten (empfohlen)");
            SingleInstallDialog.RadioButtonProdInstallation.Content = GetLanguageString("Produktiv-Installation mit den notwendigen Komponenten");
            SingleInstallDialog.TextboxTestInstall.Text = GetLanguageString("Wählen Sie die Test-Installation, um alle Komponenten kennenzulernen. Dabei werden auch zwei Windows-Freigaben (Shares) auf diesem Computer erstellt, die bei einer produktiven Einzelplatz-Installation (s.u.) nicht benötigt werden.");
            SingleInstallDialog.TextboxProductiveInstall.Text = GetLanguageString("Es werden genau die Komponenten installiert, die für eine produktive Einzelplatz-Installation benötigt werden.");
            SingleInstallDialog.ButtonOK.Content = GetLanguageString("Installieren");
            SingleInstallDialog.ButtonCancel.Content = GetLanguageString("Abbrechen");
            SingleInstallDialog.ShowDialog();

            // DialogResult is null when the dialog closes without setting a result (for example
            // via the window's close button), and false on cancel. Only an explicit true goes on
            // to install.
            Nullable<bool> SingleInstallResult = SingleInstallDialog.DialogResult;
            if (SingleInstallResult.HasValue)
            {
                SingleInstallResult = SingleInstallDialog.DialogResult;
                if (SingleInstallResult.Value)
                {
                    // IsChecked is a nullable bool, so comparing with true treats null
                    // (indeterminate) as not chosen.
                    SingleInstallResult = SingleInstallDialog.RadioButtonTestInstallation.IsChecked;
                    if (SingleInstallResult == true)
                    {
                        InstallProgressDlgBox TestInstallDialog = new InstallProgressDlgBox("testinstall");
                        // The type is stored before ShowDialog, so code run by the modal progress
                        // dialog can read it, and StartUsbSecureService then shows the start
                        // warning for the test install only.
                        gl_SingleInstallType = "testinstall";
                        TestInstallDialog.ShowDialog();
                        InstallSuccessDlgBox SuccessDialog = new InstallSuccessDlgBox();
                        SuccessDialog.ShowDialog();
                    }
                    // The second radio button is checked independently. If neither button is
                    // checked, nothing is installed and no success dialog appears.
                    SingleInstallResult = SingleInstallDialog.RadioButtonProdInstallation.IsChecked;
                    if (SingleInstallResult == true)
                    {
                        InstallProgressDlgBox ProdInstallDialog = new InstallProgressDlgBox("prodinstall");
                        gl_SingleInstallType = "prodinstall";
                        ProdInstallDialog.ShowDialog();
                        InstallSuccessDlgBox SuccessDialog = new InstallSuccessDlgBox();
                        SuccessDialog.ShowDialog();
                    }
                }


            }
        }

        /// <summary>
        /// Highlights the single-install area and hides both network highlights;
        /// RadioButtonNetwork_Checked does the reverse.
        /// </summary>
        private void RadioButtonSingle_Checked(object sender, RoutedEventArgs e)
        {
            Rectangle2.Visibility = Visibility.Visible;
            Rectangle1.Visibility = Visibility.Hidden;
            Rectangle1b.Visibility = Visibility.Hidden;
        }

        private void RadioButtonNetwork_Checked(object sender, RoutedEventArgs e)
        {
            Rectangle1.Visibility = Visibility.Visible;
            Rectangle1b.Visibility = Visibility.Visible;
            Rectangle2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Appends one timestamped line to USBSecure-Installation.log in the setup folder, creating
        /// the file if needed. Date and time use the current culture's short date and long time
        /// formats, followed by four spaces and the text. Write failures such as a read-only setup
        /// medium are ignored, so logging never stops the install.
        /// </summary>
        public void logg(string logtext)
        {
            DateTime myNow = DateTime.Now;

            try
            {
                StreamWriter sr = new StreamWriter(owndir + "\\USBSecure-Installation.log", true, Encoding.Default);
                sr.WriteLine(myNow.ToShortDateString() + " " + myNow.ToLongTimeString() + "    " + logtext);

                sr.Close();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Creates the devices$ share at MyDir: it removes any existing share, creates the folder
        /// and a Backup subfolder, grants read access, copies the seven default device
        /// configuration files from Server, then shares the folder with change rights. Quotes are
        /// removed from the path and null is treated as empty before any command is built.
        /// </summary>
        public void FreigabeDevicesErstellen(string MyDir)
        {
            string MyFileLocation = (MyDir ?? "").Replace("\"", "");

            logg("Creating devices$ on " + own_hostname + " --> " + MyDir);

            // Deleting the share first lets it be re-created at a new path. /yes answers the
            // confirmation prompt, and the error when the share does not exist is ignored because
            // exit codes are not read.
            StartProcessWithWindow("net.exe", "share devices$ /d /yes", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\\Backup\"", true);

            // /E edits the existing ACL instead of replacing it, and /G adds a grant. Each grant
            // is issued for both "Jeder" (the German name of the Everyone group) and "Everyone",
            // because the group name depends on the Windows display language; the call naming an
            // unknown group fails and is ignored.
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\" /E /G Jeder:R", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\" /E /G Everyone:R", true);

            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\cd.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\floppy.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcessWithWindow("cmd.exe", "/c copy \"" + owndir + "\\Server\\usb.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\bluetooth.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\firewire.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\sdcard.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\esata.cfg\" \"" + MyFileLocation + "\"", true);

            // The share is created once per group name for the same language reason. Once one call
            // has created it, the second one cannot create it again.
            StartProcess("net.exe", "share devices$=\"" + MyFileLocation + "\" /grant:Everyone,CHANGE", true);
            StartProcess("net.exe", "share devices$=\"" + MyFileLocation + "\" /grant:Jeder,CHANGE", true);

            // Only the Backup subfolder gets change rights; the configuration files in the share
            // root stay read-only through NTFS.
            StartProcessNoWindow("cacls.exe", "\"" + MyFileLocation + "\\Backup\" /E /G Jeder:C", true);
            StartProcessNoWindow("cacls.exe", "\"" + MyFileLocation + "\\Backup\" /E /G Everyone:C", true);

        }

        /// <summary>
        /// Creates the devicesRW$ share at MyDir with four subfolders (AdditionalDevices,
        /// ExistingUsbDevices, ServiceRestart, Notify). Unlike the root, each subfolder gets change
        /// rights for Everyone/"Jeder". As in FreigabeDevicesErstellen, any old share is removed
        /// first and quotes are removed from the path.
        /// </summary>
        public void FreigabeDevicesRWErstellen(string MyDir)
        {
            string MyFileLocation = (MyDir ?? "").Replace("\"", "");

            logg("Creating devicesRW$ on " + own_hostname + " --> " + MyDir);

            StartProcessWithWindow("net.exe", "share devicesRW$ /d /yes", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\\AdditionalDevices\"", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\\ExistingUsbDevices\"", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\\ServiceRestart\"", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\\Notify\"", true);

            // Each folder is granted twice, once per language's name for the Everyone group, and
            // whichever name does not exist on this system fails silently.
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\\AdditionalDevices\" /E /G Jeder:C", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\\AdditionalDevices\" /E /G Everyone:C", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\\ExistingUsbDevices\" /E /G Jeder:C", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\\ExistingUsbDevices\" /E /G Everyone:C", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\\ServiceRestart\" /E /G Jeder:C", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\\ServiceRestart\" /E /G Everyone:C", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\\Notify\" /E /G Jeder:C", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\\Notify\" /E /G Everyone:C", true);


            // The share grants change rights on the share level; the folder ACLs above decide
            // where writes actually succeed.
            StartProcessWithWindow("net.exe", "share devicesRW$=\"" + MyFileLocation + "\" /grant:Everyone,CHANGE", true);
            StartProcess("net.exe", "share devicesRW$=\"" + MyFileLocation + "\" /grant:Jeder,CHANGE", true);
        }

        /// <summary>
        /// Behaves the same as StartProcess: hidden window, no shell, optional wait, exit code
        /// ignored.
        /// </summary>
        public void StartProcessNoWindow(string befehl, string argumente, Boolean wait)
        {
            Process MyProcess = new Process();
            ProcessStartInfo MyStartInfo = new ProcessStartInfo();
            MyProcess.StartInfo = MyStartInfo;
            MyStartInfo.CreateNoWindow = true;
            MyStartInfo.UseShellExecute = false;
            MyStartInfo.FileName = befehl;
            MyStartInfo.WindowStyle = ProcessWindowStyle.Normal;
            MyStartInfo.Arguments = argumente;

            MyProcess.Start();
            if (wait)
            {
                MyProcess.WaitForExit();
            }
            MyProcess.Close();
        }

        /// <summary>
        /// Copies the admin GUI executable, its .config and its .chm help file into MyDir, and does
        /// nothing at all if that folder does not exist. There is no logging and no error report.
        /// </summary>
        public void InstallAdminGui(string MyDir)
        {
            string MyFileLocation = MyDir;
            if (Directory.Exists(MyFileLocation))
            {
                StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Admin\\USBSecure-Admin.exe\" \"" + MyFileLocation + "\"", true);
                StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Admin\\USBSecure-Admin.exe.config\" \"" + MyFileLocation + "\"", true);
                StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Admin\\USBSecure-Admin.chm\" \"" + MyFileLocation + "\"", true);
            }
        }

        /// <summary>
        /// Copies all files from Tools\\DeviceTool in the setup folder into MyDir\\Tools\\. Nothing
        /// happens if MyDir does not exist. The trailing backslash in the destination makes copy
        /// treat it as a folder.
        /// </summary>
        public void InstallDeviceTool(string MyDir)
        {
            string MyFileLocation = MyDir;
            if (Directory.Exists(MyFileLocation))
            {
                logg("Copying DeviceTool files --> cmd.exe /c copy \"" + owndir + "\\Tools\\DeviceTool\\*.*\" \"" + MyFileLocation + "\\Tools\\\"");
                StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Tools\\DeviceTool\\*.*\" \"" + MyFileLocation + "\\Tools\\\"", true);
            }
        }

        /// <summary>
        /// Starts the service with "net start", visibly and waiting for it to finish. For a test
        /// install it first shows the warning dialog and starts only on an explicit OK
        /// (DialogResult true). For "prodinstall" or an empty type it starts without asking.
        /// </summary>
        public void StartUsbSecureService()
        {
         
                if (gl_SingleInstallType == "testinstall")
                {
                    WarningStartServiceDlgBox WarningStartServiceDialog = new WarningStartServiceDlgBox();
                    WarningStartServiceDialog.ShowDialog();
                    logg("Showing warning message");
                    // A dialog closed without a result gives null and a cancel gives false; both
                    // leave the service stopped.
                    Nullable<bool> WarningStartServiceResult = WarningStartServiceDialog.DialogResult;
                    if (WarningStartServiceResult.HasValue)
                    {
                        if (WarningStartServiceResult.Value == true)
                        {
                        // Starte Dienst
                        StartProcessWithWindow("net.exe", "start USBSecure", true);
                        logg("Starting USBSecure service --> net.exe start USBSecure");
                    }
                    else
                        {
                            // Dienst soll nicht gestartet werden!
                        }
                    }
                    else
                    {
                        // Dienst soll nicht gestartet werden!
                    }
                }
                else
                {
                    // Starte Dienst
                    StartProcessWithWindow("net.exe", "start USBSecure", true);
                    logg("Starting USBSecure service --> net.exe start USBSecure");
                }
        }


        /// <summary>
        /// The uninstall button delegates all its work to UninstallEverything.
        /// </summary>
        private void ButtonSingleUninstall_Click(object sender, RoutedEventArgs e)
        {
            UninstallEverything();
        }

        /// <summary>
        /// Asks for confirmation, then shows the uninstall progress dialog and the success dialog
        /// in order. The removal itself is done by the progress dialog; this method only prepares
        /// texts and sequences the dialogs. Cancelling or closing the confirmation skips both.
        /// </summary>
        private void UninstallEverything()
        {

            UninstallDlgBox UninstallDialog = new UninstallDlgBox();
            UninstallDialog.TextboxExplain.Text = GetLanguageString("Wenn Sie fortfahren, wird USBSecure mit allen Komponenten restlos deinstalliert. Alle vorgenommenen Konfigurations-Einstellungen werden dabei gelöscht.");
            UninstallDialog.Title = GetLanguageString("USBSecure deinstallieren");
            UninstallDialog.TextBoxWelcome.Text = GetLanguageString("Deinstallation");
            UninstallDialog.ButtonOK.Content = GetLanguageString("Alles entfernen");
            UninstallDialog.ButtonCancel.Content = GetLanguageString("Abbrechen");

            if (USBSecure_Language != "german")
            {
                // The English confirmation text is laid out differently, so the image is moved to
                // a fixed position in every non-German mode.
                UninstallDialog.ImageboxRun.Margin = new Thickness(136, 32, 0, 0);
            }
 
               
            // The log line is written before the user confirms, so it appears even when the
            // uninstall is cancelled.
            logg("Uninstalling USBSecure...");
             

            UninstallDialog.ShowDialog();
            Nullable<bool> UninstallResult = UninstallDialog.DialogResult;
            if (UninstallResult.HasValue)
            {
                if (UninstallResult.Value == true)
                {
                        
                        UninstallProgressDlgBox UninstallProgressDialog = new UninstallProgressDlgBox();
                        UninstallProgressDialog.Title = GetLanguageString("USBSecure entfernen");
                        UninstallProgressDialog.LabelText.Content = GetLanguageString("Deinstallation wird durchgeführt");
                        UninstallProgressDialog.LabelAction.Content = GetLanguageString("Deinstallation wird durchgeführt");
                        UninstallProgressDialog.ShowDialog();

                        UninstallSuccessDlgBox UninstallSuccessDialog = new UninstallSuccessDlgBox();

                        // Written after the progress dialog closes, without checking whether
                        // removal succeeded.
                        logg("Uninstall finished");

                    UninstallSuccessDialog.Title = GetLanguageString("Deinstallation erfolgreich");
                        UninstallSuccessDialog.TextBoxWelcome.Text = GetLanguageString("Deinstallation erfolgreich");
                        UninstallSuccessDialog.TextboxExplain.Text = GetLanguageString("Die Deinstallation war erfolgreich. USBSecure wurde entfernt.");
                        UninstallSuccessDialog.ButtonCancel.Content = GetLanguageString("Beenden");
                        UninstallSuccessDialog.ShowDialog();
                    


                        
                        
                }
               
            }


            // reset shares

            string MyFileLocation = "";
            if (MyFileLocation == "")
            {
                // ohne Verzeichnis keine Freigabe zurücksetzen
                return;
            }

            StartProcess("net.exe", "share devices$ /d /yes", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c md \"" + MyFileLocation + "\\Backup\"", true);
            

            StartProcess("cacls.exe", "\"" + MyFileLocation + "\" /E /G Jeder:R", true);
            StartProcess("cacls.exe", "\"" + MyFileLocation + "\" /E /G Everyone:R", true);

            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\cd.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\floppy.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\usb.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\bluetooth.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\firewire.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\sdcard.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("cmd.exe", "/c copy \"" + owndir + "\\Server\\esata.cfg\" \"" + MyFileLocation + "\"", true);
            StartProcess("net.exe", "share devices$=\"" + MyFileLocation + "\" /grant:Everyone,CHANGE", true);
            StartProcess("net.exe", "share devices$=\"" + MyFileLocation + "\" /grant:Jeder,CHANGE", true);
        }
        /// <summary>
        /// Opens the language's contact web page through Process.Start. There is no try/catch here,
        /// so a failure to launch a browser propagates out of the click handler.
        /// </summary>
        private void TextBlockContact_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (USBSecure_Language == "german")
            {
                Process.Start("https://www.vendor-de.example/usbsecure-frage"); 
            }
            else
            {
                Process.Start("https://www.vendor.example/usbsecure-question"); 
            }
        }

        /// <summary>
        /// Runs every three seconds and shows the help contact prompt once more than 30 minutes
        /// have passed since construction (gl_starttime). After that it keeps setting the same
        /// visibility on every tick.
        /// </summary>
        private void dispatcherTimer3000_Tick(object sender, EventArgs e)
        {

            TimeSpan difference = DateTime.Now - gl_starttime;
            double timePassed = difference.TotalMinutes;

            if (timePassed > 30)
            {
                LabelContact.Visibility = Visibility.Visible;
                TextBlockContact.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens the installation guide PDF from the setup folder under the language's file name,
        /// the same way as the topology link, and shows any launch error in a message box.
        /// </summary>
        private void TextBlockManual_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (USBSecure_Language == "german")
            {
                try
                {
                    string filename = owndir + "\\Installationsanleitung.pdf";
                    Process MyProcess = new Process();

                    MyProcess.StartInfo.FileName = filename;
                    MyProcess.Start();
                }
                catch (Exception e2)
                {
                    MessageBox.Show(e2.Message);
                }
            }
            else
            {
                try
                {
                    string filename = owndir + "\\Installation Guide.pdf";
                    Process MyProcess = new Process();

                    MyProcess.StartInfo.FileName = filename;
                    MyProcess.Start();
                }
                catch (Exception e2)
                {
                    MessageBox.Show(e2.Message);
                }
            }

        }

    }
}
