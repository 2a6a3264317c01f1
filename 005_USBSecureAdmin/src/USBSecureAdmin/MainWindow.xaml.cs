/*
 * Edits the USBSecure device permission files (usb.cfg, bluetooth.cfg, cd.cfg, floppy.cfg,
 * firewire.cfg, esata.cfg, sdcard.cfg). These live in a configuration folder that USBSecure.ini
 * points to, or else in the program's own folder. The constructor resolves folders and language
 * and writes a marker file announcing this session. It also starts a 10-second heartbeat timer, a
 * 100 ms timer that performs the first read and watches the share, and a thread that collects
 * domain users. TextBoxAusgabe holds the working copy of the file; gl_CfgZeilen mirrors it, must
 * be resynchronised through ZeilenAktualisieren_AnhandTextBox before any line-based step, and is
 * what DisplayUserNames turns into the object list. Saving runs through ConfigSpeichern, which
 * backs up, writes and rereads; switching files or closing first settles unsaved edits through
 * DataChange, and requests to the server and to computers are made by writing flag files into the
 * devicesRW$ share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

namespace USBSecureAdmin
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Version string of this executable's assembly; it appears in the startup log line and in
        /// the About dialog label.
        /// </summary>
        string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        string text;
        string[] gesamttext;
        /// <summary>
        /// Windows domain of the logged-on user, filled in the constructor; the About dialog
        /// compares it with one domain name to choose alternative product texts.
        /// </summary>
        string gl_domain = "";

        int anzahlzeilen = 0;
        public FileStream fs;
        public StreamReader GlobalStreamReader;
        /// <summary>
        /// Read by GetAnzahlUsbBenutzer, which treats index 1 as the place where an AllUsers entry
        /// may sit.
        /// </summary>
        public ObservableCollection<string> name;
        /// <summary>
        /// Read by DataChange in step with sortedtextblock; its Count minus one sizes the
        /// comparison array built there.
        /// </summary>
        public ObservableCollection<string> textblock;

        StringCollection searched_textblock;
        /// <summary>
        /// searched_names is indexed with the list box selection in DataChange while textbox_sucht
        /// is true, so its order has to match the items shown in ListBoxWahl.
        /// </summary>
        StringCollection searched_names;

        string TB_alttext = "";
        string TB_Text_before_Searching = "";

        public string anfang_text;
        public ObservableCollection<string> sortednames;
        public ObservableCollection<string> sortedtextblock;
        string leerzeilenende;

        /// <summary>
        /// Index that ConfigSpeichern validates before saving; a value below zero or above
        /// ListBoxWahl.Items.Count ends the save without any message.
        /// </summary>
        int altindex = 0;
        bool lstWahl_index_change = false;
        /// <summary>
        /// When true, DataChange finds the edited block through searched_names and the header text
        /// instead of using the list index directly.
        /// </summary>
        public bool textbox_sucht = false;
        /// <summary>
        /// user_deleted and user_added feed the 'at least N users' texts in DataChange and
        /// CheckUserChange; TextSpeichern resets both after a write.
        /// </summary>
        bool user_deleted = false;
        public bool user_added = false;

        public bool file_changed = false;
        public bool file_in_use = false;

        private int selected_index = 0;

        /// <summary>
        /// Counters quoted in the save prompts next to the user_added and user_deleted flags.
        /// </summary>
        private int deleted_users_count = 0;
        public int added_users_count = 0;
        /// <summary>
        /// Recomputed by DisplayUserNames; counts every object except AllUsers, whether or not the
        /// search filter shows it, and WriteSavingToLog reports it.
        /// </summary>
        public int anzahl_benutzer = 0;
        bool first_time = true;
        bool benutzer_gefunden = true;

        /// <summary>
        /// Set by ConfigSpeichern right before it calls DataChange so an explicit save skips the
        /// question; DataChange clears it as soon as it consumes it.
        /// </summary>
        bool saveWithoutAsking = false;
        bool showUsbFullAccess = false;
        bool showPowerUser = false;

        /// <summary>
        /// Dirty flag for the editor text. TextBoxAusgabe_TextChanged sets it for focused edits and
        /// DeleteUser after removing a block; saving, discarding or switching files clears it, and
        /// DataChange asks the user only while it is true.
        /// </summary>
        public bool gl_TextHasChanged = false;
        /// <summary>
        /// While true, TextBoxAusgabe_TextChanged ignores changes, so replacing the text during a
        /// file switch or a discard does not mark the file as changed.
        /// </summary>
        public bool gl_TextChangeDontFire = false;
        public bool gl_TextHasChangedforSearch;
        public string USBSecure_Language;

        public bool enable_buttons = true;

        bool otherFileSelected = false;

        /// <summary>
        /// Caret position recorded on edits and on mouse clicks in the editor; RenewSearchWindow
        /// updates it so the search window has a starting point.
        /// </summary>
        public int textBoxAusgabeCursorStartPos;
        /// <summary>
        /// True only for the duration of a Ctrl+S save, so the reload that follows does not set the
        /// dirty flag again through TextBoxAusgabe_TextChanged.
        /// </summary>
        bool savedWithCtrlS = false;

        // ***** Globale Variablen Beginn
        bool gl_ReadFileNow;
        /// <summary>
        /// Countdown in 100 ms timer ticks. A list selection sets it to 1, so the next
        /// dispatcherTimer100_Tick gives focus back to ListBoxWahl after the editor briefly took it
        /// to draw the highlighted header; while it is above 0, Up and Down in the editor also jump
        /// back to the list.
        /// </summary>
        int gl_GiveFocusToListBox = 0;
        /// <summary>
        /// Character index of the '[name]' header found for the selected list entry, or -1 when the
        /// text does not contain it; used to collapse the highlight to a caret at that spot.
        /// </summary>
        int gl_StartIndexSelectedText = 0;
        
        /// <summary>
        /// Background thread running CreateDomainUserList; Window_Closing_1 aborts it if it is
        /// still running.
        /// </summary>
        public Thread ThreadCreateDomainUserList;

        /// <summary>
        /// True after a list selection highlighted a header in the editor; the next click, wheel
        /// movement or add-user action collapses the highlight and clears the flag.
        /// </summary>
        bool gl_WeComeFromListbox = false;
        bool gl_LockedFileMode = false;
        
        /// <summary>
        /// Set by CreateDomainUserList once enumeration finished; until then ShowUserDetails shows
        /// a 'not yet available' text for names it cannot find.
        /// </summary>
        bool gl_DomainUsersComplete = false;
        /// <summary>
        /// Counts 100 ms ticks so the share check runs every 20th tick, about every two seconds.
        /// gl_NoNetworkAvailable counts consecutive failed checks: the third failure in a row,
        /// roughly six seconds, turns the blockade on, and one successful check resets the count.
        /// </summary>
        int gl_NetworkCheckCounter = 0;
        public int gl_NoNetworkAvailable = 0;
        /// <summary>
        /// True while editing, file switching and the list are disabled because the configuration
        /// folder cannot be listed.
        /// </summary>
        public bool gl_NoNetworkBlockade = false;
        DispatcherTimer dispatcherTimer100;

        /// <summary>
        /// Number of lines at the last ReadFile; CheckForDeletedLines compares the current line
        /// count against it.
        /// </summary>
        int gl_OldLineCount = 0;
        /// <summary>
        /// Set when the configuration file is missing or could not be read; save, add, delete and
        /// apply return at once while it is true, and FileExist clears it when the file is present
        /// again.
        /// </summary>
        public bool gl_CfgFileNotFound = false;
        /// <summary>
        /// Starts as false and is set only by ReadIni, to true unless the ini value is 'no';
        /// without an ini file logg writes nothing.
        /// </summary>
        public bool gl_AdminGuiLogging;
        public bool gl_RestoreOldVersionClicked = false;

        /// <summary>
        /// When set, DisplayUserNames replaces one particular server name in the path label with a
        /// neutral name; the constructor sets it to false.
        /// </summary>
        public bool gl_ForScreenshot = false;

        SearchTextWindow searchWindow;

        /// <summary>
        /// cfg_file names the file currently loaded, relative to gl_CfgPath. cfg_file_active
        /// records the file requested during a switch and gets its previous value back when the
        /// user cancels the save question.
        /// </summary>
        public string cfg_file = "usb.cfg";
        string cfg_file_active = "usb.cfg";

        /// <summary>
        /// Result of the latest DataChange call ('yes', 'no', 'cancel' or 'noChange'); the device
        /// icon handlers read it after a Show*Cfg call to see whether the switch took place.
        /// </summary>
        string changeResult = "";

        RoutedCommand cmndSettingsCtrlS = new RoutedCommand();
        RoutedCommand cmndSettingsCtrlF = new RoutedCommand();
        string wholeText = "";
        /// <summary>
        /// Path of this session's marker file in the configuration folder, named
        /// 'USBSecure-InUse---&lt;user&gt; (&lt;host&gt;).flag'. It is created at startup and
        /// deleted in Window_Closing_1, and FileInUse lists all such markers to tell who else is
        /// working on the files.
        /// </summary>
        string fileInUsePath = "";

        string questionResult = "";

        /// <summary>
        /// When false, no marker file is written, MakeFileBackup is skipped on save and FileInUse
        /// reports the file as free without probing it.
        /// </summary>
        public bool serverHasWritePermission = true;
        public string freigabeOrdner = "devices$";
        public string own_hostname = "";
        string ausgewähler_benutzer = "";
        public string textBoxSearchText = "";

        public string gl_HeartbeatServerName = "";
        public string gl_HeartbeatLastHeartbeat = "";
        public string gl_HeartbeatServerVersion = "";
        public string gl_HeartbeatServerPath = "";
        public string gl_ServerStatus = "";
        public string gl_CompleteCfgText = "";

        /// <summary>
        /// Lines of the loaded file as last synchronised with the editor. ReadFile fills it from
        /// disk and ZeilenAktualisieren_AnhandTextBox from the text box; DisplayUserNames,
        /// DeleteUser and the report menus read it, so they need a fresh sync after edits.
        /// </summary>
        public List<string> gl_CfgZeilen = new List<string>();
        /// <summary>
        /// Scratch copy from which DeleteUser rebuilds gl_CfgZeilen.
        /// </summary>
        public List<string> gl_CfgZeilen_temp = new List<string>();
        /// <summary>
        /// Entries 'samAccountName | givenName sn | displayName' added by the background thread;
        /// every access locks the list itself.
        /// </summary>
        public List<string> gl_DomainUserList = new List<string>();

        /// <summary>
        /// The 'server' value from USBSecure.ini. With a backslash it is used as the whole
        /// configuration path, otherwise as a host name for the devices$ and devicesRW$ shares.
        /// </summary>
        string gl_ServerFromIni = "";
        /// <summary>
        /// Folder of USBSecure-Admin.log: the ini 'logfile' value, or &lt;configuration
        /// path&gt;\Backup when that is empty.
        /// </summary>
        string gl_LogfilePath = "";
        public string gl_CfgPath = "";
        public string gl_DevicesRwPath = "";
        public string own_username = "";

        /// <summary>
        /// Context menu entry on the object list that opens the temporary-enable dialog for the
        /// selected object; its handler recognises it by its Name.
        /// </summary>
        MenuItem UsersContextMenuItem1 = new MenuItem();
        // ***** Globale Variablen Ende

        public MainWindow()
        {
            // Named controls exist only after InitializeComponent, so it comes first.
            InitializeComponent();
            // The language must be known before the first GetLanguageString call below, because
            // every caption is translated once here and not refreshed later.
            GetOsDefaultLanguage();
            gl_ForScreenshot = false;

            // Domain and user name come from the process environment; own_username appears in log
            // lines and in nothing read from the directory.
            gl_domain = System.Environment.UserDomainName;
            own_username = System.Environment.GetEnvironmentVariable("USERNAME");

            // The context menu item is built in code so its header can be translated at runtime.
            ContextMenu contextMenu1 = new ContextMenu();
            ListBoxWahl.ContextMenu = contextMenu1;
            UsersContextMenuItem1.Header = GetLanguageString("Temporäre USB-Freischaltung") + "...";
            UsersContextMenuItem1.Name = "EnableTempDeviceIVD";
            UsersContextMenuItem1.Click += UsersContextMenuItem_Click;
            contextMenu1.Items.Add(UsersContextMenuItem1);
            

            // Status panels and server images start hidden; the heartbeat timer shows a server
            // image once it reads a heartbeat file.
            TextBoxAnalyze.Visibility = System.Windows.Visibility.Hidden;
            TextBoxInfo.Visibility = System.Windows.Visibility.Hidden;
            GridServer.Visibility = System.Windows.Visibility.Hidden;
            ImageOK.Visibility = System.Windows.Visibility.Hidden;
            ImageError.Visibility = System.Windows.Visibility.Hidden;
            // Start with the plain save icon; the green 'save needed' icon appears only after an
            // edit.
            SwitchSaveImageToWhite();
            ImageServerGray.Visibility = Visibility.Hidden;
            ImageServerGreen.Visibility = Visibility.Hidden;
            ImageServerRed.Visibility = Visibility.Hidden;

            MenuItemFile.Header = GetLanguageString("_Datei");
            MenuItemRestore.Header = GetLanguageString("_Restore einer Vorgängerversion...");
            MenuItemSave.Header = GetLanguageString("_Speichern");
            MenuItemBeenden.Header = GetLanguageString("_Beenden");
            MenuItemEdit.Header = GetLanguageString("_Bearbeiten");
            MenuItemOpenCopy.Header = GetLanguageString("_Kopie im Editor öffnen");
            MenuItemPowerUser.Header = GetLanguageString("_PowerUser anzeigen");
            MenuItemFullAccess.Header = GetLanguageString("_Benutzer/Computer mit USB-Vollzugriff anzeigen");
            MenuItemSearch.Header = GetLanguageString("_Suchen...                    STRG-F");
            MenuItemHelp.Header = GetLanguageString("_Hilfe");
            MenuItemShowHelp.Header = GetLanguageString("_Hilfe anzeigen");
            MenuItemAbout.Header = GetLanguageString("_Über USBSecure...");
            MenuItemEvaluation.Header = GetLanguageString("_Auswertung starten...");

            LabelWarning.Content = GetLanguageString("Datei enthält keinen AllUsers-Bereich!");
            ImageUSB.ToolTip = GetLanguageString("USB-Berechtigungen anzeigen");
            ImageUSBActive.ToolTip = GetLanguageString("USB-Berechtigungen anzeigen"); 
            ImageBth.ToolTip = GetLanguageString("Bluetooth-Berechtigungen anzeigen");
            ImageBthActive.ToolTip = GetLanguageString("Bluetooth-Berechtigungen anzeigen");
            ImageExplorerNotify.ToolTip = GetLanguageString("Notify-Verzeichnis öffnen");

            TextBoxInfo.Text = GetLanguageString("Kein Zugriff auf Konfigurationsdateien. Es wird auf Verbindung gewartet...");

            ImageX.Visibility = System.Windows.Visibility.Hidden;
            LabelSearch.Content = GetLanguageString("Suche...");
            LabelTemporary.Content = GetLanguageString("Temporär");

            CreateTooltips();

            // Editing controls stay disabled until the first read finishes; DisplayUserNames
            // enables them again unless the file is in use.
            enable_buttons = false;
            ChangeButtonStatus();

            // USBSecure-Admin Dir lokalisieren
            int lastpos = owndir.LastIndexOf("\\");
            // owndir starts as the full path of the entry executable, e.g.
            // 'C:\Tools\USBSecure-Admin.exe'; cutting at the last backslash leaves 'C:\Tools'.
            // Help, DeviceTool and the ini lookup all build on this folder.
            if (lastpos > -1)
            {
                owndir = owndir.Substring(0, lastpos);
            }

            // CfgPathErmitteln reads USBSecure.ini when needed, which also sets gl_ServerFromIni,
            // gl_LogfilePath and the logging switch; DevicesRwPathErmitteln, the log path default
            // and the first logg call below depend on that, so this order must stay.
            gl_CfgPath = CfgPathErmitteln();
            gl_DevicesRwPath = DevicesRwPathErmitteln();
            // Without a 'logfile' entry the log goes to the Backup folder beside the configuration
            // files.
            if (gl_LogfilePath == "")
                gl_LogfilePath = gl_CfgPath + "\\Backup";

            own_hostname = System.Environment.GetEnvironmentVariable("COMPUTERNAME");

            logg("----------------------------------------------------");
            logg("USBSecure-Admin " + version + GetLanguageString(" wurde gestartet von ") + own_username +
                        " (" + own_hostname + ")");

            // Loads previously used computer names into the apply box, falling back to this host's
            // name.
            Read_ComboBoxHistory();
            // The marker file is created empty, only its name carries information; a failed write
            // is ignored so startup continues on a read-only share.
            if (serverHasWritePermission)
            {
                fileInUsePath = gl_CfgPath + "\\USBSecure-InUse---" + System.Environment.UserName +
                                    " (" + own_hostname + ").flag";
                try
                {
                    StreamWriter tempWriter = new StreamWriter(fileInUsePath, false, Encoding.Default);
                    tempWriter.Close();
                }
                catch (Exception)
                {
                }
            }

            ImageBthActive.Visibility = System.Windows.Visibility.Hidden;
            ImageCDActive.Visibility = System.Windows.Visibility.Hidden;
            ImageFloppyActive.Visibility = System.Windows.Visibility.Hidden;
            ImageFireWireActive.Visibility = System.Windows.Visibility.Hidden;
            ImageSdCardActive.Visibility = System.Windows.Visibility.Hidden;
            ImageEsataActive.Visibility = System.Windows.Visibility.Hidden;
            // Blue marks status messages; ReadFile switches to black once real file content is
            // shown.
            TextBoxAusgabe.Foreground = Brushes.Blue;
            LabelWarning.Visibility = Visibility.Hidden;

            // Mouse input stays blocked until Window_ContentRendered turns hit testing back on
            // after the start messages.
            mainWindow.IsHitTestVisible = false;

            LabelDateiname.Content = GetLanguageString("  Ermittle Dateipfad...");
            TextBoxAusgabe.Text = GetLanguageString("\nSuche nach USBSecure Konfigurationsdateien...");
            TextBoxAusgabe.TextAlignment = TextAlignment.Center;
           

            // Ctrl+S and Ctrl+F are bound as window-level commands so they work whichever control
            // has focus.
            cmndSettingsCtrlS.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
            CommandBindings.Add(new CommandBinding(cmndSettingsCtrlS, new ExecutedRoutedEventHandler(Shortcut_ClickCtrlS)));

            cmndSettingsCtrlF.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            CommandBindings.Add(new CommandBinding(cmndSettingsCtrlF, new ExecutedRoutedEventHandler(Shortcut_ClickCtrlF)));


            // Every 10 seconds the server's heartbeat files are read again to update the status
            // icons.
            System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 10);
            dispatcherTimer.Start();

            // A green inactive highlight keeps the header selected from the list visible after
            // focus moves back to ListBoxWahl.
            TextBoxAusgabe.Resources[
                           System.Windows.SystemColors.InactiveSelectionHighlightBrushKey] =
                Brushes.Green;

            // The 100 ms timer performs the first file read, returns focus to the list after a
            // selection and runs the periodic share check.
            dispatcherTimer100 = new DispatcherTimer();
            dispatcherTimer100.Tick += new EventHandler(dispatcherTimer100_Tick);
            dispatcherTimer100.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer100.Start();
            // One-shot request: the first 100 ms tick clears gl_ReadFileNow and loads cfg_file, so
            // the read happens after the window is up instead of inside the constructor.
            gl_ReadFileNow = true;

            ImageDeviceTool.ToolTip = GetLanguageString("DeviceTool starten");

            // Domain users are enumerated on a separate thread; ShowUserDetails reads the partial
            // list while it grows.
            ThreadCreateDomainUserList =
                new Thread(() => { CreateDomainUserList(); })
                { };
            // A thread created one line earlier is in the Unstarted state, so this check passes
            // and Start runs once.
            if (ThreadCreateDomainUserList.ThreadState != System.Threading.ThreadState.Running)
            {
                ThreadCreateDomainUserList.Start();
            }
        }

        /// <summary>
        /// Ctrl+F opens the search window only while the search menu item is enabled, that is while
        /// ChangeButtonStatus has enabled editing.
        /// </summary>
        private void Shortcut_ClickCtrlF(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.MenuItemSearch.IsEnabled)
            {
                OpenSearchWindow();
            }
        }

        /// <summary>
        /// Applies enable_buttons to every editing control at once; disabling also makes the editor
        /// read-only. Callers set enable_buttons first and then call this.
        /// </summary>
        public void ChangeButtonStatus()
        {
            if (enable_buttons)
            {
                this.ImageSaveNecessary.IsEnabled = true;
                this.ImageSave.IsEnabled = true;
                this.ImageNewUser.IsEnabled = true;
                this.ImageDeleteUser.IsEnabled = true;
                this.ImageRestore.IsEnabled = true;
                this.ImageEditor.IsEnabled = true;
                this.MenuItemOpenCopy.IsEnabled = true;
                this.MenuItemRestore.IsEnabled = true;
                this.MenuItemSearch.IsEnabled = true;
                this.TextBoxAusgabe.IsReadOnly = false;
                this.ImageVorwaerts.IsEnabled = true;
                this.ImageZurueck.IsEnabled = true;
            }
            else
            {
                this.ImageSaveNecessary.IsEnabled = false;
                this.ImageSave.IsEnabled = false;
                this.ImageNewUser.IsEnabled = false;
                this.ImageDeleteUser.IsEnabled = false;
                this.ImageRestore.IsEnabled = false;
                this.ImageEditor.IsEnabled = false;
                this.MenuItemOpenCopy.IsEnabled = false;
                this.MenuItemRestore.IsEnabled = false;
                this.MenuItemSearch.IsEnabled = false;
                this.TextBoxAusgabe.IsReadOnly = true;
                this.ImageVorwaerts.IsEnabled = false;
                this.ImageZurueck.IsEnabled = false;
            }

        }

        /// <summary>
        /// Writes the editor text to gl_CfgPath\cfg_file with the system default encoding and shows
        /// a short progress dialog. It does not re-read the file; ConfigSpeichern calls ReadFile
        /// afterwards. On an exception only a message box appears, and the dirty flag stays set
        /// because the reset lines are skipped.
        /// </summary>
        public void TextSpeichern()
        {
            try
            {
                // A missing file is created instead of overwritten, without a backup, and the
                // creation is logged.
                if (!File.Exists(gl_CfgPath + "\\" + cfg_file))
                {
                    StreamWriter sw1 = new StreamWriter(gl_CfgPath + "\\" + cfg_file, false, Encoding.Default);
                    sw1.Write(this.TextBoxAusgabe.Text);
                    text = "";
                    sw1.Close();

                    user_deleted = false;
                    user_added = false;

                    SaveDlgBox mydialog = new SaveDlgBox("fast");
                    mydialog.LabelText.Content = GetLanguageString("Änderungen werden gespeichert");
                    mydialog.Title = GetLanguageString("Konfiguration speichern");
                    mydialog.ShowDialog();

                    gl_TextHasChanged = false;
                    SwitchSaveImageToWhite();
                    logg(cfg_file + GetLanguageString(" wurde neu angelegt von ") + own_username + " (" +
                             own_hostname + ")");
                }
                else
                {
                    // The reader from ReadFile may still hold the file open; it is closed before
                    // truncating.
                    if (GlobalStreamReader != null)
                        GlobalStreamReader.Close();

                    if (serverHasWritePermission)
                    {
                        // The backup copies the previous disk version before it is overwritten.
                        MakeFileBackup();
                    }

                    // Truncate empties the existing file in place; FileShare.Read lets other
                    // processes keep reading while this write runs.
                    fs = File.Open(gl_CfgPath + "\\" + cfg_file, FileMode.Truncate,
                        FileAccess.ReadWrite, FileShare.Read);
                    StreamWriter sw = new StreamWriter(fs, Encoding.Default);

                    sw.Write(this.TextBoxAusgabe.Text);
                    text = "";
                    sw.Close();

                    user_deleted = false;
                    user_added = false;

                    SaveDlgBox mydialog = new SaveDlgBox("fast");
                    mydialog.LabelText.Content = GetLanguageString("Änderungen werden gespeichert");
                    mydialog.Title = GetLanguageString("Konfiguration speichern");
                    mydialog.ShowDialog();

                    gl_TextHasChanged = false;
                    SwitchSaveImageToWhite();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ButtonSpeichern_Click(object sender, RoutedEventArgs e)
        {
            ConfigSpeichern();
        }

        /// <summary>
        /// Save path used by the save icons, the menu and Ctrl+S. It returns early when the file is
        /// missing, when the large-deletion warning is refused, or when altindex is out of range;
        /// otherwise it saves, reloads the file from disk and logs the save with the refreshed
        /// object count.
        /// </summary>
        private void ConfigSpeichern()
        {
            if (gl_CfgFileNotFound == true)
                return;

            // Asks for confirmation only when more than 20 lines disappeared since the last read;
            // 'No' leaves text and dirty flag as they are.
            if (CheckForDeletedLines() == MessageBoxResult.No)
            {
                return;
            }

            // Releases ReadFile's reader so TextSpeichern can truncate the file.
            if (GlobalStreamReader != null)
                GlobalStreamReader.Close();

            // Refreshes the missing-AllUsers warning for the text about to be saved; the save goes
            // on either way.
            CheckForAllUsers();

            // Because this flag is set, the DataChange call below returns 'noChange' at its first
            // check, so the save goes through the last branch without a question.
            saveWithoutAsking = true;

            int selectedIndex = altindex;
            if ((selectedIndex < 0) || (selectedIndex > ListBoxWahl.Items.Count))
                return;

            changeResult = DataChange();
            if (changeResult == "yes")
            {
                TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                return;
            }
            else if (changeResult == "no")
            {
                // Discarding: the list selection moves to the first entry while text-change
                // handling is suppressed.
                gl_TextChangeDontFire = true;
                this.ListBoxWahl.SelectedIndex = 0;
                gl_TextHasChanged = false;
                SwitchSaveImageToWhite();
                gl_TextChangeDontFire = false;
            }
            else if (changeResult == "noChange")
            {
                TextSpeichern();
            }

            // Reloading from disk resets gl_OldLineCount, rebuilds gl_CfgZeilen and the list, and
            // gives WriteSavingToLog the current object count.
            ReadFile(cfg_file);
            DisplayUserNames();
            WriteSavingToLog();
        }

        /// <summary>
        /// Jumps to the selected object in the editor. The header is searched as '[name]', so for
        /// 'user1' the selection covers 7 characters ('[user1]', 5 + 2). When the text holds no
        /// such header, only the user details change.
        /// </summary>
        private void ListBoxWahl_SelectionChanged(object sender,
                SelectionChangedEventArgs e)
        {
            selected_index = this.ListBoxWahl.SelectedIndex;
            try
            {
                if (ListBoxWahl.SelectedIndex > -1)
                {
                    string username = ListBoxWahl.SelectedValue.ToString();

                    int szI = TextBoxAusgabe.Text.IndexOf("[" + username + "]");
                    int szL = username.Length + 2;
                    gl_StartIndexSelectedText = szI;

                    if (szI > -1)
                    {
                        // The editor takes focus so the selection is drawn; gl_GiveFocusToListBox
                        // = 1 lets the next 100 ms tick hand focus back to the list, and
                        // gl_WeComeFromListbox lets the next click collapse the highlight.
                        TextBoxAusgabe.Select(szI, szL);
                        ScrollToSelectedPosition();

                        TextBoxAusgabe.Focus();
                        gl_GiveFocusToListBox = 1;
                        gl_WeComeFromListbox = true;
                    }

                    // Details are looked up even when no header was found.
                    ShowUserDetails(username);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Detects whether another process holds the configuration file by opening it with
        /// FileShare.None: if any other handle is open the open throws and the file counts as in
        /// use. Editing is then switched off (file_in_use = true, buttons disabled), and a message
        /// names every user found from marker files, e.g. 'USBSecure-InUse---admin (PC01).flag'
        /// yields 'admin (PC01)'. Returns false when the file is free, missing, or writing is not
        /// permitted.
        /// </summary>
        protected virtual bool FileInUse()
        {
            if (serverHasWritePermission)
            {
                if (FileExist())
                {
                    // Callers close GlobalStreamReader first; a reader still open from ReadFile
                    // would itself make this probe fail.
                    FileStream fs = null;
                    try
                    {
                        fs = File.Open(gl_CfgPath + "\\" + cfg_file, FileMode.Open, FileAccess.Read, FileShare.None);
                        fs.Close();
                    }
                    catch (Exception ex)
                    {
                        // The own marker is recreated if it is gone, so this session also appears
                        // for others; its name is therefore part of the list shown here as well.
                        if (!File.Exists(fileInUsePath))
                        {
                            try
                            {
                                File.Create(fileInUsePath).Close();
                            }
                            catch (Exception)
                            {
                            }
                        }

                        string usernames = "";
                        foreach (string usernameFile in Directory.GetFiles(gl_CfgPath, "USBSecure-InUse---*.flag"))
                        {
                            int lpos = usernameFile.LastIndexOf("---");
                            string username = "";
                            if (lpos > -1)
                            {
                                username = usernameFile.Substring(lpos + 3); ;
                                username = username.Replace(".flag", "");
                                usernames = usernames + username + "\n";
                            }
                        }

                        logg(cfg_file + GetLanguageString(" ist in Verwendung und wird schreibgeschützt geöffnet"));
                        // The pieces inside GetLanguageString are joined before the lookup so they
                        // match one translation key; the user list is added outside it.
                        string messageBoxText = GetLanguageString("Die Datei wird von einem anderen Benutzer verwendet und kann nur schreibgeschützt geöffnet werden. Möglicherweise besitzen Sie auch keine Schreibrechte für die Datei und müssen diese Anwendung mit administrativen Berechtigungen starten." + "\n\n" + "Folgende Benutzer greifen darauf zu:" + "\n\n") + usernames + GetLanguageString("\nVersuchen Sie es später erneut, falls Sie Änderungen vornehmen möchten.");
                        string caption = "Information";
                        MessageBoxButton button = MessageBoxButton.OK;
                        MessageBoxImage icon = MessageBoxImage.Information;

                        /// Display message box
                        MessageBox.Show(messageBoxText, caption, button, icon);

                        enable_buttons = false;
                        ChangeButtonStatus();
                        file_in_use = true;
                        return true;
                    }
                }
                // Reaching here means the probe succeeded or the file is missing; only the flag is
                // set, the controls change when ChangeButtonStatus runs later.
                enable_buttons = true;
                file_in_use = false;
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks that the configuration file exists. When it is missing, the editor shows a
        /// checklist message instead of content, the list is emptied, editing is disabled except
        /// for restore, and gl_CfgFileNotFound is set; when it is present the flag is cleared and
        /// the editor enabled.
        /// </summary>
        public bool FileExist()
        {
            if (!File.Exists(gl_CfgPath + "\\" + cfg_file))
            {
                TextBoxAusgabe.Foreground = Brushes.Blue;
                TextBoxAusgabe.Text = GetLanguageString("Datei nicht gefunden! ") +
                                GetLanguageString("Bitte überprüfen Sie, ob\n\n") +
                                GetLanguageString("- der angegebene Pfad (") + gl_CfgPath +
                                GetLanguageString(") korrekt ist.\n") +
                                GetLanguageString("- die gesuchten .cfg-Dateien im angegebenen Pfad existieren.\n") +
                                GetLanguageString("- der 'Server'-Eintrag in Ihrer USBSecure.ini-Datei korrekt ist.");

                ListBoxWahl.ItemsSource = null;
                enable_buttons = false;
                ChangeButtonStatus();
                this.ImageRestore.IsEnabled = true;
                this.ImageSave.IsEnabled = false;
                this.ImageSaveNecessary.IsEnabled = false;
                this.TextBoxAusgabe.IsEnabled = false;

                gl_CfgFileNotFound = true;
                return false;
            }
            gl_CfgFileNotFound = false;
            this.TextBoxAusgabe.IsEnabled = true;
            return true;
        }

        private void ButtonEinfuegen_Click(object sender, RoutedEventArgs e)
        {
            NewUser();
        }

        /// <summary>
        /// Syncs gl_CfgZeilen with the editor text before handing this window to the add dialog;
        /// the dialog's device expander is enabled only for usb.cfg and bluetooth.cfg.
        /// </summary>
        private void NewUser()
        {
            this.ZeilenAktualisieren_AnhandTextBox();

            AddNewUserWindow addnewuserwindow = new AddNewUserWindow();
            if (cfg_file.ToLower() != "usb.cfg" && cfg_file.ToLower() != "bluetooth.cfg")
            {
                addnewuserwindow.ExpanderGeraete.IsEnabled = false;
            }
            addnewuserwindow.mainWindowRef = this;
            addnewuserwindow.ShowDialog();
        }

        /// <summary>
        /// Removes the selected object and its block from the editor text only; the file on disk
        /// changes when the user saves.
        /// </summary>
        private void DeleteUser()
        {
            int selectedIndex = ListBoxWahl.SelectedIndex;
            // Deletion is refused while the search box holds any text, and nothing is changed.
            if (TextBoxSuche.Text != "")
            {
                msg("Unable to delete object while search is active.");
                return;
            }

            if (selectedIndex < 0)
            {
                string messageBoxText = GetLanguageString("Bitte einen Benutzer wählen, den Sie entfernen möchten.");
                string caption = "Information";
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Information;
                System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
                return;
            }

            string user2delete = ListBoxWahl.SelectedItems[0].ToString().Trim();
            // AllUsers cannot be deleted; the check ignores case and surrounding whitespace.
            if (user2delete.ToLower() == "allusers")
            {
                string messageBoxText = user2delete + GetLanguageString(" darf nicht entfernt werden.");
                string caption = "Information";
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Information;
                MessageBox.Show(messageBoxText, caption, button, icon);
                return;
            }

            if (System.Windows.MessageBox.Show(GetLanguageString("Möchten Sie das Objekt '") + user2delete + GetLanguageString("' löschen?"), GetLanguageString("Benutzer oder Computer löschen"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
            {
                return;
            }

            // The current lines are copied, then gl_CfgZeilen is rebuilt from the copy while
            // skipping the deleted block.
            ZeilenAktualisieren_AnhandTextBox();
            gl_CfgZeilen_temp.Clear();
            for (int i = 0; i < gl_CfgZeilen.Count; i++)
                gl_CfgZeilen_temp.Add(gl_CfgZeilen[i]);

            bool loeschen = false;
            gl_CfgZeilen.Clear();

            // loeschen is true from the matching header until the next line that ZeileIstUser
            // reports as an object. For usb.cfg with '[AllUsers]', 'a', '[user1]', 'b', '[user2]',
            // deleting user1 drops '[user1]' and 'b' and keeps '[user2]'. In other files every
            // non-empty line is an object, so only the matching line and blank or comment-only
            // lines right after it are removed.
            for (int i = 0; i < gl_CfgZeilen_temp.Count; i++)
            {
                string zeilenType = ZeileIstUser(gl_CfgZeilen_temp[i]);
                if (loeschen == true && zeilenType.ToLower().Trim() != "")
                    loeschen = false;
                if (loeschen == false)
                {
                    if (zeilenType.ToLower().Trim() == user2delete.Trim().ToLower())
                        loeschen = true;
                    else
                        gl_CfgZeilen.Add(gl_CfgZeilen_temp[i]);
                }
            }

            // Each kept line gets a NewLine appended, and the result replaces the editor text.
            string tempstring = "";
            for (int i = 0; i < gl_CfgZeilen.Count; i++)
            {
                tempstring = tempstring + gl_CfgZeilen[i] + Environment.NewLine;
            }

            this.TextBoxAusgabe.Text = tempstring;
            DisplayUserNames();
            TextBoxAusgabe.Focus();

            logg(GetLanguageString("Objekt ") + user2delete.Trim() + " in " + cfg_file + GetLanguageString(" wurde gelöscht von ") +
                        own_username);
            // The deletion counts as an unsaved edit, shown by the green save icon.
            gl_TextHasChanged = true;
            SwitchSaveImageToGreen();
        }

        /// <summary>
        /// Copies the current disk version of cfg_file into a Backup subfolder next to it before
        /// TextSpeichern overwrites it. The name is '&lt;base&gt;_&lt;windows
        /// user&gt;_&lt;dd-MM-yyyy_HH-mm-ss&gt;.cfg', e.g. 'usb_admin_&lt;timestamp&gt;.cfg' for
        /// usb.cfg; a second save within the same second keeps the first copy. Copy errors only
        /// show a message and the save continues.
        /// </summary>
        public void MakeFileBackup()
        {
            string destDir = gl_CfgPath + "\\" + cfg_file;
            int pos = destDir.LastIndexOf("\\");
            destDir = destDir.Substring(0, pos);
            // CreateDirectory does nothing when the folder already exists.
            System.IO.Directory.CreateDirectory(destDir + "\\" + "Backup");

            String createDate = DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss");

            // Path.Combine returns the second argument as is when it is rooted, so for a UNC or
            // drive path the current directory plays no part.
            string sourcePath = Path.Combine(Environment.CurrentDirectory, gl_CfgPath + "\\" + cfg_file);

            string fileInfo = "";
            int lastdot = cfg_file.LastIndexOf(".");
            fileInfo = cfg_file.Substring(0, lastdot);

            string destPath = destDir + "\\" + "Backup" + "\\" + fileInfo + "_" + System.Environment.UserName.ToLower() + "_" + createDate + ".cfg";

            if (!File.Exists(destPath))
            {
                try
                {
                    File.Copy(sourcePath, destPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the folder holding the given file: owndir when the file is there, the parent of
        /// owndir when it sits one level up, otherwise an empty string. With owndir
        /// 'C:\Tools\Admin' and the file only in 'C:\Tools', the result is 'C:\Tools'.
        /// </summary>
        private string ErmittlePfadDerDatei(string datei)
        {
            if (File.Exists(owndir + "\\" + datei))
            {
                return owndir;
            }
            else if (File.Exists(owndir + "\\..\\" + datei))
            {
                int lastpos = owndir.LastIndexOf("\\");
                if (lastpos > -1)
                    return owndir.Substring(0, lastpos);
                else
                    return "";

            }
            else
                return "";
        }

        /// <summary>
        /// Answers from the code-access permission set of the current AppDomain, not from the
        /// folder's file system ACLs.
        /// </summary>
        private bool HasWritePermission(string directoryName)
        {
            PermissionSet permSet = new PermissionSet(PermissionState.None);
            FileIOPermission writePermission = new FileIOPermission(FileIOPermissionAccess.Write, directoryName);
            permSet.AddPermission(writePermission);
            if (permSet.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet))
            {
                return true;
            }
            return false;
        }

        private void StartbildschirmAnzeigen()
        {
        }

        /// <summary>
        /// Switches the editor to usb.cfg. Unsaved changes are settled first through DataChange:
        /// 'yes' saves the old file if the deletion check agrees, 'no' discards, 'cancel' restores
        /// cfg_file_active and leaves the current file loaded. Saving must happen before cfg_file
        /// changes, because TextSpeichern writes to whatever cfg_file names. The other Show*Cfg
        /// methods follow the same steps for their files.
        /// </summary>
        private void ShowUsbCfg()
        {
            if (this.GlobalStreamReader != null)
                GlobalStreamReader.Close();

            otherFileSelected = true;

            string oldvalue = cfg_file_active;
            cfg_file_active = "usb.cfg";
            changeResult = DataChange();
            if (changeResult == "yes")
            {
                if (CheckForDeletedLines() == MessageBoxResult.Yes)
                    TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = oldvalue;
                return;
            }

            if (changeResult == "cancel")
            {
                return;
            }

            // Clearing the search text raises TextBoxSuche_TextChanged, which lists names from the
            // still-current lines; the list is rebuilt for the new file a few lines later.
            this.TextBoxSuche.Text = "";

            cfg_file = "usb.cfg";
            // The Active images of the six other device types are made visible; the calling icon
            // handler sets this type's image from changeResult.
            this.ImageCDActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageBthActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFloppyActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFireWireActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageSdCardActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageEsataActive.Visibility = System.Windows.Visibility.Visible;
            ReadFile(cfg_file);
            DisplayUserNames();
            // The editor now holds the unmodified disk text, so the dirty state is reset.
            this.gl_TextHasChanged = false;
            SwitchSaveImageToWhite();

        }

        /// <summary>
        /// Same steps as ShowUsbCfg for bluetooth.cfg; here a cancel falls through to the second
        /// check, which returns.
        /// </summary>
        private void ShowBthCfg()
        {
            if (this.GlobalStreamReader != null)
                GlobalStreamReader.Close();

            otherFileSelected = true;

            string oldvalue = cfg_file_active;
            cfg_file_active = "bluetooth.cfg";
            changeResult = DataChange();
            if (changeResult == "yes")
            {
                if (CheckForDeletedLines() == MessageBoxResult.Yes)
                    TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = oldvalue;
            }

            if (changeResult == "cancel")
            {
                return;
            }

            this.TextBoxSuche.Text = "";

            cfg_file = "bluetooth.cfg";
            this.ImageUSBActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageCDActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFloppyActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFireWireActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageSdCardActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageEsataActive.Visibility = System.Windows.Visibility.Visible;
            ReadFile(cfg_file);
            DisplayUserNames();
            this.gl_TextHasChanged = false;
            SwitchSaveImageToWhite();

        }

        /// <summary>
        /// Same steps as ShowUsbCfg for floppy.cfg.
        /// </summary>
        private void ShowFloppyCfg()
        {
            if (this.GlobalStreamReader != null)
                GlobalStreamReader.Close();

            otherFileSelected = true;

            string oldvalue = cfg_file_active;
            cfg_file_active = "floppy.cfg";
            changeResult = DataChange();
            if (changeResult == "yes")
            {
                if (CheckForDeletedLines() == MessageBoxResult.Yes)
                    TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = oldvalue;
                return;
            }

            if (changeResult == "cancel")
            {
                return;
            }

            this.TextBoxSuche.Text = "";

            cfg_file = "floppy.cfg";
            this.ImageUSBActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageBthActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageCDActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFireWireActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageSdCardActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageEsataActive.Visibility = System.Windows.Visibility.Visible;
            ReadFile(cfg_file);
            DisplayUserNames();
            this.gl_TextHasChanged = false;
            SwitchSaveImageToWhite();

        }

        /// <summary>
        /// Same steps as ShowUsbCfg for cd.cfg.
        /// </summary>
        private void ShowCdCfg()
        {
            if (this.GlobalStreamReader != null)
                GlobalStreamReader.Close();

            otherFileSelected = true;

            string oldvalue = cfg_file_active;
            cfg_file_active = "cd.cfg";
            changeResult = DataChange();
            if (changeResult == "yes")
            {
                if (CheckForDeletedLines() == MessageBoxResult.Yes)
                    TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = oldvalue;
                return;
            }

            this.TextBoxSuche.Text = "";

            cfg_file = "cd.cfg";
            this.ImageUSBActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageBthActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFloppyActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFireWireActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageSdCardActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageEsataActive.Visibility = System.Windows.Visibility.Visible;
            ReadFile(cfg_file);
            DisplayUserNames();
            this.gl_TextHasChanged = false;
            SwitchSaveImageToWhite();

        }

        /// <summary>
        /// Same steps as ShowUsbCfg for firewire.cfg.
        /// </summary>
        private void ShowFirewireCfg()
        {
            if (this.GlobalStreamReader != null)
                GlobalStreamReader.Close();

            otherFileSelected = true;

            string oldvalue = cfg_file_active;
            cfg_file_active = "firewire.cfg";
            changeResult = DataChange();
            if (changeResult == "yes")
            {
                if (CheckForDeletedLines() == MessageBoxResult.Yes)
                    TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = oldvalue;
                return;
            }

            this.TextBoxSuche.Text = "";

            cfg_file = "firewire.cfg";
            this.ImageUSBActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageBthActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageCDActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFloppyActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageEsataActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageSdCardActive.Visibility = System.Windows.Visibility.Visible;
            ReadFile(cfg_file);
            DisplayUserNames();
            this.gl_TextHasChanged = false;
            SwitchSaveImageToWhite();

        }

        /// <summary>
        /// Same steps as ShowUsbCfg for esata.cfg.
        /// </summary>
        private void ShowEsataCfg()
        {
            if (this.GlobalStreamReader != null)
                GlobalStreamReader.Close();

            otherFileSelected = true;

            string oldvalue = cfg_file_active;
            cfg_file_active = "esata.cfg";
            changeResult = DataChange();
            if (changeResult == "yes")
            {
                if (CheckForDeletedLines() == MessageBoxResult.Yes)
                    TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = oldvalue;
                return;
            }

            this.TextBoxSuche.Text = "";

            cfg_file = "esata.cfg";
            this.ImageUSBActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageBthActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageCDActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFloppyActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFireWireActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageSdCardActive.Visibility = System.Windows.Visibility.Visible;
            ReadFile(cfg_file);
            DisplayUserNames();
            this.gl_TextHasChanged = false;
            SwitchSaveImageToWhite();

        }

        /// <summary>
        /// Same steps as ShowUsbCfg for sdcard.cfg.
        /// </summary>
        private void ShowSDCardCfg()
        {
            if (this.GlobalStreamReader != null)
                GlobalStreamReader.Close();

            otherFileSelected = true;

            string oldvalue = cfg_file_active;
            cfg_file_active = "sdcard.cfg";
            changeResult = DataChange();
            if (changeResult == "yes")
            {
                if (CheckForDeletedLines() == MessageBoxResult.Yes)
                    TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                cfg_file_active = oldvalue;
                return;
            }

            this.TextBoxSuche.Text = "";

            cfg_file = "sdcard.cfg";
            this.ImageUSBActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageBthActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageCDActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFloppyActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageFireWireActive.Visibility = System.Windows.Visibility.Visible;
            this.ImageEsataActive.Visibility = System.Windows.Visibility.Visible;
            ReadFile(cfg_file);
            DisplayUserNames();
            this.gl_TextHasChanged = false;
            SwitchSaveImageToWhite();

        }

        /// <summary>
        /// On close, unsaved changes are settled like a file switch, and 'cancel' keeps the window
        /// open through e.Cancel. Then this session's marker file is deleted, the end is logged and
        /// a still-running user enumeration thread is aborted.
        /// </summary>
        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.GlobalStreamReader != null)
                GlobalStreamReader.Close();

            changeResult = DataChange();
            if (changeResult == "yes")
            {
                // 'yes' saves only if the large-deletion check is confirmed; otherwise the window
                // closes without saving.
                if (CheckForDeletedLines() == MessageBoxResult.Yes)
                    TextSpeichern();
            }
            else if (changeResult == "cancel")
            {
                e.Cancel = true;
                return;
            }

            try
            {
                // Removing the marker takes this session out of the in-use list FileInUse shows to
                // others; failures are ignored.
                if (File.Exists(fileInUsePath))
                    File.Delete(fileInUsePath);
            }
            catch (Exception)
            {
            }

            logg(GetLanguageString("USBSecure-Admin wurde beendet von ") + own_username +
                        " (" + own_hostname + ")");

            if (ThreadCreateDomainUserList != null)
            {
                if (ThreadCreateDomainUserList.ThreadState.ToString() == "Running")
                {
                    ThreadCreateDomainUserList.Abort();
                }
            }
        }

        /// <summary>
        /// Logs the save with anzahl_benutzer, which DisplayUserNames has just recomputed in
        /// ConfigSpeichern.
        /// </summary>
        private void WriteSavingToLog()
        {
            logg(cfg_file + GetLanguageString(" wurde gespeichert (") + anzahl_benutzer +
                        GetLanguageString(" Objekt[e]) von ") + own_username + " (" + own_hostname + ")");

        }

        /// <summary>
        /// Settles unsaved changes and returns 'yes' (caller should save), 'no' (changes
        /// discarded), 'cancel' (abort the action) or 'noChange'. The first check consumes
        /// saveWithoutAsking; otherwise, while gl_TextHasChanged is true, a Yes/No/Cancel box
        /// decides. Closing that box counts as Cancel for this button set.
        /// </summary>
        public string DataChange()
        {
            bool same = true;
            string questionString = "";

            if (this.saveWithoutAsking == true)
            {
                saveWithoutAsking = false;
                return "noChange";
            }

            if (this.gl_TextHasChanged)
            {
                questionString = questionString + GetLanguageString("Die Konfigurationsdatei ") + cfg_file +
                                                GetLanguageString(" wurde geändert.\nMöchten Sie speichern?");

                MessageBoxResult result = System.Windows.MessageBox.Show(questionString, GetLanguageString("Änderungen speichern"),
                                            MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                // 'No' clears the dirty state at once, so a caller that goes on will not ask
                // again.
                if (result == MessageBoxResult.No)
                {
                    gl_TextHasChanged = false;
                    SwitchSaveImageToWhite();
                    return "no";
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return "cancel";
                }
                else if (result == MessageBoxResult.Yes)
                {
                    return "yes";
                }
            }
            else
            {
                return "noChange";
            }

            // Block comparison: the edited text is put back into sortedtextblock at the selected
            // object's place, textblock without its first element is trimmed and sorted into
            // newtextblock, and the two are compared entry by entry to word a save question.
            if (FileExist())
            {
                if (this.saveWithoutAsking == true)
                {
                    saveWithoutAsking = false;
                    return "noChange";
                }

                int selectedIndex = this.ListBoxWahl.SelectedIndex;
                if (selectedIndex < 0)
                return "noChange";

                string[] newtextblock = new string[textblock.Count - 1];
                // During a search the list index refers to searched_names, so the block is found
                // by its header: a '[name]' prefix for usb.cfg and bluetooth.cfg, or an entry
                // equal to the name after trimming whitespace for other files.
                if (textbox_sucht == true)
                {
                    var currentSelectedUserName = "";
                    if (cfg_file == "usb.cfg" || (cfg_file.ToLower() == "bluetooth.cfg"))
                    {
                        currentSelectedUserName = "[" + searched_names[selectedIndex] + "]";
                    }
                    else
                    {
                        currentSelectedUserName = searched_names[selectedIndex];
                    }
                    for (int i = 1; i < sortedtextblock.Count; i++)
                    {
                        if (cfg_file.ToLower() == "usb.cfg" || (cfg_file.ToLower() == "bluetooth.cfg"))
                        {
                            if (sortedtextblock[i].StartsWith(currentSelectedUserName))
                            {
                                sortedtextblock[i] = this.TextBoxAusgabe.Text;
                            }
                        }
                        else
                        {
                            var index = sortedtextblock.ToList().FindIndex(x =>  x.Trim(new char[] {'\n', '\r', '\t', ' '}).Equals(currentSelectedUserName));
                            if (index > 0)
                            {
                                sortedtextblock[index] = this.TextBoxAusgabe.Text;
                            }
                        }
                    }
                }
                else
                {
                    // Without a search the list index addresses sortedtextblock directly.
                    sortedtextblock[selectedIndex] = this.TextBoxAusgabe.Text;
                }

                for (int i = 1; i < textblock.Count; i++)
                {
                    newtextblock[i - 1] = textblock[i].Trim(new char[] { ' ', '\t' });
                }

                // With an AllUsers block first, Array.Sort(arr, 1, len - 1) sorts everything after
                // index 0 and keeps that first entry in place.
                if (sortedtextblock[0].ToLower().Contains("[allusers]"))
                    Array.Sort(newtextblock, 1, newtextblock.Length - 1);
                else
                    Array.Sort(newtextblock);

                // '[AllUsers]' is 10 characters, so a trimmed block shorter than 11 is the header
                // with nothing under it; the user may cancel here.
                if ((sortedtextblock.Count > 1) && (cfg_file.ToLower() == "usb.cfg") && (sortedtextblock[1].Trim().Trim(new char[] { '\n','\r' }).Length < 11))
                {
                    string messageBoxText = GetLanguageString("Der Bereich für alle Benutzer [AllUsers] enthält keinen Text.");
                    string caption = GetLanguageString("Achtung");
                    MessageBoxButton button = MessageBoxButton.OKCancel;
                    MessageBoxImage icon = MessageBoxImage.Warning;

                    /// Display message box
                    MessageBoxResult result = MessageBox.Show(messageBoxText, caption, button, icon);
                    if (result == MessageBoxResult.Cancel)
                        return "cancel";
                }

                // The first differing entry is remembered and its line counts, split on '\n', give
                // the number in the message: a block of 8 lines edited down to 5 gives pos1 - pos2
                // = 3, reported as at least 3 deleted lines.
                int changedIndex = 0;
                for (int i = 0; i < textblock.Count - 1; i++)
                {
                    if (String.Compare(newtextblock[i].Trim(new char[] { ' ', '\t' }),
                                        sortedtextblock[i + 1]) != 0)
                    {
                        same = false;
                        changedIndex = i;
                        break;
                    }
                }
                if (same == false)
                {
                    int pos1 = newtextblock[changedIndex].Split('\n').Length;
                    int pos2 = sortedtextblock[changedIndex + 1].Split('\n').Length;

                    string messageBoxText = "";

                    // When objects were added or deleted, the message starts with those counts.
                    if (user_deleted == true || user_added == true)
                    {
                        if ((user_deleted == true) && (user_added == true))
                        {
                            messageBoxText = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt" +
                                "\n" + "und " + deleted_users_count + " Benutzer gelöscht." + "\n";
                        }
                        else if (user_added == true && user_deleted == false)
                        {
                            messageBoxText = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt." + "\n";

                        }
                        else if (user_deleted == true && user_added == false)
                        {
                            messageBoxText = "Mindestens " + deleted_users_count + " Benutzer wurde(n) gelöscht." + "\n";
                        }
                    }

                    if (pos1 > pos2)
                    {
                        messageBoxText = messageBoxText + "Mindestens " + (pos1 - pos2).ToString() + " Zeile(n) wurde(n) in der Datei " + cfg_file + " gelöscht." + "\n" +
                            "Möchten Sie speichern?";
                    }
                    else if (pos1 < pos2)
                    {
                        messageBoxText = messageBoxText + "Mindestens " + (pos2 - pos1).ToString() + " Zeile(n) wurde(n) in der Datei " + cfg_file + " hinzugefügt." + "\n" +
                            "Möchten Sie speichern?";
                    }
                    else
                    {
                        messageBoxText = messageBoxText + "Die Datei " + cfg_file + " wurde geändert." + "\n" +
                            "Möchten Sie speichern?";
                    }
                    string caption = "Speichern?";
                    MessageBoxButton button = MessageBoxButton.YesNoCancel;
                    MessageBoxImage icon = MessageBoxImage.Question;

                    MessageBoxResult result = MessageBox.Show(messageBoxText, caption, button, icon);

                    if (result == MessageBoxResult.No)
                        return "no";
                    else if (result == MessageBoxResult.Cancel)
                        return "cancel";
                    else if (result == MessageBoxResult.Yes)
                    {
                        // On Yes the edited blocks are copied back into textblock before
                        // returning.
                        for (int i = 0; i < textblock.Count; i++)
                        {
                            textblock[i] = sortedtextblock[i];
                        }
                        return "yes";
                    }
                }
                else
                {
                    return CheckUserChange();
                }
            }
            return "noChange";
        }

        /// <summary>
        /// Asks about added or deleted objects when user_added or user_deleted is set, quoting the
        /// counters; returns 'yes', 'no' or 'cancel' from the answer, or 'noChange' when neither
        /// flag is set.
        /// </summary>
        private string CheckUserChange()
        {
            if (user_deleted == true || user_added == true)
            {
                string messageBoxText = "";
                if ((user_deleted == true) && (user_added == true))
                {
                    messageBoxText = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt" +
                        "\n" + "und " + deleted_users_count + " Benutzer gelöscht." + "\n" +
                        "Möchten Sie die Datei " + cfg_file + " speichern?";
                }
                else if (user_added == true && user_deleted == false)
                {
                    messageBoxText = "Mindestens " + added_users_count + " Benutzer wurde(n) hinzugefügt." + "\n" +
                        "Möchten Sie die Datei " + cfg_file + " speichern?";

                }
                else if (user_deleted == true && user_added == false)
                {
                    messageBoxText = "Mindestens " + deleted_users_count + " Benutzer wurde(n) gelöscht." + "\n" +
                        "Möchten Sie die Datei " + cfg_file + " speichern?";
                }
                string caption = "Speichern?";
                MessageBoxButton button = MessageBoxButton.YesNoCancel;
                MessageBoxImage icon = MessageBoxImage.Question;

                MessageBoxResult result = MessageBox.Show(messageBoxText, caption, button, icon);

                if (result == MessageBoxResult.No)
                    return "no";
                else if (result == MessageBoxResult.Cancel)
                    return "cancel";
                else if (result == MessageBoxResult.Yes)
                {
                    return "yes";
                }
                user_added = false;
                user_deleted = false;
                return "noChange";
            }
            else
            {
                return "noChange";
            }
        }

        /// <summary>
        /// The filter is read from TextBoxSuche inside DisplayUserNames, so rebuilding the list
        /// applies the search.
        /// </summary>
        public void SearchUser()
        {
            string searchText = this.TextBoxSuche.Text;
            DisplayUserNames();
        }

        /// <summary>
        /// Shows the clear button only while the search box holds non-blank text, then refilters;
        /// FileExist runs first so nothing is filtered while the file is missing, and any error
        /// while filtering is ignored.
        /// </summary>
        private void TextBoxSuche_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextBoxSuche.Text.Trim() != "")
            {
                ImageX.Visibility = System.Windows.Visibility.Visible;
            }
            if (TextBoxSuche.Text.Trim() == "")
            {
                ImageX.Visibility = System.Windows.Visibility.Hidden;
            }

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
        /// Lists objects with full USB access. Walking gl_CfgZeilen, the last object name seen is
        /// remembered, and each line that is exactly '*' after removing the comment and surrounding
        /// spaces or tabs adds that name. For '[user1]' followed by '*   # all', user1 is listed;
        /// each '*' line counts once, so two such lines list the object twice.
        /// </summary>
        private void MenuItem_usbFullAccess_Click(object sender, RoutedEventArgs e)
        {
            UserFullAccess mywindow = new UserFullAccess();
            int anzahlFullAccess = 0;
            mywindow.mainWindowRefUFA = this;
            mywindow.Title = GetLanguageString("Alle Benutzer/Computer mit USB-Vollzugriff");
            mywindow.ButtonClose.Content = GetLanguageString("Schließen");
            // The editor may hold unsaved edits, so the lines are synced first and the report
            // reflects what is on screen.
            this.ZeilenAktualisieren_AnhandTextBox();

            string temporarySuchstring = "";
            mywindow.TextBoxFullAccess.Text = "";
            for (int ij = 0; ij < gl_CfgZeilen.Count; ij++)
            {
                string curr_user_name = ZeileIstUser(gl_CfgZeilen[ij]);
                if (curr_user_name != "")
                {
                    temporarySuchstring = curr_user_name;
                }

                if ((KommentarEntfernt(gl_CfgZeilen[ij]).ToLower().Trim(new char[] { ' ', '\t' }) == "*"))
                {
                    mywindow.TextBoxFullAccess.Text = mywindow.TextBoxFullAccess.Text + temporarySuchstring.Trim(new char[] { '[', ']' }) + Environment.NewLine;
                    anzahlFullAccess++;
                }
            }

            if (anzahlFullAccess == 0)
            {
                mywindow.TextBoxFullAccess.Text = GetLanguageString("Keinen Benutzer mit USB-Vollzugriff gefunden.");
            }
            this.showPowerUser = true;
            mywindow.LabelUserCount.Content = anzahlFullAccess.ToString() + GetLanguageString(" Benutzer");
            mywindow.ShowDialog();

        }

        /// <summary>
        /// Same scan as the full-access report, but a line counts when its text before '#' contains
        /// '&gt;poweruser' in any letter case.
        /// </summary>
        private void MenuItem_usbPowerUser_Click(object sender, RoutedEventArgs e)
        {
            UserFullAccess mywindow = new UserFullAccess();
            int anzahlPowerUser = 0;
            mywindow.mainWindowRefUFA = this;
            mywindow.Title = GetLanguageString("Alle PowerUser");
            mywindow.ButtonClose.Content = GetLanguageString("Schließen");
            this.ZeilenAktualisieren_AnhandTextBox();

            string temporarySuchstring = "";
            mywindow.TextBoxFullAccess.Text = "";
            for (int ij = 0; ij < gl_CfgZeilen.Count; ij++)
            {
                string curr_user_name = ZeileIstUser(gl_CfgZeilen[ij]);
                if (curr_user_name != "")
                {
                    temporarySuchstring = curr_user_name;
                }

                if ((KommentarEntfernt(gl_CfgZeilen[ij]).ToLower().Contains(">poweruser")))
                {
                    mywindow.TextBoxFullAccess.Text = mywindow.TextBoxFullAccess.Text + temporarySuchstring.Trim(new char[] { '[', ']' }) + Environment.NewLine;
                    anzahlPowerUser++;
                }
            }

            if (anzahlPowerUser == 0)
            {
                mywindow.TextBoxFullAccess.Text = GetLanguageString("Keine PowerUser gefunden.");
            }
            this.showPowerUser = true;
            mywindow.LabelUserCount.Content = anzahlPowerUser.ToString() + GetLanguageString(" Benutzer");
            mywindow.ShowDialog();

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
        /// Before the add dialog opens, a header highlight left by a list selection is collapsed to
        /// a caret by moving focus to ComboBoxApply and back to the editor.
        /// </summary>
        private void ImageNewUser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (gl_CfgFileNotFound == true)
                return;

            if (gl_WeComeFromListbox == true)
            {
                TextBoxAusgabe.Select(gl_StartIndexSelectedText, 0);
                gl_WeComeFromListbox = false;
                ComboBoxApply.Focus();
                TextBoxAusgabe.Focus();
            }

            NewUser();
        }

        /// <summary>
        /// Errors during deletion are shown in a message box.
        /// </summary>
        private void ImageDeleteUser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (gl_CfgFileNotFound == true)
                return;

            try
            {
                DeleteUser();
            }
            catch (Exception ex)
            {
                msg(ex.Message);
            }
        }

        /// <summary>
        /// Switches to usb.cfg. gl_TextChangeDontFire stays true for the whole switch so loading
        /// the new text does not count as an edit. On cancel the USB Active image is hidden. The
        /// power-user and full-access reports are enabled here and disabled by the other device
        /// handlers, and the undo history is cleared at the end.
        /// </summary>
        private void ImageUSB_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;
            ShowUsbCfg();

            if (changeResult == "cancel")
            {
                ImageUSBActive.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ImageUSBActive.Visibility = System.Windows.Visibility.Visible;
                gl_TextHasChanged = false;
                SwitchSaveImageToWhite();
            }

            MenuItemPowerUser.IsEnabled = true;
            MenuItemFullAccess.IsEnabled = true;

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();
            UndoCacheLeeren();
            gl_TextChangeDontFire = false;
        }

        /// <summary>
        /// Bluetooth variant of ImageUSB_MouseUp; the two report menu items are disabled.
        /// </summary>
        private void ImageBth_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;
            ShowBthCfg();

            if (changeResult == "cancel")
            {
                ImageBthActive.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ImageBthActive.Visibility = System.Windows.Visibility.Visible;
                gl_TextHasChanged = false;
                SwitchSaveImageToWhite();
            }

            MenuItemPowerUser.IsEnabled = false;
            MenuItemFullAccess.IsEnabled = false;

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();
            UndoCacheLeeren();
            gl_TextChangeDontFire = false;
        }

        /// <summary>
        /// CD variant; it also hides the missing-AllUsers warning, which CheckForAllUsers raises
        /// only for usb.cfg and bluetooth.cfg.
        /// </summary>
        private void ImageCD_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowCdCfg();

            if (changeResult == "cancel")
            {
                ImageCDActive.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ImageCDActive.Visibility = System.Windows.Visibility.Visible;
                gl_TextHasChanged = false;
                SwitchSaveImageToWhite();
            }

            MenuItemPowerUser.IsEnabled = false;
            MenuItemFullAccess.IsEnabled = false;

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();
            UndoCacheLeeren();
            gl_TextChangeDontFire = false;
        }

        /// <summary>
        /// Floppy variant; the dirty flag is not reset here because ShowFloppyCfg already clears it
        /// when the switch happens.
        /// </summary>
        private void ImageFloppy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowFloppyCfg();

            if (changeResult == "cancel")
            {
                ImageFloppyActive.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ImageFloppyActive.Visibility = System.Windows.Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }
            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();
            UndoCacheLeeren();
            gl_TextChangeDontFire = false;
        }

        /// <summary>
        /// eSATA variant of the same switch sequence.
        /// </summary>
        private void ImageEsata_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowEsataCfg();

            if (changeResult == "cancel")
            {
                ImageEsataActive.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ImageEsataActive.Visibility = System.Windows.Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();
            UndoCacheLeeren();
            gl_TextChangeDontFire = false;
        }

        /// <summary>
        /// FireWire variant of the same switch sequence.
        /// </summary>
        private void ImageFireWire_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowFirewireCfg();

            if (changeResult == "cancel")
            {
                ImageFireWireActive.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ImageFireWireActive.Visibility = System.Windows.Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();
            UndoCacheLeeren();
            gl_TextChangeDontFire = false;
        }

        /// <summary>
        /// SD card variant of the same switch sequence.
        /// </summary>
        private void ImageSdCard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            gl_TextChangeDontFire = true;
            LabelWarning.Visibility = Visibility.Hidden;
            ShowSDCardCfg();

            if (changeResult == "cancel")
            {
                ImageSdCardActive.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                ImageSdCardActive.Visibility = System.Windows.Visibility.Visible;
                MenuItemPowerUser.IsEnabled = false;
                MenuItemFullAccess.IsEnabled = false;
            }

            TextBoxAusgabe.Select(0, 0);
            TextBoxAusgabe.Focus();
            UndoCacheLeeren();
            gl_TextChangeDontFire = false;
        }

        private void ImageEditor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            OpenWithEditor();
        }

        private void OpenWithEditor()
        {
            string path = "";
            string filecopy = "";

            try
            {
                int lastpos = (gl_CfgPath + "\\" + cfg_file).LastIndexOf("\\");
                if (lastpos > -1)
                {
                    path = (gl_CfgPath + "\\" + cfg_file).Substring(0, lastpos);
                    filecopy = (gl_CfgPath + "\\" + cfg_file).Substring(lastpos + 1);
                    File.Copy(gl_CfgPath + "\\" + cfg_file, path + "\\Backup\\" + filecopy + ".copy", true);
                }
            }
            catch (Exception)
            {
            }

            if (File.Exists(path + "\\" + "Backup" + "\\" + filecopy + ".copy"))
            {
                System.Diagnostics.Process.Start("notepad.exe", "\"" + path + "\\Backup\\" + filecopy + ".copy\"");
            }
            else
            {
                System.Windows.MessageBox.Show(GetLanguageString("Datei nicht vorhanden."));
            }
        }

        private void ImageRestore_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = Visibility.Hidden;
            RestoreOldVersion();
        }

        /// <summary>
        /// Opens the restore dialog on the Backup folder that MakeFileBackup fills.
        /// </summary>
        private void RestoreOldVersion()
        {
            RestoreFile rsFile = new RestoreFile(gl_CfgPath + "\\Backup");

            rsFile.LabelBackupPath.Content = gl_CfgPath + "\\Backup";
            rsFile.ShowDialog();

        }

        /// <summary>
        /// Both actions run on the UI thread through the dispatcher, and each Thread.Sleep blocks
        /// that thread for a second so the start messages stay visible. The Background-priority
        /// action runs after normal-priority work and finally turns mouse input back on.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            enable_buttons = false;
            ChangeButtonStatus();
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    Thread.Sleep(1000);
                    this.TextBoxAusgabe.Text = GetLanguageString("\nKonfigurationsdateien werden eingelesen...");
                }));

            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
               {
                   Thread.Sleep(1000);
                   this.TextBoxAusgabe.TextAlignment = TextAlignment.Left;
                   this.mainWindow.IsHitTestVisible = true;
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
        /// Asks a computer to reload its configuration by writing an empty '&lt;computer&gt;.flag'
        /// into devicesRW$\ServiceRestart; only the file name carries the computer. It needs a
        /// computer name and a known devicesRW$ path, and a write error returns before the history
        /// changes.
        /// </summary>
        private void ImageApply_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (gl_CfgFileNotFound == true)
                return;

            string oldvalue = "";
            if (this.ComboBoxApply.Text.Trim() != "")
            {
                oldvalue = this.ComboBoxApply.Text;

                // An empty devicesRW$ path means no server entry was read from USBSecure.ini, so
                // there is no share for the flag.
                if (gl_DevicesRwPath.Trim() == "")
                {
                    System.Windows.MessageBox.Show(GetLanguageString("Es wird versucht, auf die Freigabe \\\\<Server>\\devicesRW$ zuzugreifen, jedoch ist der Servername unbekannt.") + Environment.NewLine + Environment.NewLine +
                        GetLanguageString("Im Verzeichnis ") + owndir + GetLanguageString(" wird die Datei USBSecure.ini mit dem Eintrag \"Server = <Servername>\" erwartet."));
                    return;
                }

                try
                {
                    StreamWriter tempWriter = new StreamWriter(gl_DevicesRwPath + "\\ServiceRestart\\" + ComboBoxApply.Text + ".flag", false, Encoding.Default);
                    tempWriter.Close();
                    logg(GetLanguageString("Konfiguration angewendet auf ") + ComboBoxApply.Text + GetLanguageString(" von ") + own_username +
                                " (" + own_hostname + ")");
                }

                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }

                SaveDlgBox mydialog = new SaveDlgBox("slow");
                mydialog.LabelText.Content = GetLanguageString("Konfiguration wird auf '") + ComboBoxApply.Text
                                + GetLanguageString("' angewendet...");
                mydialog.Title = GetLanguageString("Konfiguration anwenden");
                mydialog.ShowDialog();
                var oldtext = this.ComboBoxApply.Text;

                // The applied name moves to the top of the history: matching entries are removed
                // case-insensitively and the typed text is inserted at index 0, so applying 'pc1'
                // to ['PC2', 'PC1'] gives ['pc1', 'PC2'].
                for (int i = 0; i < this.ComboBoxApply.Items.Count; i++)
                {
                    if (this.ComboBoxApply.Items[i].ToString().ToLower() == this.ComboBoxApply.Text.ToLower())
                        this.ComboBoxApply.Items.RemoveAt(i);
                }
                this.ComboBoxApply.Items.Insert(0, oldtext);

                // The history file in %LOCALAPPDATA%\temp, which Read_ComboBoxHistory loads at the
                // next start, is rewritten one name per line; errors are ignored.
                try
                {
                    StreamWriter tempWriter = new
                                            StreamWriter(Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\temp\\USBSecure_ComboBoxApplyHistory.txt",
                                                false, Encoding.Default);
                    for (int i = 0; i < this.ComboBoxApply.Items.Count; i++)
                    {
                        tempWriter.WriteLine(this.ComboBoxApply.Items[i].ToString());
                    }
                    tempWriter.Close();
                }
                catch (Exception)
                {
                }
                // The typed text captured before the list changes is written back.
                ComboBoxApply.Text = oldvalue;
            }
            else
            {
                System.Windows.MessageBox.Show(GetLanguageString("Bitte Computernamen eingeben."));
            }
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
        /// Starts a program without a window and without the shell, optionally waiting for it to
        /// exit; Close releases the process handle but does not end the process.
        /// </summary>
        public void StartProcess(string befehl, string argumente, bool wait)
        {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            proc.StartInfo = startInfo;

            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;

            startInfo.FileName = befehl;
            startInfo.WindowStyle = ProcessWindowStyle.Normal;
            startInfo.Arguments = argumente;
            proc.Start();
            if (wait)
                proc.WaitForExit();
            proc.Close();
        }

        /// <summary>
        /// savedWithCtrlS suppresses the dirty flag while ConfigSpeichern saves and reloads.
        /// </summary>
        private void Shortcut_ClickCtrlS(object sender,
                    RoutedEventArgs e)
        {
            savedWithCtrlS = true;
            ConfigSpeichern();
            savedWithCtrlS = false;
        }

        /// <summary>
        /// Fills the apply box from the history file; a missing or unreadable file is ignored, and
        /// with no entries the own host name is offered.
        /// </summary>
        private void Read_ComboBoxHistory()
        {
            try
            {
                var lines = System.IO.File.ReadLines(Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\temp\\USBSecure_ComboBoxApplyHistory.txt").ToArray();
                for (int i = 0; i < lines.Length; i++)
                {
                    ComboBoxApply.Items.Add(lines[i]);
                }
            }
            catch (Exception)
            {
            }
            if (ComboBoxApply.Items.Count == 0)
            {
                ComboBoxApply.Items.Add(own_hostname);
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
        /// Help opens the .chm in place when owndir starts with 'c'; from any other location the
        /// file is first copied to %LOCALAPPDATA%\USBSecure, replacing an older copy, and opened
        /// from there. A failed copy is ignored and hh.exe opens whatever copy is present.
        /// </summary>
        private void MenuItemShowHelp_Click(object sender, RoutedEventArgs e)
        {
            if (owndir.ToLower().StartsWith("c"))
            {
                System.Diagnostics.Process.Start("hh.exe", "mk:@MSITStore:" + owndir + "\\USBSecure-Admin.chm::/Funktionsweise.htm");
            }
            else
            {
                string localAppdata = Environment.ExpandEnvironmentVariables("%LOCALAPPDATA%");
                if (!Directory.Exists(localAppdata + "\\USBSecure"))
                {
                    Directory.CreateDirectory(localAppdata + "\\USBSecure");
                }
                try
                {
                    File.Copy(owndir + "\\USBSecure-Admin.chm", localAppdata + "\\USBSecure\\USBSecure-Admin.chm", true);
                }
                catch (Exception)
                {
                }

                System.Diagnostics.Process.Start("hh.exe", "mk:@MSITStore:" + localAppdata + "\\USBSecure\\USBSecure-Admin.chm::/Funktionsweise.htm");
            }
        }

        /// <summary>
        /// Builds the About box: German or English texts by USBSecure_Language, the client version
        /// read from the installed executable under Program Files (x86) or Program Files, left
        /// empty when neither exists, and other product texts for one specific domain.
        /// </summary>
        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutDlgBox myDialog = new AboutDlgBox();
            myDialog.LabelAdminGui.Content = "USBSecure-Admin.exe " + this.version;
            myDialog.TextBlockMoreTools.Text = "Weitere Tools...";
            myDialog.Title = "Über USBSecure";
            if (USBSecure_Language != "german")
            {
                myDialog.TextBlockMoreTools.Text = "More tools...";
                myDialog.Title = "About USBSecure";
            }
            string versionUsbSecureClient = "";
            if (File.Exists(@"C:\Program Files (x86)\USBSecure\bin\USBSecure.exe"))
            {
                versionUsbSecureClient = FileVersionInfo.GetVersionInfo(@"C:\Program Files (x86)\USBSecure\bin\USBSecure.exe").FileVersion;
            }
            else if (File.Exists(@"C:\Program Files\USBSecure\bin\USBSecure.exe"))
            {
                versionUsbSecureClient = FileVersionInfo.GetVersionInfo(@"C:\Program Files\USBSecure\bin\USBSecure.exe").FileVersion;
            }

            myDialog.LabelVersion.Content = "Garnelor USBSecure® " + versionUsbSecureClient;
            if (this.gl_domain.ToLower().Equals("zenriro"))
            {
                myDialog.LabelVersion.Content = "USBSecure Enterprise " + versionUsbSecureClient;
                myDialog.LabelCopyright.Content = "von Max Mustermann 2022";
                myDialog.TextBlockMoreTools.Visibility = System.Windows.Visibility.Hidden;
            }

            myDialog.ShowDialog();

        }

        private void MenuItemSearch_Click(object sender, RoutedEventArgs e)
        {
            OpenSearchWindow();
        }

        /// <summary>
        /// Each call creates a new non-modal search window; searchWindow keeps the latest so
        /// RenewSearchWindow knows one exists.
        /// </summary>
        public void OpenSearchWindow()
        {
            searchWindow = new SearchTextWindow();
            searchWindow.Show();
        }

        /// <summary>
        /// Marks the text as changed only for edits made while the editor has focus and outside
        /// programmatic loads; the caret position is kept for the search window.
        /// </summary>
        private void TextBoxAusgabe_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!savedWithCtrlS)
            {
                if (gl_TextChangeDontFire)
                    return;

                if (TextBoxAusgabe.IsFocused)
                {

                    this.gl_TextHasChanged = true;
                    this.gl_TextHasChangedforSearch = this.gl_TextHasChanged;
                    this.textBoxAusgabeCursorStartPos = this.TextBoxAusgabe.SelectionStart;
                    SwitchSaveImageToGreen();
                }
            }
        }

        /// <summary>
        /// While the search box has focus, deleting and the two report menus are disabled and the
        /// box widens over the add and delete icons.
        /// </summary>
        private void TextBoxSuche_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxSuche.SelectAll();
            LabelSearch.Visibility = Visibility.Hidden;
            ImageDeleteUser.IsEnabled = false;
            MenuItemPowerUser.IsEnabled = false;
            MenuItemFullAccess.IsEnabled = false;
            IncreaseTextBoxSuche();
        }

        /// <summary>
        /// Leaving the box re-enables delete; the box shrinks and the menus return only when it is
        /// empty, so an active filter stays on screen.
        /// </summary>
        private void TextBoxSuche_LostFocus(object sender, RoutedEventArgs e)
        {
            ImageDeleteUser.IsEnabled = true;
            if (TextBoxSuche.Text.Length < 1)
            {
                MenuItemPowerUser.IsEnabled = true;
                MenuItemFullAccess.IsEnabled = true;
                LabelSearch.Visibility = Visibility.Visible;
                DecreaseTextBoxSuche();
            }
        }

        /// <summary>
        /// Counts objects from the name collection, leaving out one entry, and entry 1 as well when
        /// it is '[allusers]': 5 entries with AllUsers at index 1 give 3.
        /// </summary>
        private int GetAnzahlUsbBenutzer()
        {
            int anzahl = 0;
            if (name[1].ToLower() == "[allusers]")
                anzahl = name.Count - 2;
            else
                anzahl = name.Count - 1;
            return anzahl;
        }

        /// <summary>
        /// Translates German UI texts to English by exact match when the system language is not
        /// German. A text without an entry comes back unchanged, so a caller whose string differs
        /// by a single space or newline gets German. Some keys map to the same English text, and
        /// the first matching branch wins.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string translated = ToTranslate;

            if (USBSecure_Language == "german")
                return ToTranslate;

            if (ToTranslate == "_Datei")
            {
                translated = "_File";
                return translated;
            }

            if (ToTranslate == "_Restore einer Vorgängerversion...")
            {
                translated = "_Restore...";
                return translated;
            }
            if (ToTranslate == "_Beenden")
            {
                translated = "_Exit";
                return translated;
            }
            if (ToTranslate == "_Bearbeiten")
            {
                translated = "_Edit";
                return translated;
            }
            if (ToTranslate == "_Kopie im Editor öffnen")
            {
                translated = "_Open copy in editor";
                return translated;
            }
            if (ToTranslate == "_PowerUser anzeigen")
            {
                translated = "Show _PowerUsers";
                return translated;
            }
            if (ToTranslate == "_Benutzer/Computer mit USB-Vollzugriff anzeigen")
            {
                translated = "Show _users/computers with USB full access";
                return translated;
            }
            if (ToTranslate == "_Suchen / Ersetzen")
            {
                translated = "Search / Replace";
                return translated;
            }
            if (ToTranslate == "_Hilfe")
            {
                translated = "_Help";
                return translated;
            }
            if (ToTranslate == "_Hilfe anzeigen")
            {
                translated = "_Show help";
                return translated;
            }
            if (ToTranslate == "_Über USBSecure...")
            {
                translated = "_About USBSecure...";
                return translated;
            }
            if (ToTranslate == "Speichern")
            {
                translated = "Save";
                return translated;
            }

            if (ToTranslate == " Objekt(e)   |   ")
            {
                translated = " object(s)   |   ";
                return translated;
            }
            if (ToTranslate == "  Ermittle Dateipfad...")
            {
                translated = "  Detecting file path...";
                return translated;
            }
            if (ToTranslate == "\nSuche nach USBSecure Konfigurationsdateien...")
            {
                translated = "\nSearching for USBSecure configuration files...";
                return translated;
            }
            if (ToTranslate == "\nKonfigurationsdateien werden eingelesen...")
            {
                translated = "\nReading configuration files...";
                return translated;
            }
            if (ToTranslate == "Datei enthält keinen AllUsers-Bereich!")
            {
                translated = "No AllUsers section in this file!";
                return translated;
            }
            if (ToTranslate == "USB-Berechtigungen anzeigen")
            {
                translated = "Show USB rights";
                return translated;
            }
            if (ToTranslate == "Bluetooth-Berechtigungen anzeigen")
            {
                translated = "Show Bluetooth rights";
                return translated;
            }
            if (ToTranslate == "CD/DVD-Berechtigungen anzeigen")
            {
                translated = "Show CD/DVD rights";
                return translated;
            }
            if (ToTranslate == "Diskettenlaufwerk-Berechtigungen anzeigen")
            {
                translated = "Show floppy disk rights";
                return translated;
            }
            if (ToTranslate == "eSATA-Berechtigungen anzeigen")
            {
                translated = "Show eSATA rights";
                return translated;
            }
            if (ToTranslate == "FireWire-Berechtigungen anzeigen")
            {
                translated = "Show FireWire rights";
                return translated;
            }
            if (ToTranslate == "SD-Card-Berechtigungen anzeigen")
            {
                translated = "Show SD card rights";
                return translated;
            }
            if (ToTranslate == "Datei enthält keinen Text")
            {
                translated = "No text in this file";
                return translated;
            }
            // This key is the whole concatenated text that FileInUse passes in one piece.
            if (ToTranslate == "Die Datei wird von einem anderen Benutzer verwendet und kann nur schreibgeschützt geöffnet werden. Möglicherweise besitzen Sie auch keine Schreibrechte für die Datei und müssen diese Anwendung mit administrativen Berechtigungen starten." + "\n\n" + "Folgende Benutzer greifen darauf zu:" + "\n\n")
            {
                translated = "File is in use by another user and will be opened in read-only mode. Possibly you have no write access to this file." + "\n\n" + "The following users are currently accessing this file:" + "\n\n";
                return translated;
            }
            if (ToTranslate == "\nVersuchen Sie es später erneut, falls Sie Änderungen vornehmen möchten.")
            {
                translated = "\nPlease try again later if you would like to make changes.";
                return translated;
            }
            if (ToTranslate == "Datei nicht gefunden! ")
            {
                translated = "File not found! ";
                return translated;
            }
            if (ToTranslate == "Bitte überprüfen Sie, ob\n\n")
            {
                translated = "Please check if\n\n";
                return translated;
            }
            if (ToTranslate == "- der angegebene Pfad (")
            {
                translated = "- the path (";
                return translated;
            }
            if (ToTranslate == ") korrekt ist.\n")
            {
                translated = ") is correct.\n";
                return translated;
            }
            if (ToTranslate == "- die gesuchten .cfg-Dateien im angegebenen Pfad existieren.\n")
            {
                translated = "- the .cfg files exist in this path.\n";
                return translated;
            }
            if (ToTranslate == "- der 'Server'-Eintrag in Ihrer USBSecure.ini-Datei korrekt ist.")
            {
                translated = "- the 'server' entry is correct in your USBSecure.ini file.";
                return translated;
            }
            if (ToTranslate == "Bitte einen Benutzer wählen, den Sie entfernen möchten.")
            {
                translated = "Please choose a user to delete.";
                return translated;
            }
            if (ToTranslate == " darf nicht entfernt werden.")
            {
                translated = " can't be removed.";
                return translated;
            }
            if (ToTranslate == "Möchten Sie das Objekt '")
            {
                translated = "Would you like to remove object '";
                return translated;
            }
            if (ToTranslate == "' löschen?")
            {
                translated = "'?";
                return translated;
            }
            if (ToTranslate == "Benutzer oder Computer löschen")
            {
                translated = "Delete user or computer";
                return translated;
            }
            if (ToTranslate == "Freigabe \\\\")
            {
                translated = "\\\\";
                return translated;
            }
            if (ToTranslate == " ist nicht erreichbar." + "\n" + "Sollen lokale Konfigurationsdateien eingelesen werden?")
            {
                translated = " ist not accessible. Would you like to open local configuration files instead?";
                return translated;
            }
            if (ToTranslate == "USBSecure: Server nicht erreichbar")
            {
                translated = "USBSecure: Server not found";
                return translated;
            }
            if (ToTranslate == "Sie haben keine Schreibrechte auf dem Server." + "\n" + "Die Dateien werden im Lesemodus geöffnet." + "\n")
            {
                translated = "No write access to server." + "\n" + "Files will be opened in read-only mode." + "\n";
                return translated;
            }
            if (ToTranslate == "Die Konfigurationsdatei ")
            {
                translated = "Configuration file ";
                return translated;
            }
            if (ToTranslate == " wurde geändert.\nMöchten Sie speichern?")
            {
                translated = " has been modified.\nWould you like to save the changes?";
                return translated;
            }
            if (ToTranslate == "Änderungen speichern")
            {
                translated = "Save changes";
                return translated;
            }
            if (ToTranslate == "Keinen Benutzer '")
            {
                translated = "No user found matching '";
                return translated;
            }
            if (ToTranslate == "' gefunden")
            {
                translated = "'";
                return translated;
            }
            if (ToTranslate == "Fehler beim lesen der Dateien aus: ")
            {
                translated = "Error reading files from: ";
                return translated;
            }
            if (ToTranslate == "Keine Dateien zum Einlesen gefunden!")
            {
                translated = "No files found!";
                return translated;
            }
            if (ToTranslate == "Kein Server in der Konfigurationsdatei eingetragen!")
            {
                translated = "No server entry in configuration file!";
                return translated;
            }
            if (ToTranslate == "Keinen Benutzer mit USB-Vollzugriff gefunden.")
            {
                translated = "No users with USB full access.";
                return translated;
            }
            if (ToTranslate == "Keine PowerUser gefunden.")
            {
                translated = "No PowerUsers.";
                return translated;
            }
            if (ToTranslate == " Benutzer")
            {
                translated = " user(s)";
                return translated;
            }
            if (ToTranslate == "Datei nicht vorhanden.")
            {
                translated = "File not found";
                return translated;
            }
            if (ToTranslate == "Konfiguration wird auf '")
            {
                translated = "Applying configuration to '";
                return translated;
            }
            if (ToTranslate == "' angewendet...")
            {
                translated = "'...";
                return translated;
            }
            if (ToTranslate == "Konfiguration anwenden")
            {
                translated = "Applying configuration";
                return translated;
            }
            if (ToTranslate == "Bitte Computernamen eingeben.")
            {
                translated = "Please specify a computer name.";
                return translated;
            }
            if (ToTranslate == "Änderungen werden gespeichert")
            {
                translated = "Saving configuration";
                return translated;
            }
            if (ToTranslate == "Konfiguration speichern")
            {
                translated = "Saving configuration";
                return translated;
            }
            if (ToTranslate == "Alle Benutzer/Computer mit USB-Vollzugriff")
            {
                translated = "Users/computerts with USB full access";
                return translated;
            }
            if (ToTranslate == "Schließen")
            {
                translated = "Close";
                return translated;
            }
            if (ToTranslate == "Alle PowerUser")
            {
                translated = "PowerUsers";
                return translated;
            }
            if (ToTranslate == "Auf Computer anwenden")
            {
                translated = "Apply to computer";
                return translated;
            }
            if (ToTranslate == "Suche...")
            {
                translated = "Search...";
                return translated;
            }
            if (ToTranslate == "_Suchen...                    STRG-F")
            {
                translated = "_Find...                    CTRL-F";
                return translated;
            }
            if (ToTranslate == "Es wird versucht, auf die Freigabe \\\\<Server>\\devicesRW$ zuzugreifen, jedoch ist der Servername unbekannt.")
            {
                translated = "No access to share \\\\<Server>\\devicesRW$ because the server name is unknown.";
                return translated;
            }
            if (ToTranslate == "Im Verzeichnis ")
            {
                translated = "Please copy a valid USBSecure.ini with entry \"Server = <Servername>\" into folder ";
                return translated;
            }
            if (ToTranslate == " wird die Datei USBSecure.ini mit dem Eintrag \"Server = <Servername>\" erwartet.")
            {
                translated = ".";
                return translated;
            }
            if (ToTranslate == "Eine Vorgängerversion dieser Datei wiederherstellen")
            {
                translated = "Restore a previous version";
                return translated;
            }
            if (ToTranslate == "Kopie der Datei im Editor öffnen zum Vergleichen, Kopieren, ...")
            {
                translated = "Open a copy of this file in editor";
                return translated;
            }
            if (ToTranslate == "Objekt hinzufügen (Benutzer oder Computer)")
            {
                translated = "Add object (user or computer)";
                return translated;
            }
            if (ToTranslate == "Benutzer oder Computer löschen")
            {
                translated = "Delete user or computer";
                return translated;
            }
            if (ToTranslate == "_Auswertung starten...")
            {
                translated = "_Create report...";
                return translated;
            }
            if (ToTranslate == "Bitte starten Sie USBSecure Admin neu.")
            {
                translated = "Please restart USBSecure Admin.";
                return translated;
            }
            if (ToTranslate == "Kein Zugriff auf Konfigurationsdateien. Es wird auf Verbindung gewartet...")
            {
                translated = "No access to configuration files. Waiting for connection...";
                return translated;
            }
            if (ToTranslate == "Bitte kopieren Sie die Dateien aus dem Verzeichnis Tools\\DeviceTool des Installationsmediums in das Verzeichnis ")
            {
                translated = "Please copy the files from folder Tools\\DeviceTool into folder ";
                return translated;
            }
            if (ToTranslate == ", um DeviceTool nutzen zu können.")
            {
                translated = " to use DeviceTool.";
                return translated;
            }
            if (ToTranslate == "Temporäre USB-Freischaltung")
            {
                translated = "Enable USB device temporarily";
                return translated;
            }
            if (ToTranslate == " wurde gestartet von ")
            {
                translated = " started by ";
                return translated;
            }
            if (ToTranslate == " wurde neu angelegt von ")
            {
                translated = " was newly created by ";
                return translated;
            }
            if (ToTranslate == " wurde gespeichert (")
            {
                translated = " saved (";
                return translated;
            }
            if (ToTranslate == " Objekt[e]) von ")
            {
                translated = " object[s]) by ";
                return translated;
            }
            if (ToTranslate == "Der Bereich für alle Benutzer [AllUsers] enthält keinen Text.")
            {
                translated = "[AllUsers] doesn't contain any text.";
                return translated;
            }
            if (ToTranslate == "Achtung")
            {
                translated = "Warning";
                return translated;
            }
            if (ToTranslate == "DeviceTool starten")
            {
                translated = "Open DeviceTool";
                return translated;
            }
            if (ToTranslate == "Datei im Editor betrachten")
            {
                translated = "View with editor";
                return translated;
            }
            if (ToTranslate == "Speichern erforderlich (Strg-S)")
            {
                translated = "Saving necessary (Ctrl-S)";
                return translated;
            }
            if (ToTranslate == "Speichern (Strg-S)")
            {
                translated = "Save (Ctrl-S)";
                return translated;
            }
            if (ToTranslate == "Textsuche")
            {
                translated = "Search in text";
                return translated;
            }

            if (ToTranslate == "Rückgängig")
            {
                translated = "Undo";
                return translated;
            }
            if (ToTranslate == "Wiederholen")
            {
                translated = "Redo";
                return translated;
            }
            if (ToTranslate == "Temporäre USB-Freigabe erstellen")
            {
                translated = "Enable USB device temporarily";
                return translated;
            }
            if (ToTranslate == "Temporär")
            {
                translated = "Temporary";
                return translated;
            }
            if (ToTranslate == "USB-Geräte temporär freischalten")
            {
                translated = "Enable USB devices temporarily";
                return translated;
            }
            if (ToTranslate == "Temporäre Freischaltung")
            {
                translated = "Enable USB devices temporarily";
                return translated;
            }
            if (ToTranslate == "Schalten Sie USB-Geräte für einen bestimmten Benutzer zeitlich begrenzt frei.")
            {
                translated = "Enable USB devices for a specific user for a limited time.";
                return translated;
            }
            if (ToTranslate == "Aus Zwischenablage")
            {
                translated = "From Clipboard";
                return translated;
            }
            if (ToTranslate == "Benutzer")
            {
                translated = "User";
                return translated;
            }
            if (ToTranslate == "Tragen Sie hier den Benutzer ein, für den das USB-Gerät / die USB-Geräte temporär freigeschaltet werden soll. Beispiel: mueller")
            {
                translated = "Enter the user for whom the USB device(s) is/are to be temporarily enabled here. Example: miller";
                return translated;
            }
            if (ToTranslate == "Wird benötigt, um die Freischaltung direkt anzuwenden. Lassen Sie das Feld leer, wenn Sie den Computernamen nicht kennen. Beispiel: PC1234")
            {
                translated = "Required to enable the device directly. Leave the field empty if you do not know the computer name. Example: PC1234";
                return translated;
            }
            if (ToTranslate == "USB-Gerät(e)")
            {
                translated = "USB device(s)";
                return translated;
            }
            if (ToTranslate == "Tragen Sie hier bis zu 16 USB-Geräte ein, die temporär freigeschaltet werden sollen. Ein Gerät pro Zeile. Beispiel: vid_1234&pid_5678")
            {
                translated = "Enter up to 16 USB devices here that are to be temporarily enabled. One device per line. Example: vid_1234&pid_5678";
                return translated;
            }
            if (ToTranslate == "Startdatum")
            {
                translated = "Start date";
                return translated;
            }
            if (ToTranslate == "Startuhrzeit")
            {
                translated = "Start time";
                return translated;
            }
            if (ToTranslate == "Dauer (Min.)")
            {
                translated = "Duration (minutes)";
                return translated;
            }
            if (ToTranslate == "Aus Notification-Mail einfügen")
            {
                translated = "Paste from notification mail";
                return translated;
            }
            if (ToTranslate == "jetzt")
            {
                translated = "now";
                return translated;
            }
            if (ToTranslate == "Sie haben ")
            {
                translated = "You have deleted ";
                return translated;
            }
            if (ToTranslate == " Zeilen gelöscht. Soll die Konfiguration wirklich gespeichert werden?")
            {
                translated = " lines. Are you sure you want to save the configuration?";
                return translated;
            }
            if (ToTranslate == "Warnung")
            {
                translated = "Warning";
                return translated;
            }
            if (ToTranslate == "Kein geeigneter Text in Zwischenablage. Bitte verwenden Sie den Text aus einer Notification-Mail oder einer Notification-Datei.")
            {
                translated = "No suitable text in clipboard. Please use the text from a notification mail or a notification file.";
                return translated;
            }
            if (ToTranslate == "USBSecure-Admin wurde beendet von ")
            {
                translated = "USBSecure-Admin was terminated by ";
                return translated;
            }
            if (ToTranslate == " ist in Verwendung und wird schreibgeschützt geöffnet")
            {
                translated = " is in use and will be opened in read-only mode";
                return translated;
            }
            if (ToTranslate == "Kein geeigneter Text in Zwischenablage. Bitte verwenden Sie den Text aus einer Notification-Mail oder einer Notification-Datei.")
            {
                translated = "No suitable text in clipboard. Please use the text from a notification mail or a notification file.";
                return translated;
            }
            if (ToTranslate == "Objekt ")
            {
                translated = "Object ";
                return translated;
            }
            if (ToTranslate == " wurde gelöscht von ")
            {
                translated = " deleted by ";
                return translated;
            }
            if (ToTranslate == " wurde hinzugefügt von ")
            {
                translated = " added by ";
                return translated;
            }
            if (ToTranslate == "_Speichern")
            {
                translated = "_Save";
                return translated;
            }
            if (ToTranslate == "Ungültiger Zeitraum.")
            {
                translated = "Invalid period.";
                return translated;
            }
            if (ToTranslate == "Der Zeitraum liegt in der Vergangenheit.")
            {
                translated = "The period is in the past.";
                return translated;
            }
            if (ToTranslate == " wurde erstellt (")
            {
                translated = " has been created (";
                return translated;
            }
            if (ToTranslate == " Min.) von ")
            {
                translated = " min.) by ";
                return translated;
            }
            if (ToTranslate == "Temporäre Freigabe für Benutzer ")
            {
                translated = "Temporary USB activation for user ";
                return translated;
            }
            if (ToTranslate == "Bitte mindestens 1 USB-Gerät angegeben.")
            {
                translated = "Please specify at least 1 USB device.";
                return translated;
            }
            if (ToTranslate == "Ein Benutzer muss angegeben werden.")
            {
                translated = "Please specify a user.";
                return translated;
            }
            if (ToTranslate == "Abbrechen")
            {
                translated = "Cancel";
                return translated;
            }
            if (ToTranslate == "Notify-Verzeichnis öffnen")
            {
                translated = "Open Notify folder";
                return translated;
            }
            if (ToTranslate == " von ")
            {
                translated = " by ";
                return translated;
            }
            if (ToTranslate == "Konfiguration angewendet auf ")
            {
                translated = "Configuration applied to ";
                return translated;
            }
            if (ToTranslate == "Bitte geben Sie den Benutzer ohne Domäne an.")
            {
                translated = "Please provide username without domain.";
                return translated;
            }
            if (ToTranslate == "Nicht möglich für 'AllUsers'.")
            {
                translated = "Not possible for 'AllUsers'.";
                return translated;
            }
            if (ToTranslate == "")
            {
                translated = "";
                return translated;
            }
            if (ToTranslate == "")
            {
                translated = "";
                return translated;
            }
            return translated;
        }

        /// <summary>
        /// Clicking the placeholder label hides it and moves focus into the search box.
        /// </summary>
        private void LabelSearch_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LabelSearch.Visibility = Visibility.Hidden;
            this.TextBoxSuche.Focus();
            IncreaseTextBoxSuche();
        }

        /// <summary>
        /// Widened search box: moved left to x = 12 and 176 wide, over the hidden add and delete
        /// icons; DecreaseTextBoxSuche restores x = 62 and width 126, the same 50 pixels back.
        /// </summary>
        private void IncreaseTextBoxSuche()
        {
            ImageNewUser.Visibility = Visibility.Hidden;
            ImageDeleteUser.Visibility = Visibility.Hidden;
            TextBoxSuche.Margin = new Thickness(12, 112, 0, 0);
            TextBoxSuche.Width = 176;
        }

        private void DecreaseTextBoxSuche()
        {
            ImageNewUser.Visibility = Visibility.Visible;
            ImageDeleteUser.Visibility = Visibility.Visible;
            TextBoxSuche.Margin = new Thickness(62, 112, 0, 0);
            TextBoxSuche.Width = 126;
            MenuItemPowerUser.IsEnabled = true;
            MenuItemFullAccess.IsEnabled = true;
        }

        private void LabelSearch_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.IBeam;
        }

        private void LabelSearch_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
        private void TextBoxAusgabePreviewMouseDown_Event(object sender, MouseButtonEventArgs e)
        {
            RenewSearchWindow();
        }

        /// <summary>
        /// When a search window exists, the caret is read at Background priority, after the click
        /// has moved it, and the search window's static state is reset so the next search starts
        /// from there.
        /// </summary>
        private void RenewSearchWindow()
        {
            if (searchWindow != null)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
               {
                   this.textBoxAusgabeCursorStartPos = TextBoxAusgabe.SelectionStart;
                   SearchTextWindow.firstTime = true;
                   SearchTextWindow.newStartIndx = 0;
               }));
            }

        }

        /// <summary>
        /// InstallLanguage '0407' is the German (Germany) language id; any other value selects
        /// English.
        /// </summary>
        private void GetOsDefaultLanguage()
        {
            if (Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Language").GetValue("InstallLanguage").ToString() == "0407")
            {
                USBSecure_Language = "german";
            }
            else
                USBSecure_Language = "english";
        }

        /// <summary>
        /// Reads every *.heartbeat file under devicesRW$\Server, oldest first by creation time, so
        /// the labels end up showing the newest file. The offsets skip the key and one space:
        /// 'USBSecure Server Name:' is 22 characters, so Substring(23) starts at the value.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (Directory.Exists(gl_DevicesRwPath + "\\Server"))
            {
                string zeile = "";
                try
                {
                    foreach (FileInfo item in Directory.GetFiles(gl_DevicesRwPath + "\\Server", "*.heartbeat").Select(fn => new FileInfo(fn)).OrderBy(f => f.CreationTime))
                    {
                        StreamReader sr1 = new StreamReader(item.ToString(), Encoding.Default);
                        zeile = "";
                        while (sr1.Peek() != -1)
                        {
                            zeile = sr1.ReadLine();
                            if (zeile.StartsWith("USBSecure Server Heartbeat:"))
                            {
                                gl_HeartbeatLastHeartbeat = zeile.Substring(28);
                                LabelLastHeartbeat.Content = gl_HeartbeatLastHeartbeat;
                            }
                            if (zeile.StartsWith("USBSecure Server Name:"))
                            {
                                gl_HeartbeatServerName = zeile.Substring(23);
                                LabelServerName.Content = gl_HeartbeatServerName;
                            }
                            if (zeile.StartsWith("USBSecure Server Version:"))
                            {
                                gl_HeartbeatServerVersion = zeile.Substring(26);
                                LabelServerVersion.Content = gl_HeartbeatServerVersion;
                            }
                            if (zeile.StartsWith("USBSecure Server Path:"))
                            {
                                gl_HeartbeatServerPath = zeile.Substring(23);
                            }
                        }
                        sr1.Close();

                        // A file not written during the last 10 seconds counts as a stopped server
                        // (red icon); otherwise the icon is green.
                        DateTime lastWriteTime;
                        lastWriteTime = DateTime.Now;
                        lastWriteTime = lastWriteTime.AddSeconds(-10);

                        if (item.LastWriteTime < lastWriteTime)
                            SwitchServerIconToRed();
                        else
                            SwitchServerIconToGreen();
                        // The server path is shown as an administrative share: 'D:\USBSecure' on
                        // 'srv01' becomes '\\srv01\D$\USBSecure'.
                        LabelLocation.Content = "\\\\" + gl_HeartbeatServerName + "\\" + gl_HeartbeatServerPath.Replace(":", "$");
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs every 100 ms: performs the pending first read, counts down gl_GiveFocusToListBox
        /// and, every 20th tick, lists *.cfg in the configuration folder to detect a lost
        /// connection.
        /// </summary>
        private void dispatcherTimer100_Tick(object sender, EventArgs e)
        {
            if (this.gl_ReadFileNow == true)
            {
                this.gl_ReadFileNow = false;
                ReadFile(cfg_file);
                DisplayUserNames();
                UndoCacheLeeren();
            }

            if (gl_GiveFocusToListBox > 0)
            {
                gl_GiveFocusToListBox = gl_GiveFocusToListBox - 1;

                if (gl_GiveFocusToListBox < 1)
                {
                    // ScrollIntoView keeps the restored selection visible in the list.
                    ListBoxWahl.Focus();
                    ListBoxWahl.ScrollIntoView(ListBoxWahl.SelectedItem);
                }
            }

            // Netzwerk-Check nur alle x Sekunden
            gl_NetworkCheckCounter = gl_NetworkCheckCounter + 1;
            // The counter only throttles the share check below; other parts of this tick run on
            // every tick.
            if (gl_NetworkCheckCounter >= 20)
            {
                gl_NetworkCheckCounter = 0;

                try
                {
                    int lastpos = (gl_CfgPath + "\\" + cfg_file).LastIndexOf("\\");
                    if (lastpos > -1)
                    {
                        // A successful listing shows the share is reachable; it resets the failure
                        // count and lifts the blockade if one is active.
                        String[] aryFiles = Directory.GetFiles((gl_CfgPath + "\\" + cfg_file).Substring(0, lastpos), "*.cfg");
                        gl_NoNetworkAvailable = 0;
                        if (this.gl_NoNetworkBlockade == true)
                            DisableNoNetworkBlockade();
                    }
                }
                catch (Exception)
                {
                    // Three failed checks in a row, about six seconds at 20 ticks of 100 ms,
                    // disable editing.
                    gl_NoNetworkAvailable = gl_NoNetworkAvailable + 1;
                    if (gl_NoNetworkAvailable >= 3)
                    {
                        EnableNoNetworkBlockade();
                    }
                }
            }
        }

        /// <summary>
        /// Loads a file from gl_CfgPath into gl_CfgZeilen and the editor. If FileInUse reports
        /// another holder, editing is disabled and the file is read through a stream that is closed
        /// afterwards; otherwise the StreamReader stays open in GlobalStreamReader until a save or
        /// switch closes it. Each line gets Environment.NewLine appended, so a 3-line file gives
        /// text ending in a line break and gl_OldLineCount = 3. Any error sets gl_CfgFileNotFound
        /// and shows the message.
        /// </summary>
        public void ReadFile(string MyFile)
        {
            try
            {
                FileStream fs2;
                string zeile;
                string completetext = "";

                gl_CfgZeilen.Clear();
                if (FileInUse())
                {
                    enable_buttons = false;
                    ChangeButtonStatus();
                    // FileShare.ReadWrite lets the other holder keep its handle and write while
                    // this read runs.
                    fs2 = File.Open(gl_CfgPath + "\\" + MyFile, FileMode.Open,
                            FileAccess.Read, FileShare.ReadWrite);

                    this.GlobalStreamReader = new StreamReader(fs2, Encoding.Default);
                    while (this.GlobalStreamReader.Peek() != -1)
                    {
                        zeile = this.GlobalStreamReader.ReadLine();
                        gl_CfgZeilen.Add(zeile);
                        completetext = completetext + zeile + Environment.NewLine;
                    }
                    fs2.Close();
                }
                else
                {
                    this.GlobalStreamReader = new StreamReader(gl_CfgPath + "\\" + MyFile, Encoding.Default);
                    while (this.GlobalStreamReader.Peek() != -1)
                    {
                        zeile = this.GlobalStreamReader.ReadLine();
                        gl_CfgZeilen.Add(zeile);
                        completetext = completetext + zeile + Environment.NewLine;
                    }
                }

                gl_CompleteCfgText = completetext;
                gl_OldLineCount = gl_CfgZeilen.Count;

                TextBoxAusgabe.Foreground = Brushes.Black;
                TextBoxAusgabe.TextAlignment = TextAlignment.Left;
                TextBoxAusgabe.Text = gl_CompleteCfgText;
            }

            catch (Exception ex)
            {
                gl_CfgFileNotFound = true;
                MessageBox.Show(ex.Message);
            }

        }

        private void MenuItemEvaluation_Click(object sender, RoutedEventArgs e)
        {
            ReportDlgBox rwin = new ReportDlgBox();
            rwin.mainWindowRef = this;
            rwin.Show();
        }

        /// <summary>
        /// Clicking any server status icon shows the server details panel; the device and tool
        /// icons hide it again.
        /// </summary>
        private void ImageServerGreen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = System.Windows.Visibility.Visible;
        }

        private void ImageServerRed_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = System.Windows.Visibility.Visible;
        }

        private void ImageServerGray_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.GridServer.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Green state: gl_ServerStatus = 'ok' makes ButtonStartStopServer_Click request a stop and
        /// the restart button active.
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
        /// Red state: gl_ServerStatus = 'notrunning' makes the start/stop button start the service
        /// remotely.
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
        /// Unknown state set right after a restart request; the next heartbeat tick turns it green
        /// or red.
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
        /// With a running server, stopping is requested by writing StopUsbSecureServer.flag into
        /// devicesRW$\Server. A stopped server is started with 'sc.exe "\\&lt;server&gt;" start
        /// USBSecureServer', waiting for sc.exe to finish; quotes are removed from the server name
        /// before it is placed inside quotes.
        /// </summary>
        private void ButtonStartStopServer_Click(object sender, RoutedEventArgs e)
        {
            if (gl_ServerStatus == "ok")
            {
                StreamWriter tempWriter = new StreamWriter(gl_DevicesRwPath + "\\Server\\StopUsbSecureServer.flag", false, Encoding.Default);
                tempWriter.WriteLine(" ");
                tempWriter.Close();

                SaveDlgBox mydialog = new SaveDlgBox("veryveryslow");
                mydialog.LabelText.Content = GetLanguageString("Serverdienst wird beendet...");
                mydialog.Title = GetLanguageString("Server stoppen");
                mydialog.ShowDialog();
            }
            if (gl_ServerStatus == "notrunning")
            {
                try
                {
                    StartProcess("sc.exe", "\"\\\\" + gl_HeartbeatServerName.Replace("\"", "") + "\" start USBSecureServer", true);

                    SaveDlgBox mydialog = new SaveDlgBox("veryslow");
                    mydialog.LabelText.Content = GetLanguageString("Serverdienst wird gestartet...");
                    mydialog.Title = GetLanguageString("Server starten");
                    mydialog.ShowDialog();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Restart is requested through RestartUsbSecureServer.flag; the icon turns gray until the
        /// next heartbeat tick decides again.
        /// </summary>
        private void ButtonRestartServer_Click(object sender, RoutedEventArgs e)
        {
            if (gl_ServerStatus == "ok")
            {
                try
                {
                    StreamWriter tempWriter = new StreamWriter(gl_DevicesRwPath + "\\Server\\RestartUsbSecureServer.flag", false, Encoding.Default);
                    tempWriter.WriteLine(" ");
                    tempWriter.Close();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
                SwitchServerIconToGray();
                SaveDlgBox mydialog = new SaveDlgBox("veryslow");
                mydialog.LabelText.Content = GetLanguageString("Server wird neu gestartet...");
                mydialog.Title = GetLanguageString("Server neu starten");
                mydialog.ShowDialog();
            }
        }

        /// <summary>
        /// Shows the administrative-share path of the server folder, then opens USBSecureServer.log
        /// from there in Notepad without waiting.
        /// </summary>
        private void ButtonLogfile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string tempString = "\\\\" + gl_HeartbeatServerName + "\\" + gl_HeartbeatServerPath.Replace(":", "$");
                System.Windows.MessageBox.Show(tempString);
                StartProcess("notepad.exe", "\"" + tempString + "\\USBSecureServer.log\"", false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts tools\DeviceTool.exe below owndir with the apply box text as its argument; if the
        /// start fails, the message says where to copy the tool.
        /// </summary>
        private void ImageDeviceTool_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string value = ComboBoxApply.Text;
            try
            {
                System.Diagnostics.Process.Start(owndir + "\\tools\\DeviceTool.exe", value);
            }
            catch (Exception)
            {
                MessageBox.Show(GetLanguageString("Bitte kopieren Sie die Dateien aus dem Verzeichnis Tools\\DeviceTool des Installationsmediums in das Verzeichnis ") + owndir + "\\Tools" + GetLanguageString(", um DeviceTool nutzen zu können."));
            }
        }

        /// <summary>
        /// Scrolls so the selection sits near the top of the editor. The first term is the offset
        /// change that would centre the selection's midpoint; adding half of ActualHeight and
        /// subtracting 30 pushes it further. With viewport and ActualHeight both 400, the selection
        /// ends up about 400/2 - 400/2 + 30 = 30 pixels below the top edge.
        /// </summary>
        private void ScrollToSelectedPosition()
        {
            var start = TextBoxAusgabe.GetRectFromCharacterIndex(TextBoxAusgabe.SelectionStart);
            var end = TextBoxAusgabe.GetRectFromCharacterIndex(TextBoxAusgabe.SelectionStart + TextBoxAusgabe.SelectionLength);

            var lineHeight = TextBoxAusgabe.ActualHeight;
            TextBoxAusgabe.ScrollToVerticalOffset(((start.Top + end.Bottom - TextBoxAusgabe.ViewportHeight) / 2) + TextBoxAusgabe.VerticalOffset + (lineHeight / 2) - 30);
        }

        private void msg(string MyText)
        {
            System.Windows.MessageBox.Show(MyText);
        }

        /// <summary>
        /// Rebuilds ListBoxWahl from gl_CfgZeilen. Each line loses its comment after '#' and all
        /// tabs and spaces, so '[ user 1 ] # note' becomes '[user1]'. In usb.cfg and bluetooth.cfg
        /// only bracketed lines are objects and appear without brackets; in other files every
        /// non-empty line is an object. The search text filters by case-insensitive substring, but
        /// anzahl_benutzer counts every object except AllUsers, shown or not.
        /// </summary>
        public void DisplayUserNames()
        {
            LabelUsername.Content = "";

            anzahl_benutzer = 0;
            this.ListBoxWahl.Items.Clear();
            ListBoxWahl.Refresh();

            for (int i = 0; i < gl_CfgZeilen.Count; i++)
            {
                string einzelneZeile = gl_CfgZeilen[i];
                int pos = einzelneZeile.IndexOf("#");
                if (pos > -1)
                {
                    einzelneZeile = einzelneZeile.Substring(0, pos);
                }
                einzelneZeile = einzelneZeile.Replace("\t", " ");
                einzelneZeile = einzelneZeile.Replace(" ", "");

                if ((this.cfg_file.ToLower() == "usb.cfg") || (this.cfg_file.ToLower() == "bluetooth.cfg"))
                {
                    if (einzelneZeile.StartsWith("[") && einzelneZeile.EndsWith("]"))
                    {
                        string suchstring = this.TextBoxSuche.Text.Trim().ToLower();
                        if (suchstring != "")
                        {
                            einzelneZeile = einzelneZeile.Substring(1, einzelneZeile.Length - 2);
                            if (einzelneZeile.ToLower().Contains(suchstring))
                            {
                                this.ListBoxWahl.Items.Add(einzelneZeile);
                            }
                            if (einzelneZeile.ToLower() != "allusers")
                                anzahl_benutzer++;
                        }
                        else
                        {
                            einzelneZeile = einzelneZeile.Substring(1, einzelneZeile.Length - 2);
                            this.ListBoxWahl.Items.Add(einzelneZeile);
                            if (einzelneZeile.ToLower() != "allusers")
                                anzahl_benutzer++;
                        }
                    }
                }
                else
                {
                    if (einzelneZeile.Length > 0)
                    {
                        string suchstring = this.TextBoxSuche.Text.Trim().ToLower();
                        if (suchstring != "")
                        {
                            if (einzelneZeile.ToLower().Contains(suchstring))
                            {
                                this.ListBoxWahl.Items.Add(einzelneZeile);
                            }
                            if (einzelneZeile.ToLower() != "allusers")
                                anzahl_benutzer++;
                        }
                        else
                        {

                            this.ListBoxWahl.Items.Add(einzelneZeile);
                            if (einzelneZeile.ToLower() != "allusers")
                                anzahl_benutzer++;
                        }
                    }
                }
            }
            // Buttons are re-enabled unless FileInUse put the file in read-only mode.
            if (file_in_use == false)
            {
                enable_buttons = true;
                ChangeButtonStatus();
            }

            this.LabelDateiname.Content = "  " + anzahl_benutzer + GetLanguageString(" Objekt(e)   |   ") + gl_CfgPath + "\\" + cfg_file;
            if (gl_ForScreenshot)
            {
                if (gl_CfgPath.Contains("\\HOST01.example\\"))
                {
                    this.LabelDateiname.Content = this.LabelDateiname.Content.ToString().Replace("HOST01.example", "fileserver1");
                }
            }

            try
            {
                // With an active filter the list can be empty while anzahl_benutzer is positive;
                // the try catches that case.
                if (anzahl_benutzer > 0)
                    ListBoxWahl.ScrollIntoView(ListBoxWahl.Items[0]);
            }
            catch (Exception)
            {
            }
            // The AllUsers warning is refreshed for the current text.
            this.CheckForAllUsers();

        }

        /// <summary>
        /// Replaces gl_CfgZeilen with the editor text split on Environment.NewLine. Text ending in
        /// a line break yields an extra empty last entry: 'a\r\nb\r\n' gives 'a', 'b', ''.
        /// gl_CompleteCfgText is rebuilt from those lines.
        /// </summary>
        private void ZeilenAktualisieren_AnhandTextBox()
        {
            string currZeile;
            string completetext = "";

            gl_CfgZeilen.Clear();
            string[] zeilen = TextBoxAusgabe.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (string aktuelleZeile in zeilen)
            {
                currZeile = aktuelleZeile;
                gl_CfgZeilen.Add(currZeile);
                completetext = completetext + currZeile + Environment.NewLine;
            }
            gl_CompleteCfgText = completetext;
        }

        /// <summary>
        /// Returns the object name a line declares, or an empty string. The comment and all
        /// whitespace are removed first; in usb.cfg and bluetooth.cfg only a '[...]' line counts
        /// and its brackets are dropped, so '[ user1 ] # x' gives 'user1' and 'entry' gives ''. In
        /// other files any non-empty remainder is returned.
        /// </summary>
        public string ZeileIstUser(string MyZeile)
        {
            string MyResult = "";

            int pos = MyZeile.IndexOf("#");
            if (pos > -1)
            {
                MyZeile = MyZeile.Substring(0, pos);
            }
            MyZeile = MyZeile.Replace("\t", " ");
            MyZeile = MyZeile.Replace(" ", "");

            if ((cfg_file.ToLower() == "usb.cfg") || (cfg_file.ToLower() == "bluetooth.cfg"))
            {
                if (MyZeile.StartsWith("[") && MyZeile.EndsWith("]"))
                {
                    MyZeile = MyZeile.Substring(1, MyZeile.Length - 2);
                }
                else
                {
                    MyZeile = "";
                }
            }

            if (MyZeile.Trim().Length > 0)
            {
                MyResult = MyZeile;
            }
            return MyResult;
        }

        private void TextBoxAusgabe_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Up and Down are handled by hand: Down adds one to the index, Up stops at 0. Tab puts a
        /// caret at the selected header in the editor instead of moving to the next control.
        /// </summary>
        private void ListBoxWahl_PreviewKeyDown(object sender,
                                                KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                int index = ListBoxWahl.SelectedIndex;
                index = index + 1;
                ListBoxWahl.SelectedIndex = index;
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                int index = ListBoxWahl.SelectedIndex;
                if (index > 0)
                    index = index - 1;
                ListBoxWahl.SelectedIndex = index;
                e.Handled = true;
            }
            if (e.Key == Key.Tab)
            {
                TextBoxAusgabe.Focus();
                TextBoxAusgabe.Select(gl_StartIndexSelectedText, 0);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shortly after a list selection the editor holds focus; arrow keys during that time go
        /// back to the list.
        /// </summary>
        private void TextBoxAusgabe_PreviewKeyDown(object sender, KeyEventArgs e)
        {


            if (e.Key == Key.Down && gl_GiveFocusToListBox > 0)
            {
                ListBoxWahl.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Up && gl_GiveFocusToListBox > 0)
            {
                ListBoxWahl.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Turning the wheel collapses a header highlight left by the list, as a click does.
        /// </summary>
        private void TextBoxAusgabe_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (gl_WeComeFromListbox == true)
            {
                TextBoxAusgabe.Select(gl_StartIndexSelectedText, 0);
                gl_WeComeFromListbox = false;
                ComboBoxApply.Focus();
                TextBoxAusgabe.Focus();
            }
        }

        private bool CfgIsUsbOrBth()
        {
            bool result = false;
            if (cfg_file.ToLower() == "usb.cfg" || cfg_file.ToLower() == "bluetooth.cfg")
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Shows the missing-AllUsers warning for usb.cfg and bluetooth.cfg when no line declares
        /// an object named AllUsers in any case, and hides it for other files. A disabled editor,
        /// as after FileExist failed, does not make the warning appear here.
        /// </summary>
        private void CheckForAllUsers()
        {
            if (!CfgIsUsbOrBth())
            {
                LabelWarning.Visibility = Visibility.Hidden;
                return;
            }

            this.ZeilenAktualisieren_AnhandTextBox();
            bool hasAllUsers = false;

            foreach (string zeile in gl_CfgZeilen)
            {
                if (this.ZeileIstUser(zeile).ToLower() == "allusers")
                {
                    hasAllUsers = true;
                    break;
                }
            }

            if (hasAllUsers == false)
            {
                if (TextBoxAusgabe.IsEnabled)
                    LabelWarning.Visibility = Visibility.Visible;
            }

            if (hasAllUsers == true)
            {
                LabelWarning.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns the part of the line before the first '#', or the line unchanged when it has
        /// none.
        /// </summary>
        public string KommentarEntfernt(string zeile)
        {
            string resultStr = zeile;
            int posChar = zeile.IndexOf("#");
            if (posChar > -1)
            {
                resultStr = zeile.Substring(0, posChar);
            }

            return resultStr;
        }

        /// <summary>
        /// Enumerates all user accounts in the current user's domain and appends one line per
        /// account, 'samAccountName | givenName sn | displayName', with each missing attribute left
        /// out, e.g. 'user1 | First Last | Last, First'. Each append takes the list lock because
        /// ShowUserDetails reads at the same time. Any failure, such as a machine outside a domain,
        /// ends the enumeration silently and gl_DomainUsersComplete stays false.
        /// </summary>
        private void CreateDomainUserList()
        {
            try
            {
                using (PrincipalContext adDomain = new PrincipalContext(ContextType.Domain, System.Environment.UserDomainName))
                {
                    using (PrincipalSearcher searcher = new PrincipalSearcher(new UserPrincipal(adDomain)))
                    {
                        Console.WriteLine("Start");
                        gl_DomainUsersComplete = false;
                        foreach (var result in searcher.FindAll())
                        {
                            DirectoryEntry de = result.GetUnderlyingObject() as DirectoryEntry;
                            string dataString = "";
                            if (de.Properties["samAccountName"].Value != null)
                            {
                                dataString = dataString + de.Properties["samAccountName"].Value + " | ";
                            }
                            if (de.Properties["givenName"].Value != null)
                            {
                                dataString = dataString + de.Properties["givenName"].Value + " ";
                            }
                            if (de.Properties["sn"].Value != null)
                            {
                                dataString = dataString + de.Properties["sn"].Value + " | ";
                            }
                            if (de.Properties["displayName"].Value != null)
                            {
                                dataString = dataString + de.Properties["displayName"].Value;
                            }

                            lock (gl_DomainUserList)
                            {
                                gl_DomainUserList.Add(dataString);
                            }
                        }
                    }
                }
                Console.WriteLine("Fertig.");
                gl_DomainUsersComplete = true;
                Console.ReadLine();
            }
            catch (Exception)
            {
               
            }


        }

        /// <summary>
        /// Shows the directory line that starts with the name plus ' |', ignoring case, so 'user1'
        /// does not match 'user10'. If nothing matches while the enumeration is still running, a
        /// placeholder says the information is not yet available; after completion the label stays
        /// empty.
        /// </summary>
        private void ShowUserDetails(string MyUsername)
        {
            try
            {
                this.LabelUsername.Content = "";
                lock (gl_DomainUserList)
                {
                    for (int i = 0; i < gl_DomainUserList.Count; i++)
                    {
                        if (gl_DomainUserList[i].ToLower().StartsWith(MyUsername.ToLower() + " |"))
                        {
                            this.LabelUsername.Content = gl_DomainUserList[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            if (this.LabelUsername.Content.ToString() == "" && gl_DomainUsersComplete == false)
            {
                this.LabelUsername.Content = GetLanguageString("- Benutzerinformation noch nicht verfügbar -");
            }
        }

        private void TextBoxAusgabe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// A click collapses a header highlight left by the list before the click is processed.
        /// </summary>
        private void TextBoxAusgabe_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (gl_WeComeFromListbox == true)
            {
                TextBoxAusgabe.Select(gl_StartIndexSelectedText, 0);
                gl_WeComeFromListbox = false;
                ComboBoxApply.Focus();
                TextBoxAusgabe.Focus();
            }
        }

        /// <summary>
        /// Clicking the search box selects its whole text so typing replaces the old filter.
        /// </summary>
        private void TextBoxSuche_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.TextBoxSuche.SelectAll();
        }

        /// <summary>
        /// The clear button empties the search, which refilters through TextBoxSuche_TextChanged,
        /// and restores the narrow search box.
        /// </summary>
        private void ImageX_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBoxSuche.Text = "";
            ImageX.Visibility = System.Windows.Visibility.Hidden;
            LabelSearch.Visibility = System.Windows.Visibility.Visible;
            ListBoxWahl.Focus();
            DecreaseTextBoxSuche();
        }

        /// <summary>
        /// Switching IsUndoEnabled off discards the undo stack; switching it on again starts an
        /// empty history.
        /// </summary>
        public void UndoCacheLeeren()
        {
            TextBoxAusgabe.IsUndoEnabled = false;
            TextBoxAusgabe.IsUndoEnabled = true;
        }

        /// <summary>
        /// Undo changes the text, so the lines and the object list are resynchronised after it.
        /// </summary>
        private void SchrittZurueck()
        {
            TextBoxAusgabe.Focus();
            TextBoxAusgabe.Undo();
            this.ZeilenAktualisieren_AnhandTextBox();
            DisplayUserNames();
        }

        /// <summary>
        /// Redo counterpart of SchrittZurueck, with the same resync afterwards.
        /// </summary>
        private void SchrittVorwaerts()
        {
            TextBoxAusgabe.Focus();
            TextBoxAusgabe.Redo();
            this.ZeilenAktualisieren_AnhandTextBox();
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
        /// The green 'save needed' icon and the plain save icon share one place; each switch shows
        /// one and hides the other.
        /// </summary>
        public void SwitchSaveImageToGreen()
        {
            this.ImageSave.Visibility = System.Windows.Visibility.Hidden;
            ImageSaveNecessary.Visibility = System.Windows.Visibility.Visible;
        }

        public void SwitchSaveImageToWhite()
        {
            this.ImageSave.Visibility = System.Windows.Visibility.Visible;
            ImageSaveNecessary.Visibility = System.Windows.Visibility.Hidden;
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
        /// Disables editing, file switching, the list and restore while the share cannot be
        /// reached, and shows the waiting message. If the editor shows the file-not-found text, the
        /// 100 ms timer is stopped, the user is asked to restart and the process exits.
        /// </summary>
        private void EnableNoNetworkBlockade()
        {
            gl_NoNetworkBlockade = true;
            TextBoxInfo.Visibility = System.Windows.Visibility.Visible;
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
        /// Undoes EnableNoNetworkBlockade control by control once the share can be listed again.
        /// </summary>
        private void DisableNoNetworkBlockade()
        {
            gl_NoNetworkBlockade = false;
            TextBoxInfo.Visibility = System.Windows.Visibility.Hidden;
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

        /// <summary>
        /// Opens the temporary-enable dialog prefilled with the selected object, or with an empty
        /// user when nothing is selected.
        /// </summary>
        private void ImageTempDevice_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string structuredString = "";
            if (ListBoxWahl.SelectedItems.Count > 0)
            {
                structuredString = ListBoxWahl.SelectedItems[0].ToString();
            }

            EnableTempDevice(structuredString);
        }

        /// <summary>
        /// Prefills the dialog with the current date and time, each part padded to two digits (7
        /// becomes '07'), 60 minutes and empty computer and device fields. When confirmed, it
        /// writes TempDevices---&lt;user&gt;.cfg into the configuration folder, requests a restart
        /// on the named computer and, when the start time has already passed, an immediate-apply
        /// flag.
        /// </summary>
        private void EnableTempDevice(string MyGivenUser)
        {
            TempDeviceDlgBox tempdevicedlg = new TempDeviceDlgBox();
            tempdevicedlg.Title = GetLanguageString("USB-Geräte temporär freischalten");
            tempdevicedlg.ButtonCancel.Content = GetLanguageString("Abbrechen");
            tempdevicedlg.TextBoxUser.Text = MyGivenUser;

            DateTime now = DateTime.Now;
            tempdevicedlg.TextBoxStartDay.Text = now.Day.ToString();
            if (tempdevicedlg.TextBoxStartDay.Text.Length < 2)
            {
                tempdevicedlg.TextBoxStartDay.Text = "0" + tempdevicedlg.TextBoxStartDay.Text;
            }
            tempdevicedlg.TextBoxStartMonth.Text = now.Month.ToString();
            if (tempdevicedlg.TextBoxStartMonth.Text.Length < 2)
            {
                tempdevicedlg.TextBoxStartMonth.Text = "0" + tempdevicedlg.TextBoxStartMonth.Text;
            }
            tempdevicedlg.TextBoxStartYear.Text = now.Year.ToString();
            tempdevicedlg.TextBoxHour.Text = now.Hour.ToString();
            if (tempdevicedlg.TextBoxHour.Text.Length < 2)
            {
                tempdevicedlg.TextBoxHour.Text = "0" + tempdevicedlg.TextBoxHour.Text;
            }
            tempdevicedlg.TextBoxMinute.Text = now.Minute.ToString();
            if (tempdevicedlg.TextBoxMinute.Text.Length < 2)
            {
                tempdevicedlg.TextBoxMinute.Text = "0" + tempdevicedlg.TextBoxMinute.Text;
            }
            tempdevicedlg.TextBoxDuration.Text = "60";
            tempdevicedlg.TextBoxComputer.Text = "";
            tempdevicedlg.TextBoxDevices.Text = "";

            tempdevicedlg.ShowDialog();

            if (tempdevicedlg.DialogResult != null)
            {
                if (tempdevicedlg.DialogResult.Value)
                {
                    // User and computer are lower-cased; an empty computer is stored as
                    // '<AnyComputer>', and device lines lose a 'usb\' prefix.
                    string user = tempdevicedlg.TextBoxUser.Text.Trim().ToLower();
                    string computername = tempdevicedlg.TextBoxComputer.Text.Trim().ToLower();
                    if (computername == "")
                    {
                        computername = "<AnyComputer>";
                    }
                    string devices = tempdevicedlg.TextBoxDevices.Text.Trim().ToLower();
                    devices = devices.Replace("usb\\", "");
                    // The devicesRW$ path is stored with backslashes turned into '|' and without
                    // the first two characters: '\\srv01\devicesRW$' becomes 'srv01|devicesRW$'.
                    string path = gl_DevicesRwPath.Replace("\\", "|");
                    if (path.Length > 2)
                    {
                        path = path.Substring(2);
                    }

                    try
                    {
                        // Seven lines in this order: user, computer, path, date day.month.year,
                        // time hour:minute, duration in minutes, devices.
                        StreamWriter tempWriter = new StreamWriter(gl_CfgPath + "\\TempDevices---" + user + ".cfg", false,
                                Encoding.Default);
                        tempWriter.WriteLine(user);
                        tempWriter.WriteLine(computername);
                        tempWriter.WriteLine(path);
                        tempWriter.WriteLine(tempdevicedlg.TextBoxStartDay.Text.Trim() + "." + tempdevicedlg.TextBoxStartMonth.Text.Trim() + "." + tempdevicedlg.TextBoxStartYear.Text.Trim());
                        tempWriter.WriteLine(tempdevicedlg.TextBoxHour.Text.Trim() + ":" + tempdevicedlg.TextBoxMinute.Text.Trim());
                        tempWriter.WriteLine(tempdevicedlg.TextBoxDuration.Text.Trim());
                        tempWriter.WriteLine(devices);

                        tempWriter.Close();

                        logg(GetLanguageString("Temporäre Freigabe für Benutzer ") + user
                                + GetLanguageString(" wurde erstellt (") + tempdevicedlg.TextBoxStartDay.Text.Trim() + "." + tempdevicedlg.TextBoxStartMonth.Text.Trim() + "." + tempdevicedlg.TextBoxStartYear.Text.Trim() + " " +
                                tempdevicedlg.TextBoxHour.Text.Trim() + ":" + tempdevicedlg.TextBoxMinute.Text.Trim()
                                + " / " + tempdevicedlg.TextBoxDuration.Text + GetLanguageString(" Min.) von ")
                                + own_username + " (" + own_hostname + ")");
                    }
                    catch (Exception ex)
                    {
                        // If the file cannot be written, no flags are written and no dialog
                        // follows.
                        MessageBox.Show(ex.Message);
                        return;
                    }

                    try
                    {
                        // Restart flag for the named computer; failures are ignored.
                        StreamWriter tempWriter = new StreamWriter(gl_DevicesRwPath + "\\ServiceRestart\\" + tempdevicedlg.TextBoxComputer.Text.Trim() + ".flag", false, Encoding.Default);
                        tempWriter.Close();
                    }
                    catch (Exception)
                    {
                    }


                    try
                    {
                        // The start is parsed with German culture as day.month.year hour:minute; a
                        // start earlier than now adds '<computer>-TempDevicesImmediately.flag',
                        // and parse errors skip this step.
                        var tempDeviceDate_2_compare = DateTime.Parse(tempdevicedlg.TextBoxStartDay.Text + "."
                            + tempdevicedlg.TextBoxStartMonth.Text + "." + tempdevicedlg.TextBoxStartYear.Text + " "
                                    + tempdevicedlg.TextBoxHour.Text + ":" + tempdevicedlg.TextBoxMinute.Text, new System.Globalization.CultureInfo("de-DE"));
                        int tempAdd = Int32.Parse(tempdevicedlg.TextBoxDuration.Text);
                        DateTime tempNow = DateTime.Now;
                        tempDeviceDate_2_compare.AddMinutes(tempAdd).CompareTo(tempNow);
                        if (tempDeviceDate_2_compare.CompareTo(tempNow) == -1)
                        {
                            try
                            {
                                StreamWriter tempWriter = new StreamWriter(gl_DevicesRwPath + "\\ServiceRestart\\" +
                                    tempdevicedlg.TextBoxComputer.Text.Trim() + "-TempDevicesImmediately.flag", false, Encoding.Default);
                                tempWriter.Close();
                            }

                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // The waiting dialog appears only when a real computer name was entered.
                    if ((tempdevicedlg.TextBoxComputer.Text.Trim() != "") && (tempdevicedlg.TextBoxComputer.Text.Trim().ToLower() != "<anycomputer>"))
                    {
                        SaveDlgBox mydialog = new SaveDlgBox("veryslow");
                        mydialog.LabelText.Content = GetLanguageString("Konfiguration wird auf '") + tempdevicedlg.TextBoxComputer.Text.Trim()
                                        + GetLanguageString("' angewendet...");
                        mydialog.Title = GetLanguageString("Konfiguration anwenden");
                        mydialog.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Warns before saving when more than 20 lines vanished. The editor text ends with a line
        /// break, which the TextBox counts as one more line, so LineCount - 1 is compared with
        /// gl_OldLineCount: a 100-line file cut to 75 lines gives 25 and a warning, 90 lines gives
        /// 10 and none. Returns Yes when no question is needed.
        /// </summary>
        private MessageBoxResult CheckForDeletedLines()
        {
            int lineCount = this.TextBoxAusgabe.LineCount - 1;
            int deletedLines = gl_OldLineCount - lineCount;
            MessageBoxResult result2 = MessageBoxResult.Yes;

            if (deletedLines > 20)
            {
                string messageString = GetLanguageString("Sie haben ") + deletedLines + GetLanguageString(" Zeilen gelöscht. Soll die Konfiguration wirklich gespeichert werden?");
                string messageTitle = GetLanguageString("Warnung");
                
                result2 = System.Windows.MessageBox.Show(messageString, messageTitle, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
            }

            return result2;
        }

        /// <summary>
        /// Handles the list context menu; the item is identified by its Name and needs a selected
        /// object.
        /// </summary>
        private void UsersContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if ((e.Source as MenuItem).Name == "EnableTempDeviceIVD")
            {
                if (ListBoxWahl.SelectedItems.Count == 0)
                    return;

                EnableTempDevice(ListBoxWahl.SelectedItems[0].ToString());

            }
        }
        /// <summary>
        /// Reads key=value lines from the ini in owndir. Keys 'server', 'logfile' and
        /// 'adminguilogging' match case-insensitively, and a later line for the same key overrides
        /// an earlier one. Logging is switched on unless the lower-cased value is exactly 'no'; a
        /// read error leaves the fields unchanged because they are assigned after the loop.
        /// </summary>
        private void ReadIni(string IniName)
        {
            string zeile = "";
            string ServerFromIni = "";
            string logfileFromIni = "";
            string AdminGuiLoggingFromIni = "";

            if (System.IO.File.Exists(owndir + "\\" + IniName))
            {
                try
                {
                    StreamReader sr = new StreamReader(owndir + "\\" + IniName, Encoding.Default);

                    while (sr.Peek() != -1)
                    {
                        zeile = sr.ReadLine();
                        if (zeile.Trim() == "")
                            continue;
                        ServerFromIni = GetIniLine(zeile, "server", ServerFromIni);
                        logfileFromIni = GetIniLine(zeile, "logfile", logfileFromIni);
                        AdminGuiLoggingFromIni = GetIniLine(zeile, "adminguilogging", AdminGuiLoggingFromIni);
                    }
                    sr.Close();

                    gl_ServerFromIni = ServerFromIni.Trim();
                    gl_LogfilePath = logfileFromIni.Trim();
                    gl_AdminGuiLogging = true;
                    if (AdminGuiLoggingFromIni.ToLower() == "no")
                        gl_AdminGuiLogging = false;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the text after the first '=' when the trimmed part before it equals the key,
        /// otherwise the previous value. 'Server = srv01' gives ' srv01' with its leading space,
        /// which callers trim; a line starting with '=' is skipped because lpos must be above 0.
        /// </summary>
        private string GetIniLine(string line1, string value1, string oldvalue)
        {
            string result = oldvalue;
            int lpos = line1.IndexOf("=");
            if (lpos > 0 && line1.Substring(0, lpos).Trim().ToLower() == value1.ToLower())
            {
                result = line1.Substring(lpos + 1);
            }
            return result;
        }

        /// <summary>
        /// Determines the configuration folder: a server value with a backslash is the whole path,
        /// a bare name 'srv01' becomes '\\srv01\devices$', and without a server entry the program's
        /// own folder is used. The ini is read here only while gl_ServerFromIni is still empty.
        /// </summary>
        private string CfgPathErmitteln()
        {
            if (gl_ServerFromIni != "")
            {
                if (gl_ServerFromIni.Contains("\\"))
                    return gl_ServerFromIni.Trim();
                else
                    return ("\\\\" + gl_ServerFromIni.Trim() + "\\devices$").Trim();
            }
            else
            {

                ReadIni("USBSecure.ini");
                if (gl_ServerFromIni != "")
                {
                    if (gl_ServerFromIni.Contains("\\"))
                        return gl_ServerFromIni.Trim();
                    else
                        return ("\\\\" + gl_ServerFromIni.Trim() + "\\devices$");
                }
                else
                    return owndir;
            }
        }


        /// <summary>
        /// Derives the devicesRW$ share from the host part of the server value: '\\srv01\share\sub'
        /// is trimmed to 'srv01\share\sub', split, and gives '\\srv01\devicesRW$'. Without a server
        /// value the result is empty, which ImageApply_MouseUp reports to the user.
        /// </summary>
        private string DevicesRwPathErmitteln()
        {
            string Result = "";
            if (gl_ServerFromIni != "")
            {
                return "\\\\" + gl_ServerFromIni.TrimStart('\\').Split('\\')[0] + "\\" + "devicesRW$";
            }
            return Result;
        }

        /// <summary>
        /// Appends a time-stamped line to USBSecure-Admin.log in gl_LogfilePath when logging is on;
        /// write errors are ignored so logging cannot interrupt an action.
        /// </summary>
        public void logg(string logtext)
        {
            if (gl_AdminGuiLogging == false)
                return;
            DateTime aNow = DateTime.Now;
            try
            {
                StreamWriter tempWriter = new StreamWriter(gl_LogfilePath + "\\USBSecure-Admin.log", true, Encoding.Default);
                tempWriter.WriteLine(aNow.ToShortDateString() + " " + aNow.ToLongTimeString() + "   "
                        + logtext);
                tempWriter.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Tooltips for the icons the constructor does not caption; all pass through
        /// GetLanguageString.
        /// </summary>
        private void CreateTooltips()
        {
            ImageCD.ToolTip = GetLanguageString("CD/DVD-Berechtigungen anzeigen");
            ImageCDActive.ToolTip = GetLanguageString("CD/DVD-Berechtigungen anzeigen");
            ImageFloppy.ToolTip = GetLanguageString("Diskettenlaufwerk-Berechtigungen anzeigen");
            ImageFloppyActive.ToolTip = GetLanguageString("Diskettenlaufwerk-Berechtigungen anzeigen");
            ImageEsata.ToolTip = GetLanguageString("eSATA-Berechtigungen anzeigen");
            ImageEsataActive.ToolTip = GetLanguageString("eSATA-Berechtigungen anzeigen");
            ImageFireWire.ToolTip = GetLanguageString("FireWire-Berechtigungen anzeigen");
            ImageFireWireActive.ToolTip = GetLanguageString("FireWire-Berechtigungen anzeigen");
            ImageSdCard.ToolTip = GetLanguageString("SD-Card-Berechtigungen anzeigen");
            ImageSdCardActive.ToolTip = GetLanguageString("SD-Card-Berechtigungen anzeigen");
            ImageApply.ToolTip = GetLanguageString("Auf Computer anwenden");
            ImageRestore.ToolTip = GetLanguageString("Eine Vorgängerversion dieser Datei wiederherstellen");
            ImageEditor.ToolTip = GetLanguageString("Kopie der Datei im Editor öffnen zum Vergleichen, Kopieren, ...");
            ImageNewUser.ToolTip = GetLanguageString("Objekt hinzufügen (Benutzer oder Computer)")    ;
            ImageDeleteUser.ToolTip = GetLanguageString("Benutzer oder Computer löschen");
            ImageSaveNecessary.ToolTip = GetLanguageString("Speichern erforderlich (Strg-S)");
            ImageSave.ToolTip = GetLanguageString("Speichern (Strg-S)");
            ImageTextsuche.ToolTip = GetLanguageString("Textsuche");
            ImageZurueck.ToolTip = GetLanguageString("Rückgängig");
            ImageVorwaerts.ToolTip = GetLanguageString("Wiederholen");
            ImageTempDevice.ToolTip = GetLanguageString("Temporäre USB-Freischaltung");
        }

        /// <summary>
        /// Double-clicking the path label opens the configuration folder in Explorer; errors are
        /// ignored.
        /// </summary>
        private void LabelDateiname_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("explorer.exe", gl_CfgPath);
            }
            catch (Exception)
            {

            }
        }

        private void MenuItemSave_Click(object sender, RoutedEventArgs e)
        {
            ConfigSpeichern();
        }

        /// <summary>
        /// Opens the Notify folder of the devicesRW$ share in Explorer; errors are ignored.
        /// </summary>
        private void ImageExplorerNotify_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("explorer.exe", this.gl_DevicesRwPath + "\\Notify");
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Static field set before any constructor runs, holding the full path of the entry
        /// executable; the constructor cuts it down to the folder.
        /// </summary>
        public static string owndir = Assembly.GetEntryAssembly().Location;
    }
}
