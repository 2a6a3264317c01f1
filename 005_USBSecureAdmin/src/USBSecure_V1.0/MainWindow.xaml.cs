/*
 * Edits the device permission files of a shared configuration folder as raw text and lists the
 * sections they define. Startup resolves the folder from a "server" entry in an ini file or from
 * the program folder, leaves a per-user flag file there when writing is allowed, and arms a 100 ms
 * timer whose first tick reads the file into gl_CfgZeilen, the text box and ListBoxWahl. Switching
 * files, closing and saving all ask DataChange, whose answer string decides whether TextSpeichern
 * backs up and rewrites the file. A 10 s timer reads server heartbeat files, the 100 ms timer also
 * probes the folder, and a background thread collects domain accounts for the selected entry.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using USBSecure_V1._0;
using Message = System.Windows.MessageBox;

namespace USBSecure_V1._0
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static and initialised from the entry assembly's full file name. The constructor cuts it
        /// down to the folder, and ErmittlePfadDerDatei, the help file and the DeviceTool launch
        /// build their paths from that folder.
        /// </summary>
        static public string exe_path = System.Reflection.Assembly.GetEntryAssembly().Location;
        /// <summary>
        /// Program version shown in the About dialog next to the executable name.
        /// </summary>
        string version = "4.0.0.56";
        string gl_domain = "";
        string text;
        string[] gesamttext;
        int anzahlzeilen;

        /// <summary>
        /// Full path of the file currently shown. FindFilecfg rewrites it, and FileExist,
        /// FileInUse, TextSpeichern, OpenWithEditor and the 2 s folder probe all work on this
        /// value.
        /// </summary>
        public string path = "usb.cfg";
        /// <summary>
        /// Folder of the configuration files. ReadFile opens cfg_path plus the bare file name, and
        /// the in-use flag files are created and listed here.
        /// </summary>
        public string cfg_path = "";
        /// <summary>
        /// Bare name of the shown file. "usb.cfg" and "bluetooth.cfg" switch parsing to "[name]"
        /// section headers; any other name treats each non-empty line as one entry.
        /// </summary>
        public string cfg_file = "usb.cfg";

        public FileStream fs;
        /// <summary>
        /// Reader opened by ReadFile and left open after the read. Saves and file switches close it
        /// first, so the file is not held open while it is written.
        /// </summary>
        public StreamReader GlobalStreamReader;
        public ObservableCollection<string> name;
        public ObservableCollection<string> textblock;
        StringCollection searched_textblock;
        StringCollection searched_names;
        public string anfang_text;
        public ObservableCollection<string> sortednames;
        public ObservableCollection<string> sortedtextblock;
        string leerzeilenende;

        private int altindex;
        private bool lstWahl_index_change;
        /// <summary>
        /// True while a search filter is active. DeleteUser then allows removing the first two list
        /// entries, and DataChange maps the list index through searched_names instead of using it
        /// directly.
        /// </summary>
        public bool textbox_sucht;
        string TB_alttext = "";
        string TB_Text_before_Searching = "";
        /// <summary>
        /// Lets FindFilecfg test share reachability and write rights on its first call only.
        /// </summary>
        bool first_time = true;
        bool benutzer_gefunden = true;
        private bool user_deleted;
        public bool user_added;
        public bool file_changed;
        public bool file_in_use;
        public string server = "";
        private int selected_index;
        private int deleted_users_count;
        public int added_users_count;
        public bool enable_buttons = true;
        public int anzahl_benutzer;
        /// <summary>
        /// Last answer of DataChange: "yes", "no", "cancel" or "noChange". FindFilecfg reads it to
        /// pick cfg_file instead of cfg_file_active, and the device icon handlers read it after a
        /// switch to decide whether their icon is highlighted.
        /// </summary>
        string changeResult = "";
        /// <summary>
        /// One-shot flag set by ConfigSpeichern. The next DataChange call clears it and returns
        /// "noChange" without any dialog, which makes an explicit save write straight away.
        /// </summary>
        private bool saveWithoutAsking;
        private bool showUsbFullAccess;
        private bool showPowerUser;
        /// <summary>
        /// Set when the user edits the focused text box or deletes an entry, and cleared after a
        /// save or a "No" answer. DataChange asks about saving only while it is true.
        /// </summary>
        public bool gl_TextHasChanged = false;
        /// <summary>
        /// Makes TextBoxAusgabe_TextChanged ignore text replaced by code, for example while a new
        /// device file is loaded.
        /// </summary>
        public bool gl_TextChangeDontFire = false;
        public bool gl_TextHasChangedforSearch = false;

        public string USBSecure_Language;
        private bool otherFileSelected = false;
        public int textBoxAusgabeCursorStartPos;
        RoutedCommand cmndSettingsCtrlS = new RoutedCommand();
        RoutedCommand cmndSettingsCtrlF = new RoutedCommand();
        string wholeText = "";
        /// <summary>
        /// Keeps TextBoxAusgabe_TextChanged quiet while a Ctrl+S save writes and reloads the text.
        /// </summary>
        private bool savedWithCtrlS;
        /// <summary>
        /// Request flag consumed by the next 100 ms timer tick, which then reads the file, refills
        /// the list and clears the undo history.
        /// </summary>
        private bool gl_ReadFileNow = false;
        /// <summary>
        /// Tick countdown. ListBoxWahl_SelectionChanged sets it to 1, so the next 100 ms tick hands
        /// focus back to the list; until then, Up and Down in the text box jump to the list.
        /// </summary>
        private int gl_GiveFocusToListBox = 0;
        /// <summary>
        /// Start offset of the "[name]" match selected from the list, or -1 when the text has no
        /// such header. It is used to collapse the highlight to a caret.
        /// </summary>
        private int gl_StartIndexSelectedText;
        public Thread ThreadCreateDomainUserList;
        /// <summary>
        /// True while the text box shows a highlight made from the list. The first click, wheel
        /// turn or new-user action collapses it to a caret at gl_StartIndexSelectedText.
        /// </summary>
        private bool gl_WeComeFromListbox = false;
        /// <summary>
        /// This session's flag file in cfg_path. FileInUse lists such files to name the other
        /// editors, and closing the window deletes it.
        /// </summary>
        string fileInUsePath = "";
        private bool gl_LockedFileMode = false;
        /// <summary>
        /// Set by the domain thread once the enumeration has finished. Until then ShowUserDetails
        /// shows a waiting text for names that are not matched.
        /// </summary>
        private bool gl_DomainUsersComplete = false;
        /// <summary>
        /// Counts 100 ms ticks; at 20 the folder probe runs, which is about every 2 seconds.
        /// </summary>
        private int gl_NetworkCheckCounter = 0;

        /// <summary>
        /// Becomes "yes" when the user chose local files because the server share was unreachable.
        /// Later FindFilecfg calls then keep resolving local paths.
        /// </summary>
        string questionResult = "";
        /// <summary>
        /// Number of consecutive failed folder probes. The third one, about 6 seconds after the
        /// first, locks the window through EnableNoNetworkBlockade.
        /// </summary>
        public int gl_NoNetworkAvailable = 0;
        /// <summary>
        /// Name of the device file a Show*Cfg method is switching to. FindFilecfg resolves this
        /// name except while changeResult is "yes".
        /// </summary>
        private string cfg_file_active = "usb.cfg";
        public bool gl_NoNetworkBlockade = false;
        /// <summary>
        /// Cleared by FindFilecfg when a test folder cannot be created on the share. It gates the
        /// flag file, the backups and the write test in FileInUse.
        /// </summary>
        public bool serverHasWritePermission = true;
        /// <summary>
        /// Share name placed after the server name; for example, server "srv01" gives
        /// \\srv01\Devices$.
        /// </summary>
        string freigabeOrdner = "Devices$";
        public string own_hostname = "";
        private string ausgewähler_benutzer = "";
        public string textBoxSearchText = "";
        public string gl_HeartbeatServerName = "";
        public string gl_HeartbeatLastHeartbeat = "";
        public string gl_HeartbeatServerVersion = "";
        public string gl_HeartbeatServerPath = "";
        public string gl_ServerStatus = "";
        public string gl_CompleteCfgText = "";
        /// <summary>
        /// Lines of the shown file. ReadFile fills it from disk and
        /// ZeilenAktualisieren_AnhandTextBox fills it from the text box; the list, deletion and
        /// reports read it.
        /// </summary>
        public List<string> gl_CfgZeilen = new List<string>();
        /// <summary>
        /// Scratch copy that DeleteUser filters back into gl_CfgZeilen.
        /// </summary>
        public List<string> gl_CfgZeilen_temp = new List<string>();
        /// <summary>
        /// Domain account lines filled by the background thread and read by ShowUserDetails on the
        /// UI thread. Both sides lock on the list itself.
        /// </summary>
        public List<string> gl_DomainUserList = new List<string>();

        /// <summary>
        /// Builds the start state: labels, paths, the flag file, shortcuts, timers and the domain
        /// thread. The file itself is read by the first 100 ms tick, after the window has been
        /// shown.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            GetOsDefaultLanguage();
            USBSecure_Language = "english";

            gl_domain = Environment.UserDomainName; // Security Domain

            TextBoxInfo.Visibility = Visibility.Hidden;
            GridServer.Visibility = Visibility.Hidden;
            ImageOK.Visibility = Visibility.Hidden;
            ImageError.Visibility = Visibility.Hidden;

            SwitchSaveImageToWhite();
            

            ImageServerGray.Visibility = Visibility.Hidden;
            ImageServerGreen.Visibility = Visibility.Hidden;
            ImageServerRed.Visibility = Visibility.Hidden;

            // Captions are written as German source text. GetLanguageString replaces exact matches
            // with English when the language is not "german" and otherwise returns the text
            // unchanged.
            MenuItemFile.Header          = GetLanguageString("_Datei");
            MenuItemRestore.Header       = GetLanguageString("_Restore einer Vorgängerversion...");
            MenuItemBeenden.Header       = GetLanguageString("_Beenden");

            MenuItemEdit.Header          = GetLanguageString("_Bearbeiten");
            MenuItemOpenCopy.Header      = GetLanguageString("_Kopie im Editor öffnen");
            MenuItemPowerUser.Header     = GetLanguageString("_PowerUser anzeigen");
            MenuItemFullAccess.Header    = GetLanguageString("_Benutzer/Computer mit USB-Vollzugriff anzeigen");
            MenuItemSearch.Header        = GetLanguageString("_Suchen...                    STRG-F");

            MenuItemHelp.Header          = GetLanguageString("_Hilfe");
            MenuItemShowHelp.Header      = GetLanguageString("_Hilfe anzeigen");
            MenuItemAbout.Header         = GetLanguageString("_Über USBSecure...");
            MenuItemEvaluation.Header    = GetLanguageString("_Auswertung starten...");

            LabelWarning.Content         = GetLanguageString("Datei enthält keinen AllUsers-Bereich");

            ImageUSB.ToolTip             = GetLanguageString("USB-Berechtigungen anzeigen");
            ImageUSBActive.ToolTip       = GetLanguageString("USB-Berechtigungen anzeigen");
            ImageBth.ToolTip             = GetLanguageString("Bluetooth-Berechtigungen anzeigen");
            ImageBthActive.ToolTip       = GetLanguageString("Bluetooth-Berechtigungen anzeigen");
            ImageCD.ToolTip              = GetLanguageString("CD/DVD-Berechtigungen anzeigen");
            ImageCDActive.ToolTip        = GetLanguageString("CD/DVD-Berechtigungen anzeigen");
            ImageFloppy.ToolTip          = GetLanguageString("Diskettenlaufwerk-Berechtigungen anzeigen");
            ImageFloppyActive.ToolTip    = GetLanguageString("Diskettenlaufwerk-Berechtigungen anzeigen");
            ImageEsata.ToolTip           = GetLanguageString("eSATA-Berechtigungen anzeigen");
            ImageEsataActive.ToolTip     = GetLanguageString("eSATA-Berechtigungen anzeigen");
            ImageFireWire.ToolTip        = GetLanguageString("FireWire-Berechtigungen anzeigen");
            ImageFireWireActive.ToolTip  = GetLanguageString("FireWire-Berechtigungen anzeigen");
            ImageSdCard.ToolTip          = GetLanguageString("SD-Card-Berechtigungen anzeigen");
            ImageSdCardActive.ToolTip    = GetLanguageString("SD-Card-Berechtigungen anzeigen");

            ImageApply.ToolTip           = GetLanguageString("Auf Computer anwenden");
            ImageRestore.ToolTip         = GetLanguageString("Eine Vorgängerversion dieser Datei wiederherstellen");
            ImageEditor.ToolTip          = GetLanguageString("Kopie der Datei im Editor öffnen zum Vergleichen, Kopieren, ...");
            ImageNewUser.ToolTip         = GetLanguageString("Objekt hinzufügen (Benutzer oder Computer)");
            ImageDeleteUser.ToolTip      = GetLanguageString("Benutzer oder Computer löschen");

            TextBoxInfo.Text             = GetLanguageString("Kein Zugriff auf Konfigurationsdateien. Es wird auf Verbindung gewartet...");
            ImageX.Visibility            = Visibility.Hidden;
            LabelSearch.Content          = GetLanguageString("Suche...");

            // Edit controls stay disabled until DisplayUserNames finds a readable file that no
            // other session holds.
            enable_buttons = false; //buttons nicht klickbar
            ChangeButtonStatus();

            // Dateipfad, von dem diese Application gestartet wurde 

            int temp_pos = exe_path.LastIndexOf(@"\");
            // Cuts the file name off the executable path; for example, "C:\Tools\Admin.exe"
            // becomes "C:\Tools".
            if (temp_pos > -1)
            {
                exe_path = exe_path.Substring(0, temp_pos);
            }
            
            path = exe_path + "\\usb.cfg";
            path = FindFilecfg("\\" + freigabeOrdner +"\\usb.cfg");   //Dateiname sollte normalerweise usb.cfg sein

            if (path != exe_path)   //es konnte ein gültiger Pfad gefunden werden
            {
                temp_pos = path.LastIndexOf(@"\");  //letzten \ im Pfad suchen
                if (temp_pos > -1) cfg_path = path.Substring(0, temp_pos);  //alles vor letztem \ kopieren
            }
            else
            {
                cfg_path = exe_path;
            }

            // Restores the apply-to-computer history that ImageApply_MouseUp saves.
            Read_ComboBoxHistory();

            own_hostname = Environment.GetEnvironmentVariable("COMPUTERNAME");
            // Datei zur Anzeige "in use" anlegen - mit Benutzer- und Computername im Dateinamen
            if (serverHasWritePermission)
            {
                // The flag file name carries user and host, for example "USBSecure-InUse---user1
                // (PC01).flag". FileInUse shows the part after "---" without ".flag", here "user1
                // (PC01)".
                fileInUsePath = cfg_path + "\\USBSecure-InUse---" + Environment.UserName + " (" + own_hostname + ").flag";
                // A StreamWriter with append set to false creates an empty file or empties an
                // existing one. A failure only means there is no flag, so startup goes on.
                try { new System.IO.StreamWriter(fileInUsePath, false, System.Text.Encoding.Default).Close(); } catch (System.Exception) { /* no problem */ }
            }

            ImageBthActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;

            TextBoxAusgabe.Foreground = Brushes.Blue;

            LabelWarning.Visibility = Visibility.Hidden;
            // Mouse input stays off until the Background action queued in Window_ContentRendered
            // turns it back on.
            mainWindow.IsHitTestVisible = false;
            LabelDateiname.Content = GetLanguageString("  Ermittle Dateipfad...");
            TextBoxAusgabe.Text = GetLanguageString("\nSuche nach USBSecure Konfigurationsdateien...");
            TextBoxAusgabe.TextAlignment = TextAlignment.Center;

            // Ctrl+S and Ctrl+F are window-wide command bindings, so they work whichever control
            // has focus.
            cmndSettingsCtrlS.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
            this.CommandBindings.Add(new CommandBinding(cmndSettingsCtrlS, new ExecutedRoutedEventHandler(Shortcut_ClickCtrlS)));
            cmndSettingsCtrlF.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            this.CommandBindings.Add(new CommandBinding(cmndSettingsCtrlF, new ExecutedRoutedEventHandler(Shortcut_ClickCtrlF)));

            // Keeps the selected "[name]" header visible in green while focus sits in the list
            // box.
            TextBoxAusgabe.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = Brushes.Green;

            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // Heartbeat check every 10 seconds. The tick does nothing while the heartbeat folder
            // on the share cannot be found.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 10);
            dispatcherTimer.Start();

            dispatcherTimer100 = new DispatcherTimer();
            dispatcherTimer100.Tick += new EventHandler(dispatcherTimer100_Tick);
            // The 100 ms timer drives the first read, the focus hand-back to the list and the
            // periodic folder probe.
            dispatcherTimer100.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer100.Start();

            // Makes the first 100 ms tick read the file and fill the list.
            gl_ReadFileNow = true; // Datei soll gelesen werden, obwohl vielleicht Timer durch andere Events zurückgesetzt wurde

            ThreadCreateDomainUserList = new Thread(() =>
            {
                CreateDomainUserList();
            });

            // A freshly created thread is Unstarted, so the check passes and the domain scan
            // starts in the background while the window loads.
            if (ThreadCreateDomainUserList.ThreadState != ThreadState.Running)
            {
                ThreadCreateDomainUserList.Start();
            }
        }

        /// <summary>
        /// Ctrl+F follows the menu item's enabled state, so it does nothing while
        /// ChangeButtonStatus has the edit controls turned off.
        /// </summary>
        private void Shortcut_ClickCtrlF(object sender, ExecutedRoutedEventArgs e)
        {
            if (MenuItemSearch.IsEnabled)
            {
                OpenSearchWindow();
            }
        }

        private DispatcherTimer dispatcherTimer100;
        SearchTextWindow searchWindow;

        /// <summary>
        /// Switches the edit icons and menu items together with the text box's read-only state.
        /// Callers set enable_buttons first, because only this method applies that field to the
        /// controls.
        /// </summary>
        public void ChangeButtonStatus()
        {
            if (enable_buttons)
            {
                ImageSaveNecessary.IsEnabled = true;
                ImageSave.IsEnabled = true;
                ImageNewUser.IsEnabled = true;
                ImageDeleteUser.IsEnabled = true;
                ImageRestore.IsEnabled = true;
                ImageEditor.IsEnabled = true;

                MenuItemOpenCopy.IsEnabled = true;
                MenuItemRestore.IsEnabled = true;
                MenuItemSearch.IsEnabled = true;

                TextBoxAusgabe.IsReadOnly = false;
                ImageVorwaerts.IsEnabled = true;
                ImageZurueck.IsEnabled = true;
            }
            else
            {
                ImageSaveNecessary.IsEnabled = false;
                ImageSave.IsEnabled = false;
                ImageNewUser.IsEnabled = false;
                ImageDeleteUser.IsEnabled = false;
                ImageRestore.IsEnabled = false;
                ImageEditor.IsEnabled = false;

                MenuItemOpenCopy.IsEnabled = false;
                MenuItemRestore.IsEnabled = false;
                MenuItemSearch.IsEnabled = false;

                TextBoxAusgabe.IsReadOnly = true;
                ImageVorwaerts.IsEnabled = false;
                ImageZurueck.IsEnabled = false;
            }
        }


        /// <summary>
        /// Writes the text box back to path. It closes the reader ReadFile left open, makes a
        /// timestamped backup while the share is writable, empties the file with FileMode.Truncate
        /// and writes the text in the system default ANSI code page. Nothing is written when the
        /// file is missing, since FileExist then shows its not-found text instead. An exception is
        /// shown in a message box and leaves the change flag set.
        /// </summary>
        public void TextSpeichern()
        {

            try
            {
                if (FileExist())
                {
                    GlobalStreamReader?.Close();

                    // The backup copies the file before Truncate empties it, so the previous
                    // content survives under Backup even if the write fails.
                    if (serverHasWritePermission) MakeFileBackup();

                    // FileShare.Read lets other readers open the file while it is being written.
                    // Truncate needs the file to exist, which FileExist has just checked.
                    fs = File.Open(path, FileMode.Truncate, FileAccess.ReadWrite, FileShare.Read);
                    StreamWriter sw = new StreamWriter(fs, Encoding.Default);
                    sw.Write(TextBoxAusgabe.Text);
                    text = "";
                    sw.Close();
                    user_deleted = false;
                    user_added = false;

                    SaveDlgBox saveDlg = new SaveDlgBox("fast");
                    saveDlg.LabelText.Content = GetLanguageString("Änderungen werden gespeichert");
                    saveDlg.Title = GetLanguageString("Konfiguration speichern");
                    saveDlg.ShowDialog();
                    if (saveDlg.DialogResult.HasValue)
                    {
                    }
                    // The change mark is reset and the save icon switched back to white only after
                    // a successful write.
                    gl_TextHasChanged = false;
                    SwitchSaveImageToWhite();
                }
            }
            catch (System.Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }


        private void ButtonSpeichern_Click(object sender, RoutedEventArgs e)
        {
            ConfigSpeichern();
        }

        /// <summary>
        /// Explicit save from the button, the icons or Ctrl+S. Setting saveWithoutAsking makes
        /// DataChange return "noChange" at once, which leads to TextSpeichern without a dialog. The
        /// file is then read back, so the text, gl_CfgZeilen and the list match what was written.
        /// </summary>
        private void ConfigSpeichern()
        {
            
            GlobalStreamReader?.Close();

            // Refreshes the missing-AllUsers warning from the current text before saving. For
            // usb.cfg and bluetooth.cfg it also rebuilds gl_CfgZeilen from the text box.
            CheckForAllUsers();

            saveWithoutAsking = true;

            int temp_index = altindex;

            // The accepted range is 0 to Items.Count inclusive; outside it nothing is saved or
            // reloaded.
            if (temp_index < 0 || temp_index > ListBoxWahl.Items.Count) return;

            changeResult = DataChange();

            if (changeResult == "yes") TextSpeichern();
            else if (changeResult == "cancel")
            {
                return;
            }
            else if (changeResult == "no")
            {
                // A "No" answer selects the first list entry and drops the change mark without
                // firing the text-change logic. The reload below then restores the file from disk.
                gl_TextChangeDontFire = true; // disable event 
                ListBoxWahl.SelectedIndex = 0;
                gl_TextHasChanged = false;
                SwitchSaveImageToWhite();
                gl_TextChangeDontFire = false; // enable event 
            }
            else if (changeResult == "noChange")
            {
                TextSpeichern();
            }

            // Reloading replaces the text box with the file content. After "no" the edits are
            // discarded, and after a save the view matches the disk.
            ReadFile(cfg_file);
            DisplayUserNames();

            return;
        }


        /// <summary>
        /// Jumps from a list entry to its section. It selects the first "[name]" in the text (for
        /// example, "bob" selects "[bob]" with length 3 + 2 = 5), scrolls it into view and shows
        /// the domain details for the name. For files without bracket headers the search finds
        /// nothing and only the details change. Exceptions are swallowed.
        /// </summary>
        private void ListBoxWahl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selected_index = ListBoxWahl.SelectedIndex;

            try
            {
                if (ListBoxWahl.SelectedIndex > -1)
                {
                    string MySearchString = ListBoxWahl.SelectedValue.ToString();
                    int MyStringPos = TextBoxAusgabe.Text.IndexOf("[" + MySearchString + "]");
                    int MyStringLength = MySearchString.Length + 2;

                    gl_StartIndexSelectedText = MyStringPos;

                    if (MyStringPos > -1)
                    {
                        TextBoxAusgabe.Select(MyStringPos, MyStringLength);
                        ScrollToSelectedPosition();
                        TextBoxAusgabe.Focus();
                        // The text box takes focus for the selection, and the countdown of 1 lets
                        // the next timer tick return focus to the list, so the arrow keys keep
                        // stepping through the list.
                        gl_GiveFocusToListBox = 1;
                        gl_WeComeFromListbox = true;
                    }

                    // Called even without a matching header, so the domain details follow the
                    // selection in every file type.
                    ShowUserDetails(MySearchString);
                }
            }
            catch (Exception exception)
            {
            }

        }

        /// <summary>
        /// Tests whether the file can be opened for writing. On failure it lists the names from the
        /// flag files in cfg_path, switches to read-only mode and returns true. Without write
        /// permission on the share it returns false at once and leaves file_in_use as it was.
        /// </summary>
        protected virtual Boolean FileInUse()
        {
            if (serverHasWritePermission)
            {
                if (FileExist())
                {
                    //Just opening the file for writing
                    try
                    {
                        // The open with write access fails when another open handle does not share
                        // write access. Disposing the stream right away leaves the content
                        // untouched.
                        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Write))
                        {
                            fs.Close();
                        }
                    }
                    catch (Exception exception)
                    {

                        // Recreates this session's flag if it was removed, so the list below
                        // includes the current user too.
                        if (!System.IO.File.Exists(fileInUsePath))
                        {
                            try { System.IO.File.Create(fileInUsePath).Close(); } catch (Exception) { /* No problem */ }
                        }

                        string myFilesInUseFromUser = "";
                        // Liste der verwendeten Usernamen
                        var filepaths = Directory.GetFiles(cfg_path, "USBSecure-InUse---*.flag");
                        foreach (string filename in filepaths)
                        {
                            // The name part follows the last "---"; for example,
                            // "...\USBSecure-InUse---user1 (PC01).flag" yields "user1 (PC01)".
                            int temp_pos = filename.LastIndexOf("---");
                            string MyString = "";
                            if (temp_pos > -1)
                            {
                                MyString = filename.Substring(temp_pos + 3);
                                MyString = MyString.Replace(".flag", "");
                                myFilesInUseFromUser = myFilesInUseFromUser + MyString + "\n";
                            }
                        }



                        string MyText = GetLanguageString("Die Datei wird von einem anderen Benutzer verwendet und kann nur schreibgeschützt geöffnet werden. Möglicherweise besitzen Sie auch keine Schreibrechte für die Datei und müssen diese Anwendung mit administrativen Berechtigungen starten.\n\nFolgende Benutzer greifen darauf zu:\n\n")
                                + myFilesInUseFromUser + GetLanguageString("\nVersuchen Sie es später erneut, falls Sie Änderungen vornehmen möchten.");
                        string MyCaption = "Information";
                        MessageBoxButton MyButtons = MessageBoxButton.OK;
                        MessageBoxImage MyIcon = MessageBoxImage.Information;
                        MessageBox.Show(MyText, MyCaption, MyButtons, MyIcon);

                        // Read-only mode: the edit controls go off and file_in_use is set, which
                        // also stops DisplayUserNames from enabling them again.
                        enable_buttons = false;
                        ChangeButtonStatus();

                        file_in_use = true;
                        return true;
                    }
                }
                // Only the field changes here. The controls follow when ChangeButtonStatus next
                // runs, for example at the end of DisplayUserNames.
                enable_buttons = true;
                file_in_use = false;
                return false;
            }
            else return false;
        }

        /// <summary>
        /// Besides the check, this puts the view into a not-found state: help text in the text box,
        /// the list source cleared and the edit flag off. EnableNoNetworkBlockade recognises this
        /// text by its first words and ends the program.
        /// </summary>
        public Boolean FileExist()
        {
            if (!File.Exists(path))
            {
                TextBoxAusgabe.Foreground = Brushes.Blue;
                TextBoxAusgabe.Text = GetLanguageString("Datei nicht gefunden! ") + GetLanguageString("Bitte überprüfen Sie, ob...\n\n")
                    + GetLanguageString("...der angegebene Pfad (") + cfg_path + GetLanguageString(") korrekt ist.\n")
                    + GetLanguageString("...die gesuchten .cfg-Dateien im angegebenen Pfad existieren.");
                ListBoxWahl.ItemsSource = null;  // Liste löschen

                enable_buttons = false; // buttons

                // Restore stays usable while the file is missing, so a backup can bring it back.
                ImageRestore.IsEnabled = true;

                return false;

            }
            else
            {
                return true;
            }

        }
        private void ButtonEinfuegen_Click(object sender, RoutedEventArgs e)
        {
            NewUser();
        }

        /// <summary>
        /// Syncs gl_CfgZeilen with the edited text before the modal AddNewUserWindow opens with a
        /// reference to this window. Its device section is enabled only for usb.cfg and
        /// bluetooth.cfg.
        /// </summary>
        private void NewUser()
        {
            ZeilenAktualisieren_AnhandTextBox();

            AddNewUserWindow addWindow = new AddNewUserWindow();
            if (cfg_file.ToLower() != "usb.cfg" && cfg_file.ToLower() != "bluetooth.cfg")
                addWindow.ExpanderGeraete.IsEnabled = false;
            addWindow.mainWindowRef = this;
            addWindow.ShowDialog();
        }

        /// <summary>
        /// Removes the selected entry and its lines from the text. Lines are copied back into
        /// gl_CfgZeilen except those from the matching header up to, but not including, the next
        /// line that ZeileIstUser names. For example, "[AllUsers]", "*", "[bob]", "stick", "",
        /// "[carl]" minus bob leaves "[AllUsers]", "*", "[carl]"; blank lines inside the removed
        /// block go with it. In other files each non-empty line is an entry, so the matching line
        /// and the blank lines after it are dropped.
        /// </summary>
        private void DeleteUser()
        {

            int index = ListBoxWahl.SelectedIndex;
            if (index < 0) return;

            // Without a filter, the first list entry is protected and the user only gets a hint.
            if (ListBoxWahl.SelectedIndex == 0 && textbox_sucht == false)
            {
                string MyText = GetLanguageString("Bitte einen Benutzer wählen, den Sie entfernen möchten.");
                string MyCaption = "Information";
                MessageBoxButton MyButtons = MessageBoxButton.OK;
                MessageBoxImage MyIcon = MessageBoxImage.Information;
                MessageBox.Show(MyText, MyCaption, MyButtons, MyIcon);
                return;
            }

            // In usb.cfg and bluetooth.cfg the second entry, named by name[1], is protected while
            // no filter is active.
            if (ListBoxWahl.SelectedIndex == 1)
            {
                if (cfg_file.ToLower() == "usb.cfg" || cfg_file.ToLower() == "bluetooth.cfg")
                {
                    if (textbox_sucht == false)
                    {
                        string MyText = name[1] + GetLanguageString(" darf nicht entfernt werden.");
                        string MyCaption = "Information";
                        MessageBoxButton MyButtons = MessageBoxButton.OK;
                        MessageBoxImage MyIcon = MessageBoxImage.Information;
                        MessageBox.Show(MyText, MyCaption, MyButtons, MyIcon);
                        return;
                    }
                }
            }

            if (ListBoxWahl.SelectedIndex == index) //Benutzer hat Eintrag angewählt
            {
                // The name comparison below is trimmed and case-insensitive, so "Bob" removes
                // "[bob]".
                string username = ListBoxWahl.SelectedItems[0].ToString().Trim();

                MessageBoxResult result = MessageBox.Show(GetLanguageString("Möchten Sie das Objekt '") + username + GetLanguageString("' löschen?"),
                    GetLanguageString("Benutzer oder Computer löschen"), MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.No) return;

                // Pulls the current text into gl_CfgZeilen so that unsaved edits around the
                // deleted block are kept.
                ZeilenAktualisieren_AnhandTextBox(); // gl_CfgZeilen wird aktualisiert

                gl_CfgZeilen_temp.Clear();

                for (int i = 0; i < gl_CfgZeilen.Count; i++)
                {
                    gl_CfgZeilen_temp.Add(gl_CfgZeilen[i]);
                }

                bool is_current_user = false;

                gl_CfgZeilen.Clear();

                for (int i = 0; i < gl_CfgZeilen_temp.Count; i++)
                {
                    string userline = ZeileIstUser(gl_CfgZeilen_temp[i]);

                    // Inside the deleted block, a line that names any entry ends the block. That
                    // line is then tested and copied normally below.
                    if (is_current_user)
                    {
                        if (userline.ToLower().Trim() != "") is_current_user = false;  //letzte Zeile erreicht
                    }

                    if (!is_current_user)
                    {
                        if (userline.ToLower().Trim() == username.Trim().ToLower())  //Benutzername gefunden
                        {
                            is_current_user = true; // diesen Benutzer nicht kopieren
                        }
                        else
                        {
                            gl_CfgZeilen.Add(gl_CfgZeilen_temp[i]); //aktuellen Benutzer kopieren
                        }
                    }
                }

                string MyAllLines = "";

                for (int i = 0; i < gl_CfgZeilen.Count; i++)
                {
                    // Joins with NewLine, which also appends one after the last line.
                    MyAllLines = MyAllLines + gl_CfgZeilen[i] + System.Environment.NewLine;
                }
                // The text is set from code, and the text-change handler only marks changes while
                // the text box has focus. So the change flag and the green icon are set explicitly
                // below.
                TextBoxAusgabe.Text = MyAllLines;
                // Rebuilds the list from gl_CfgZeilen, which now lacks the removed entry.
                DisplayUserNames();

                TextBoxAusgabe.Focus();
                gl_TextHasChanged = true;
                SwitchSaveImageToGreen();
            }
        }

        /// <summary>
        /// Copies the shown file to a Backup folder next to it as
        /// &lt;name&gt;_&lt;user&gt;_&lt;dd-MM-yyyy_HH-mm-ss&gt;.cfg; for example, usb.cfg saved by
        /// user "Admin" gives usb_admin_&lt;time&gt;.cfg. A second save within the same second
        /// keeps the first copy. A copy failure is only shown, so the write in TextSpeichern still
        /// runs. cfg_file needs a dot and the resolved path a backslash, otherwise Substring throws
        /// into the caller's catch.
        /// </summary>
        public void MakeFileBackup()
        {
            // FindFilecfg also rewrites path and the status label. While changeResult is "yes" it
            // resolves cfg_file, which is the file about to be overwritten.
            string Mycfg_path = FindFilecfg("\\" + freigabeOrdner +"\\" + cfg_file);

            int index = Mycfg_path.LastIndexOf(@"\");  //letzten \ im Pfad suchen
            Mycfg_path = Mycfg_path.Substring(0, index);  //alles vor letztem \ kopieren

            // CreateDirectory returns without error when Backup already exists.
            Directory.CreateDirectory(Mycfg_path + "\\Backup");

            string time = DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss");
            // Path.Combine returns path unchanged when path is absolute; a relative path is
            // resolved against the working directory.
            string myfullpath = System.IO.Path.Combine(System.Environment.CurrentDirectory, path);

            string MyPath = "";
            // filename ohne "Erweiterung" bestimmen
            index = cfg_file.LastIndexOf(@".");  //letzten . im Dateinamen suchen
            MyPath = cfg_file.Substring(0, index);  //alles vor letztem . kopieren

            Mycfg_path = Mycfg_path + "\\Backup\\"+MyPath+"_" + System.Environment.UserName.ToLower() + "_" + time + ".cfg";

            if (!File.Exists(Mycfg_path))
            {
                try
                {
                    File.Copy(myfullpath, Mycfg_path);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Resolves the full path of the active file and stores it in path. The default is the
        /// folder ErmittlePfadDerDatei finds plus the file name; a "server" line in the ini
        /// switches to \\&lt;server&gt; plus the given file part. The first call also checks the
        /// share and the write rights, and it may end the process.
        /// </summary>
        private string FindFilecfg(string file)
        {
            string myFile = "";
            // Show*Cfg sets cfg_file_active to the target before calling DataChange. If that
            // answer is "yes", the backup in TextSpeichern must still resolve the previous file,
            // which cfg_file names.
            if (changeResult == "yes") myFile = cfg_file; else myFile = cfg_file_active;

            string gl_File_Path = ErmittlePfadDerDatei(myFile) + "\\" + myFile;

            string MyString = "";

            string ini_path = "";
            // The ini is looked up like the config files: program folder first, then its parent.
            // An empty result turns the path into \USBSecure.ini, and a failed open is swallowed,
            // leaving server as it was.
            ini_path = ErmittlePfadDerDatei("usbsecure.ini");
            try
            {
                // Lese Inifile, um den Server zu ermitteln
                StreamReader ini_stream = new StreamReader(ini_path + "\\USBSecure.ini", System.Text.Encoding.Default);
                while (ini_stream.Peek() != -1)
                {
                    MyString = ini_stream.ReadLine();
                    // At least six characters are needed for the six-letter prefix. TrimStart with
                    // an empty array strips leading white space, and the test is case-insensitive,
                    // so "  Server = srv01" sets server to "srv01". Later matching lines override
                    // earlier ones.
                    if (MyString.Length > 5)
                        if (MyString.TrimStart(new char[] { }).ToLower().Substring(0, 6) == "server")
                        {
                            int temp_pos = MyString.IndexOf("=");
                            if (temp_pos > -1) server = (MyString.Substring(temp_pos + 1)).Trim();
                        }
                }
                ini_stream.Close();
            }
            catch (Exception)
            {
            }


            if (server != "")
            {
                gl_File_Path = @"\\" + server + @file;

                if (first_time)
                {
                    // Unreachable share: "Yes" falls back to the local file and records the choice
                    // in questionResult, and "No" ends the process with exit code 1.
                    if (!Directory.Exists(@"\\" + server + "\\" + freigabeOrdner))
                    {
                        MessageBoxResult result = System.Windows.MessageBox.Show(GetLanguageString("Freigabe \\\\") + server + @"\" + freigabeOrdner
                            + GetLanguageString(" ist nicht erreichbar.\nSollen lokale Konfigurationsdateien eingelesen werden?"),
                            GetLanguageString("USBSecure: Server nicht erreichbar"), MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            gl_File_Path = ErmittlePfadDerDatei(myFile) + "\\" + myFile;
                            questionResult = "yes";
                        }
                        if (result == MessageBoxResult.No)
                        {
                            Environment.Exit(1);
                        }
                        if (result == MessageBoxResult.Cancel)
                        {
                        }
                    }
                    else // es besteht ein Zugriff auf den Server
                    {
                        // Write rights are probed by creating and deleting a Test folder on the
                        // share. A failure switches this session to read-only mode.
                        try
                        {
                            Directory.CreateDirectory(@"\\" + server + @"\Devices$\Test");
                            Directory.Delete(@"\\" + server + @"\Devices$\Test");
                        }
                        catch (Exception)
                        {
                            Message.Show(GetLanguageString("Sie haben keine Schreibrechte auf dem Server.\nDie Dateien werden im Lesemodus geöffnet.\n"));
                            serverHasWritePermission = false;
                            enable_buttons = false;
                        }
                    }
                    // Resetting the flag here limits the share check and the write probe to the
                    // first call.
                    first_time = false; //einmaliges überprüfen
                }
                else if (questionResult == "yes")
                {
                    // Once the user has chosen local files, later calls keep the local path even
                    // with a server configured.
                    gl_File_Path = ErmittlePfadDerDatei(myFile) + "\\" + myFile;
                }


            }

            if (gl_File_Path == @"\" + myFile) gl_File_Path = exe_path + @"\" + myFile;
            path = gl_File_Path;
            // The object count comes from the last DisplayUserNames run, so the label can show the
            // previous file's count until the list is rebuilt.
            LabelDateiname.Content = "  " + anzahl_benutzer + GetLanguageString(" Objekt(e)   |   ") + gl_File_Path;

            return gl_File_Path;

        }

        /// <summary>
        /// Returns the program folder when the file lies there, else the parent folder when the
        /// file lies one level up, else "". For example, exe_path "C:\App\bin" with the file in
        /// "C:\App" returns "C:\App".
        /// </summary>
        private string ErmittlePfadDerDatei(string datei)
        {
            //suche datei im Programmverzeichnis, sonst eine Ebene darüber
            if (File.Exists(exe_path + @"\" + datei)) { return (exe_path); }
            else
            {
                if (File.Exists(exe_path + @"\..\" + datei))
                {
                    int temp_pos = exe_path.LastIndexOf(@"\");  //letzten \ im Pfad suchen
                    if (temp_pos > -1)
                    {
                        return (exe_path.Substring(0, temp_pos));  //alles vor letztem \ kopieren
                    }

                }

            }
            return ("");
        }

        /// <summary>
        /// Checks the code-access permissions of the AppDomain for the folder, not the folder's
        /// access rules.
        /// </summary>
        private bool HasWritePermission(string directoryName)
        {
            PermissionSet permissionSet = new PermissionSet(PermissionState.None);
            FileIOPermission writePermission = new FileIOPermission(FileIOPermissionAccess.Write, directoryName);
            permissionSet.AddPermission(writePermission);
            if (permissionSet.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet))
            {
                //has write permission
                return true;
            }
            else
            {
                //doesn't have write permission
                return false;
            }
        }

        private void StartbildschirmAnzeigen()
        {
        }

        /// <summary>
        /// Switch sequence shared by the Show*Cfg methods. cfg_file_active is set to the target
        /// first, then DataChange asks about the file still loaded: "yes" saves it while cfg_file
        /// and path still point to it, and "cancel" restores cfg_file_active and keeps the current
        /// file. Only after that are cfg_file and path moved to the new file, which is then read
        /// and listed. Moving them earlier would write the old text into the new file.
        /// </summary>
        private void ShowUsbCfg()
        {
            GlobalStreamReader?.Close();

            otherFileSelected = true;
            var cfg_temp = cfg_file_active;
            cfg_file_active = "usb.cfg";
            changeResult = DataChange();
            if (changeResult == "yes") TextSpeichern();
            else if (changeResult == "cancel")
            {
                cfg_file_active = cfg_temp;
                return;
            }

            if (changeResult == "cancel") return;

            TextBoxSuche.Text = "";
            cfg_file = "usb.cfg";
            // The program-folder path is only a default; FindFilecfg below replaces it with the
            // resolved location.
            path = exe_path + @"\usb.cfg";
            path = FindFilecfg("\\" + freigabeOrdner +"\\usb.cfg");   //Dateiname sollte normalerweise usb.cfg sein

            // The caller makes the USB icon active; here the other device icons are cleared.
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageBthActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;

            ReadFile(cfg_file);
            DisplayUserNames();

        }
        /// <summary>
        /// Same switch sequence for bluetooth.cfg, which like usb.cfg uses "[name]" section
        /// headers.
        /// </summary>
        private void ShowBthCfg()
        {
            GlobalStreamReader?.Close();

            otherFileSelected = true;
            var cfg_temp = cfg_file_active;
            cfg_file_active = "bluetooth.cfg";
            changeResult = DataChange();
            if (changeResult == "yes") TextSpeichern();
            else if (changeResult == "cancel")
            {
                cfg_file_active = cfg_temp;
                return;
            }

            if (changeResult == "cancel") return;

            TextBoxSuche.Text = "";
            cfg_file = "bluetooth.cfg";
            path = exe_path + @"\bluetooth.cfg";
            path = FindFilecfg("\\" + freigabeOrdner +"\\bluetooth.cfg");   //Dateiname sollte normalerweise bluetooth.cfg sein

            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;

            ReadFile(cfg_file);
            DisplayUserNames();
        }
        /// <summary>
        /// Same switch sequence for floppy.cfg, a file that lists one entry per non-empty line.
        /// </summary>
        private void ShowFloppyCfg()
        {
            GlobalStreamReader?.Close();

            otherFileSelected = true;
            var cfg_temp = cfg_file_active;
            cfg_file_active = "floppy.cfg";
            changeResult = DataChange();
            if (changeResult == "yes") TextSpeichern();
            else if (changeResult == "cancel")
            {
                cfg_file_active = cfg_temp;
                return;
            }

            if (changeResult == "cancel") return;

            TextBoxSuche.Text = "";
            cfg_file = "floppy.cfg";
            path = exe_path + @"\floppy.cfg";
            path = FindFilecfg("\\" + freigabeOrdner +"\\floppy.cfg");   //Dateiname sollte normalerweise floppy.cfg sein

            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageBthActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;

            ReadFile(cfg_file);
            DisplayUserNames();
        }
        /// <summary>
        /// Same switch for cd.cfg; a "cancel" answer leaves through the return inside the branch.
        /// </summary>
        private void ShowCdCfg()
        {
            GlobalStreamReader?.Close();

            otherFileSelected = true;
            var cfg_temp = cfg_file_active;
            cfg_file_active = "cd.cfg";
            changeResult = DataChange();
            if (changeResult == "yes") TextSpeichern();
            else if (changeResult == "cancel")
            {
                cfg_file_active = cfg_temp;
                return;
            }

            TextBoxSuche.Text = "";
            cfg_file = "cd.cfg";
            path = exe_path + @"\cd.cfg";
            path = FindFilecfg("\\" + freigabeOrdner +"\\cd.cfg");   //Dateiname sollte normalerweise cd.cfg sein

            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageBthActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;

            ReadFile(cfg_file);
            DisplayUserNames();
        }
        /// <summary>
        /// Same switch sequence for firewire.cfg, clearing the other device icons.
        /// </summary>
        private void ShowFirewireCfg()
        {
            GlobalStreamReader?.Close();

            otherFileSelected = true;
            var cfg_temp = cfg_file_active;
            cfg_file_active = "firewire.cfg";
            changeResult = DataChange();
            if (changeResult == "yes") TextSpeichern();
            else if (changeResult == "cancel")
            {
                cfg_file_active = cfg_temp;
                return;
            }

            TextBoxSuche.Text = "";
            cfg_file = "firewire.cfg";
            path = exe_path + @"\firewire.cfg";
            path = FindFilecfg("\\" + freigabeOrdner +"\\firewire.cfg");   //Dateiname sollte normalerweise firewire.cfg sein

            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageBthActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;

            ReadFile(cfg_file);
            DisplayUserNames();
        }
        /// <summary>
        /// Same switch sequence for esata.cfg, clearing the other device icons.
        /// </summary>
        private void ShowEsataCfg()
        {
            GlobalStreamReader?.Close();

            otherFileSelected = true;
            var cfg_temp = cfg_file_active;
            cfg_file_active = "esata.cfg";
            changeResult = DataChange();
            if (changeResult == "yes") TextSpeichern();
            else if (changeResult == "cancel")
            {
                cfg_file_active = cfg_temp;
                return;
            }

            TextBoxSuche.Text = "";
            cfg_file = "esata.cfg";
            path = exe_path + @"\esata.cfg";
            path = FindFilecfg("\\" + freigabeOrdner +"\\esata.cfg");   //Dateiname sollte normalerweise esata.cfg sein

            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageBthActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageSdCardActive.Visibility = Visibility.Hidden;

            ReadFile(cfg_file);
            DisplayUserNames();
        }
        /// <summary>
        /// Same switch sequence for sdcard.cfg, clearing the other device icons.
        /// </summary>
        private void ShowSDCardCfg()
        {
            GlobalStreamReader?.Close();

            otherFileSelected = true;
            var cfg_temp = cfg_file_active;
            cfg_file_active = "sdcard.cfg";
            changeResult = DataChange();
            if (changeResult == "yes") TextSpeichern();
            else if (changeResult == "cancel")
            {
                cfg_file_active = cfg_temp;
                return;
            }

            TextBoxSuche.Text = "";
            cfg_file = "sdcard.cfg";
            path = exe_path + @"\sdcard.cfg";
            path = FindFilecfg("\\" + freigabeOrdner +"\\sdcard.cfg");   //Dateiname sollte normalerweise sdcard.cfg sein

            ImageUSBActive.Visibility = Visibility.Hidden;
            ImageBthActive.Visibility = Visibility.Hidden;
            ImageCDActive.Visibility = Visibility.Hidden;
            ImageFloppyActive.Visibility = Visibility.Hidden;
            ImageFireWireActive.Visibility = Visibility.Hidden;
            ImageEsataActive.Visibility = Visibility.Hidden;

            ReadFile(cfg_file);
            DisplayUserNames();
        }

        /// <summary>
        /// On close, unsaved edits get the DataChange dialog: "cancel" keeps the window open and
        /// "yes" saves first. Then this session's flag file is removed and a domain scan that is
        /// still running is aborted.
        /// </summary>
        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GlobalStreamReader?.Close();
            changeResult = DataChange();   //Wenn Datei im Editor geändert wird und dann das Programm beendet wird

            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                e.Cancel = true;
                return;
            }

            // lösche Datei für Lockierung
            try
            {
                if (System.IO.File.Exists(fileInUsePath))
                {
                    System.IO.File.Delete(fileInUsePath);
                }
            }
            catch (Exception)
            { /* no problem */  }

            // The scan is aborted only when the thread reports Running; other thread states leave
            // it alone.
            if (ThreadCreateDomainUserList != null)
                if (ThreadCreateDomainUserList.ThreadState == ThreadState.Running) // falls der Thread noch Benutzer einliest
                {
                    ThreadCreateDomainUserList.Abort();
                }
        }

        /// <summary>
        /// Decides what happens to unsaved work and returns "yes" (the caller saves), "no"
        /// (discard), "cancel" (stay) or "noChange". With saveWithoutAsking set, it consumes the
        /// flag and returns "noChange". With gl_TextHasChanged set, it asks a Yes/No/Cancel
        /// question naming cfg_file. Otherwise it returns "noChange" at once. A "no" answer also
        /// clears the change mark and the save icon.
        /// </summary>
        public string DataChange()
        {
            bool data_changed = false;
            string MyText = "";

            if (saveWithoutAsking)
            {
                saveWithoutAsking = false;
                return ("noChange");
            }

            if (gl_TextHasChanged == true)
            {
                MyText = MyText + GetLanguageString("Die Konfigurationsdatei ") + cfg_file;
                MyText = MyText + GetLanguageString(" wurde geändert.\nMöchten Sie speichern?");

                MessageBoxResult comment_result = MessageBox.Show(MyText, GetLanguageString("Änderungen speichern"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (comment_result == MessageBoxResult.No)
                {
                    gl_TextHasChanged = false;
                    SwitchSaveImageToWhite();
                    return "no";
                }
                else if (comment_result == MessageBoxResult.Cancel)
                {
                    return "cancel";
                }
                else if (comment_result == MessageBoxResult.Yes)
                {
                    return "yes";
                }

            }
            else return "noChange";

            // The block below compares the edited section blocks in sortedtextblock with the
            // loaded ones in textblock, and returns CheckUserChange's answer when they all match.
            if (FileExist())
            {
                if (saveWithoutAsking)
                {
                    saveWithoutAsking = false;
                    return ("noChange");
                }

                int index = ListBoxWahl.SelectedIndex;
                if (index < 0) return ("noChange");

                if (textbox_sucht == true)
                {
                    string curr_user_name = "";
                    // With a filter, the list index points into searched_names. In usb.cfg and
                    // bluetooth.cfg the name is wrapped in brackets so it matches a block header;
                    // for example, "bob" becomes "[bob]".
                    if (cfg_file == "usb.cfg" || cfg_file.ToLower() == "bluetooth.cfg") curr_user_name = "[" + searched_names[index] + "]"; else curr_user_name = searched_names[index];

                    for (int lauf = 1; lauf < sortedtextblock.Count; lauf++)
                    {
                        if (cfg_file.ToLower() == "usb.cfg" || cfg_file.ToLower() == "bluetooth.cfg")
                        {
                            // Every block starting with that header receives the whole text box
                            // content.
                            if (sortedtextblock[lauf].StartsWith(curr_user_name))
                            {
                                sortedtextblock[lauf] = TextBoxAusgabe.Text;
                            }
                        }
                        else
                        {
                            // In other files, the first block whose trimmed text equals the name
                            // is replaced; position 0 is excluded by the test pos > 0.
                            var pos = sortedtextblock.ToList().FindIndex(x => x.Trim(new char[] { '\n', '\r', '\t', ' ' }).Equals(curr_user_name));
                            if (pos > 0)
                            {
                                sortedtextblock[pos] = TextBoxAusgabe.Text;
                            }
                        }

                    }
                }
                else
                {
                    // Without a filter, the list index addresses the block directly.
                    sortedtextblock[index] = TextBoxAusgabe.Text; //Ersetze den bearbeiteten Text durch den alten, um Inhalte zu vergleichen
                }

                // Loaded blocks from position 1 on, trimmed of spaces and tabs, go into an array
                // one shorter than textblock, so textblock must hold at least one block.
                string[] temp_textblock_compare = new string[textblock.Count - 1];


                for (int i = 1; i < textblock.Count; i++)
                {
                    temp_textblock_compare[i - 1] = textblock[i].Trim(new char[] { ' ', '\t' });
                }


                // With an "[allusers]" first block, the sort starts at array index 1, so element 0
                // stays in front; otherwise the whole array is sorted.
                if (sortedtextblock[0].ToLower().Contains("[allusers]")) // beim Sortieren prüfen, ob die 1. Zeile "[AllUsers]" enthält. Falls ja, dann kann erst
                    Array.Sort(temp_textblock_compare, 1, temp_textblock_compare.Length - 1); // ab dem 2. Block (Position 1) sortiert werden
                else Array.Sort(temp_textblock_compare);

                // "[AllUsers]" has 10 characters, so a trimmed first block shorter than 11 holds
                // the header and nothing else. OK continues, while Cancel returns "cancel".
                if (sortedtextblock.Count > 1 && cfg_file.ToLower() == "usb.cfg" && sortedtextblock[1].Trim().Trim(new char[] { '\n', '\r' }).Length < 11) // nach Inhalt von A wird wegen der Sortierung nur im ersten Eintrag Ausschau gehalten
                    if (MessageBox.Show("Der Bereich für alle Benutzer [AllUsers] enthält keinen Text.", "Achtung!",
                        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel) return "cancel";

                // Array element i pairs with sortedtextblock[i + 1], and the first difference ends
                // the scan.
                for (int i = 0; i < textblock.Count - 1; i++)
                {
                    if (String.Compare(temp_textblock_compare[i].Trim(new char[] { ' ', '\t' }), sortedtextblock[i + 1]) != 0)
                    {
                        data_changed = true;

                        // Split('\n') gives one piece more than the block has line breaks. For
                        // example, an old block of 5 pieces and a new one of 3 report that at
                        // least 2 lines were deleted.
                        int alt_Haufigkeit_Zeilenumbruch = temp_textblock_compare[i].Split('\n').Length;
                        int neu_Haufigkeit_Zeilenumbruch = sortedtextblock[i + 1].Split('\n').Length;

                        string myMessage = "";

                        // The added/deleted counters are put in front of the message when
                        // user_added or user_deleted is set.
                        if (user_deleted || user_added)
                        {
                            if (user_deleted && user_added)
                            {
                                myMessage = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt\nund "
                                    + deleted_users_count + " Benutzer gelöscht.\n";
                            }
                            else if (user_added && !user_deleted)
                            {
                                myMessage = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt.\n";
                            }
                            else if (user_deleted && !user_added)
                            {
                                myMessage = "Mindestens " + deleted_users_count + " Benutzer wurde(n) gelöscht.\n";
                            }
                        }

                        if (alt_Haufigkeit_Zeilenumbruch > neu_Haufigkeit_Zeilenumbruch)  //alte Datei hat mehr Zeilenumbrüche
                        {
                            myMessage = myMessage + "Mindestens " + (alt_Haufigkeit_Zeilenumbruch - neu_Haufigkeit_Zeilenumbruch) 
                                + " Zeile(n) wurde(n) in der Datei " + cfg_file + " gelöscht.\n"
                                + "Möchten Sie speichern?";
                        }
                        else if (alt_Haufigkeit_Zeilenumbruch < neu_Haufigkeit_Zeilenumbruch)  //alte Datei hat weniger Zeilenumbrüche
                        {
                            myMessage = myMessage + "Mindestens " + (neu_Haufigkeit_Zeilenumbruch - alt_Haufigkeit_Zeilenumbruch) 
                                + " Zeile(n) wurde(n) in der Datei " + cfg_file + " hinzugefügt.\n"
                                + "Möchten Sie speichern?";
                        }
                        else
                        {
                            myMessage = myMessage + "Die Datei " + cfg_file + " wurde geändert.\nMöchten Sie speichern?";
                        }

                        // Yes, No and Cancel map to the three return strings; any other result
                        // falls through to the break.
                        MessageBoxResult alert = System.Windows.MessageBox.Show(myMessage, "Speichern?",
                            MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                        if (alert == MessageBoxResult.No)
                        {

                            return ("no");

                        }
                        else if (alert == MessageBoxResult.Cancel)
                        {

                            return ("cancel");

                        }
                        else if (alert == MessageBoxResult.Yes) //speichern
                        {
                            // "Yes" copies the edited blocks into textblock, so a later comparison
                            // starts from the saved state.
                            for (int j = 0; j < textblock.Count; j++)
                            {
                                textblock[j] = sortedtextblock[j];  //temp wird wieder voalidiert
                            }

                            return ("yes");

                        }

                        break;
                    }

                }

                // When no block differs, the answer depends only on recorded additions and
                // deletions.
                if (data_changed == false)
                {
                    return CheckUserChange();
                }
            }
            return ("noChange");
        }

        /// <summary>
        /// Asks about saving when entries were added or deleted, using added_users_count and
        /// deleted_users_count in the message; otherwise it returns "noChange" without a dialog.
        /// The flags are reset only when the box returns none of Yes, No or Cancel.
        /// </summary>
        private string CheckUserChange()
        {
            if (user_deleted || user_added)
            {
                string myMessage = "";

                if (user_deleted && user_added)
                {
                    myMessage = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt\nund "
                        + deleted_users_count + " Benutzer gelöscht.\nMöchten Sie die Datei " + cfg_file + " speichern?";
                }
                else if (user_added && !user_deleted)
                {
                    myMessage = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt.\nMöchten Sie die Datei " + cfg_file + " speichern?";
                }
                else if (user_deleted && !user_added)
                {
                    myMessage = "Mindestens " + deleted_users_count + " Benutzer wurde(n) gelöscht.\nMöchten Sie die Datei " + cfg_file + " speichern?";
                }

                MessageBoxResult alert = System.Windows.MessageBox.Show(myMessage, "Speichern?",
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                if (alert == MessageBoxResult.No)
                {
                    return ("no");
                }
                else if (alert == MessageBoxResult.Cancel)
                {
                    return ("cancel");
                }
                else if (alert == MessageBoxResult.Yes) //speichern
                {
                    return ("yes");
                }
                else
                {
                    user_added = false;
                    user_deleted = false;
                    return ("noChange");
                }
            }
            return ("noChange");
        }


        /// <summary>
        /// Filtering happens in DisplayUserNames, which reads TextBoxSuche itself, so this method
        /// only rebuilds the list.
        /// </summary>
        public void SearchUser()
        {
            string search = TextBoxSuche.Text;

            DisplayUserNames();
        }





        private void TextBoxSuche_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear icon is shown for non-blank search text and hidden for blank text.
            if (TextBoxSuche.Text.Trim() != "") ImageX.Visibility = Visibility.Visible;
            if (TextBoxSuche.Text.Trim() == "") ImageX.Visibility = Visibility.Hidden;

            // With the file missing, FileExist rewrites the not-found text and the list is not
            // rebuilt. Errors while listing are swallowed.
            if (FileExist())
            {
                try
                {
                    SearchUser();
                }
                catch (Exception)
                {
                }
            }

        }

        private void MenuItem_Beenden_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Builds a proposal for a new file from the *.txt files on \\&lt;server&gt;\DevicesRW$.
        /// The part before the first "_" of a file name is an application name; for example,
        /// "AppA_PC01.txt" gives "AppA". A first pass collects the distinct names in enumeration
        /// order as "[name]" blocks, and a second pass appends each file's lines containing
        /// "service" to its block. The text starts with "[AllUsers]" and a blank line.
        /// </summary>
        private void MenuItem_cfgDateiErstellen_Click(object sender, RoutedEventArgs e)
        {
            CreateFileWindow createFileWindow = new CreateFileWindow();
            createFileWindow.mainWindowRef = this;

            if (server != "")
            {
                string path_DevicesRW = @"\\" + server + @"\DevicesRW$";
                string temp_filename = string.Empty;
                StringCollection nameApplication = new StringCollection();
                StringCollection nameApplicationWithData = new StringCollection();
                string temp_appname = string.Empty;

                IEnumerable<string> fileList = null;

                // An unreadable share shows its path and the method continues with an empty file
                // list.
                try
                {
                    fileList = Directory.EnumerateFiles(path_DevicesRW, "*.txt");
                }
                catch
                {
                    System.Windows.MessageBox.Show(GetLanguageString("Fehler beim lesen der Dateien aus: ")+ path_DevicesRW);
                }
                if (fileList == null) fileList = Enumerable.Empty<string>();
                // The text starts with the AllUsers header and a blank line; the check further
                // down compares against exactly this start value.
                createFileWindow.TextBoxcfgErstellen.Text = "[AllUsers]" + "\n\n";

                foreach (string currentFile in fileList)
                {

                    temp_filename = System.IO.Path.GetFileName(currentFile);

                    // Applikationsname aus den Dateinamen in DevicesRW$ herausfiltern
                    for (int i = 0; i < temp_filename.Length; i++)
                    {
                        // Only the first underscore counts, and a name without one adds no block.
                        if (temp_filename[i] == '_')
                        {
                            temp_appname = temp_filename.Substring(0, i); //Applikationsname

                            //Überprüfung, ob gleiche Applikation schon eingetragen ist
                            #region
                            if (nameApplication.Contains(temp_appname))
                            {
                                // A name already collected is not added twice.
                                break;
                            }
                            #endregion


                            nameApplication.Add(temp_appname);
                            nameApplicationWithData.Add("[" + temp_appname + "]" + "\n");

                            break;
                        }
                    }
                }

                // EnumerateFiles is enumerated a second time here, which reads the folder again.
                foreach (string currentFile in fileList)
                {
                    temp_filename = System.IO.Path.GetFileName(currentFile);

                    for (int i = 0; i < temp_filename.Length; i++)
                    {
                        if (temp_filename[i] == '_')
                        {
                            temp_appname = temp_filename.Substring(0, i); //Applikationsname
                            break;
                        }
                    }

                    for (int i = 0; i < nameApplication.Count; i++)
                    {
                        // A case-sensitive match against the collected names, so index i points to
                        // the same block in nameApplicationWithData.
                        if (string.Equals(temp_appname, nameApplication[i], StringComparison.CurrentCulture))
                        {
                            foreach (var currentFileContent in System.IO.File.ReadLines(currentFile, Encoding.Default))
                            {
                                // Contains is case-sensitive, so a line with "Service" is skipped.
                                if (currentFileContent.Contains("service"))
                                {
                                    nameApplicationWithData[i] = nameApplicationWithData[i] + currentFileContent + "\n";
                                }
                            }
                            break;
                        }
                    }
                }

                for (int i = 0; i < nameApplication.Count; i++)
                {
                    createFileWindow.TextBoxcfgErstellen.Text += nameApplicationWithData[i] + "\n";
                }

                // The text still equals its start value only when no block was added; the window
                // then shows a hint and its apply button is turned off.
                if (createFileWindow.TextBoxcfgErstellen.Text == "[AllUsers]\n\n")
                {
                    createFileWindow.TextBoxcfgErstellen.Text = GetLanguageString("Keine Dateien zum Einlesen gefunden!");
                    createFileWindow.ButtonUebernehmen.IsEnabled = false; //kein Datensatz zu übernehmen -> Button grau
                }

            }
            else
            {
                // Without a server from the ini, the window shows a hint and nothing can be
                // applied.
                createFileWindow.TextBoxcfgErstellen.Text = GetLanguageString("Kein Server in der Konfigurationsdatei eingetragen!");
                createFileWindow.ButtonUebernehmen.IsEnabled = false; //kein Datensatz zu übernehmen -> Button grau
            }


            createFileWindow.ShowDialog();
        }

        /// <summary>
        /// Lists entries whose section contains a line that is exactly "*" once the "#" comment and
        /// surrounding spaces and tabs are removed. Each line is credited to the last header seen
        /// before it; for example, "[bob]" followed by "  * # all" adds "bob". Two such lines in
        /// one section list and count that entry twice.
        /// </summary>
        private void MenuItem_usbFullAccess_Click(object sender, RoutedEventArgs e)
        {
            UserFullAccess usbAccessWin = new UserFullAccess();
            int anzahl = 0;
            usbAccessWin.mainWindowRefUFA = this;

            usbAccessWin.Title = GetLanguageString("Alle Benutzer/Computer mit USB-Vollzugriff");
            usbAccessWin.ButtonClose.Content = GetLanguageString("Schließen");

            // Reads the current text, including unsaved edits.
            ZeilenAktualisieren_AnhandTextBox();

            string tempUserName = "";
            usbAccessWin.TextBoxFullAccess.Text = "";

            for (int i = 0; i < gl_CfgZeilen.Count; i++)
            {
                string userline = ZeileIstUser(gl_CfgZeilen[i]);
                // Every non-empty ZeileIstUser result becomes the current owner, so lines before
                // the first header belong to the empty name.
                if (userline != "") tempUserName = userline;

                if (KommentarEntfernt(gl_CfgZeilen[i]).ToLower().Trim(new char[] { ' ', '\t' }) == "*")
                {
                    usbAccessWin.TextBoxFullAccess.Text += tempUserName.Trim(new char[] { '[', ']' }) + System.Environment.NewLine;
                    anzahl++;
                }
            }

            if (anzahl == 0)
            {
                usbAccessWin.TextBoxFullAccess.Text = GetLanguageString("Keinen Benutzer mit USB-Vollzugriff gefunden.");
            }

            showPowerUser = true;

            usbAccessWin.LabelUserCount.Content = anzahl.ToString() + GetLanguageString(" Benutzer");

            usbAccessWin.ShowDialog();
        }

        /// <summary>
        /// Like the full-access list, but it matches any line containing "&gt;poweruser" in any
        /// letter case once the comment is stripped; for example, "stick&gt;PowerUser" under
        /// "[bob]" lists "bob".
        /// </summary>
        private void MenuItem_usbPowerUser_Click(object sender, RoutedEventArgs e)
        {
            UserFullAccess usbAccessWin = new UserFullAccess();
            int anzahl = 0;
            usbAccessWin.mainWindowRefUFA = this;


            usbAccessWin.Title = GetLanguageString("Alle PowerUser");
            usbAccessWin.ButtonClose.Content = GetLanguageString("Schließen");

            ZeilenAktualisieren_AnhandTextBox();

            string tempUserName = "";
            usbAccessWin.TextBoxFullAccess.Text = "";

            for (int i = 0; i < gl_CfgZeilen.Count; i++)
            {

                string userline = ZeileIstUser(gl_CfgZeilen[i]);
                if (userline != "") tempUserName = userline;

                if (KommentarEntfernt(gl_CfgZeilen[i]).ToLower().Contains(">poweruser"))
                {

                    usbAccessWin.TextBoxFullAccess.Text += tempUserName.Trim(new char[] { '[', ']' }) + System.Environment.NewLine;

                    anzahl++;
                }

            }
            if (anzahl == 0)
            {
                usbAccessWin.TextBoxFullAccess.Text = GetLanguageString("Keine PowerUser gefunden.");
            }

            showPowerUser = true;

            usbAccessWin.LabelUserCount.Content = anzahl.ToString() + GetLanguageString(" Benutzer");

            usbAccessWin.ShowDialog();
        }

        private void ImageNewUser_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImageNewUser_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Collapses a list-made highlight to a caret at the section start before the add dialog
        /// opens, moving focus to ComboBoxApply and back to the text box.
        /// </summary>
        private void ImageNewUser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (gl_WeComeFromListbox)
            {
                TextBoxAusgabe.Select(gl_StartIndexSelectedText, 0);
                gl_WeComeFromListbox = false;
                ComboBoxApply.Focus();
                TextBoxAusgabe.Focus();
            }

            NewUser();
        }

        private void ImageDeleteUser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DeleteUser();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Wraps the switch in gl_TextChangeDontFire so that loading usb.cfg does not mark the text
        /// as edited. After "cancel" the USB icon is cleared; otherwise the change mark is reset.
        /// The undo history is cleared so that Undo cannot bring back the previous file's text, and
        /// the full-access and PowerUser menus are enabled.
        /// </summary>
        private void ImageUSB_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;   // disable event handling
            ShowUsbCfg();

            if (changeResult == "cancel") ImageUSBActive.Visibility = Visibility.Hidden;
            else
            {
                ImageUSBActive.Visibility = Visibility.Visible;
                gl_TextHasChanged = false;
                SwitchSaveImageToWhite();
            }
            MenuItemPowerUser.IsEnabled = true;
            MenuItemFullAccess.IsEnabled = true;

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();

            UndoCacheLeeren();
            gl_TextChangeDontFire = false;  // enable event handling
        }

        /// <summary>
        /// Bluetooth switch; the full-access and PowerUser menus are turned off for this file.
        /// </summary>
        private void ImageBth_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;   // disable event handling
            ShowBthCfg();
            if (changeResult == "cancel") ImageBthActive.Visibility = Visibility.Hidden;
            else
            {
                ImageBthActive.Visibility = Visibility.Visible;
                gl_TextHasChanged = false;
                SwitchSaveImageToWhite();
            }
            MenuItemPowerUser.IsEnabled = false;
            MenuItemFullAccess.IsEnabled = false;

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();

            UndoCacheLeeren();
            gl_TextChangeDontFire = false;  // enable event handling
        }

        /// <summary>
        /// CD/DVD switch. The missing-AllUsers warning is hidden, since CheckForAllUsers applies it
        /// only to usb.cfg and bluetooth.cfg.
        /// </summary>
        private void ImageCD_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;   // disable event handling
            LabelWarning.Visibility = Visibility.Hidden;
            ShowCdCfg();
            if (changeResult == "cancel") ImageCDActive.Visibility = Visibility.Hidden;
            else
            {
                ImageCDActive.Visibility = Visibility.Visible;
                gl_TextHasChanged = false;
                SwitchSaveImageToWhite();
            }
            MenuItemPowerUser.IsEnabled = false;
            MenuItemFullAccess.IsEnabled = false;

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();

            UndoCacheLeeren();

            gl_TextChangeDontFire = false;  // enable event handling
        }

        /// <summary>
        /// Floppy switch; here the report menus are turned off only when the switch was not
        /// cancelled.
        /// </summary>
        private void ImageFloppy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;   // disable event handling
            LabelWarning.Visibility = Visibility.Hidden;
            ShowFloppyCfg();
            if (changeResult == "cancel") ImageFloppyActive.Visibility = Visibility.Hidden;
            else
            {
                ImageFloppyActive.Visibility = Visibility.Visible;
                
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();

            UndoCacheLeeren();
            gl_TextChangeDontFire = false;  // enable event handling
        }

        /// <summary>
        /// eSATA switch with the same cancel handling as the floppy switch.
        /// </summary>
        private void ImageEsata_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;   // disable event handling
            LabelWarning.Visibility = Visibility.Hidden;
            ShowEsataCfg();
            if (changeResult == "cancel") ImageEsataActive.Visibility = Visibility.Hidden;
            else
            {
                ImageEsataActive.Visibility = Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();

            UndoCacheLeeren();
            gl_TextChangeDontFire = false;  // enable event handling
        }

        /// <summary>
        /// FireWire switch with the same cancel handling as the floppy switch.
        /// </summary>
        private void ImageFireWire_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;   // disable event handling
            LabelWarning.Visibility = Visibility.Hidden;
            ShowFirewireCfg();
            if (changeResult == "cancel") ImageFireWireActive.Visibility = Visibility.Hidden;
            else
            {
                ImageFireWireActive.Visibility = Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();

            UndoCacheLeeren();
            gl_TextChangeDontFire = false;  // enable event handling
        }

        /// <summary>
        /// SD card switch with the same cancel handling as the floppy switch.
        /// </summary>
        private void ImageSdCard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;   // disable event handling
            LabelWarning.Visibility = Visibility.Hidden;
            ShowSDCardCfg();
            if (changeResult == "cancel") ImageSdCardActive.Visibility = Visibility.Hidden;
            else
            {
                ImageSdCardActive.Visibility = Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();

            UndoCacheLeeren();
            gl_TextChangeDontFire = false;  // enable event handling
        }

        private void ImageEditor_MouseUp(object sender, MouseButtonEventArgs e)
        {

            GridServer.Visibility = Visibility.Hidden;
            OpenWithEditor();
        }

        /// <summary>
        /// Copies the shown file to Backup\&lt;name&gt;.copy, overwriting an older copy, and opens
        /// it in Notepad. Copy errors are swallowed and the existence check then decides, so an
        /// older .copy can still open. File.Copy does not create the Backup folder; MakeFileBackup
        /// creates it on a save.
        /// </summary>
        private void OpenWithEditor()
        {
            string temp_folder = "";
            string temp_file = "";

            // Backup Datei mit Endung .copy in die Backup-Directory kopieren
            try
            {
                int temp_pos = path.LastIndexOf(@"\");  //letzten \ im Pfad suchen
                if (temp_pos > -1)
                {
                    temp_folder = path.Substring(0, temp_pos);  //alles vor letztem \ kopieren
                    temp_file = path.Substring(temp_pos + 1);

                    File.Copy(path, @temp_folder + "\\Backup\\" + temp_file + ".copy", true);
                }
            }
            catch (Exception)
            {
            }

            if (System.IO.File.Exists(@temp_folder + "\\Backup\\" + temp_file + ".copy"))
            {
                // The quotes keep a path with spaces together as one argument.
                System.Diagnostics.Process.Start(@"notepad.exe", '"' + @temp_folder + "\\Backup\\" + temp_file + ".copy" + '"');
            }
            else
            {
                System.Windows.MessageBox.Show(GetLanguageString("Datei nicht vorhanden."));
            }
        }

        private void ImageRestore_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Hidden;
            RestoreOldVersion();
        }

        /// <summary>
        /// Resolves the current file's folder, which also refreshes path and the status label, and
        /// opens RestoreFile on its Backup subfolder, where MakeFileBackup stores the timestamped
        /// copies.
        /// </summary>
        private void RestoreOldVersion()
        {
            string MyPath = FindFilecfg("\\" + freigabeOrdner +"\\" + cfg_file);
            int index = MyPath.LastIndexOf(@"\");
            MyPath = MyPath.Substring(0, index);

            RestoreFile Restore_Window = new RestoreFile(MyPath + "\\Backup");
            Restore_Window.LabelBackupPath.Content = MyPath + "\\Backup";
            Restore_Window.ShowDialog();
        }

        /// <summary>
        /// Both actions run on the UI thread, so each Thread.Sleep freezes the window for a second.
        /// The first updates the status text; the Background-priority one runs after pending
        /// higher-priority work and turns mouse input back on.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            enable_buttons = false;
            ChangeButtonStatus();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Thread.Sleep(1000);
                TextBoxAusgabe.Text = GetLanguageString("\nKonfigurationsdateien werden eingelesen...");
            }));
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                Thread.Sleep(1000);
                TextBoxAusgabe.TextAlignment = TextAlignment.Left;
                mainWindow.IsHitTestVisible = true;
            }));
        }

        private void ImageRestore_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImageRestore_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void ImageEditor_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImageEditor_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Applies the configuration on one computer by writing an empty &lt;host&gt;.flag into
        /// \\&lt;server&gt;\DevicesRW$\ServiceRestart; for example, "PC01" gives
        /// ServiceRestart\PC01.flag. The host then moves to the top of the history, which is
        /// written to %LOCALAPPDATA%\temp for Read_ComboBoxHistory. A missing server name or a
        /// failed write stops before the dialog and the history update.
        /// </summary>
        private void ImageApply_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ComboBoxApply.Text.Trim() != "")
            {
                string gl_temp_apply_host = ComboBoxApply.Text;

                if (server.Trim() == "")
                {
                    Message.Show(GetLanguageString("Es wird versucht, auf die Freigabe \\\\<Server>\\devicesRW$ zuzugreifen, jedoch ist der Servername unbekannt.") +
                        System.Environment.NewLine + System.Environment.NewLine +
                        GetLanguageString("Im Verzeichnis ") + exe_path + GetLanguageString(" wird die Datei USBSecure.ini mit dem Eintrag \"Server = <Servername>\" erwartet."));
                    return;
                }

                try
                {
                    new System.IO.StreamWriter(@"\\" + server + @"\DevicesRW$\ServiceRestart\" + ComboBoxApply.Text + ".flag", false, System.Text.Encoding.Default).Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }

                SaveDlgBox saveDlg = new SaveDlgBox("slow");
                saveDlg.LabelText.Content = GetLanguageString("Konfiguration wird auf '") + ComboBoxApply.Text + GetLanguageString("' angewendet...");
                saveDlg.Title = GetLanguageString("Konfiguration anwenden");
                saveDlg.ShowDialog();
                if (saveDlg.DialogResult.HasValue)
                {
                }

                string temp = ComboBoxApply.Text;
                // Removes case-insensitive duplicates of the host before it is inserted at
                // position 0.
                for (int i = 0; i < ComboBoxApply.Items.Count; i++)
                {
                    if (ComboBoxApply.Items[i].ToString().ToLower() == ComboBoxApply.Text.ToLower())
                    {
                        ComboBoxApply.Items.RemoveAt(i); //eventuell eingefügtes History-Item in ComboBox wieder entfernen, da es dort als 1. Element eingefügt wird
                    }
                }
                ComboBoxApply.Items.Insert(0, temp);

                try
                {

                    // Writes one host per line in the system default code page; write errors are
                    // ignored.
                    StreamWriter sw2 = new StreamWriter(Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\temp\\USBSecure_ComboBoxApplyHistory.txt", false, Encoding.Default);
                    for (int i = 0; i < ComboBoxApply.Items.Count; i++)
                    {
                        sw2.WriteLine(ComboBoxApply.Items[i].ToString());
                    }
                    sw2.Close();

                }
                catch (Exception)
                {
                }

                // Puts the typed host back, since editing the items can change the combo box text.
                ComboBoxApply.Text = gl_temp_apply_host;
            }
            else MessageBox.Show(GetLanguageString("Bitte Computernamen eingeben."));
        }

        private void ImageApply_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void ImageApply_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Runs a program without a window and without the shell, optionally waiting for it to end.
        /// Close releases this Process object and does not end the program. With UseShellExecute
        /// false, befehl must name an executable rather than a document.
        /// </summary>
        public void StartProcess(string befehl, string argumente, bool wait)
        {
            System.Diagnostics.Process Proc = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo ProcInfo = new System.Diagnostics.ProcessStartInfo();
            Proc.StartInfo = ProcInfo;
            ProcInfo.CreateNoWindow = true;
            ProcInfo.UseShellExecute = false;
            ProcInfo.FileName = befehl;
            ProcInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            ProcInfo.Arguments = argumente;

            Proc.Start();

            if (wait) Proc.WaitForExit();

            Proc.Close();
        }

        /// <summary>
        /// savedWithCtrlS silences the text-change handler while ConfigSpeichern writes and
        /// reloads.
        /// </summary>
        private void Shortcut_ClickCtrlS(object sender, RoutedEventArgs e)
        {
            savedWithCtrlS = true;
            ConfigSpeichern();
            savedWithCtrlS = false;
        }

        /// <summary>
        /// One history entry per line; a missing file leaves the combo box empty.
        /// </summary>
        private void Read_ComboBoxHistory()
        {
            try
            {
                string[] mytextlines2 = System.IO.File.ReadLines(Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\temp\\USBSecure_ComboBoxApplyHistory.txt").ToArray();
                for (int i = 0; i < mytextlines2.Length; i++)
                {
                    ComboBoxApply.Items.Add(mytextlines2[i]);
                }
            }
            catch (Exception)
            {

            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            RestoreOldVersion();
        }

        private void MenuItemOpenCopy_Click(object sender, RoutedEventArgs e)
        {
            OpenWithEditor();
        }

        /// <summary>
        /// When the program folder is on a path starting with "c", the help file is opened in
        /// place. Otherwise it is first copied to a subfolder of %LOCALAPPDATA% and opened from
        /// there. A failed copy is ignored, so an older local copy can still open.
        /// </summary>
        private void MenuItemShowHelp_Click(object sender, RoutedEventArgs e)
        {
            if (exe_path.ToLower().StartsWith("c"))
            {
                System.Diagnostics.Process.Start("hh.exe", @"mk:@MSITStore:" + exe_path + @"\USBSecure-Admin.chm::/Funktionsweise.htm");
            }
            else
            {
                // Hilfedatei copy in Profile Directory % Local App Data% \ USBSecure
                string MyLocalPath = Environment.ExpandEnvironmentVariables("%LOCALAPPDATA%");

                if (!System.IO.Directory.Exists(MyLocalPath + @"\USBSecure"))
                {
                    System.IO.Directory.CreateDirectory(MyLocalPath + @"\USBSecure");
                }

                try
                {
                    File.Copy(exe_path + @"\USBSecure-Admin.chm", MyLocalPath + @"\USBSecure\USBSecure-Admin.chm", true);
                }
                catch (Exception)
                {
                }

                System.Diagnostics.Process.Start("hh.exe", @"mk:@MSITStore:" + MyLocalPath + @"\USBSecure\USBSecure-Admin.chm::/Funktionsweise.htm");
            }
            return;
        }

        /// <summary>
        /// Fills the About dialog with this program's version and with the version of an installed
        /// client executable under Program Files (x86) or Program Files; without either, the
        /// version part is empty. Texts switch to English for any language other than "german".
        /// </summary>
        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutDlgBox aboutDlg = new AboutDlgBox();
            aboutDlg.LabelAdminGui.Content = "USBSecure-Admin.exe Version " + version;
            aboutDlg.TextBlockMoreTools.Text = "Weitere Tools...";
            aboutDlg.Title = "Über USBSecure";
            if (USBSecure_Language != "german")
            {
                aboutDlg.TextBlockMoreTools.Text = "More tools...";
                aboutDlg.Title = "About USBSecure";
            }

            if (gl_domain.ToLower() == "exampleorg")
            {
                aboutDlg.LabelCopyright.Content = "von Max Beispiel 2020";
                aboutDlg.TextBlockMoreTools.Visibility = Visibility.Hidden;
            }

            var MyString = "";
            if (File.Exists(@"C:\Program Files (x86)\USBSecure\bin\USBSecure.exe"))
            {
                System.Diagnostics.FileVersionInfo myFileVersionInfo =
                    System.Diagnostics.FileVersionInfo.GetVersionInfo(@"C:\Program Files (x86)\USBSecure\bin\USBSecure.exe");
                MyString = "Version " + myFileVersionInfo.FileVersion;
            }
            else if (File.Exists(@"C:\Program Files\USBSecure\bin\USBSecure.exe"))
            {
                System.Diagnostics.FileVersionInfo myFileVersionInfo =
                    System.Diagnostics.FileVersionInfo.GetVersionInfo(@"C:\Program Files\USBSecure\bin\USBSecure.exe");
                MyString = "Version " + myFileVersionInfo.FileVersion;
            }
            aboutDlg.LabelVersion.Content = "USBSecure Professional " + MyString;

            aboutDlg.ShowDialog();
            if (aboutDlg.DialogResult.HasValue)
            {
            }
        }

        private void MenuItemSearch_Click(object sender, RoutedEventArgs e)
        {
            OpenSearchWindow();
        }

        /// <summary>
        /// Opens a new non-modal search window on each call; the field keeps the latest one for
        /// RenewSearchWindow.
        /// </summary>
        public void OpenSearchWindow()
        {
            searchWindow = new SearchTextWindow();
            searchWindow.Show();
        }

        /// <summary>
        /// Marks the text as changed only for user typing: not during Ctrl+S, not while
        /// gl_TextChangeDontFire is set, and only while the text box has focus. It also stores the
        /// caret offset for the search window and turns the save icon green.
        /// </summary>
        private void TextBoxAusgabe_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!savedWithCtrlS)
            {
                if (gl_TextChangeDontFire) return;

                if (TextBoxAusgabe.IsFocused)    // verhindert Event-Auslösung, falls TextBox.AllText von Programmcode geändert wird
                {
                    gl_TextHasChanged = true;
                    gl_TextHasChangedforSearch = gl_TextHasChanged;
                    textBoxAusgabeCursorStartPos = this.TextBoxAusgabe.SelectionStart;
                    SwitchSaveImageToGreen();
                }
            }
        }

        /// <summary>
        /// While the search box has focus, delete and the report menus are turned off.
        /// </summary>
        private void TextBoxSuche_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxSuche.SelectAll();
            LabelSearch.Visibility = Visibility.Hidden;
            ImageDeleteUser.IsEnabled = false;
            MenuItemPowerUser.IsEnabled = false;
            MenuItemFullAccess.IsEnabled = false;
        }

        /// <summary>
        /// Delete comes back when the box loses focus; the report menus and the placeholder come
        /// back only when the box is empty.
        /// </summary>
        private void TextBoxSuche_LostFocus(object sender, RoutedEventArgs e)
        {
            ImageDeleteUser.IsEnabled = true;

            if (TextBoxSuche.Text.Length < 1)
            {
                MenuItemPowerUser.IsEnabled = true;
                MenuItemFullAccess.IsEnabled = true;

                LabelSearch.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Counts the entries without the header entries. With name[1] equal to "[AllUsers]", 5
        /// entries give 3; otherwise 5 entries give 4.
        /// </summary>
        private int GetAnzahlUsbBenutzer()
        {
            int iter = 0;
            if (name[1].ToLower() == "[allusers]") iter = name.Count - 2; else iter = name.Count - 1;
            return iter;
        }


        /// <summary>
        /// Returns the German text unchanged when the language is "german". Otherwise exact matches
        /// are replaced by English and unknown texts come back unchanged. The first match wins, and
        /// callers build sentences from several fragments, so each fragment is looked up on its
        /// own.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {

            string NewString = ToTranslate;

            if (USBSecure_Language == "german") return ToTranslate;

            if (ToTranslate == "_Datei")
            {
                NewString = "_File";
                return NewString;
            }

            if (ToTranslate == "_Restore einer Vorgängerversion...")
            {
                NewString = "_Restore...";
                return NewString;
            }

            if (ToTranslate == "_Beenden")
            {
                NewString = "_Exit";
                return NewString;
            }

            if (ToTranslate == "_Bearbeiten")
            {
                NewString = "_Edit";
                return NewString;
            }

            if (ToTranslate == "_Kopie im Editor öffnen")
            {
                NewString = "_Open copy in editor";
                return NewString;
            }

            if (ToTranslate == "_PowerUser anzeigen")
            {
                NewString = "Show _PowerUsers";
                return NewString;
            }

            if (ToTranslate == "_Benutzer/Computer mit USB-Vollzugriff anzeigen")
            {
                NewString = "Show _users/computers with USB full access";
                return NewString;
            }

            if (ToTranslate == "_Suchen / Ersetzen")
            {
                NewString = "Search / Replace";
                return NewString;
            }

            if (ToTranslate == "_Hilfe")
            {
                NewString = "_Help";
                return NewString;
            }

            if (ToTranslate == "_Hilfe anzeigen")
            {
                NewString = "_Show help";
                return NewString;
            }

            if (ToTranslate == "_Über USBSecure...")
            {
                NewString = "_About USBSecure...";
                return NewString;
            }

            if (ToTranslate == "Speichern")
            {
                NewString = "Save";
                return NewString;
            }

            // Status label fragment; for example, 12 entries render as "  12 object(s)   |
            // <path>".
            if (ToTranslate == " Objekt(e)   |   ")
            {
                NewString = " object(s)   |   ";
                return NewString;
            }

            if (ToTranslate == "  Ermittle Dateipfad...")
            {
                NewString = "  Detecting file path...";
                return NewString;
            }

            if (ToTranslate == "\nSuche nach USBSecure Konfigurationsdateien...")
            {
                NewString = "\nSearching for USBSecure configuration files...";
                return NewString;
            }

            if (ToTranslate == "\nKonfigurationsdateien werden eingelesen...")
            {
                NewString = "\nReading configuration files...";
                return NewString;
            }


            if (ToTranslate == "Datei enthält keinen AllUsers-Bereich")
            {
                NewString = "No AllUsers section in this file";
                return NewString;
            }

            if (ToTranslate == "USB-Berechtigungen anzeigen")
            {
                NewString = "Show USB rights";
                return NewString;
            }

            if (ToTranslate == "Bluetooth-Berechtigungen anzeigen")
            {
                NewString = "Show Bluetooth rights";
                return NewString;
            }

            if (ToTranslate == "CD/DVD-Berechtigungen anzeigen")
            {
                NewString = "Show CD/DVD rights";
                return NewString;
            }

            if (ToTranslate == "Diskettenlaufwerk-Berechtigungen anzeigen")
            {
                NewString = "Show floppy disk rights";
                return NewString;
            }

            if (ToTranslate == "eSATA-Berechtigungen anzeigen")
            {
                NewString = "Show eSATA rights";
                return NewString;
            }

            if (ToTranslate == "FireWire-Berechtigungen anzeigen")
            {
                NewString = "Show FireWire rights";
                return NewString;
            }

            if (ToTranslate == "SD-Card-Berechtigungen anzeigen")
            {
                NewString = "Show SD card rights";
                return NewString;
            }


            if (ToTranslate == "Datei enthält keinen Text")
            {
                NewString = "No text in this file";
                return NewString;
            }

            if (ToTranslate == "Die Datei wird von einem anderen Benutzer verwendet und kann nur schreibgeschützt geöffnet werden. Möglicherweise besitzen Sie auch keine Schreibrechte für die Datei und müssen diese Anwendung mit administrativen Berechtigungen starten.\n\nFolgende Benutzer greifen darauf zu:\n\n")
            {
                NewString = "File is in use by another user and will be opened in read-only mode. Possibly you have no write access to this file.\n\nThe following "
                    + "users are currently accessing this file:\n\n";
                return NewString;
            }

            if (ToTranslate == "\nVersuchen Sie es später erneut, falls Sie Änderungen vornehmen möchten.")
            {
                NewString = "\nPlease try again later if you would like to make changes.";
                return NewString;
            }

            if (ToTranslate == "Datei nicht gefunden! ")
            {
                NewString = "File not found! ";
                return NewString;
            }

            if (ToTranslate == "Bitte überprüfen Sie, ob...\n\n")
            {
                NewString = "Please check if...\n\n";
                return NewString;
            }

            if (ToTranslate == "...der angegebene Pfad (")
            {
                NewString = "...path (";
                return NewString;
            }

            if (ToTranslate == ") korrekt ist.\n\n")
            {
                NewString = ") is correct.\n\n";
                return NewString;
            }

            if (ToTranslate == "...die gesuchten .cfg-Dateien im angegebenen Pfad existieren.")
            {
                NewString = "...the .cfg files exist in this path.";
                return NewString;
            }

            if (ToTranslate == "Bitte einen Benutzer wählen, den Sie entfernen möchten.")
            {
                NewString = "Please choose a user to delete.";
                return NewString;
            }

            if (ToTranslate == " darf nicht entfernt werden.")
            {
                NewString = " can't be removed.";
                return NewString;
            }

            // Together with the closing fragment it reads "Would you like to remove object
            // 'bob'?".
            if (ToTranslate == "Möchten Sie das Objekt '")
            {
                NewString = "Would you like to remove object '";
                return NewString;
            }

            if (ToTranslate == "' löschen?")
            {
                NewString = "'?";
                return NewString;
            }

            if (ToTranslate == "Benutzer oder Computer löschen")
            {
                NewString = "Delete user or computer";
                return NewString;
            }

            // The English form drops the word "Freigabe", so the message starts with the UNC path
            // itself.
            if (ToTranslate == "Freigabe \\\\")
            {
                NewString = "\\\\";
                return NewString;
            }

            if (ToTranslate == " ist nicht erreichbar.\nSollen lokale Konfigurationsdateien eingelesen werden?")
            {
                NewString = " ist not accessible. Would you like to open local configuration files instead?";
                return NewString;
            }

            if (ToTranslate == "USBSecure: Server nicht erreichbar")
            {
                NewString = "USBSecure: Server not found";
                return NewString;
            }

            if (ToTranslate == "Sie haben keine Schreibrechte auf dem Server.\nDie Dateien werden im Lesemodus geöffnet.\n")
            {
                NewString = "No write access to server.\nFiles will be opened in read-only mode.\n";
                return NewString;
            }

            if (ToTranslate == "Die Konfigurationsdatei ")
            {
                NewString = "Configuration file ";
                return NewString;
            }

            if (ToTranslate == " wurde geändert.\nMöchten Sie speichern?")
            {
                NewString = " has been modified.\nWould you like to save the changes?";
                return NewString;
            }

            if (ToTranslate == "Änderungen speichern")
            {
                NewString = "Save changes";
                return NewString;
            }

            if (ToTranslate == "Keinen Benutzer '")
            {
                NewString = "No user found matching '";
                return NewString;
            }

            if (ToTranslate == "' gefunden")
            {
                NewString = "'";
                return NewString;
            }

            if (ToTranslate == "Fehler beim lesen der Dateien aus: ")
            {
                NewString = "Error reading files from: ";
                return NewString;
            }

            if (ToTranslate == "Keine Dateien zum Einlesen gefunden!")
            {
                NewString = "No files found!";
                return NewString;
            }

            if (ToTranslate == "Kein Server in der Konfigurationsdatei eingetragen!")
            {
                NewString = "No server entry in configuration file!";
                return NewString;
            }

            if (ToTranslate == "Keinen Benutzer mit USB-Vollzugriff gefunden.")
            {
                NewString = "No users with USB full access.";
                return NewString;
            }

            if (ToTranslate == "Keine PowerUser gefunden.")
            {
                NewString = "No PowerUsers.";
                return NewString;
            }

            if (ToTranslate == " Benutzer")
            {
                NewString = " user(s)";
                return NewString;
            }

            if (ToTranslate == "Datei nicht vorhanden.")
            {
                NewString = "File not found";
                return NewString;
            }

            if (ToTranslate == "Konfiguration wird auf '")
            {
                NewString = "Applying configuration to '";
                return NewString;
            }

            if (ToTranslate == "' angewendet...")
            {
                NewString = "'...";
                return NewString;
            }

            if (ToTranslate == "Konfiguration anwenden")
            {
                NewString = "Applying configuration";
                return NewString;
            }

            if (ToTranslate == "Bitte Computernamen eingeben.")
            {
                NewString = "Please specify a computer name.";
                return NewString;
            }

            if (ToTranslate == "Änderungen werden gespeichert")
            {
                NewString = "Saving configuration";
                return NewString;
            }

            if (ToTranslate == "Konfiguration speichern")
            {
                NewString = "Saving configuration";
                return NewString;
            }

            if (ToTranslate == "Alle Benutzer/Computer mit USB-Vollzugriff")
            {
                NewString = "Users/computerts with USB full access";
                return NewString;
            }

            if (ToTranslate == "Schließen")
            {
                NewString = "Close";
                return NewString;
            }

            if (ToTranslate == "Alle PowerUser")
            {
                NewString = "PowerUser(s)";
                return NewString;
            }

            if (ToTranslate == "Auf Computer anwenden")
            {
                NewString = "Apply to computer";
                return NewString;
            }

            if (ToTranslate == "Suche...")
            {
                NewString = "Search...";
                return NewString;
            }

            if (ToTranslate == "_Suchen...                    STRG-F")
            {
                NewString = "_Find...                    CTRL-F";
                return NewString;
            }

            if (ToTranslate == "Es wird versucht, auf die Freigabe \\\\<Server>\\devicesRW$ zuzugreifen, jedoch ist der Servername unbekannt.")
            {
                NewString = "No access to share \\\\<Server>\\devicesRW$ because the server name is unknown.";
                return NewString;
            }

            // The English version puts the whole instruction into this fragment and only "." into
            // the next one, so the assembled message reads "Please copy ... into folder
            // C:\Tools.".
            if (ToTranslate == "Im Verzeichnis ")
            {
                NewString = "Please copy a valid USBSecure.ini with entry \"Server = <Servername>\" into folder ";
                return NewString;
            }

            if (ToTranslate == " wird die Datei USBSecure.ini mit dem Eintrag \"Server = <Servername>\" erwartet.")
            {
                NewString = ".";
                return NewString;
            }

            if (ToTranslate == "Eine Vorgängerversion dieser Datei wiederherstellen")
            {
                NewString = "Restore a previous version";
                return NewString;
            }

            if (ToTranslate == "Kopie der Datei im Editor öffnen zum Vergleichen, Kopieren, ...")
            {
                NewString = "Open a copy of this file in editor";
                return NewString;
            }

            if (ToTranslate == "Objekt hinzufügen (Benutzer oder Computer)")
            {
                NewString = "Add object (user or computer)";
                return NewString;
            }

            if (ToTranslate == "Benutzer oder Computer löschen")
            {
                NewString = "Delete user or computer";
                return NewString;
            }

            if (ToTranslate == "_Auswertung starten...")
            {
                NewString = "_Create report...";
                return NewString;
            }

            if (ToTranslate == "Bitte starten Sie USBSecure Admin neu.")
            {
                NewString = "Please restart USBSecure Admin.";
                return NewString;
            }

            if (ToTranslate == "Kein Zugriff auf Konfigurationsdateien. Es wird auf Verbindung gewartet...")
            {
                NewString = "No access to configuration files. Waiting for connection...";
                return NewString;
            }


            if (ToTranslate == "Bitte kopieren Sie die Dateien aus dem Verzeichnis Tools\\DeviceTool des Installationsmediums in das Verzeichnis ")
            {
                NewString = "Please copy the files from folder Tools\\DeviceTool into folder ";
                return NewString;
            }

            if (ToTranslate == ", um DeviceTool nutzen zu können.")
            {
                NewString = " to use DeviceTool.";
                return NewString;
            }

            return NewString;

        }

        private void LabelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LabelSearch.Visibility = Visibility.Hidden;
            TextBoxSuche.Focus();
        }

        private void LabelSearch_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.IBeam;
        }

        private void LabelSearch_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }


        /// <summary>
        /// Any mouse press in the text box resets the search window's start position.
        /// </summary>
        private void TextBoxAusgabePreviewMouseDown_Event(object sender, MouseButtonEventArgs e)
        {
            RenewSearchWindow();
        }

        /// <summary>
        /// Queued at Background priority so that SelectionStart is read after the click has moved
        /// the caret.
        /// </summary>
        private void RenewSearchWindow()
        {
            if (searchWindow != null)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action((() =>
                {
                    textBoxAusgabeCursorStartPos = this.TextBoxAusgabe.SelectionStart;
                    SearchTextWindow.firstTime = true;
                    SearchTextWindow.newStartIndx = 0;
                })));
            }
        }

        /// <summary>
        /// Chooses German when the registry install language value equals "0407", and English
        /// otherwise.
        /// </summary>
        private void GetOsDefaultLanguage()
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Language");
            if (rk.GetValue("InstallLanguage").ToString() == "0407")
            {
                USBSecure_Language = "german";
                return;
            }
            else
            {
                USBSecure_Language = "english";
            }
        }

        /// <summary>
        /// Reads the heartbeat files in \\&lt;server&gt;\devicesRW$\Server in ascending creation
        /// time, so the newest file is processed last and its values stay in the labels and fields.
        /// Each file's last write time is compared with now minus 10 seconds to colour the server
        /// icon, and the log folder path is rebuilt. Any exception ends the pass silently.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (Directory.Exists(@"\\" + server + @"\devicesRW$\Server"))
            {
                try
                {
                    IEnumerable<FileInfo> fileInfos =
                        from fn in Directory.GetFiles(@"\\" + server + @"\devicesRW$\Server", "*.heartbeat")
                        let f = new FileInfo(fn)
                        orderby f.CreationTime // Neueste ganz am Ende
                        select f;

                    string temp = "";

                    foreach (System.IO.FileInfo fs in fileInfos)
                    {

                        // Each file is read to its end, so a key that appears in several lines
                        // keeps its last value.
                        StreamReader sr = new StreamReader(fs.ToString(), System.Text.Encoding.Default);
                        temp = "";

                        while (sr.Peek() != -1)
                        {
                            temp = sr.ReadLine();
                            // The prefix "USBSecure Server Heartbeat:" has 27 characters, so
                            // Substring(28) also skips the space after the colon. A line with
                            // nothing after the prefix throws and ends the pass.
                            if (temp.StartsWith("USBSecure Server Heartbeat:"))
                            {
                                gl_HeartbeatLastHeartbeat = temp.Substring(28);
                                // Bsp: 2016-11-02 08:38:42.9881
                                LabelLastHeartbeat.Content = gl_HeartbeatLastHeartbeat;
                            }

                            if (temp.StartsWith("USBSecure Server Name:"))
                            {
                                // "USBSecure Server Name:" has 22 characters, so 23 skips the
                                // following space too; the same holds for Version (25 and 26) and
                                // Path (22 and 23).
                                gl_HeartbeatServerName = temp.Substring(23);
                                LabelServerName.Content = gl_HeartbeatServerName;
                            }
                            if (temp.StartsWith("USBSecure Server Version:"))
                            {
                                gl_HeartbeatServerVersion = temp.Substring(26);
                                LabelServerVersion.Content = gl_HeartbeatServerVersion;
                            }

                            if (temp.StartsWith("USBSecure Server Path:"))
                            {
                                gl_HeartbeatServerPath = temp.Substring(23);
                            }

                        }
                        sr.Close();

                        // Heartbeat älter als 10 Sekunden -> Server läuft nicht
                        DateTime timeCompare=  DateTime.Now;
                        timeCompare = timeCompare.AddSeconds(-10);

                        // For example, a file written 12 seconds ago turns the icon red and one
                        // written 4 seconds ago turns it green.
                        if (fs.LastWriteTime < timeCompare)
                        {
                            SwitchServerIconToRed();
                        }
                        else
                        {
                            SwitchServerIconToGreen();
                        }

                        

                        // A drive colon becomes "$"; for example, server "SRV" with path "C:\Svc"
                        // gives \\SRV\C$\Svc.
                        var n = "\\\\" + gl_HeartbeatServerName + "\\" + gl_HeartbeatServerPath.Replace(":", "$");
                        LabelLocation.Content = n;
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Each 100 ms tick has three duties: a pending read requested by gl_ReadFileNow, the focus
        /// hand-back to the list, and on every 20th tick a folder probe that locks or unlocks the
        /// window.
        /// </summary>
        private void dispatcherTimer100_Tick(object sender, EventArgs e)
        {
            if (gl_ReadFileNow)
            {
                // Cleared first because ReadFile can show message boxes whose message loop keeps
                // the timer ticking; clearing it stops a second read from starting meanwhile.
                gl_ReadFileNow = false;
                ReadFile(cfg_file);
                DisplayUserNames();
                UndoCacheLeeren();
            }

            if (gl_GiveFocusToListBox > 0)
            {
                gl_GiveFocusToListBox--;
                // A countdown of 1 reaches 0 on the first tick, so focus returns about 100 ms
                // after the list selection.
                if (gl_GiveFocusToListBox < 1)
                {
                    ListBoxWahl.Focus();
                    ListBoxWahl.ScrollIntoView(ListBoxWahl.SelectedItem);
                }
            }

            gl_NetworkCheckCounter++;
            if (gl_NetworkCheckCounter >= 20) // alle 2 Sekunden überprüfen, ob noch Netzwerkverbindung besteht
            {
                gl_NetworkCheckCounter = 0;

                try
                {
                    // The folder part of path is listed, and only whether the call throws matters.
                    // Success clears the failure count and lifts an active lock.
                    int MyIndex = path.LastIndexOf(@"\");  //letzten \ im Pfad suchen
                    if (MyIndex > -1)
                    {
                        var folder = path.Substring(0, MyIndex);
                        var filepaths = Directory.GetFiles(@folder, "*.cfg");

                        if (gl_NoNetworkBlockade) DisableNoNetworkBlockade() ;
                        gl_NoNetworkAvailable = 0;
                        
                        return;
                    }
                }
                catch (System.Exception) // Netzwerk oder Datei nicht verfügbar
                {
                    gl_NoNetworkAvailable++;
                    // The third failure in a row, after about 6 seconds, locks the window. A path
                    // without a backslash counts as neither success nor failure.
                    if (gl_NoNetworkAvailable >= 3)
                    {
                        EnableNoNetworkBlockade();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the read-only state with FileInUse, then reads cfg_path plus MyFile line by
        /// line into gl_CfgZeilen and shows the lines joined with NewLine, which adds one after the
        /// last line. gl_CfgZeilen is cleared before the open, so a failed open leaves it empty
        /// while the text box keeps its old text, and the error is shown. The reader stays open in
        /// GlobalStreamReader.
        /// </summary>
        public void ReadFile(string MyFile)
        {
            if (FileInUse())
            {
                enable_buttons = false;
                ChangeButtonStatus();
            }

            try
            {
                string currLine = "";
                gl_CfgZeilen.Clear();
                string MyAllLines = "";

                // Reads from cfg_path, not from path, so both must point to the same folder.
                GlobalStreamReader = new System.IO.StreamReader(cfg_path + @"\" + MyFile, System.Text.Encoding.Default);

                while (GlobalStreamReader.Peek() != -1)
                {
                    currLine = GlobalStreamReader.ReadLine();
                    gl_CfgZeilen.Add(currLine);

                    MyAllLines = MyAllLines + currLine + System.Environment.NewLine;
                }

                gl_CompleteCfgText = MyAllLines;
                TextBoxAusgabe.Foreground = System.Windows.Media.Brushes.Black;
                TextBoxAusgabe.TextAlignment = TextAlignment.Left;
                TextBoxAusgabe.Text = gl_CompleteCfgText;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Non-modal report window that can reach this window through mainWindowRef.
        /// </summary>
        private void MenuItemEvaluation_Click(object sender, RoutedEventArgs e)
        {
            ReportDlgBox reportDlg = new ReportDlgBox();
            reportDlg.mainWindowRef = this;
            reportDlg.Show();
        }

        /// <summary>
        /// Any of the three server icons opens the server panel.
        /// </summary>
        private void ImageServerGreen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Visible;
        }

        private void ImageServerRed_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Visible;
        }

        private void ImageServerGray_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridServer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// "ok" status: green icon, and the button offers stopping. ButtonStartStopServer_Click
        /// branches on gl_ServerStatus.
        /// </summary>
        private void SwitchServerIconToGreen()
        {
            ImageServerGreen.Visibility = Visibility.Visible;
            ImageServerGray.Visibility = Visibility.Hidden;
            ImageServerRed.Visibility = Visibility.Hidden;
            LabelServerStatus.Content = "OK";
            gl_ServerStatus = "ok";
            ButtonStartStopServer.Content = "Server stoppen";
            ImageOK.Visibility = Visibility.Visible;
            ImageError.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// "notrunning" status: red icon, and the button offers starting.
        /// </summary>
        private void SwitchServerIconToRed()
        {
            ImageServerGreen.Visibility = Visibility.Hidden;
            ImageServerGray.Visibility = Visibility.Hidden;
            ImageServerRed.Visibility = Visibility.Visible;
            LabelServerStatus.Content = "Not Running";
            gl_ServerStatus = "notrunning";
            ButtonStartStopServer.Content = "Server starten";
            ImageOK.Visibility = Visibility.Hidden;
            ImageError.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// "unknown" status: gray icon after a restart request until the next heartbeat tick;
        /// neither server button acts in this state.
        /// </summary>
        private void SwitchServerIconToGray()
        {
            ImageServerGreen.Visibility = Visibility.Hidden;
            ImageServerGray.Visibility = Visibility.Visible;
            ImageServerRed.Visibility = Visibility.Hidden;
            LabelServerStatus.Content = "Unknown";
            gl_ServerStatus = "unknown";
            ButtonStartStopServer.Content = "Server starten";
            ImageOK.Visibility = Visibility.Hidden;
            ImageError.Visibility = Visibility.Hidden;
        }



        /// <summary>
        /// For a running server, a stop flag file holding a single space is written to the Server
        /// folder of devicesRW$. For a stopped server, sc.exe starts the service on the host named
        /// in the heartbeat and the method waits for sc.exe to end. A progress dialog follows each
        /// request.
        /// </summary>
        private void ButtonStartStopServer_Click(object sender, RoutedEventArgs e)
        {
            if (gl_ServerStatus == "ok")
            {
                //Stop service
                System.IO.StreamWriter sw = new System.IO.StreamWriter(@"\\" + server + @"\devicesRW$\Server\StopUsbSecureServer.flag", false, Encoding.Default);
                sw.WriteLine(" ");
                sw.Close();

                SaveDlgBox saveDlg = new SaveDlgBox("veryveryslow");
                saveDlg.LabelText.Content = GetLanguageString("Serverdienst wird beendet...");
                saveDlg.Title = GetLanguageString("Server stoppen");
                saveDlg.ShowDialog();
                if (saveDlg.DialogResult.HasValue)
                {
                }
            }

            if (gl_ServerStatus == "notrunning")
            {
                //start service
                try
                {
                    // Uses the host from the heartbeat file, not the ini server; start errors are
                    // swallowed.
                    StartProcess(@"sc.exe", @"\\" + gl_HeartbeatServerName + " start USBSecureServer", true);

                    SaveDlgBox saveDlg = new SaveDlgBox("veryslow");
                    saveDlg.LabelText.Content = GetLanguageString("Serverdienst wird gestartet...");
                    saveDlg.Title = GetLanguageString("Server starten");
                    saveDlg.ShowDialog();
                    if (saveDlg.DialogResult.HasValue)
                    {
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Writes a restart flag and shows the gray icon until a later heartbeat reports the server
        /// again. A failed write is reported, but the icon change and the dialog still follow.
        /// </summary>
        private void ButtonRestartServer_Click(object sender, RoutedEventArgs e)
        {
            if (gl_ServerStatus == "ok")
            {
                // Server Restart
                try
                {
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(@"\\" + server + @"\devicesRW$\Server\RestartUsbSecureServer.flag", false, Encoding.Default);
                    sw.WriteLine(" ");
                    sw.Close();
                }
                catch (Exception exception) { MessageBox.Show(exception.Message); }
                SwitchServerIconToGray();

                SaveDlgBox saveDlg = new SaveDlgBox("veryslow");
                saveDlg.LabelText.Content = GetLanguageString("Server wird neu gestartet...");
                saveDlg.Title = GetLanguageString("Server neu starten");
                saveDlg.ShowDialog();
                if (saveDlg.DialogResult.HasValue)
                {
                }
            }
        }

        /// <summary>
        /// Opens the server log through the drive share built from the heartbeat path; for example,
        /// "C:\Svc" on "SRV" gives \\SRV\C$\Svc\USBSecureServer.log. The share path is shown first.
        /// </summary>
        private void ButtonLogfile_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string windowsPath = ("\\\\" + gl_HeartbeatServerName + "\\" + gl_HeartbeatServerPath.Replace(":", "$"));
                MessageBox.Show(windowsPath);

                StartProcess("notepad.exe", '"'+@"" + windowsPath + @"\USBSecureServer.log" + '"', false);

                
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Starts DeviceTool.exe from the program folder with the typed computer name as its
        /// argument; any start failure is reported as missing files.
        /// </summary>
        private void ImageDeviceTool_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string myPCName = ComboBoxApply.Text;

            try
            {
                System.Diagnostics.Process.Start(exe_path + "\\DeviceTool.exe", myPCName);
            }
            catch (Exception)
            {
                MessageBox.Show("Bitte kopieren Sie die Dateien aus dem Verzeichnis Tools\\DeviceTool des Installationsmediums in das Verzeichnis "
                    + exe_path + ", um DeviceTool nutzen zu können.");
            }
        }

        /// <summary>
        /// Scrolls so that the selection lands near the middle, using rects relative to the visible
        /// area. For example, start.Top 400, end.Bottom 420, viewport 300, offset 0 and height 300
        /// give (820 − 300) / 2 + 0 + 150 − 30 = 380.
        /// </summary>
        private void ScrollToSelectedPosition()
        {
            Rect start = TextBoxAusgabe.GetRectFromCharacterIndex(TextBoxAusgabe.SelectionStart);
            Rect end = TextBoxAusgabe.GetRectFromCharacterIndex(TextBoxAusgabe.SelectionStart + TextBoxAusgabe.SelectionLength);
            double MyTextHeight = TextBoxAusgabe.ActualHeight;

            TextBoxAusgabe.ScrollToVerticalOffset((start.Top + end.Bottom - TextBoxAusgabe.ViewportHeight) / 2 + TextBoxAusgabe.VerticalOffset + MyTextHeight / 2 - 30);
        }

        private void msg(string MyText)
        {
            MessageBox.Show(MyText);
        }

        /// <summary>
        /// Rebuilds ListBoxWahl from gl_CfgZeilen, removing each line's "#" comment and all spaces
        /// and tabs. usb.cfg and bluetooth.cfg list only "[name]" lines, without brackets: "  [ bob
        /// ] # x" gives "bob". Other files list each remaining non-empty line: "PC 01" gives
        /// "PC01". A search filter keeps case-insensitive substring matches, but the count includes
        /// every entry except "allusers".
        /// </summary>
        public void DisplayUserNames()
        {
            LabelUsername.Content = "";

            anzahl_benutzer = 0;
            ListBoxWahl.Items.Clear();
            ListBoxWahl.Refresh();

            for (int i = 0; i < gl_CfgZeilen.Count; i++)
            {
                string MyString = gl_CfgZeilen[i];
                int temp_pos = MyString.IndexOf("#");
                if (temp_pos > -1) MyString = MyString.Substring(0, temp_pos); // Kommentar vorhanden -> wird entfernt.

                MyString = MyString.Replace("\t", " ");
                MyString = MyString.Replace(" ", "");

                if (cfg_file.ToLower() == "usb.cfg" || cfg_file.ToLower() == "bluetooth.cfg")
                {
                    if (MyString.StartsWith("[", true, CultureInfo.InvariantCulture) && MyString.EndsWith("]", true, CultureInfo.InvariantCulture))
                    {
                        string MySearchString = TextBoxSuche.Text.Trim().ToLower();
                        if (MySearchString != "")
                        {
                            MyString = (MyString.Substring(1, MyString.Length - 2));
                            if (MyString.ToLower().Contains(MySearchString)) ListBoxWahl.Items.Add(MyString);
                            if (MyString.ToLower() != "allusers") anzahl_benutzer++;
                        }
                        else
                        {
                            MyString = (MyString.Substring(1, MyString.Length - 2));
                            ListBoxWahl.Items.Add(MyString);
                            if (MyString.ToLower() != "allusers") anzahl_benutzer++;
                        }
                    }
                }
                else if (MyString.Length > 0)
                {
                    var MySearchString2 = TextBoxSuche.Text.Trim().ToLower();
                    if (MySearchString2 != "")
                    {
                        if (MyString.ToLower().Contains(MySearchString2)) ListBoxWahl.Items.Add(MyString);
                        if (MyString.ToLower() != "allusers") anzahl_benutzer++;
                    }
                    else
                    {
                        ListBoxWahl.Items.Add(MyString);
                        if (MyString.ToLower() != "allusers") anzahl_benutzer++;
                    }
                }
            }

            // The edit controls come on here unless FileInUse reported the file as held.
            if (!file_in_use) {
                enable_buttons = true;
                ChangeButtonStatus();
            }


            // The label shows the total count, even while a filter hides entries.
            LabelDateiname.Content = "  " + anzahl_benutzer + GetLanguageString(" Objekt(e)   |   ") + path;

            if (ListBoxWahl.Items.Count > 0) ListBoxWahl.ScrollIntoView(ListBoxWahl.Items[0]);

            // For usb.cfg and bluetooth.cfg, CheckForAllUsers rebuilds gl_CfgZeilen from the text
            // box, so callers see the text box state afterwards.
            CheckForAllUsers();

        }

        /// <summary>
        /// Splits on NewLine ("\r\n" on Windows), so a lone "\n" stays inside one entry, and text
        /// ending in NewLine gives a final empty line; for example, "a\r\nb\r\n" becomes "a", "b",
        /// "".
        /// </summary>
        private void ZeilenAktualisieren_AnhandTextBox()
        {
            string temp1 = "";

            gl_CfgZeilen.Clear();

            var lines = TextBoxAusgabe.Text.Split(new[] { System.Environment.NewLine }, StringSplitOptions.None);

            foreach (string MyLine in lines)
            {
                gl_CfgZeilen.Add(MyLine);
                temp1 = temp1 + MyLine + System.Environment.NewLine;
            }
            gl_CompleteCfgText = temp1;

        }

        /// <summary>
        /// Returns the entry name a line declares, or "". In usb.cfg and bluetooth.cfg only
        /// bracketed lines count: "[ bob ] # c" gives "bob" and "stick" gives "". In other files
        /// every line counts, with comment and white space removed: "PC 01 # x" gives "PC01".
        /// </summary>
        public string ZeileIstUser(string MyZeile)
        {
            string gl_User = "";
            int temp_start = MyZeile.IndexOf("#");
            if (temp_start > -1) MyZeile = MyZeile.Substring(0, temp_start);

            MyZeile = MyZeile.Replace("\t", " ");
            MyZeile = MyZeile.Replace(" ", "");

            if (cfg_file.ToLower() == "usb.cfg" || cfg_file.ToLower() == "bluetooth.cfg")
            {
                if (MyZeile.StartsWith("[", true, CultureInfo.InvariantCulture) && MyZeile.EndsWith("]", true, CultureInfo.InvariantCulture))
                {
                    MyZeile = (MyZeile.Substring(1, MyZeile.Length - 2));
                }
                else
                {
                    MyZeile = "";
                }
            }


            if (MyZeile.Trim().Length > 0)
            {
                gl_User = MyZeile;
            }

            return gl_User;
        }

        private void TextBoxAusgabe_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Down raises the index with no upper check, and Up stops at 0. Tab moves to the text box
        /// and collapses the highlight to the section start. Handled stops the list's own key
        /// handling.
        /// </summary>
        private void ListBoxWahl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Down)
            {
                int index = ListBoxWahl.SelectedIndex;
                index++;
                ListBoxWahl.SelectedIndex = index;
                e.Handled = true;
            }

            if (e.Key == System.Windows.Input.Key.Up)
            {
                int index = ListBoxWahl.SelectedIndex;
                if (index > 0) index--;
                ListBoxWahl.SelectedIndex = index;
                e.Handled = true;
            }

            if (e.Key == System.Windows.Input.Key.Tab)
            {
                TextBoxAusgabe.Focus();
                TextBoxAusgabe.Select(gl_StartIndexSelectedText, 0);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Within the one-tick window after a list selection, Up and Down go back to the list
        /// instead of moving the caret.
        /// </summary>
        private void TextBoxAusgabe_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Down)
            {
                if (gl_GiveFocusToListBox > 0)
                {
                    ListBoxWahl.Focus();
                    e.Handled = true;
                }
            }
            if (e.Key == System.Windows.Input.Key.Up)
            {
                if (gl_GiveFocusToListBox > 0)
                {
                    ListBoxWahl.Focus();
                    e.Handled = true;
                }
            }
        }



        private void TextBoxAusgabe_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (gl_WeComeFromListbox)
            {
                TextBoxAusgabe.Select(gl_StartIndexSelectedText, 0);
                gl_WeComeFromListbox = false;
                ComboBoxApply.Focus();
                TextBoxAusgabe.Focus();
            }
        }

        /// <summary>
        /// True for usb.cfg and bluetooth.cfg, compared case-insensitively.
        /// </summary>
        private bool CfgIsUsbOrBth()
        {
            bool isUsbOrBth = false;
            if (cfg_file.ToLower() == "usb.cfg" || cfg_file.ToLower() == "bluetooth.cfg") isUsbOrBth = true;
            return isUsbOrBth;
        }

        /// <summary>
        /// Shows the warning when usb.cfg or bluetooth.cfg lacks an "[AllUsers]" header in any
        /// letter case; other files hide it. It also rebuilds gl_CfgZeilen from the text box.
        /// </summary>
        private void CheckForAllUsers()
        {
            if (!CfgIsUsbOrBth())
            {
                LabelWarning.Visibility = Visibility.Hidden;
                return;
            }

            ZeilenAktualisieren_AnhandTextBox();

            bool foundAllUsersSection = false;
            foreach (string vz in gl_CfgZeilen)
            {
                if (ZeileIstUser(vz).ToLower() == "allusers")
                {
                    foundAllUsersSection = true;
                    break;
                }
            }

            if (!foundAllUsersSection)
            {
                LabelWarning.Visibility = Visibility.Visible;
            }
            if (foundAllUsersSection)
            {
                LabelWarning.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Keeps the text before the first "#"; for example, "stick # note" gives "stick ". A line
        /// without "#" is returned as it is.
        /// </summary>
        public string KommentarEntfernt(string zeile)
        {
            var keinKommentarZeile = zeile;
            int temp_pos = zeile.IndexOf("#");
            if (temp_pos > -1)
                keinKommentarZeile = zeile.Substring(0, temp_pos);
            return keinKommentarZeile;
        }

        /// <summary>
        /// Runs on the background thread. It lists the user accounts of the current domain and adds
        /// one line each to gl_DomainUserList, for example "user1 | First Last | Display Name". Any
        /// failure, such as no reachable domain, is swallowed and leaves gl_DomainUsersComplete
        /// false.
        /// </summary>
        private void CreateDomainUserList()
        {
            try
            {

                using (PrincipalContext ctx = new PrincipalContext(ContextType.Domain, Environment.UserDomainName))
                {
                    using (PrincipalSearcher srch = new PrincipalSearcher(new UserPrincipal(ctx)))
                    {
                        Console.WriteLine("Start");
                        gl_DomainUsersComplete = false;
                        foreach (var result in srch.FindAll())
                        {
                            DirectoryEntry de = result.GetUnderlyingObject() as DirectoryEntry;

                            var addedUser = "";
                            // Fields are appended only when present. The sAMAccountName followed
                            // by " | " is what ShowUserDetails matches on.
                            if (de.Properties["samAccountName"].Value != null) addedUser += de.Properties["samAccountName"].Value + " | ";
                            if (de.Properties["givenName"].Value != null) addedUser += de.Properties["givenName"].Value + " ";
                            if (de.Properties["sn"].Value != null) addedUser += de.Properties["sn"].Value + " | ";
                            if (de.Properties["displayName"].Value != null) addedUser += de.Properties["displayName"].Value;

                            // The list is locked for each entry, so ShowUserDetails can read it
                            // while the scan runs.
                            lock (gl_DomainUserList)
                            {
                                gl_DomainUserList.Add(addedUser);
                            }
                        }
                    }

                }

                Console.WriteLine("Fertig.");
                // Set only after the search loop has ended without an exception.
                gl_DomainUsersComplete = true;
                Console.ReadLine();

            }
            catch (Exception)
            {
                // No problem
            }

        }

        /// <summary>
        /// Shows the first domain entry that starts with "&lt;name&gt; |" in any letter case, so
        /// "bob" matches "bob | ..." but not "bobby | ...". When nothing matches and the scan is
        /// still running, a waiting text is shown; after completion the label stays empty.
        /// </summary>
        private void ShowUserDetails(string MyUsername)
        {
            try
            {
                LabelUsername.Content = "";
                lock (gl_DomainUserList)
                {
                    for (int i = 0; i < gl_DomainUserList.Count; i++)
                    {
                        if (gl_DomainUserList[i].ToLower().StartsWith(MyUsername.ToLower() + " |"))
                        {
                            LabelUsername.Content = gl_DomainUserList[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            if (LabelUsername.Content.ToString() == "" && gl_DomainUsersComplete == false)
            {
                LabelUsername.Content = GetLanguageString("- Benutzerinformation noch nicht verfügbar -");
            }

        }

        private void TextBoxAusgabe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void TextBoxAusgabe_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (gl_WeComeFromListbox)
            {
                TextBoxAusgabe.Select(gl_StartIndexSelectedText, 0);
                gl_WeComeFromListbox = false;
                ComboBoxApply.Focus();
                TextBoxAusgabe.Focus();
            }
        }

        private void TextBoxSuche_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBoxSuche.SelectAll();
        }

        private void ImageX_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the text triggers TextBoxSuche_TextChanged, which shows the full list
            // again.
            TextBoxSuche.Text = "";
            ImageX.Visibility = Visibility.Hidden;
            TextBoxSuche.Focus();
        }

        /// <summary>
        /// Switching IsUndoEnabled off discards the undo stack, and switching it back on starts an
        /// empty history.
        /// </summary>
        public void UndoCacheLeeren()
        {
            TextBoxAusgabe.IsUndoEnabled = false;
            TextBoxAusgabe.IsUndoEnabled = true;
        }

        /// <summary>
        /// Undo runs with focus on the text box, so the change handler marks the text as edited;
        /// the lines and the list are then rebuilt from the result.
        /// </summary>
        private void SchrittZurueck()
        {
            TextBoxAusgabe.Focus();
            TextBoxAusgabe.Undo();
            ZeilenAktualisieren_AnhandTextBox();
            DisplayUserNames();
        }

        /// <summary>
        /// Redo runs with focus on the text box as well, after which the lines and the list are
        /// rebuilt.
        /// </summary>
        private void SchrittVorwaerts()
        {
            TextBoxAusgabe.Focus();
            TextBoxAusgabe.Redo();
            ZeilenAktualisieren_AnhandTextBox();
            DisplayUserNames();
        }

        private void ImageZurueck_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SchrittZurueck();
        }

        private void ImageVorwaerts_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SchrittVorwaerts();
        }

        private void ImageSaveNecessary_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ConfigSpeichern();
        }

        /// <summary>
        /// The green icon means unsaved changes; both save icons start ConfigSpeichern.
        /// </summary>
        public void SwitchSaveImageToGreen()
        {
            ImageSave.Visibility = Visibility.Hidden;
            ImageSaveNecessary.Visibility = Visibility.Visible;
        }

        public void SwitchSaveImageToWhite()
        {
            ImageSave.Visibility = Visibility.Visible;
            ImageSaveNecessary.Visibility = Visibility.Hidden;
        }

        private void ImageSave_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ConfigSpeichern();
        }

        private void ImageTextsuche_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OpenSearchWindow();
        }

        /// <summary>
        /// Locks the window while the folder cannot be listed: file switches, the list, the text
        /// and saving are turned off, and an info text is shown. If no file had been found at all,
        /// the timer stops, the user is asked to restart and the program exits.
        /// </summary>
        private void EnableNoNetworkBlockade()
        {
            gl_NoNetworkBlockade = true;

            TextBoxInfo.Visibility = Visibility.Visible;
            ImageSaveNecessary.IsEnabled = false;
            ImageSave.IsEnabled = false;
            TextBoxAusgabe.IsEnabled = false;
            ImageUSB.IsEnabled = false;
            ImageUSBActive.IsEnabled = false;

            ImageBth.IsEnabled = false;
            ImageBthActive.IsEnabled = false;

            ImageEsata.IsEnabled = false;
            ImageEsataActive.IsEnabled = false;
            ImageFireWire.IsEnabled = false;
            ImageFireWireActive.IsEnabled = false;
            ImageSdCard.IsEnabled = false;
            ImageSdCardActive.IsEnabled = false;

            ImageCD.IsEnabled = false;
            ImageCDActive.IsEnabled = false;
            ImageFloppyActive.IsEnabled = false;
            ImageFloppy.IsEnabled = false;
            ListBoxWahl.IsEnabled = false;

            ImageRestore.IsEnabled = false;

            if (TextBoxAusgabe.Text.StartsWith(GetLanguageString("Datei nicht gefunden! ")))
            {
                dispatcherTimer100.Stop();
                msg(GetLanguageString("Bitte starten Sie USBSecure Admin neu."));
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Reverses the lock once the folder probe succeeds again.
        /// </summary>
        private void DisableNoNetworkBlockade()
        {
            gl_NoNetworkBlockade = false;

            TextBoxInfo.Visibility = Visibility.Hidden;
            ImageSaveNecessary.IsEnabled = true;
            ImageSave.IsEnabled = true;
            TextBoxAusgabe.IsEnabled = true;
            ImageUSB.IsEnabled = true;
            ImageUSBActive.IsEnabled = true;

            ImageBth.IsEnabled = true;
            ImageBthActive.IsEnabled = true;

            ImageEsata.IsEnabled = true;
            ImageEsataActive.IsEnabled = true;
            ImageFireWire.IsEnabled = true;
            ImageFireWireActive.IsEnabled = true;
            ImageSdCard.IsEnabled = true;
            ImageSdCardActive.IsEnabled = true;

            ImageCD.IsEnabled = true;
            ImageCDActive.IsEnabled = true;
            ImageFloppyActive.IsEnabled = true;
            ImageFloppy.IsEnabled = true;
            ListBoxWahl.IsEnabled = true;

            ImageRestore.IsEnabled = true;
        }
    }
}
