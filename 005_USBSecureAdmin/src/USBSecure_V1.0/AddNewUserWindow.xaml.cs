/*
 * Dialog that inserts a new user or computer entry into the configuration lines held by the main
 * window, then refreshes that window's display. On save, the name is trimmed, stripped of brackets
 * and checked case-insensitively against the main window's text. It is then placed before the
 * first existing user line that sorts after it. The new lines are assembled in gl_CfgZeilen_temp,
 * copied back into gl_CfgZeilen and rewritten into TextBoxAusgabe, after which the main window's
 * counter and change flag are updated. For usb.cfg and bluetooth.cfg an entry is a bracketed
 * header padded by blank lines; other files get the bare name line.
 */
using System;
using Microsoft.Win32;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Text;

namespace USBSecure_V1._0
{
    /// <summary>
    /// Logik für AddNewUserWindow.xaml
    /// </summary>
    public partial class AddNewUserWindow : Window
    {
        /// <summary>
        /// Cast at field initialisation, so the application's main window must already be a
        /// MainWindow before this dialog is constructed.
        /// </summary>
        public MainWindow mainWindowRef = (MainWindow)App.Current.MainWindow;
        public FileStream fs;
        StreamWriter sw;

        public AddNewUserWindow()
        {
            InitializeComponent();

            // File name comparison is case-insensitive, so "USB.CFG" also selects the
            // user-or-computer wording; CfgIsUsbOrBth applies the same test.
            if (mainWindowRef.cfg_file.ToLower() == "usb.cfg" || mainWindowRef.cfg_file.ToLower() == "bluetooth.cfg")
            {
                this.Title                  = GetLanguageString("Benutzer oder Computer hinzufügen");
                LabelName.Content           = GetLanguageString("Name des neuen Objektes:");
                TextBoxExplanation.Text     = GetLanguageString("Geben Sie den Namen eines Benutzers ein (Beispiel: MuellerM) oder den Namen eines Computers in der Syntax 'host:<Computername>'. Beispiel: host:PC12345");
            }
            else 
            {
                this.Title                  = GetLanguageString("Benutzer hinzufügen");
                LabelName.Content           = GetLanguageString("Name des neuen Benutzers:");
                TextBoxExplanation.Text     = GetLanguageString("Geben Sie den Namen eines Benutzers ein. Beispiel: MuellerM");
            }

            ButtonUserSpeichern.Content = GetLanguageString("Speichern");
            ButtonClose.Content         = GetLanguageString("Schließen");
            ExpanderGeraete.Header      = GetLanguageString("Geräte hinzufügen");
            LabelText.Content           = GetLanguageString("Erlaubte Geräte des neuen Benutzers / Computers:");

            // Esc triggers the close button and Enter triggers save, so a name can be typed and
            // confirmed from the keyboard.
            ButtonClose.IsCancel = true;
            ButtonUserSpeichern.IsDefault = true;
            this.Owner = App.Current.MainWindow;
            TextBoxUserName.Focus();
        }

        private void ButtonUserSpeichern_Click(object sender, RoutedEventArgs e)
        {
            ButtonUserJetztSpeichern();
        }

