/*
 * Dialog for granting one user time-limited USB device access. It collects a user, an optional
 * computer, up to 16 device IDs, a start date and time and a duration in minutes, and closes with
 * DialogResult true only when every check passes. On construction it translates each caption
 * through the main window's GetLanguageString and loads up to 16 saved TempDevices---*.cfg files,
 * newest first, moving older ones to a Backup subfolder. Back and Forward browse that history
 * through an index into the loaded texts, and DisplayData parses one text back into the fields,
 * which can also be filled from a pasted notification text or the current time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Linq;
namespace USBSecureAdmin
{
    public partial class TempDeviceDlgBox : Window
    {
        /// <summary>
        /// Cast once at creation; it supplies the translated strings and gl_CfgPath, the folder
        /// ReadHistory scans.
        /// </summary>
        public MainWindow myMainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
        /// <summary>
        /// False until the first Back click, which shows the newest entry without stepping; only
        /// later clicks move to older entries.
        /// </summary>
        private bool gl_BackAlreadyPressed;
        /// <summary>
        /// Index into gl_CfgZeilen of the entry on screen: 0 is the newest, Count - 1 the oldest
        /// loaded.
        /// </summary>
        private int gl_CurrentFileNumber;
        /// <summary>
        /// Whole text of each loaded history file, newest first, at most 16 entries.
        /// </summary>
        private System.Collections.Generic.List<string> gl_CfgZeilen = new System.Collections.Generic.List<string>();

        public TempDeviceDlgBox()
        {
            this.InitializeComponent();

            this.Owner = System.Windows.Application.Current.MainWindow;
            TextBoxUser.Focus();
            this.Title = myMainWindow.GetLanguageString("USB-Geräte temporär freischalten");
            LabelHeadline.Content = myMainWindow.GetLanguageString("Temporäre Freischaltung");
            TextBoxDescription.Text = myMainWindow.GetLanguageString("Schalten Sie USB-Geräte für einen bestimmten Benutzer zeitlich begrenzt frei.");
            ButtonFromClipboard.Content = myMainWindow.GetLanguageString("Aus Zwischenablage");
            LabelUser.Content = myMainWindow.GetLanguageString("Benutzer");
            TextBoxDescriptionUser.Text = myMainWindow.GetLanguageString("Tragen Sie hier den Benutzer ein, für den das USB-Gerät / die USB-Geräte temporär freigeschaltet werden soll. Beispiel: mueller");
            TextBoxDescriptionComputer.Text = myMainWindow.GetLanguageString("Wird benötigt, um die Freischaltung direkt anzuwenden. Lassen Sie das Feld leer, wenn Sie den Computernamen nicht kennen. Beispiel: PC1234");
            LabelDevices.Content = myMainWindow.GetLanguageString("USB-Gerät(e)");
            TextBoxDescriptionDevices.Text = myMainWindow.GetLanguageString("Tragen Sie hier bis zu 16 USB-Geräte ein, die temporär freigeschaltet werden sollen. Ein Gerät pro Zeile. Beispiel: vid_1234&pid_5678");
            LabelStartDate.Content = myMainWindow.GetLanguageString("Startdatum");
            LabelStartTime.Content = myMainWindow.GetLanguageString("Startuhrzeit");
            LabelDuration.Content = myMainWindow.GetLanguageString("Dauer (Min.)");
            ButtonFromClipboard.ToolTip = myMainWindow.GetLanguageString("Aus Notification-Mail einfügen");
            ButtonNow.Content = myMainWindow.GetLanguageString("jetzt");
            // Forward only applies once Back has moved into the history, so it starts off;
            // EnableDisableButtons manages it after each navigation.
            ButtonForward.IsEnabled = false;
            ReadHistory();
        }

        /// <summary>
        /// Checks run in this order and stop at the first failure, showing a message and focusing
        /// the field concerned. The user must be non-empty, not 'AllUsers' in any letter case, and
        /// have no domain prefix.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (!DateIsValid()) return;
            if (TextBoxUser.Text.Trim() == "")
            {
                System.Windows.MessageBox.Show(myMainWindow.GetLanguageString("Ein Benutzer muss angegeben werden."));
                TextBoxUser.Focus();
                return;
            }
            if (TextBoxUser.Text.Trim().ToLower() == "allusers")
            {
                System.Windows.MessageBox.Show(myMainWindow.GetLanguageString("Nicht möglich für 'AllUsers'."));
                TextBoxUser.Focus();
                return;
            }

            if (TextBoxUser.Text.Contains(@"\"))
            {
                System.Windows.MessageBox.Show(myMainWindow.GetLanguageString("Bitte geben Sie den Benutzer ohne Domäne an."));
                TextBoxUser.Focus();
                return;
            }
            if (TextBoxDevices.Text.Trim() == "")
            {
                System.Windows.MessageBox.Show(myMainWindow.GetLanguageString("Bitte mindestens 1 USB-Gerät angegeben."));
                TextBoxDevices.Focus();
                return;
            }
            this.DialogResult = true;
        }

        private bool DateIsValid()
        {
            bool IsValid = true;
            try
            {
                // The parts are joined as day.month.year hour:minute and parsed with German
                // culture; non-numeric parts, impossible dates or a non-integer duration throw and
                // end in the catch below.
                DateTime MyDate = DateTime.Parse(TextBoxStartDay.Text + "." + TextBoxStartMonth.Text + "." + TextBoxStartYear.Text + " " + TextBoxHour.Text + ":" + TextBoxMinute.Text, new System.Globalization.CultureInfo("de-DE"));
                int durationAsInt = Int32.Parse(TextBoxDuration.Text);

                DateTime dateOfNow = DateTime.Now;
                DateTime dateThatWillBeCheck = MyDate.AddMinutes(durationAsInt);
                int dateAreCompare = dateThatWillBeCheck.CompareTo(dateOfNow);

                // Only a period that has already ended is refused: with now at 10:00 and a start
                // at 09:00, 90 minutes end at 10:30 and pass, 30 minutes end at 09:30 and are
                // rejected. A start in the future always passes.
                if (MyDate.CompareTo(dateOfNow) == -1 && dateAreCompare == -1)
                {
                    System.Windows.MessageBox.Show(myMainWindow.GetLanguageString("Der Zeitraum liegt in der Vergangenheit."));
                    IsValid = false;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(myMainWindow.GetLanguageString("Ungültiger Zeitraum."));
                IsValid = false;
            }
            return IsValid;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// ReadHistory disables this button when nothing was loaded, so gl_CfgZeilen[0] exists on
        /// the first click.
        /// </summary>
        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            // Anzeige der Daten im Zurück-Modus:
            if (!gl_BackAlreadyPressed)
            {
                // zuerst die neueste Datei anzeigen:
                gl_BackAlreadyPressed = true;
                DisplayData(gl_CfgZeilen[0]);
            }
            else
            {
                // die nächste ältere Datei anzeigen:
                gl_CurrentFileNumber++;
                // Stepping past the oldest entry is undone, e.g. with 3 entries index 3 falls back
                // to 2.
                if (gl_CurrentFileNumber >= gl_CfgZeilen.Count)
                {
                    gl_CurrentFileNumber--;
                }
                DisplayData(gl_CfgZeilen[gl_CurrentFileNumber]);
            }
            EnableDisableButtons();
        }

        /// <summary>
        /// Moves one entry newer; at index 0 nothing newer exists, so the click is ignored.
        /// </summary>
        private void ButtonForward_Click(object sender, RoutedEventArgs e)
        {
            if (gl_CurrentFileNumber== 0)
            {
                return;
            }
            // einen neueren Eintrag anzeigen:
            gl_CurrentFileNumber--;
            if (gl_CurrentFileNumber < 0)
            {
                gl_CurrentFileNumber = 0;
            }
            DisplayData(gl_CfgZeilen[gl_CurrentFileNumber]);
            EnableDisableButtons();
        }

        /// <summary>
        /// Forward is on whenever a newer entry exists, Back whenever an older one does: with 3
        /// entries, index 0 gives Back on and Forward off, index 2 the reverse.
        /// </summary>
        private void EnableDisableButtons()
        {
            if (gl_CurrentFileNumber > 0)
            {
                ButtonForward.IsEnabled = true;
            }
            else
            {
                ButtonForward.IsEnabled = false;
            }
            if (gl_CurrentFileNumber >= gl_CfgZeilen.Count - 1)
            {
                ButtonBack.IsEnabled = false;
            }
            else
            {
                ButtonBack.IsEnabled = true;
            }
        }


        /// <summary>
        /// Expects one value per line: user, computer, a line not read here, date as
        /// day.month.year, time as hour:minute, duration, then device lines from index 6. A
        /// malformed value stops the first block there, leaving later fields unchanged.
        /// </summary>
        private void DisplayData(string MyData)
        {
            string[] separatingStrings = { System.Environment.NewLine };
            string[] words = MyData.Split(separatingStrings, System.StringSplitOptions.None);

            try
            {
                TextBoxUser.Text = words[0];
                TextBoxComputer.Text = words[1];
                TextBoxDevices.Text = words[6];
                string[] words2;
                words2 = words[3].Split(new char[] { '.' });
                TextBoxStartDay.Text = words2[0];
                TextBoxStartMonth.Text = words2[1];
                TextBoxStartYear.Text = words2[2];
                words2 = words[4].Split(new char[] { ':' });
                TextBoxHour.Text = words2[0];
                TextBoxMinute.Text = words2[1];
                TextBoxDuration.Text = words[5];
            }
            catch (Exception)
            { }
            try
            {
                // Each further line up to index 21 becomes another device line, so at most 16
                // devices are shown and any later lines are dropped.
                if (words.Length > 7) { TextBoxDevices.Text += System.Environment.NewLine + words[7]; }
                if (words.Length > 8) { TextBoxDevices.Text += System.Environment.NewLine + words[8]; }
                if (words.Length > 9) { TextBoxDevices.Text += System.Environment.NewLine + words[9]; }
                if (words.Length > 10) { TextBoxDevices.Text += System.Environment.NewLine + words[10]; }
                if (words.Length > 11) { TextBoxDevices.Text += System.Environment.NewLine + words[11]; }
                if (words.Length > 12) { TextBoxDevices.Text += System.Environment.NewLine + words[12]; }
                if (words.Length > 13) { TextBoxDevices.Text += System.Environment.NewLine + words[13]; }
                if (words.Length > 14) { TextBoxDevices.Text += System.Environment.NewLine + words[14]; }
                if (words.Length > 15) { TextBoxDevices.Text += System.Environment.NewLine + words[15]; }
                if (words.Length > 16) { TextBoxDevices.Text += System.Environment.NewLine + words[16]; }
                if (words.Length > 17) { TextBoxDevices.Text += System.Environment.NewLine + words[17]; }
                if (words.Length > 18) { TextBoxDevices.Text += System.Environment.NewLine + words[18]; }
                if (words.Length > 19) { TextBoxDevices.Text += System.Environment.NewLine + words[19]; }
                if (words.Length > 20) { TextBoxDevices.Text += System.Environment.NewLine + words[20]; }
                if (words.Length > 21) { TextBoxDevices.Text += System.Environment.NewLine + words[21]; }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Orders matching files by last write time, newest first, reads the first 16 whole with
        /// the system default encoding and moves each older one to Backup. An unreadable file is
        /// reported and left out but still counts toward the 16.
        /// </summary>
        private void ReadHistory()
        {
            int HistoryFileCount = 0;
            foreach (FileInfo f in
                from fn in Directory.GetFiles(myMainWindow.gl_CfgPath, "TempDevices---*.cfg")
                select new FileInfo(fn)
                into f
                orderby f.LastWriteTime descending
                select f)
            {
                HistoryFileCount++;
                if (HistoryFileCount > 16)
                {
                    MoveToBackupFolder(f.ToString()); // die ältesten Dateien ins Backup verschieben.
                }
                else
                {
                    try
                    {
                        string MyText = "";
                        using (StreamReader reader = new StreamReader(f.ToString(), System.Text.Encoding.Default))
                        {
                            MyText = reader.ReadToEnd();
                            gl_CfgZeilen.Add(MyText);
                            reader.Close();
                        }
                    }
                    catch (Exception Ex)
                    {
                        MessageBox.Show(Ex.Message);
                    }
                }
            }
            // With no history the first Back click would index an empty list.
            if (gl_CfgZeilen.Count == 0)
            {
                ButtonBack.IsEnabled = false;
            }
        }

        /// <summary>
        /// Any failure, such as a file of that name already in Backup or a missing Backup folder,
        /// is shown in a message box and the file stays where it was.
        /// </summary>
        private void MoveToBackupFolder(string MyFilename)
        {
            // verschiebt eine Datei aus dem aktuellen Ordner ins Backup-Unterverzeichnis.
            try
            {
                // im übergebenen Pfad steht der volle Pfad. Im verschobenen nur der Dateiname:
                string justTheFilename = MyFilename.Substring(MyFilename.LastIndexOf(@"\") + 1);
                File.Move(MyFilename, myMainWindow.gl_CfgPath + @"\Backup\" + justTheFilename);
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }

        /// <summary>
        /// Day, month, hour and minute are padded to two digits to fit the day.month.year
        /// hour:minute layout; the year is written as is.
        /// </summary>
        private void ButtonNow_Click(object sender, RoutedEventArgs e)
        {
            // Datum und Zeit füllen zur aktuellen Zeit
            DateTime MyTime = DateTime.Now;
            TextBoxStartDay.Text = MyTime.Day.ToString();
            if (TextBoxStartDay.Text.Length < 2) { TextBoxStartDay.Text = "0" + TextBoxStartDay.Text; }
            TextBoxStartMonth.Text = MyTime.Month.ToString();
            if (TextBoxStartMonth.Text.Length < 2) { TextBoxStartMonth.Text = "0" + TextBoxStartMonth.Text; }
            TextBoxStartYear.Text = MyTime.Year.ToString();
            TextBoxHour.Text = MyTime.Hour.ToString();
            if (TextBoxHour.Text.Length < 2) { TextBoxHour.Text = "0" + TextBoxHour.Text; }
            TextBoxMinute.Text = MyTime.Minute.ToString();
            if (TextBoxMinute.Text.Length < 2) { TextBoxMinute.Text = "0" + TextBoxMinute.Text; }
        }

        /// <summary>
        /// At least one of the labels Device:, User: or Computer: must appear; a missing label
        /// leaves its field empty. Empty or non-text clipboard content gives null, whose Contains
        /// call throws into the same message.
        /// </summary>
        private void ButtonFromClipboard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string textFromClipboard = Clipboard.GetData(System.Windows.DataFormats.Text) as string;
                string device = "";
                string user = "";
                string computer = "";
                if (!(textFromClipboard.Contains("Device: ") || textFromClipboard.Contains("User: ") || textFromClipboard.Contains("Computer: ")))
                {
                    System.Windows.MessageBox.Show(myMainWindow.GetLanguageString("Kein geeigneter Text in Zwischenablage. Bitte verwenden Sie den Text aus einer Notification-Mail oder einer Notification-Datei."));
                    return;
                }
                // The device value ends at the first ' (' after the label, cutting off a trailing
                // parenthesised part; only without any ' (' does it run to the end of the line.
                device = string_liefern(textFromClipboard, "Device: ", " (");
                if(device=="")
                {
                    device = string_liefern(textFromClipboard, "Device: ", System.Environment.NewLine);
                }
                TextBoxDevices.Text = device.Trim();
                user = string_liefern(textFromClipboard, "User: ", System.Environment.NewLine);
                // Keeps the part after the first backslash, so DOM\mueller becomes mueller, as
                // ButtonOK_Click requires.
                if (user.Contains(@"\"))
                {
                    user = user.Substring(user.IndexOf(@"\") + 1);
                }
                TextBoxUser.Text = user.Trim();
                computer = string_liefern(textFromClipboard, "Computer: ", System.Environment.NewLine);
                TextBoxComputer.Text = computer.Trim();
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(myMainWindow.GetLanguageString("Kein geeigneter Text in Zwischenablage. Bitte verwenden Sie den Text aus einer Notification-Mail oder einer Notification-Datei."));

            }
        }
        /// <summary>
        /// Returns an empty string when either marker is missing. Example: for "User: DOM\mueller"
        /// and a line break, erg starts at "User: ", posende is 17 and Substring(6, 11) yields
        /// DOM\mueller.
        /// </summary>
        public string string_liefern(string text, string trenner_anfang, string trenner_ende)
        {
            //liefert string aus string text der von trenner_anfang bis trenner_ende reicht

            try
            {
                string erg = "";

                int posanfang = 0;
                int posende = 0;

                posanfang = text.IndexOf(trenner_anfang);
                if (posanfang == -1) { return ""; }
                erg = text.Substring(posanfang);
                // The end marker is searched only from the start marker onward, so earlier
                // occurrences are ignored.
                posende = erg.IndexOf(trenner_ende);
                if (posende == -1) { return ""; }
                return erg.Substring(trenner_anfang.Length, posende - trenner_anfang.Length);
            }
            catch (Exception)
            { }

            return "";
        }
    }
}
