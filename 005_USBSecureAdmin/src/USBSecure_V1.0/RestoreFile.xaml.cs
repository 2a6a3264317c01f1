/*
 * Lists the .cfg backups of the main window's current configuration file from a backup folder, and
 * loads a chosen one back into the main window's editor state. The constructor fills an observable
 * collection through ReadFiles. ReadFiles sorts backups newest first, keeps those whose names
 * start with the configuration file's base name, and derives a date, object count, line count and
 * saving user for each row. Selecting a row enables the buttons. Restoring reads the chosen
 * backup, pushes its lines and text into shared fields of the main window and refreshes its
 * display. The editor button opens the backup in Notepad, and every visible string passes through
 * GetLanguageString.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Text;  


namespace USBSecure_V1._0
{
    public partial class RestoreFile : Window
    {
        /// <summary>
        /// The cast runs at field initialisation, before the constructor body, so the application's
        /// main window must already be a MainWindow or construction fails with an
        /// InvalidCastException.
        /// </summary>
        public MainWindow mainWindowRef = (MainWindow)Application.Current.MainWindow;
        /// <summary>
        /// Bound to the list view. ReadFiles appends to it and CheckBoxChanged clears and refills
        /// it, so the same instance stays the ItemsSource.
        /// </summary>
        ObservableCollection<RestoringFiles> _FilesToRestore;
        /// <summary>
        /// Folder that ReadFiles scans and that the readability check in ButtonRestore_Click reads
        /// from; set once in the constructor.
        /// </summary>
        string _restorePath = "";
       
        public RestoreFile(string BackupPath)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

                this.Title = GetLanguageString("Wiederherstellung einer Vorgängerversion");
                this.CheckBoxAll.Content = GetLanguageString("Alle Backups anzeigen");
                this.ButtonRestore.Content = GetLanguageString("Wiederherstellen...");
                this.ButtonClose.Content = GetLanguageString("Abbrechen");
                this.ButtonEditor.Content = GetLanguageString("Im Editor");
                this.GridViewColumnName.Header = GetLanguageString("Dateiname");
                this.GridViewColumnDate.Header = GetLanguageString("Datum");
                this.GridViewColumnUser.Header = GetLanguageString("Benutzer");
                this.GridViewColumnLines.Header = GetLanguageString("Zeilen");
                this.GridViewColumnSavedBy.Header = GetLanguageString("gespeichert von");
            
            
            _restorePath = BackupPath;
            LabelBackupPath.Content = BackupPath;
            _FilesToRestore = new ObservableCollection<RestoringFiles>();

            // Must run after the collection is created, since ReadFiles adds to it directly.
            ReadFiles(_restorePath);

            if (_FilesToRestore.Count == 0)
            {
                MessageBox.Show(GetLanguageString("Keine Dateien zum Wiederherstellen gefunden."));
            }

            ListViewChoice.ItemsSource = _FilesToRestore;
            // Both actions need a selected row; ListViewChoice_SelectionChanged turns them back
            // on.
            ButtonRestore.IsEnabled = false;
            ButtonEditor.IsEnabled = false;
        }

        private void ReadFiles(string path)
        {

            if (Directory.Exists(path))
            {
                string[] filePaths = Directory.GetFiles(path);

                // Only *.cfg files are taken, sorted by creation time newest first, so the
                // 15-entry cap below keeps the most recent backups.
                foreach (FileInfo f in from fn in Directory.GetFiles(path, "*.cfg") select new FileInfo(fn) into f orderby f.CreationTime descending select f)
                {

                    string file = f.ToString();

                    string date = "";
                    int counter = 0;
                    int anzzeilen = 0;


                    string filename = Path.GetFileName(file);
                    // Base name of the current configuration file: for "usb.cfg" the prefix is
                    // "usb", which matches backups such as "usb_x.cfg" but also any name beginning
                    // with "usb". With no dot, or a dot at position 0, the prefix stays empty and
                    // every .cfg file matches.
                    int helper = mainWindowRef.cfg_file.LastIndexOf('.');
                    string partfilename = "";
                    if (helper > 0)
                    {
                        partfilename = mainWindowRef.cfg_file.Substring(0, helper).ToLower();
                    }

                    if (filename.ToLower().StartsWith(partfilename))
                    {

                        // Pulls a timestamp-like token from the file name: "12-34-5678_11-22-33"
                        // becomes "12.34.5678 11:22:33". Without a match the date column stays
                        // empty.
                        Regex reg = new Regex(@"\d{2}-\d{2}-\d{4}_\d{2}-\d{2}-\d{2}");
                        Match m = reg.Match(filename);
                        if (m.Success)
                        {
                            helper = m.Value.IndexOf('_');
                            if (helper > 0)
                            {
                                string part1 = m.Value.Substring(0, helper).Replace('-', '.');
                                string part2 = m.Value.Substring(helper+1).Replace('-', ':');
                                date = part1 + " " + part2;
                            }
                        }

                        string[] lines = File.ReadAllLines(file);
                        foreach (string s in lines)
                        {
                            // For usb.cfg and bluetooth.cfg the count is the number of bracketed
                            // section headers, excluding any header containing "[allusers]". For
                            // every other file it equals the line count below.
                            if (mainWindowRef.cfg_file.ToLower() == "usb.cfg" || mainWindowRef.cfg_file.ToLower() == "bluetooth.cfg")
                            {
                                if (s.Trim().StartsWith("[") && s.Trim().EndsWith("]") && !(s.Trim().ToLower().Contains("[allusers]")))
                                {
                                    counter++;
                                }
                            }

                            // A line counts only if it is not blank and contains no '#' anywhere,
                            // so a line with a trailing comment is skipped too.
                            if (!string.IsNullOrWhiteSpace(s) && !(s.Contains('#')))
                            {
                                anzzeilen++;
                                if (mainWindowRef.cfg_file.ToLower() != "usb.cfg" && mainWindowRef.cfg_file.ToLower() != "bluetooth.cfg")
                                    counter++;
                            }
                        }
                        // Dateiname is the current configuration name on every row. DateinameGanz
                        // holds the actual backup file name, which the restore and editor handlers
                        // use to locate the file.
                        _FilesToRestore.Add(new RestoringFiles { Dateiname = mainWindowRef.cfg_file, DateinameGanz = filename, Datum = date, AnzBenutzer = counter.ToString(), AnzZeilen = anzzeilen.ToString(), SavedByUser = GetSavedUserFromFile(file) });

                    }
                    // Checked after each file, so only added rows count toward the limit of 15;
                    // checking CheckBoxAll lifts the limit.
                    if ((_FilesToRestore.Count >= 15) && (CheckBoxAll.IsChecked == false))
                    {
                        break;
                    }
                }
            }
            else
            {
                MessageBox.Show(GetLanguageString("Kein Backup-Order gefunden."));
            }

        }

        private void ButtonRestore_Click(object sender, RoutedEventArgs e)
        {
            RestoringFiles helper = (RestoringFiles)ListViewChoice.SelectedItem;
            if (helper == null)
                return;
            // Answering No aborts and leaves the dialog open.
            MessageBoxResult result = MessageBox.Show(GetLanguageString("Durch die Wiederherstellung einer älteren Version wird die aktuelle Konfiguration überschrieben. Zur Sicherheit wird ein Backup erstellt.\n\nWollen Sie die Datei wirklich wiederherstellen?"), GetLanguageString("Wiederherstellen"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
            {
                return;
            }

                       
            string filename = helper.DateinameGanz;
            

            try
            {
                // Reads the whole file only to prove it is readable, and the content is discarded.
                // Any error shows a message and closes the dialog before the main window is
                // touched.
                using (StreamReader sr = new StreamReader(_restorePath + "\\" + filename, Encoding.Default))
                {
                    sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(GetLanguageString("Datei konnte nicht gelesen werden:\n") + ex.Message);
                Close();
                return;
            }


            // When the main window reports the file in use, nothing is loaded and only a message
            // is shown.
            if (!mainWindowRef.file_in_use)
            {
                // A backup of the current state is made only when the server allows writing.
                if (mainWindowRef.serverHasWritePermission)
                    mainWindowRef.MakeFileBackup();

                string savePath = mainWindowRef.path;
                try
                {
                    string zeile = "";
                    string text_zeilen = "";

                    // The line list is emptied first, so it holds only the restored file's lines.
                    mainWindowRef.gl_CfgZeilen.Clear();
                    using (StreamReader sr = new StreamReader(mainWindowRef.cfg_path + "\\Backup\\"+filename, Encoding.Default))
                    {
                        // Peek returns -1 at end of stream, so every line is read. Each line is
                        // stored in the list and appended to the full text followed by a newline.
                        while (sr.Peek() != -1 )
                        {
                            zeile = sr.ReadLine();
                            mainWindowRef.gl_CfgZeilen.Add(zeile);
                            text_zeilen = text_zeilen + zeile + Environment.NewLine;
                        }
                        sr.Close();
                    }

                    mainWindowRef.gl_CompleteCfgText = text_zeilen;
                    mainWindowRef.TextBoxAusgabe.Foreground = System.Windows.Media.Brushes.Black;
                    mainWindowRef.TextBoxAusgabe.TextAlignment = TextAlignment.Left;
                    mainWindowRef.TextBoxAusgabe.Text = mainWindowRef.gl_CompleteCfgText;
                    mainWindowRef.DisplayUserNames();
                    // Nothing is written to disk here. The restored text is only loaded into the
                    // main window and flagged as changed, and the save indicator is switched.
                    mainWindowRef.gl_TextHasChanged = true;

                    mainWindowRef.SwitchSaveImageToGreen();

                    mainWindowRef.enable_buttons = true;
                    mainWindowRef.LabelDateiname.Content = "  " + mainWindowRef.anzahl_benutzer + GetLanguageString(" Objekt(e)   |   ") + mainWindowRef.path;
                    MessageBox.Show(GetLanguageString("Datei erfolgreich wiederhergestellt."));
                    // Undo history is cleared after success, so earlier edits cannot be undone
                    // into the restored text.
                    mainWindowRef.UndoCacheLeeren();
                 } catch (Exception ex)
               {
                    MessageBox.Show(ex.Message);
               }
            }
            else
            {
                MessageBox.Show(GetLanguageString("Die Datei konnte nicht hergestellt werden, da sie\nvon einem anderen Benutzer verwendet wird."));
            }
            
            // Reached after a successful load, a failure or the in-use message, so once the user
            // has confirmed, the dialog closes in each case.
            Close();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {

            Close();
        }

        private void ListViewChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ButtonRestore.IsEnabled = true;
            // Restore needs only a selection; the editor button also requires server write
            // permission.
            if (mainWindowRef.serverHasWritePermission)
                ButtonEditor.IsEnabled = true;
        }

        private string GetSavedUserFromFile(string in_file)
        {
            
            string retValue = "";
            int helperPos = 0;
            

            helperPos = in_file.LastIndexOf(@"\");
            if (helperPos > -1)
            {
                retValue = in_file.Substring(helperPos);
                helperPos = retValue.IndexOf("_");
                if (helperPos > -1)
                {
                    retValue = retValue.Substring(helperPos + 1);
                    helperPos = retValue.IndexOf("_");
                    if (helperPos > -1)
                    {
                        retValue = retValue.Substring(0, helperPos);
                    }  
                }
            }

            return retValue;
        }

        private void ButtonEditor_Click(object sender, RoutedEventArgs e)
        {
            
            string currpath = "";
            int helperPos = 0;

            RestoringFiles helper = (RestoringFiles)ListViewChoice.SelectedItem;
            if (helper == null)
                return;
            string filename = helper.DateinameGanz;
           
            try
            {
                // The backup is looked for in a Backup subfolder next to the main window's current
                // path. If the path has no backslash, currpath stays empty. If the path is null,
                // the exception is swallowed with the same result.
                helperPos = mainWindowRef.path.LastIndexOf("\\");
                if (helperPos > -1)
                {
                    currpath = mainWindowRef.path.Substring(0, helperPos);
                }
            }
            catch (Exception) { }

            if (File.Exists(currpath + "\\Backup\\" + filename))
            {
                // The path is quoted so folders or names with spaces reach Notepad as a single
                // argument.
                Process.Start("notepad.exe", "\"" + currpath + "\\Backup\\" + filename + "\"");
            }
            else
            {
                MessageBox.Show(GetLanguageString("Datei nicht vorhanden."));
            }
        }


        /// <summary>
        /// Translation is by exact string match, so callers must pass the German text character for
        /// character, including spaces and newlines. German mode returns the input unchanged, and
        /// in any other mode an unlisted string also comes back unchanged.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string retValue = ToTranslate;
            if (((MainWindow)Application.Current.MainWindow).USBSecure_Language == "german")
            {
                return ToTranslate;
            }
            else
            {
                if (ToTranslate == "Alle Backups anzeigen")
                {
                    retValue = "Show all backups";
                    return retValue;
                }
                if (ToTranslate == "Wiederherstellung einer Vorgängerversion")
                {
                    retValue = "Restore";
                    return retValue;
                }
                if (ToTranslate == "Wiederherstellen...")
                {
                    retValue = "Restore now...";
                    return retValue;
                }
                if (ToTranslate == "Abbrechen")
                {
                    retValue = "Cancel";
                    return retValue;
                }
                if (ToTranslate == "Im Editor")
                {
                    retValue = "With editor";
                    return retValue;
                }
                if (ToTranslate == "Dateiname")
                {
                    retValue = "Name";
                    return retValue;
                }
                if (ToTranslate == "Datum")
                {
                    retValue = "Date";
                    return retValue;
                }
                if (ToTranslate == "Benutzer")
                {
                    retValue = "Users";
                    return retValue;
                }
                if (ToTranslate == "Zeilen")
                {
                    retValue = "Lines";
                    return retValue;
                }
                if (ToTranslate == "gespeichert von")
                {
                    retValue = "Saved by";
                    return retValue;
                }
                if (ToTranslate == "Keine Dateien zum Wiederherstellen gefunden.")
                {
                    retValue = "No files found for restore.";
                    return retValue;
                }
                if (ToTranslate == "Kein Backup-Order gefunden.")
                {
                    retValue = "No backup folder found.";
                    return retValue;
                }
                if (ToTranslate == "Durch die Wiederherstellung einer älteren Version wird die aktuelle Konfiguration überschrieben. Zur Sicherheit wird ein Backup erstellt.\n\nWollen Sie die Datei wirklich wiederherstellen?")
                {
                    retValue = "By restoring a previous version the current configuration will be overwritten. A backup will be created.\n\nWould you like to restore this file now?";
                    return retValue;
                }
                if (ToTranslate == "Wiederherstellen")
                {
                    retValue = "Restore";
                    return retValue;
                }
                if (ToTranslate == "Datei konnte nicht gelesen werden:\n")
                {
                    retValue = "File couldn't be read:\n";
                    return retValue;
                }
                if (ToTranslate == " Objekt(e)   |   ")
                {
                    retValue = " Object(s)   |   ";
                    return retValue;
                }
                if (ToTranslate == "Datei erfolgreich wiederhergestellt.")
                {
                    retValue = "Restore successful.";
                    return retValue;
                }
                if (ToTranslate == "Die Datei konnte nicht hergestellt werden, da sie\nvon einem anderen Benutzer verwendet wird.")
                {
                    retValue = "Failed: File is in use and couldn't be restored.";
                    return retValue;
                }
                if (ToTranslate == "Datei nicht vorhanden.")
                {
                    retValue = "File not found.";
                    return retValue;
                }
                if (ToTranslate == "")
                {
                    retValue = "";
                    return retValue;
                }
                if (ToTranslate == "")
                {
                    retValue = "";
                    return retValue;
                }
                if (ToTranslate == "")
                {
                    retValue = "";
                    return retValue;
                }
                
            }
            return retValue;
        }

        /// <summary>
        /// Rebuilds the list from disk, so the current state of CheckBoxAll decides whether it is
        /// capped at 15 rows.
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
    /// One list row per backup; the counts are kept as strings for display.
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
