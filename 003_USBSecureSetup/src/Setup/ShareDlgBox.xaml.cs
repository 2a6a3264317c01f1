/*
 * Builds the setup dialog for creating the devices$ and devicesRW$ shares, localizing every
 * visible text through its own German-to-English lookup. Creating shares locally is delegated to
 * the main window, after which the local computer name is filled in. Each edit of the computer
 * name is written at once to servername.txt next to the running assembly, whose folder is worked
 * out in the constructor. The test and manual-setup buttons open further modal dialogs, and the RW
 * expander resizes the window between two fixed heights.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;

namespace USBSecureSetup
{
	/// <summary>
	/// Interaktionslogik für ShareDlgBox.xaml
	/// </summary>
	public partial class ShareDlgBox : Window
	{
		/// <summary>
		/// Folder of the running assembly, set in the constructor; stays empty if the assembly path
		/// has no backslash.
		/// </summary>
		public string owndir = "";
		/// <summary>
		/// Initialized before the constructor body runs; the cast throws InvalidCastException if
		/// the application's main window is not a MainWindow.
		/// </summary>
		public MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;

		public ShareDlgBox()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			this.Owner = Application.Current.MainWindow;
			// 560 is the collapsed height, matching ExpanderRW_Collapsed, so the window opens in
			// the collapsed state.
			Height = 560;

			// Each text is passed in German and swapped for English by GetLanguageString unless
			// the main window's language is "german".
			LabelCreateHeadline.Content		= GetLanguageString("Schritt 1: Erstellen der Freigaben devices$ und devicesRW$");
			TextBox1Create.Text	= GetLanguageString(
				"Die Freigaben können auf diesem oder einem anderen Computer erstellt werden. Die Gruppe 'Jeder' (Everyone) benötigt Leserechte auf die Freigabe devices$ und Lese/Schreibrechte auf devicesRW$.");
			TextBox2Create.Text = GetLanguageString(
				"Falls Sie die Freigaben auf diesem Rechner erstellen möchten, können Sie das automatisiert tun. Die angegebenen Verzeichnisse werden dabei erstellt.");
			LabelFolder1.Content = GetLanguageString("Verzeichnis für devices$:");
			LabelFolderRW.Content = GetLanguageString("Verzeichnis für devicesRW$:");
			TextBox3Create.Text = GetLanguageString(
				"Falls Sie die Freigaben auf einem anderen Rechner erstellen möchten, können Sie dieses Setup auf dem betreffenden Rechner starten oder die Freigaben manuell erstellen.");
			TextBox4Create.Text = GetLanguageString("Testen Sie die neu erstellten Freigaben.");
			LabelCreate2.Content = GetLanguageString("Computer, auf dem sich die Freigaben befinden:");
			TextBox5Create.Text = GetLanguageString(
				"Bitte geben Sie hier den Computernamen ein, auf dem Sie die Freigaben erstellt haben. Der Computername wird für den weiteren Verlauf des Setups und zum Testen der Freigaben benötigt. Bitte nur den Computernamen ohne Prefix oder Suffix angeben.");

			this.Title = GetLanguageString("Freigaben erstellen");
			ButtonFreigabeErstellen.Content = GetLanguageString("Freigaben jetzt erstellen");
			ButtonManuell.Content = GetLanguageString("Freigaben manuell erstellen...");
			LabelAlternativ.Content = GetLanguageString("alternativ:");
			ButtonFreigabeTesten.Content = GetLanguageString("Freigaben testen");
			ButtonZurueckTop.Content = GetLanguageString("Zurück");


			var thisAssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

			// Cuts the path at its last backslash, for example "C:\Setup\Setup.exe" gives
			// "C:\Setup"; without a backslash owndir keeps its empty value and servername.txt
			// resolves against the current drive's root.
			var lastChar = thisAssemblyPath.LastIndexOf("\\");

			if (lastChar > -1)
			{
				var myProgramDir = thisAssemblyPath.Substring(0, lastChar);
				owndir = myProgramDir;
			}
		}

		/// <summary>
		/// Hands both directory texts to the main window, which creates the shares there, then
		/// proposes this computer's name and reports success once both calls have returned.
		/// </summary>
		private void ButtonFreigabeErstellen_Click(object sender, RoutedEventArgs e)
		{
			var verzeichnis = TextBoxVerzeichnis.Text;

			myMainWindow.FreigabeDevicesErstellen(verzeichnis);

			string computername = System.Environment.GetEnvironmentVariable("COMPUTERNAME");
			// Setting the text raises TextComputer_TextChanged, so servername.txt is rewritten
			// with the local name as a side effect.
			TextBoxComputer.Text = computername;

			verzeichnis = TextBoxVerzeichnisRW.Text;

			myMainWindow.FreigabeDevicesRWErstellen(verzeichnis);

			computername = System.Environment.GetEnvironmentVariable("COMPUTERNAME");
			TextBoxComputer.Text = computername;

			UniversalDlgBox NewDlg = new UniversalDlgBox();
			NewDlg.Title = GetLanguageString("Freigaben erstellt");
			// The admin-GUI button of the shared message dialog is hidden because it does not
			// apply here.
			NewDlg.ButtonRunAdminGui.Visibility = System.Windows.Visibility.Hidden;
			NewDlg.TextBoxText.Text = GetLanguageString("Die Freigaben wurde auf diesem Computer erfolgreich erstellt.\n\nÜber 'Freigaben testen' können Sie die Funktionstüchtigkeit überprüfen.");
			NewDlg.ShowDialog();
		}

		/// <summary>
		/// Launches a program directly, without the shell, so befehl must name an executable rather
		/// than a document or URL.
		/// </summary>
		public void StartProcess(string befehl, string argumente, bool wait)
		{
			Process myProcess = new Process();

			ProcessStartInfo myStartInfo = new ProcessStartInfo();
			myProcess.StartInfo = myStartInfo;
			myStartInfo.CreateNoWindow = false;
			myStartInfo.UseShellExecute = false;
			myStartInfo.FileName = befehl;
			myStartInfo.WindowStyle = ProcessWindowStyle.Normal;
			myStartInfo.Arguments = argumente;

			myProcess.Start();
			// With wait set, the caller, normally the UI thread, blocks until the started program
			// exits.
			if (wait)
			{
				myProcess.WaitForExit();
			}
			// Close only releases this Process object's resources; a program still running keeps
			// running.
			myProcess.Close();
		}

		private void ButtonManuell_Click(object sender, RoutedEventArgs e)
		{
			ShareManualDlgBox NewDlg = new ShareManualDlgBox();
			NewDlg.ShowDialog();
		}

		private void ButtonFreigabeTesten_Click(object sender, RoutedEventArgs e)
		{
			// A blank or whitespace-only name stops here with a message; otherwise the untrimmed
			// text goes to the test dialog.
			if(TextBoxComputer.Text.Trim()=="")
			{
				MessageBox.Show(myMainWindow.GetLanguageString("Bitte tragen Sie den Namen des Computers ein, auf dem sich die Freigabe devices$ befindet."));
				return;
			}
			ShareTestDlgBox NewDlg = new ShareTestDlgBox(TextBoxComputer.Text);
			NewDlg.ShowDialog();
		}

		/// <summary>
		/// Fires on every keystroke, so servername.txt always holds the box's current text,
		/// including an empty line when the box is cleared.
		/// </summary>
		private void TextBoxComputer_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextdateiErzeugen(owndir + "\\servername.txt", TextBoxComputer.Text);
		}

		/// <summary>
		/// Overwrites the file (append is false) with the content plus a line break, using the
		/// platform's default encoding; any exception is swallowed, so a failed write shows nothing
		/// to the user.
		/// </summary>
		private void TextdateiErzeugen(string name, string inhalt)
		{
			try
			{
				using (StreamWriter sw = new StreamWriter(name, false, Encoding.Default))
				{
					sw.WriteLine(inhalt);
					sw.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		private void FreigabeRwErstellen()
		{

		}

		private void ButtonZurueck_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ExpanderRW_Expanded(object sender, RoutedEventArgs e)
		{
			// The expanded area needs 720 instead of 560 units of height; the top back button is
			// hidden while the expander is open and shown again on collapse.
			Height = 720;
			ButtonZurueckTop.Visibility = System.Windows.Visibility.Hidden;
		}

		private void ExpanderRW_Collapsed(object sender, RoutedEventArgs e)
		{
			Height = 560;
			ButtonZurueckTop.Visibility = System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// The German text is its own key: the language is read from the main window on every call,
		/// "german" returns the input unchanged, and any other value looks for an exact match, for
		/// example "Zurück" becomes "Close".
		/// </summary>
		public string GetLanguageString(string ToTranslate)
		{
			string Result;

			Result = ToTranslate;

			if(((MainWindow) Application.Current.MainWindow).USBSecure_Language == "german")
			{
				return Result;
			}

			// Matches must be exact, including punctuation and embedded "\n", so editing a German
			// text at its call site without editing its key here leaves it untranslated.
			if		(ToTranslate == "Schritt 1: Erstellen der Freigaben devices$ und devicesRW$")	{	Result = "Step 1: Create the shares devices$ and devicesRW$" ;	return Result;	}
			else if	(ToTranslate == "Verzeichnis:")		{	Result = "Folder:" ;	return Result;	}
			else if	(ToTranslate == "Freigaben erstellen")		{	Result = "Create shares" ;	return Result;	}
			else if (ToTranslate == "alternativ:")		{	Result = "alternatively:";	return Result;	}
			else if	(ToTranslate == "Freigabe testen")		{	Result = "Test the share" ;	return Result;	}
			else if (ToTranslate == "Zurück")	{	Result = "Close"; return Result;	}
			else if	(ToTranslate == "Freigaben erstellt")		{	Result = "Shares created" ;	return Result;	}
			else if	(ToTranslate == "Freigabe erstellt")		{	Result = "Share" ;	return Result;	}
			else if	(ToTranslate == "Die Freigabe wurde auf diesem Computer erstellt.")		{	Result = "Share has been created successfully on this computer." ;	return Result;	}
			else if	(ToTranslate == "Die Freigaben können auf diesem oder einem anderen Computer erstellt werden. Die Gruppe 'Jeder' (Everyone) benötigt Leserechte auf die Freigabe devices$ und Lese/Schreibrechte auf devicesRW$.")		{	Result = "The shares can be created on this computer or on another computer. The EVERYONE group needs read access to the devices$ share and read/write access to devicesRW$." ;	return Result;	}
			else if	(ToTranslate == "Falls Sie die Freigaben auf diesem Rechner erstellen möchten, können Sie das automatisiert tun. Die angegebenen Verzeichnisse werden dabei erstellt.")		{	Result = "If you want to create the shares on this machine, you can do it automatically. The specified directories are created in the process." ;	return Result;	}
			else if	(ToTranslate == "Verzeichnis für devices$:")		{	Result = "Directory for devices$:" ;	return Result;	}
			else if	(ToTranslate == "Verzeichnis für devicesRW$:")		{	Result = "Directory for devicesRW$:" ;	return Result;	}
			else if	(ToTranslate == "Falls Sie die Freigaben auf einem anderen Rechner erstellen möchten, können Sie dieses Setup auf dem betreffenden Rechner starten oder die Freigaben manuell erstellen.")		{	Result = "If you want to create the shares on another computer, you can start this setup on that computer or create the shares manually." ;	return Result;	}
			else if	(ToTranslate == "Freigaben jetzt erstellen")		{	Result = "Create shares now" ;	return Result;	}
			else if	(ToTranslate == "Freigaben manuell erstellen...")		{	Result = "Create shares manually..." ;	return Result;	}
			else if	(ToTranslate == "Freigaben testen")		{	Result = "Test shares" ;	return Result;	}
			else if	(ToTranslate == "Testen Sie die neu erstellten Freigaben.")		{	Result = "Test the newly created shares." ;	return Result;	}
			else if	(ToTranslate == "Computer, auf dem sich die Freigaben befinden:")		{	Result = "Computer on which the shares are located:" ;	return Result;	}
			else if	(ToTranslate == "Bitte geben Sie hier den Computernamen ein, auf dem Sie die Freigaben erstellt haben. Der Computername wird für den weiteren Verlauf des Setups und zum Testen der Freigaben benötigt. Bitte nur den Computernamen ohne Prefix oder Suffix angeben.")		{	Result = "Please enter here the computer name on which you have created the shares. The computer name is needed for the further course of the setup and for testing the shares. Please enter only the computer name without prefix or suffix." ;	return Result;	}
			else if	(ToTranslate == "Die Freigaben wurde auf diesem Computer erfolgreich erstellt.\n\nÜber 'Freigaben testen' können Sie die Funktionstüchtigkeit überprüfen.")		{	Result = "The shares have been successfully created on this computer.\n\nUsing 'Test shares' you can check the functionality." ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			
			// Reached only when no key matched, so unknown texts fall back to the German input.
			return Result;
		}
	}
}