        private void ButtonUserJetztSpeichern()
        {
            string NewUserName = TextBoxUserName.Text.Trim();

            if (NewUserName == "")
            {
                string MessageBoxText       = GetLanguageString("Bitte einen Namen eingeben.");
                string MessageBoxCaption    = "Information";

                MessageBox.Show(MessageBoxText, MessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Warning);

                return;
            }

            // Removes surrounding brackets so an input like "[MuellerM]" becomes "MuellerM" and is
            // not wrapped twice when the header is built.
            NewUserName = NewUserName.Trim('[', ']');

            // A newline is prepended to the whole text so the first line can match too. For
            // usb/bluetooth files, "[name]" only has to start a line; otherwise the name must fill
            // a whole line. Both sides are lower-cased, so "MuellerM" matches an existing
            // "[muellerm]".
            if ((Environment.NewLine + mainWindowRef.TextBoxAusgabe.Text).ToLower().Contains(Environment.NewLine + (CfgIsUsbOrBth() ? "[" + NewUserName + "]" : NewUserName + Environment.NewLine).ToLower()))
            {
                MessageBox.Show(GetLanguageString("Ein Benutzer oder Computer '") + NewUserName + GetLanguageString("' existiert bereits."), "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                TextBoxUserName.Focus();
                TextBoxUserName.SelectAll();
                return;
            }

            // Such-Auswahl zurücksetzen
            mainWindowRef.textbox_sucht = false;
            mainWindowRef.TextBoxSuche.Text = "";

            // Neue Zeilen aufbauen
            int EinfuegePosition = EinfuegePositionErmitteln(NewUserName);

            // The temp list lives on the main window and is reused, so it is emptied before the
            // merged line sequence is rebuilt in it.
            mainWindowRef.gl_CfgZeilen_temp.Clear();

            for (int i = 0; i < EinfuegePosition; i++)
            {
                mainWindowRef.gl_CfgZeilen_temp.Add(mainWindowRef.gl_CfgZeilen[i]);   // fülle die zwischenliste bis zur Einfügeposition.
            }

            // For usb/bluetooth files the block is a blank line, the "[name]" header, the optional
            // text and two blank lines; other files get only the name and optional text.
            if (CfgIsUsbOrBth()) { mainWindowRef.gl_CfgZeilen_temp.Add(""); }
            
            if (CfgIsUsbOrBth()) { mainWindowRef.gl_CfgZeilen_temp.Add("[" + NewUserName + "]"); }

            if (!CfgIsUsbOrBth()) { mainWindowRef.gl_CfgZeilen_temp.Add(NewUserName); }

            // The free text is added as a single entry, so multi-line input stays one list element
            // even though it spans several lines once written back.
            if (TextBoxUserText.Text != "")
            {
                mainWindowRef.gl_CfgZeilen_temp.Add(TextBoxUserText.Text);    // Benutzertext schreiben
            }

            if (CfgIsUsbOrBth()) { mainWindowRef.gl_CfgZeilen_temp.Add(""); }

            if (CfgIsUsbOrBth()) { mainWindowRef.gl_CfgZeilen_temp.Add(""); }

            // Restliche alte Zeilen wieder einfügen
            for (int i = EinfuegePosition; i < mainWindowRef.gl_CfgZeilen.Count; i++)
            {
                mainWindowRef.gl_CfgZeilen_temp.Add(mainWindowRef.gl_CfgZeilen[i]);
            }

            // Copying back into the same list object keeps every holder of gl_CfgZeilen pointing
            // at the updated lines.
            mainWindowRef.gl_CfgZeilen.Clear();

            for (int i = 0; i < mainWindowRef.gl_CfgZeilen_temp.Count; i++)
            {
                mainWindowRef.gl_CfgZeilen.Add(mainWindowRef.gl_CfgZeilen_temp[i]);
            }

            mainWindowRef.TextBoxAusgabe.Text = "";

            string MyText = "";

            // Each line, including the last, is followed by Environment.NewLine when the editor
            // text is rebuilt.
            for (int i = 0; i < mainWindowRef.gl_CfgZeilen.Count; i++)
            {
                MyText = MyText + mainWindowRef.gl_CfgZeilen[i] + Environment.NewLine;    // den Text wieder zurückschreiben inkl. neuem Benutzer
            }

            mainWindowRef.TextBoxAusgabe.Text = MyText;
            
            mainWindowRef.DisplayUserNames();

            // Built after DisplayUserNames has run, so it shows anzahl_benutzer as that call
            // leaves it, followed by the file path.
            mainWindowRef.LabelDateiname.Content = "  " +
                mainWindowRef.anzahl_benutzer +
                 GetLanguageString(" Objekt(e)   |   ") +
                mainWindowRef.path;

            mainWindowRef.added_users_count++;
            mainWindowRef.gl_TextHasChanged = true;

            mainWindowRef.SwitchSaveImageToGreen();

            string AddedMessageText = GetLanguageString("Benutzer hinzugefügt.");

            // The message type is chosen from the raw text box input: "Host:PC12345" reports a
            // computer, anything else reports a user.
            if (TextBoxUserName.Text.Trim().ToLower().StartsWith("host:"))
            {
                AddedMessageText = GetLanguageString("Computer hinzugefügt.");
            }

            MessageBox.Show(AddedMessageText, "Information", MessageBoxButton.OK, MessageBoxImage.Information);

            // The dialog stays open with the name selected so another entry can be typed over it
            // straight away.
            TextBoxUserName.Focus();
            TextBoxUserName.SelectAll();
        }

        /// <summary>
        /// Wenn kein anderer Benutzer in der CFG vorhanden ist, oder noch kein gefundener Benutzer nach dem neuen Benutzer kommt,
        /// dann wird ganz am Ende in der CFG eingefügt.
        /// </summary>
        private int EinfuegePositionErmitteln(string MyNewUser)
        {
            int EinfuegePosition = -1;

            for (int i = 0; i < mainWindowRef.gl_CfgZeilen.Count; i++)
            {
                string GefundenerUser = mainWindowRef.ZeileIstUser(mainWindowRef.gl_CfgZeilen[i]);

                if ((GefundenerUser != "") && (GefundenerUser.ToLower() != "allusers"))
                {
                    if ((string.Compare(GefundenerUser, MyNewUser, StringComparison.OrdinalIgnoreCase)) > 0)
                    {
                        EinfuegePosition = i;
                        break;
                    }
                }
            }

            if (EinfuegePosition == -1)
            {
                EinfuegePosition = mainWindowRef.gl_CfgZeilen.Count;
            }

            return EinfuegePosition;
        }

        private void msg(string MyText)
        {
            MessageBox.Show(MyText);
        }

        private void ButtonLoeschen_Click(object sender, RoutedEventArgs e)
        {
            TextBoxUserName.Clear();
            TextBoxUserText.Clear();
        }
        
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenFile()
        {
            // FileMode.Create creates the file at the main window's path or truncates an existing
            // one, and FileShare.Read still lets others read it while it is open.
            fs = File.Open(mainWindowRef.path, FileMode.Create, FileAccess.Write, FileShare.Read);
            sw = new StreamWriter(fs, Encoding.Default);
        }

        /// <summary>
        /// Returns the input unchanged when the main window's language is "german"; otherwise it
        /// returns the English text for an exact match of a known German phrase. Any phrase without
        /// a match comes back in German, so callers must pass the exact strings listed here.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string Translation = ToTranslate;

            if(mainWindowRef.USBSecure_Language == "german")
            {
                return ToTranslate;
            }

            if (ToTranslate == "Benutzer oder Computer hinzufügen")
            {
                Translation = "Add user or computer"; return Translation;
            }
            if (ToTranslate == "Benutzer hinzufügen")
            {
                Translation = "Add user"; return Translation;
                } 
            if (ToTranslate == "Name des neuen Objektes:")
            {
                Translation = "New object:"; return Translation;
            }
            if (ToTranslate == "Name des neuen Benutzers:")
            {
                Translation = "New user:"; return Translation;
            }
            if (ToTranslate == "Geben Sie den Namen eines Benutzers ein (Beispiel: MuellerM) oder den Namen eines Computers in der Syntax 'host:<Computername>'. Beispiel: host:PC12345")
            {
                Translation = "Please specify the name of a user (example: MillerM) or the name of a computer in the syntax 'host:<computername>'. Example: host:PC12345"; return Translation;
            }
            if (ToTranslate == "Geben Sie den Namen eines Benutzers ein. Beispiel: MuellerM")
            {
                Translation = "Please specify the name of the user. Example: MillerM"; return Translation;
            }
            if (ToTranslate == "Speichern")
            {
                Translation = "Save"; return Translation;
            }
            if (ToTranslate == "Schließen")
            {
                Translation = "Cancel"; return Translation;
            }
            if (ToTranslate == "Geräte hinzufügen")
            {
                Translation = "Add devices"; return Translation;
            }
            if (ToTranslate == "Erlaubte Geräte des neuen Benutzers / Computers:")
            {
                Translation = "Allowed Devices:"; return Translation;
            }
            if (ToTranslate == "Ein Benutzer oder Computer '")
            {
                Translation = "User or computer '"; return Translation;
            }
            if (ToTranslate == "' existiert bereits.")
            {
                Translation = "' already exists."; return Translation;
            }
            if (ToTranslate == "Bitte einen Namen eingeben.")
            {
                Translation = "Please enter a name."; return Translation;
            }
            if (ToTranslate == " Objekt(e)   |   ")
            {
                Translation = " Object(s)   |   "; return Translation;
            }
            if (ToTranslate == "Benutzer hinzugefügt.")
            {
                Translation = "Added user successfully."; return Translation;
            }
            if (ToTranslate == "Computer hinzugefügt.")
            {
                Translation = "Added computer successfully."; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            if (ToTranslate == "")
            {
                Translation = ""; return Translation;
            }
            
            return Translation;
        }

        /// <summary>
        /// Same case-insensitive file name test as the constructor; it decides between the
        /// bracketed-header layout and the plain name-line layout.
        /// </summary>
        private bool CfgIsUsbOrBth()
        {
            bool result = false;

            if (mainWindowRef.cfg_file.ToLower() == "usb.cfg" || mainWindowRef.cfg_file.ToLower() == "bluetooth.cfg")
            {
                result = true;
            }

            return result;
        }
    }
}
