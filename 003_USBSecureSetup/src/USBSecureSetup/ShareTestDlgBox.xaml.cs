/*
 * Runs three checks on the two hidden shares of a given server and shows a tick or a cross for
 * each. The constructor translates every label through GetLanguageString, hides all six result
 * images and starts an 800 ms DispatcherTimer. Each tick moves the done counter forward. The
 * devices$ check runs on step 0, the devicesRW$ check on step 2 and the write test on step 3, so
 * results appear with pauses between them. Failures add up in anzahl_fehler, and step 5 writes the
 * summary to the status label and to the main window's log.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace USBSecureSetup
{
    public partial class ShareTestDlgBox : Window
    {
        /// <summary>
        /// Step counter that grows by one per tick; only 0, 2, 3 and 5 do any work, and it keeps
        /// counting after 5 until the window closes.
        /// </summary>
        public int done;
        /// <summary>
        /// Number of failed checks, from 0 to 3, read by the summary on step 5.
        /// </summary>
        public int anzahl_fehler;
        /// <summary>
        /// Cast when the dialog is built, so the application's main window must already be a
        /// MainWindow or creating this dialog throws.
        /// </summary>
        public MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;
        public string gl_server = "";

        public ShareTestDlgBox(string server)
        {
            gl_server = server;
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = GetLanguageString("Freigaben testen");
            LabelHeadline1.Content = GetLanguageString("Testen der Freigaben");
            // The label is built from a translated prefix, the server name and a translated
            // suffix, because the lookup only matches whole fixed strings; for server srv01 in
            // English it reads Share \\srv01\devices$ available?
            LabelAccessible.Content = GetLanguageString("Freigabe \\\\") + gl_server + GetLanguageString("\\devices$ erreichbar?");
            LabelAccessibleRW.Content = GetLanguageString("Freigabe \\\\") + gl_server + GetLanguageString("\\devicesRW$ erreichbar?");
            LabelAccessibleRWWritable.Content = GetLanguageString("Freigabe \\\\") + gl_server + GetLanguageString("\\devicesRW$ beschreibbar?");
            ButtonZurueck.Content = GetLanguageString("Zurück");
            ImageOK1.Visibility = Visibility.Hidden;
            ImageError1.Visibility = Visibility.Hidden;
            ImageOK2.Visibility = Visibility.Hidden;
            ImageError2.Visibility = Visibility.Hidden;
            ImageOK3.Visibility = Visibility.Hidden;
            ImageError3.Visibility = Visibility.Hidden;
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 800);
            dispatcherTimer.Start();
            // Stops the timer when the dialog closes; otherwise the running timer would keep
            // firing against the closed window's controls.
            Closed += (s, e) => dispatcherTimer.Stop();
            LabelStatus.Content = GetLanguageString("Test läuft...");
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Checks run on the UI thread inside the tick, so the window does not repaint until
            // each one returns.
            if (done == 0)
            {
                if (ShareExists(gl_server)) ImageOK1.Visibility = Visibility.Visible;
                else
                {
                    ImageError1.Visibility = Visibility.Visible;
                    anzahl_fehler += 1;
                }
            }
            // Step 1 does nothing, which leaves a pause before the second result appears.
            if (done == 2)
            {
                if (ShareRWExists(gl_server)) ImageOK2.Visibility = Visibility.Visible;
                else
                {
                    ImageError2.Visibility = Visibility.Visible; ;
                    anzahl_fehler += 1;
                }
            }
            if (done == 3)
            {
                if (FolderWriteable("\\\\" + gl_server + "\\devicesRW$")) ImageOK3.Visibility = Visibility.Visible;
                else
                {
                    ImageError3.Visibility = Visibility.Visible;
                    anzahl_fehler += 1;
                }
            }
            // Summary step: with two failures the English status reads Test finished with 2
            // error(s) in red. The log line names the main window's own_hostname.
            if (done == 5)
            {
                myMainWindow.logg("Testing shares on " + myMainWindow.own_hostname);
                if (anzahl_fehler == 0)
                {
                    LabelStatus.Content = GetLanguageString("Test beendet - alles OK");
                    LabelStatus.Foreground = System.Windows.Media.Brushes.Green;
                    myMainWindow.logg("Test finished - everything OK");
                }
                else
                {
                    LabelStatus.Content = GetLanguageString("Test beendet mit ") + anzahl_fehler.ToString() + GetLanguageString(" Fehler(n)");
                    LabelStatus.Foreground = System.Windows.Media.Brushes.Red;
                    myMainWindow.logg("Test finished with " + anzahl_fehler.ToString() + " Error(s)");
                }
            }
            // Runs after every step, including the idle ones, so step n happens on tick n+1; step
            // 5 comes about 4.8 s after the dialog opens.
            done += 1;
        }

        /// <summary>
        /// Directory.Exists returns false rather than throwing when the UNC path can't be reached
        /// or access is denied, so this never throws for those cases.
        /// </summary>
        private bool ShareExists(string server)
        {
            bool retbool = false;

            if (System.IO.Directory.Exists("\\\\" + server + "\\devices$")) retbool = true;
            return retbool;
        }

        /// <summary>
        /// The same check for the read-write share \\server\devicesRW$.
        /// </summary>
        private bool ShareRWExists(string server)
        {
            bool retbool = false;

            if (System.IO.Directory.Exists("\\\\" + server + "\\devicesRW$")) retbool = true;
            return retbool;
        }

        /// <summary>
        /// Tests write access by creating Testfile.txt (overwriting any existing one), writing one
        /// line, closing it and deleting it. Any exception, including a failed delete after a
        /// successful write, gives false.
        /// </summary>
        private bool FolderWriteable(string testfolder)
        {
            bool retval = true;

            try
            {
                System.IO.StreamWriter MyTestFile = new System.IO.StreamWriter(testfolder + "\\Testfile.txt", false, System.Text.Encoding.Default);
                MyTestFile.WriteLine("Test");
                MyTestFile.Close();
                System.IO.File.Delete(testfolder + "\\Testfile.txt");
            }
            catch (Exception)
            {
                retval = false;
            }
            return retval;
        }
        /// <summary>
        /// Returns the input unchanged when the main window's language is german; otherwise it
        /// returns the English text for a known German key. Unknown strings come back as they are,
        /// so a new label stays German until it gets a branch here. Keys must match exactly,
        /// including the spaces around Test beendet mit and Fehler(n).
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string retval = ToTranslate;

            if (((MainWindow)Application.Current.MainWindow).USBSecure_Language == "german")
            {
                return ToTranslate;
            } 
            else
            {

                if (ToTranslate == "Testen der Freigaben")
                {
                    retval = "Test the shares";
                    return retval;
                }
                if (ToTranslate == "Test läuft...")
                {
                    retval = "Test is running...";
                    return retval;
                }
                if (ToTranslate == "Freigaben testen")
                {
                    retval = "Test shares";
                    return retval;
                }
                if (ToTranslate == "Freigabe \\\\")
                {
                    retval = "Share \\\\";
                    return retval;
                }

                if (ToTranslate == "\\devices$ erreichbar?")
                {
                    retval = "\\devices$ available?";
                    return retval;
                }

                if (ToTranslate == "\\devicesRW$ erreichbar?")
                {
                    retval = "\\devicesRW$ available?";
                    return retval;
                }

                if (ToTranslate == "\\devicesRW$ beschreibbar?")
                {
                    retval = "\\devicesRW$ writeable?";
                    return retval;
                }

                if (ToTranslate == "Zurück")
                {
                    retval = "Close";
                    return retval;
                }

                if (ToTranslate == "Test beendet - alles OK")
                {
                    retval = "Test finished - everything OK";
                    return retval;
                }

                if (ToTranslate == "Test beendet mit ")
                {
                    retval = "Test finished with ";
                    return retval;
                }

                if (ToTranslate == " Fehler(n)")
                {
                    retval = " error(s)";
                    return retval;
                }




            }
            return retval;

        }

    }
}
