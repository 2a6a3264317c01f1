/*
 * Adds a new user, or for usb.cfg and bluetooth.cfg a user or computer section, to the main
 * window's in-memory configuration lines. The constructor localizes every label through
 * GetLanguageString and pre-fills the current user's name while the main window counts fewer than
 * four objects. On save, ButtonUserJetztSpeichern rejects duplicate and empty names, asks
 * EinfuegePositionErmitteln for an alphabetical insertion index, and rebuilds gl_CfgZeilen through
 * gl_CfgZeilen_temp. It then rewrites the main output text box, refreshes the name list and flags
 * the text as changed. All the state it edits belongs to the main window.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace USBSecureAdmin
{    
    public partial class AddNewUserWindow : Window
    {
        public FileStream fs;
        private StreamWriter sw;

        /// <summary>
        /// The field initializer runs before the constructor, so Application.Current.MainWindow
        /// must already be a MainWindow when this window is created, or the cast throws.
        /// </summary>
        public MainWindow mainWindowRef = (MainWindow)Application.Current.MainWindow;

        public AddNewUserWindow()
        {
            InitializeComponent();

            // usb.cfg and bluetooth.cfg hold bracketed sections followed by device lines, so they
            // get the user-or-computer texts and the device help; any other file name gets the
            // user-only texts.
            if (mainWindowRef.cfg_file.ToLower() == "usb.cfg" || mainWindowRef.cfg_file.ToLower() == "bluetooth.cfg")
            {
                this.Title = GetLanguageString("Benutzer oder Computer hinzufügen");
                this.LabelName.Content = GetLanguageString("Name des neuen Objektes:");
                this.TextBoxExplanation.Text = GetLanguageString("Geben Sie den Namen eines Benutzers ein (Beispiel: MuellerM) oder den Namen eines Computers in der Syntax 'host:<Computername>'. Beispiel: host:PC12345");
                this.TextBoxExplanationDevices.Text = GetLanguageString("Geben Sie hier die erlaubten USB-Geräte des neuen Benutzers / Computers an, ein Gerät pro Zeile. Die Notation finden Sie zum Beispiel im Gerätemanager in den Eigenschaften des Gerätes --> Details --> Geräteinstanzpfad. Beispiel: vid_1234&pid_5678");
                this.ButtonDeviceManager.Content = GetLanguageString("Geräte-Manager öffnen");
            }
            else
            {
                this.Title = GetLanguageString("Benutzer hinzufügen");
                this.LabelName.Content = GetLanguageString("Name des neuen Benutzers:");
                this.TextBoxExplanation.Text = GetLanguageString("Geben Sie den Namen eines Benutzers ein. Beispiel: MuellerM");
            }
            
            this.ButtonUserSpeichern.Content = GetLanguageString("Speichern");
            this.ButtonClose.Content = GetLanguageString("Schließen");
            this.ExpanderGeraete.Header = GetLanguageString("Geräte hinzufügen");
            this.LabelText.Content = GetLanguageString("Erlaubte Geräte des neuen Benutzers / Computers:");

            // IsCancel lets Escape close the dialog and IsDefault lets Enter trigger saving.
            ButtonClose.IsCancel = true;
            ButtonUserSpeichern.IsDefault = true;

            this.Owner = Application.Current.MainWindow;
            
            this.TextBoxUserName.Focus();
            // With fewer than four objects the name box starts with the current user's own name,
            // selected so that typing replaces it.
            if (mainWindowRef.anzahl_benutzer < 4)
            {
                this.TextBoxUserName.Text = mainWindowRef.own_username;
                this.TextBoxUserName.SelectAll();
            }                        
        }

        private void ButtonUserSpeichern_Click(object sender, RoutedEventArgs e)
        {
            ButtonUserJetztSpeichern();            
        }

        private void ButtonUserJetztSpeichern()
        {
            // Whitespace is trimmed before brackets, so " [PC1] " becomes "[PC1]" and then "PC1",
            // the same as typing "PC1"; brackets inside the name stay.
            string MyNewUser = TextBoxUserName.Text.Trim().Trim(new Char[] { '[', ']' });
            int einfuege_pos;
            string s1;

            if (mainWindowRef.cfg_file.ToLower() == "usb.cfg" || mainWindowRef.cfg_file.ToLower() == "bluetooth.cfg")
            {
                // The leading newline lets a header on the very first line match too, and
                // lower-casing both sides makes "pc1" collide with an existing "[PC1]". Only a
                // bracketed header that starts a line counts.
                if (((Environment.NewLine + mainWindowRef.TextBoxAusgabe.Text).ToLower().Contains(Environment.NewLine + "[" + MyNewUser.ToLower() + "]")))
                {
                    string Message1 = GetLanguageString("Ein Objekt '") + TextBoxUserName.Text + GetLanguageString("' existiert bereits.");
                    string Caption1 = "Information";
                    MessageBox.Show(Message1, Caption1, MessageBoxButton.OK, MessageBoxImage.Warning);
                    TextBoxUserName.Focus();
                    TextBoxUserName.SelectAll();
                    return;

                }
            }
            else
            {
                // Plain files list one name per line, so the name must fill a whole line. The
                // prefixed newline covers the first line, and the last line matches only when the
                // text ends with a newline, as the text rebuilt by this method does.
                if (((Environment.NewLine + mainWindowRef.TextBoxAusgabe.Text).ToLower().Contains(Environment.NewLine + MyNewUser.ToLower() + Environment.NewLine)))
                {
                    string Message1 = GetLanguageString("Ein Objekt '") + TextBoxUserName.Text + GetLanguageString("' existiert bereits.");
                    string Caption1 = "Information";
                    MessageBox.Show(Message1, Caption1, MessageBoxButton.OK, MessageBoxImage.Warning);
                    TextBoxUserName.Focus();
                    TextBoxUserName.SelectAll();
                    return;

                }
            }

            // Reached only when no duplicate was found; an empty name shows a prompt and adds
            // nothing.
            if (MyNewUser == "")
            {
                string Message = GetLanguageString("Bitte einen Namen eingeben.");
                string Caption = "Information";
                MessageBox.Show(Message, Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Resets the main window's search flag and search text before its output text is
            // rewritten below.
            mainWindowRef.textbox_sucht = false;
            mainWindowRef.TextBoxSuche.Text = "";

            //Einfügeposition ermitteln;
            einfuege_pos = EinfuegePositionErmitteln(MyNewUser);


            // gl_CfgZeilen_temp is filled with the lines before the insertion index, then the new
            // entry, then the remaining lines. Example: with sections [A] and [C] and new name B,
            // the index points at the [C] line, so B lands between them.
            mainWindowRef.gl_CfgZeilen_temp.Clear();
            for (int i = 0; i < einfuege_pos; i++)
            {
                mainWindowRef.gl_CfgZeilen_temp.Add(mainWindowRef.gl_CfgZeilen[i]);
            }

            // Section files get a blank line, the bracketed header, any device text and two blank
            // lines; plain files get only the bare name and any text.
            if (CfgIsUsbOrBth())
                mainWindowRef.gl_CfgZeilen_temp.Add("");

            if (CfgIsUsbOrBth())
                mainWindowRef.gl_CfgZeilen_temp.Add("[" + MyNewUser + "]");

            if (!CfgIsUsbOrBth())
                mainWindowRef.gl_CfgZeilen_temp.Add(MyNewUser);

            // The device text goes in as a single list element even when it spans several lines;
            // joined into the output text it still shows as separate lines.
            if (TextBoxUserText.Text != "")
                mainWindowRef.gl_CfgZeilen_temp.Add(TextBoxUserText.Text);
            if (CfgIsUsbOrBth())
                mainWindowRef.gl_CfgZeilen_temp.Add("");
            if (CfgIsUsbOrBth())
                mainWindowRef.gl_CfgZeilen_temp.Add("");
            for (int i = einfuege_pos; i < mainWindowRef.gl_CfgZeilen.Count; i++)
            {
                mainWindowRef.gl_CfgZeilen_temp.Add(mainWindowRef.gl_CfgZeilen[i]);
            }

            // Copying back element by element keeps gl_CfgZeilen the same list instance; the temp
            // list keeps its copy until its next Clear.
            mainWindowRef.gl_CfgZeilen.Clear();
            for (int i = 0; i < mainWindowRef.gl_CfgZeilen_temp.Count; i++)
            {
                mainWindowRef.gl_CfgZeilen.Add(mainWindowRef.gl_CfgZeilen_temp[i]);
            }

            //Ausgabetextbox aktualisieren
            mainWindowRef.TextBoxAusgabe.Text = "";
            // Every line, the last included, is followed by a newline, which the plain-file
            // duplicate check depends on.
            s1 = "";
            for (int i = 0; i < mainWindowRef.gl_CfgZeilen.Count; i++)
            {
                s1 += mainWindowRef.gl_CfgZeilen[i] + Environment.NewLine;
            }
            mainWindowRef.TextBoxAusgabe.Text = s1;

            mainWindowRef.DisplayUserNames();
            // The label is built after DisplayUserNames, so it reads anzahl_benutzer as that call
            // leaves it.
            mainWindowRef.LabelDateiname.Content = "  " + mainWindowRef.anzahl_benutzer + GetLanguageString(" Objekt(e)   |   ") + mainWindowRef.gl_CfgPath + @"\" + mainWindowRef.cfg_file;

            mainWindowRef.added_users_count++;

            // Flags the main window's text as changed and switches its save image.
            mainWindowRef.gl_TextHasChanged = true;
            mainWindowRef.SwitchSaveImageToGreen();
            string Tip1 = GetLanguageString("Benutzer hinzugefügt.");
            // A name starting with "host:" in any case, such as "Host:PC12", is reported as a
            // computer.
            if (TextBoxUserName.Text.Trim().ToLower().StartsWith("host:"))
                Tip1 = GetLanguageString("Computer hinzugefügt.");

            mainWindowRef.logg(mainWindowRef.GetLanguageString("Objekt ") + TextBoxUserName.Text.Trim() + " in " + mainWindowRef.cfg_file + mainWindowRef.GetLanguageString(" wurde hinzugefügt von ") + mainWindowRef.own_username);
            MessageBox.Show(Tip1, "Information", MessageBoxButton.OK, MessageBoxImage.Information);            
            // The dialog stays open with the name selected, so the next name can be typed at once.
            TextBoxUserName.Focus();
            TextBoxUserName.SelectAll();
        }

        /// <summary>
        /// Returns the index of the first line whose user name sorts after MyNewUser, compared
        /// ordinally ignoring case. Example: with Anna, Carl and the new name Bert, it returns
        /// Carl's line index. A line counts only when ZeileIstUser returns a non-empty name. If the
        /// existing names are unsorted, the first larger one found decides.
        /// </summary>
        private int EinfuegePositionErmitteln(String MyNewUser)
        {
            int einfuege_pos = -1;
            for (int i = 0; i < mainWindowRef.gl_CfgZeilen.Count; i++)
            {
                string current_user = mainWindowRef.ZeileIstUser(mainWindowRef.gl_CfgZeilen[i]);
                // Lines whose name is allusers are skipped, so that entry never serves as a sort
                // boundary.
                if ((current_user != "") && (current_user.ToLower() != "allusers"))
                {
                    if (string.Compare(current_user, MyNewUser, StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        einfuege_pos = i;
                        break;
                    }                    
                }
            }

            // -1 means no larger name exists, so the entry is appended; an empty list gives 0.
            if (einfuege_pos == -1)
                einfuege_pos = mainWindowRef.gl_CfgZeilen.Count;

            return einfuege_pos;
        }

        private void msg(String MyText)
        {
            MessageBox.Show(MyText);
        }

        /// <summary>
        /// Clears both the name box and the device text box.
        /// </summary>
        private void ButtonLoeschen_Click(object sender, RoutedEventArgs e)
        {
            TextBoxUserName.Clear();
            TextBoxUserText.Clear();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, FileShare.Read lets other readers open it
        /// meanwhile, and the writer uses the system default encoding.
        /// </summary>
        private void OpenFile()
        {
            fs = File.Open(mainWindowRef.gl_CfgPath + @"\" + mainWindowRef.cfg_file, FileMode.Create, FileAccess.Write, FileShare.Read);
            sw = new StreamWriter(fs, Encoding.Default);
        }

        /// <summary>
        /// Returns the input unchanged when the language is german. Otherwise it looks for an exact
        /// match in a fixed German-to-English list and returns the input itself when nothing
        /// matches, so any unlisted string stays German.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string MyTarget = ToTranslate;

            if (mainWindowRef.USBSecure_Language == "german")
            {
                return ToTranslate;
            }

            if (ToTranslate == "Benutzer oder Computer hinzufügen")
            {
                MyTarget = "Add user or computer";
                return MyTarget;
            }

            if (ToTranslate == "Benutzer hinzufügen")
            {
                MyTarget = "Add user";
                return MyTarget;
            }

            if (ToTranslate == "Name des neuen Objektes:")
            {
                MyTarget = "New object:";
                return MyTarget;
            }

            if (ToTranslate == "Name des neuen Benutzers:")
            {
                MyTarget = "New user:";
                return MyTarget;
            }

            if (ToTranslate == "Geben Sie den Namen eines Benutzers ein (Beispiel: MuellerM) oder den Namen eines Computers in der Syntax 'host:<Computername>'. Beispiel: host:PC12345") //OK
            {
                MyTarget = "Please specify the name of a user (example: MillerM) or the name of a computer in the syntax 'host:<computername>'. Example: host:PC12345";
                return MyTarget;
            }

            if (ToTranslate == "Geben Sie den Namen eines Benutzers ein. Beispiel: MuellerM") //OK
            {
                MyTarget = "Please specify the name of the user. Example: MillerM";
                return MyTarget;
            }

            if (ToTranslate == "Speichern") //OK
            {
                MyTarget = "Save";
                return MyTarget;
            }

            if (ToTranslate == "Schließen") //OK
            {
                MyTarget = "Close";
                return MyTarget;
            }

            if (ToTranslate == "Geräte hinzufügen")//OK
            {
                MyTarget = "Add devices";
                return MyTarget;
            }

            if (ToTranslate == "Erlaubte Geräte des neuen Benutzers / Computers:")//OK
            {
                MyTarget = "Allowed Devices:";
                return MyTarget;
            }

            if (ToTranslate == "Ein Benutzer oder Computer '")//OK
            {
                MyTarget = "User or computer '";
                return MyTarget;
            }

            if (ToTranslate == "Ein Objekt '")//OK
            {
                MyTarget = "Object '";
                return MyTarget;
            }

            if (ToTranslate == "' existiert bereits.")//OK
            {
                MyTarget = "' already exists.";
                return MyTarget;
            }

            if (ToTranslate == "Bitte einen Namen eingeben.")//OK
            {
                MyTarget = "Please enter a name.";
                return MyTarget;
            }

            if (ToTranslate == " Benutzer   |   ")
            {
                MyTarget = " user(s)   |   ";
                return MyTarget;
            }

            if (ToTranslate == "Benutzer hinzugefügt.")//OK
            {
                MyTarget = "Added user successfully.";
                return MyTarget;
            }

            if (ToTranslate == "Computer hinzugefügt.")//OK
            {
                MyTarget = "Added computer successfully.";
                return MyTarget;
            }

            if (ToTranslate == "Geben Sie hier die erlaubten USB-Geräte des neuen Benutzers / Computers an, ein Gerät pro Zeile. Die Notation finden Sie zum Beispiel im Gerätemanager in den Eigenschaften des Gerätes --> Details --> Geräteinstanzpfad. Beispiel: vid_1234&pid_5678")//OK
            {
                MyTarget = "Specify the allowed USB devices for the new user / computer here, one device per line. You can find the syntax in Device Manager in the device properties --> Details --> Device instance path. Example: vid_1234&pid_5678";
                return MyTarget;
            }

            if (ToTranslate == "Geräte-Manager öffnen")//OK
            {
                MyTarget = "Open Device Manager";
                return MyTarget;
            }

            if (ToTranslate == " Objekt(e)   |   ")
            {
                MyTarget = " Object(s)   |   ";
                return MyTarget;
            }


            if (ToTranslate == "") //OK
            {
                MyTarget = "";
                return MyTarget;
            }

            if (ToTranslate == "") //OK
            {
                MyTarget = "";
                return MyTarget;
            }

            if (ToTranslate == "") //OK
            {
                MyTarget = "";
                return MyTarget;
            }

            if (ToTranslate == "") //OK
            {
                MyTarget = "";
                return MyTarget;
            }

            if (ToTranslate == "") //OK
            {
                MyTarget = "";
                return MyTarget;
            }

            if (ToTranslate == "") //OK
            {
                MyTarget = "";
                return MyTarget;
            }

            if (ToTranslate == "") //OK
            {
                MyTarget = "";
                return MyTarget;
            }


            return MyTarget;
        }

        /// <summary>
        /// The same test the constructor and the duplicate check use: a case-insensitive exact
        /// match on usb.cfg or bluetooth.cfg.
        /// </summary>
        private bool CfgIsUsbOrBth()
        {
            bool retval = false;
            if (mainWindowRef.cfg_file.ToLower() == "usb.cfg" || mainWindowRef.cfg_file.ToLower() == "bluetooth.cfg")
            {
                retval = true;
            }
            return retval;
        }

        /// <summary>
        /// Any failure to start Device Manager is swallowed, so the dialog stays usable.
        /// </summary>
        private void ButtonDeviceManager_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("devmgmt.msc");
            }
            catch (Exception)
            {             
            }            
        }
    }
}
