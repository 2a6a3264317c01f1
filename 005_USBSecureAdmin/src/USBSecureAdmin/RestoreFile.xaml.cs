/*
 * Lists backup copies of the currently loaded configuration file from a backup folder and lets the
 * user restore one into the main window or open it in Notepad. The constructor localizes the
 * controls and fills an observable collection through ReadFiles. ReadFiles takes each matching
 * .cfg file's timestamp and saving user from its name and counts its lines and users. Selecting a
 * row enables the buttons. Restoring checks the file is readable, backs up the current file, then
 * loads the backup's lines into the main window's shared state and marks them changed, so the user
 * still has to save. Toggling the check box clears and re-reads the list.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace USBSecureAdmin
{
    public partial class RestoreFile
    {
        // In der Datei muss der Dateityp nicht angegeben werden (.cfg)
        // Der in der Version dauerhaft festgelegte Dateityp wird dynamisch je nach verwendeter Datei (drive.cfg / usb.cfg / bluetooth.cfg) gewählt

        private ObservableCollection<RestoringFiles> _FilesToRestore;
        /// <summary>
        /// The cast assumes the application's main window is a MainWindow; all configuration state
        /// (cfg_file, gl_CfgPath, gl_CfgZeilen, permissions) is read and written through this
        /// reference.
        /// </summary>
        public MainWindow mainWindowRef = (MainWindow)Application.Current.MainWindow;
        /// <summary>
        /// Set once by the constructor; ReadFiles and the readability check in ButtonRestore_Click
        /// use it, while the restore and the editor build their Backup path from gl_CfgPath.
        /// </summary>
        string _restorePath = "";

        public RestoreFile(string BackupPath)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            // ToolTips
            ButtonEditor.ToolTip = mainWindowRef.GetLanguageString("Datei im Editor betrachten");

            // GL
            Title                = GetLanguageString("Wiederherstellung einer Vorgängerversion");
            CheckBoxAll.Content  = GetLanguageString("Alle Backups anzeigen");
            ButtonRestore.Content = GetLanguageString("Wiederherstellen...");
            ButtonClose.Content  = GetLanguageString("Abbrechen");
            ButtonEditor.Content = GetLanguageString("Im Editor");
            GridViewColumnName.Header      = GetLanguageString("Dateiname");
            GridViewColumnDate.Header      = GetLanguageString("Datum");
            GridViewColumnUser.Header      = GetLanguageString("Benutzer");
            GridViewColumnLines.Header     = GetLanguageString("Zeilen");
            GridViewColumnSavedBy.Header   = GetLanguageString("gespeichert von");

            _restorePath = BackupPath;
            LabelBackupPath.Content = BackupPath;

            // Must exist before ReadFiles, which adds to it.
            _FilesToRestore = new ObservableCollection<RestoringFiles>();
            ReadFiles(_restorePath);
            if (_FilesToRestore.Count == 0)
            {
                MessageBox.Show(GetLanguageString("Keine Dateien zum Wiederherstellen gefunden."));
            }
            // Being observable, the bound list follows the later Clear and Add calls made by
            // CheckBoxChanged.
            ListViewChoice.ItemsSource = _FilesToRestore;
            // Both buttons stay disabled until ListViewChoice_SelectionChanged enables them.
            ButtonRestore.IsEnabled    = false;
            ButtonEditor.IsEnabled     = false;
        }

        private void ReadFiles(string path)
        {
            if (Directory.Exists(path))
            {
                string[] list_files = Directory.GetFiles(path);
                // Only *.cfg files, newest creation time first, so the 15-entry cap below keeps
                // the most recent backups.
                var q = (from f in Directory.GetFiles(path, "*.cfg").Select(fn => new FileInfo(fn)) orderby f.CreationTime descending select f);

                foreach (var file in q)
                {
                    string longfilename = file.ToString();
                    string backuppar = "";
                    int tmp_anz_users = 0;
                    int tmp_anz_lines = 0;
                    string letzte_datei = Path.GetFileName(longfilename);
                    // The extension is cut from the active file name, e.g. "usb.cfg" gives "usb",
                    // so "usb_..." backups match the prefix test while "drive_..." ones are
                    // skipped; with no dot or a leading dot, pos is not above 0, the prefix stays
                    // empty and every .cfg file matches.
                    int pos = mainWindowRef.cfg_file.LastIndexOf('.');  // Dateityp entfernen und ohne Dateityp dynamisch an die Version anhängen
                    string letzte_datei_nameonly = "";
                    if (pos > 0)
                    {
                        letzte_datei_nameonly = mainWindowRef.cfg_file.Substring(0, pos).ToLower();
                    }

                    if (letzte_datei.ToLower().StartsWith(letzte_datei_nameonly))
                    {
                        // Uhrzeit und Datum ermitteln
                        Regex re = new Regex(@"\d{2}-\d{2}-\d{4}_\d{2}-\d{2}-\d{2}");
                        // The date part keeps its order with dashes turned into dots and the time
                        // part gets colons, so dd-dd-dddd_dd-dd-dd becomes "dd.dd.dddd dd:dd:dd";
                        // with no match Datum stays empty.
                        Match ma = re.Match(letzte_datei);
                        if (ma.Success)
                        {
                            pos = ma.Value.IndexOf('_');
                            if (pos > 0)
                            {
                                string datepar = ma.Value.Substring(0, pos).Replace('-', '.');
                                string timepar = ma.Value.Substring(pos + 1).Replace('-', ':');
                                backuppar = datepar + " " + timepar;
                            }
                        }

                        // Anzahl Benutzer ermitteln
                        string[] newZeilen = File.ReadAllLines(longfilename);
                        // For usb.cfg and bluetooth.cfg, users are "[...]" section lines other
                        // than [allusers]; for any other file, each non-blank line not starting
                        // with # counts as a user. Lines always counts non-blank, non-# lines,
                        // headers included: "# c", "[allusers]", "[a]", "k=v", "" give 1 user and
                        // 3 lines for usb.cfg.
                        foreach (string zeile in newZeilen)
                        {
                            if (mainWindowRef.cfg_file.ToLower() == "usb.cfg"
                                || mainWindowRef.cfg_file.ToLower() == "bluetooth.cfg")
                            {
                                if (zeile.Trim().StartsWith("[")
                                 && zeile.Trim().EndsWith("]")
                                 && !zeile.Trim().ToLower().Contains("[allusers]"))
                                {
                                    tmp_anz_users = tmp_anz_users + 1;
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(zeile)
                             && !zeile.Trim().StartsWith("#"))
                            {
                                tmp_anz_lines = tmp_anz_lines + 1;
                                if (mainWindowRef.cfg_file.ToLower() != "usb.cfg"
                                 && mainWindowRef.cfg_file.ToLower() != "bluetooth.cfg")
                                {
                                    tmp_anz_users = tmp_anz_users + 1;
                                }
                            }
                        }
                        // Dateiname shows the active configuration name, while DateinameGanz keeps
                        // the real backup file name that restore and editor open later.
                        _FilesToRestore.Add(new RestoringFiles { Dateiname = mainWindowRef.cfg_file, DateinameGanz = letzte_datei, Datum = backuppar, AnzBenutzer = tmp_anz_users.ToString(), AnzZeilen = tmp_anz_lines.ToString(), SavedByUser = GetSavedUserFromFile(longfilename) });
                    }

                    // Checked after every file, matching or not; once 15 rows exist the loop stops
                    // unless the check box is checked (a null IsChecked also lets it run on).
                    if (_FilesToRestore.Count >= 15)
                    { if (CheckBoxAll.IsChecked == false) { break; } }    // zeige alle vorhandenen Backups, ansonsten nur die letzten 15
                }
            }
            else
            {
                MessageBox.Show(GetLanguageString("Kein Backup-Order gefunden."));
            }
        }

        private void ButtonRestore_Click(object sender, RoutedEventArgs e)
        {
            //ausgewähltes Element ermitteln
            RestoringFiles SelectedRestoreFile = (RestoringFiles)ListViewChoice.SelectedItem;
            // With no row selected nothing happens.
            if (SelectedRestoreFile == null) { return; }

            if (MessageBox.Show(GetLanguageString("Durch die Wiederherstellung einer älteren Version wird die aktuelle Konfiguration überschrieben. Zur Sicherheit wird ein Backup erstellt.\n\nWollen Sie die Datei wirklich wiederherstellen?"), GetLanguageString("Wiederherstellen"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            string backupfile = SelectedRestoreFile.DateinameGanz;

            // Prüfen, ob die Datei gelesen werden kann
            try
            {
                // The whole file is read only to prove it can be opened; on failure the window
                // closes and the main window's state is left untouched.
                using (var input = new StreamReader(_restorePath + "\\" + backupfile, Encoding.Default))
                {
                    input.ReadToEnd();
                    input.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Datei konnte nicht gelesen werden:\n") + ex.Message);
                this.Close();
                return;
            }

            // Restore proceeds only when the file is not marked in use; the current file is backed
            // up first, and only when the server has write permission.
            if (mainWindowRef.file_in_use == false)
            {
                // Die aktuelle Datei wird mit dem Datum/Zeit im aktuellen Ordner gesichert
                if (mainWindowRef.serverHasWritePermission) { mainWindowRef.MakeFileBackup(); }

                // Jetzt mit der wiederhergestellten Datei fortfahren
                string fqFilename = mainWindowRef.gl_CfgPath + @"\" + mainWindowRef.cfg_file;

                // alle drin befindlichen Benutzer anzeigen
                try
                {
                    string tmp_zeile = "";
                    string tmp_txtausgabe = "";
                    // Cleared before reading so gl_CfgZeilen ends up holding only the backup's
                    // lines.
                    mainWindowRef.gl_CfgZeilen.Clear();

                    // Each line goes into gl_CfgZeilen and into one text joined with NewLine, so
                    // the text ends with a trailing newline.
                    using (System.IO.StreamReader file = new System.IO.StreamReader(mainWindowRef.gl_CfgPath + "\\Backup\\" + backupfile, Encoding.Default))
                    {
                        while (file.Peek() != -1)
                        {
                            tmp_zeile = file.ReadLine();
                            // Inhalte ins Array einlesen
                            mainWindowRef.gl_CfgZeilen.Add(tmp_zeile);
                            tmp_txtausgabe = tmp_txtausgabe + tmp_zeile + System.Environment.NewLine;
                        }
                        file.Close();
                    }

                    mainWindowRef.gl_CompleteCfgText = tmp_txtausgabe;
                    mainWindowRef.TextBoxAusgabe.Foreground = System.Windows.Media.Brushes.Black;
                    mainWindowRef.TextBoxAusgabe.TextAlignment = TextAlignment.Left;
                    mainWindowRef.TextBoxAusgabe.Text = mainWindowRef.gl_CompleteCfgText;

                    // Runs before the label and log text below, which read anzahl_benutzer.
                    mainWindowRef.DisplayUserNames();

                    // Nothing is written to disk here; the file only counts as changed, which is
                    // why the message below asks the user to click Save.
                    mainWindowRef.gl_TextHasChanged = true;
                    mainWindowRef.SwitchSaveImageToGreen();
                    mainWindowRef.enable_buttons             = true;
                    mainWindowRef.LabelDateiname.Content     = "  " + mainWindowRef.anzahl_benutzer + GetLanguageString(" Objekt(e)   |   ") + mainWindowRef.gl_CfgPath + @"\" + mainWindowRef.cfg_file;

                    mainWindowRef.logg(mainWindowRef.GetLanguageString(mainWindowRef.cfg_file + GetLanguageString(" wurde aus Backup wiederhergestellt (") + mainWindowRef.anzahl_benutzer + GetLanguageString(" Objekt[e]) von ") + mainWindowRef.own_username)); // log

                    MessageBox.Show(GetLanguageString("Datei erfolgreich wiederhergestellt.") + System.Environment.NewLine + System.Environment.NewLine + GetLanguageString("Bitte klicken Sie auf 'Speichern', um die Datei abzuspeichern."), "Restore", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    mainWindowRef.gl_CfgFileNotFound = false;
                    mainWindowRef.TextBoxAusgabe.IsEnabled = true;

                    mainWindowRef.UndoCacheLeeren();
                }
                catch (Exception exception)
                {
                    // An exception is only shown; by then gl_CfgZeilen may already be cleared or
                    // partly filled.
                    MessageBox.Show(exception.Message);
                }
            }
            else
            {
                MessageBox.Show(GetLanguageString("Die Datei konnte nicht hergestellt werden, da sie\nvon einem anderen Benutzer verwendet wird."));
            }
            // Reached after a successful restore, a caught failure or the in-use message; only the
            // read-check failure above closes earlier.
            this.Close();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ListViewChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ButtonRestore.IsEnabled = true;
            // The editor stays disabled without write permission, while restore is enabled for any
            // selection.
            if (mainWindowRef.serverHasWritePermission) { ButtonEditor.IsEnabled = true; }
        }

        // Der Benutzername steht im Dateinamen nach dem ersten '_'
        string GetSavedUserFromFile(string in_file)
        {
            string retval = "";

            int pos = in_file.LastIndexOf(@"\");
            if (pos > -1)
            {
                retval = in_file.Substring(pos);
                pos = retval.IndexOf("_");
                if (pos > -1)
                {
                    retval = retval.Substring(pos + 1);

                    pos = retval.IndexOf("_");
                    if (pos > -1)
                    {
                        retval = retval.Substring(0, pos);
                    }
                }
            }
            return retval;
        }

        private void ButtonEditor_Click(object sender, RoutedEventArgs e)
        {
            string sConfigPath = "";
            //ausgewähltes Element ermitteln
            RestoringFiles SelectedRestoreFile = (RestoringFiles)ListViewChoice.SelectedItem;
            if (SelectedRestoreFile == null) { return; }

            string backupfile = SelectedRestoreFile.DateinameGanz;

            // Pfad zum Backup-Ordner
            try
            {
                // Cutting at the last backslash yields gl_CfgPath when cfg_file holds no
                // backslash; if this throws, sConfigPath stays empty and the Backup path below
                // starts at "\Backup\".
                int pos = (mainWindowRef.gl_CfgPath + @"\" + mainWindowRef.cfg_file).LastIndexOf(@"\");
                if (pos > -1)
                {
                    // Pfad ist ohnbe Dateinanem
                    sConfigPath = (mainWindowRef.gl_CfgPath + @"\" + mainWindowRef.cfg_file).Substring(0, pos);
                }
            }
            catch (Exception)
            { }

            // Datei existent?
            if(File.Exists(sConfigPath + @"\Backup\" + backupfile))
            {
                // The path is quoted so Notepad receives it as one argument even with spaces.
                Process.Start("notepad.exe","\"" + sConfigPath + @"\Backup\" + backupfile +"\"");
            }
            else
            {
                MessageBox.Show(GetLanguageString("Datei nicht vorhanden."));
            }
        }

        # region GL

        /// <summary>
        /// German is returned unchanged; otherwise an exact match, including spaces and "\n", picks
        /// the English text, and any unlisted string passes through as German.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string retval = ToTranslate;

            if (((MainWindow)Application.Current.MainWindow).USBSecure_Language == "german") { return ToTranslate; }

            if (ToTranslate == "Alle Backups anzeigen") { retval = "Show all backups"; return retval; }
            if (ToTranslate == "Wiederherstellung einer Vorgängerversion") { retval = "Restore"; return retval; }
            
            if (ToTranslate == "Wiederherstellen...") { retval = "Restore now..."; return retval; }
            if (ToTranslate == "Abbrechen") { retval = "Cancel"; return retval; }
            if (ToTranslate == "Im Editor") { retval = "With editor"; return retval; }

            if (ToTranslate == "Dateiname") { retval = "Name"; return retval; }
            if (ToTranslate == "Datum") { retval = "Date"; return retval; }
            if (ToTranslate == "Benutzer") { retval = "Users"; return retval; }
            if (ToTranslate == "Zeilen") { retval = "Lines"; return retval; }
            if (ToTranslate == "gespeichert von") { retval = "Saved by"; return retval; }

            if (ToTranslate == "Keine Dateien zum Wiederherstellen gefunden.") { retval = "No files found for restore."; return retval; }
            if (ToTranslate == "Kein Backup-Order gefunden.") { retval = "No backup folder found."; return retval; }

            if (ToTranslate == "Durch die Wiederherstellung einer älteren Version wird die aktuelle Konfiguration überschrieben. Zur Sicherheit wird ein Backup erstellt.\n\nWollen Sie die Datei wirklich wiederherstellen?") { retval = "By restoring a previous version the current configuration will be overwritten. A backup will be created.\n\nWould you like to restore this file now?"; return retval; }
            if (ToTranslate == "Wiederherstellen") { retval = "Restore"; return retval; }

            if (ToTranslate == "Datei konnte nicht gelesen werden:\n") { retval = "File couldn't be read:\n"; return retval; }
            if (ToTranslate == " Objekt(e)   |   ") { retval = " Object(s)   |   "; return retval; }

            if (ToTranslate == "Datei erfolgreich wiederhergestellt.") { retval = "Restore successful."; return retval; }
            if (ToTranslate == "Die Datei konnte nicht hergestellt werden, da sie\nvon einem anderen Benutzer verwendet wird.") { retval = "Failed: File is in use and couldn't be restored."; return retval; }
            if (ToTranslate == "Datei nicht vorhanden.") { retval = "File not found."; return retval; }

            if (ToTranslate == "Bitte klicken Sie auf 'Speichern', um die Datei abzuspeichern.") { retval = "Please click on 'Save' to save the file."; return retval; }
            if (ToTranslate == " wurde aus Backup wiederhergestellt (") { retval = " has been restored from backup ("; return retval; }
            if (ToTranslate == " Objekt[e]) von ") { retval = " object[s]) by "; return retval; }

            return retval;
        }
        #endregion

        /// <summary>
        /// Rebuilds the list from disk so the 15-entry cap is applied or lifted according to the
        /// new check-box state.
        /// </summary>
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            _FilesToRestore.Clear();
            ReadFiles(_restorePath);
            if (_FilesToRestore.Count == 0)
            {
                MessageBox.Show(GetLanguageString("Keine Dateien zum Wiederherstellen gefunden."));
            }
            ListViewChoice.ItemsSource = _FilesToRestore;
        }
    }

    /// <summary>
    /// Row model for the list view; counts and the date are kept as display strings.
    /// </summary>
    class RestoringFiles
    {
        public string Dateiname { get; set; }
        public string DateinameGanz { get; set; }
        public string Datum { get; set; }
        public string AnzBenutzer { get; set; }
        public string AnzZeilen { get; set; }
        public string SavedByUser { get; set; }
    }
}
