/*
 * Shows step-by-step instructions for creating the devices$ and devicesRW$ folders, NTFS
 * permissions and shares by hand, in German or English. The owner and shared language setting come
 * from the application's main window. For English, two controls are shifted upward before any text
 * is set, and each label or text box is then filled through an exact-match lookup keyed on the
 * German text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace USBSecureSetup
{
	/// <summary>
	/// Interaktionslogik für ShareManualDlgBox.xaml
	/// </summary>
	public partial class ShareManualDlgBox : Window
	{
		/// <summary>
		/// The cast runs before the constructor body and throws if the main window is not a
		/// MainWindow; the constructor reads its language from here.
		/// </summary>
		public MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;

		public ShareManualDlgBox()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			this.Owner = Application.Current.MainWindow;

			// Only the exact value "english" triggers this layout shift, while the translation
			// below applies to any value other than "german".
			if (myMainWindow.USBSecure_Language == "english")
			{
				var m = LabelStep2.Margin;
				// Moves the step 2 label and text box up by 16 units and sets their right and
				// bottom margins to 0, for example a top of 120 becomes 104.
				LabelStep2.Margin = new System.Windows.Thickness(m.Left, m.Top - 16, 0, 0);
				var t = TextBoxStep2.Margin;
				TextBoxStep2.Margin = new System.Windows.Thickness(t.Left, t.Top - 16, 0, 0);
			}

			Title = GetLanguageString("Erstellen der Freigaben");
			LabelHeadline.Content = GetLanguageString("Manuelles Erstellen der Freigaben devices$ und devicesRW$");
			ButtonZurueck.Content = GetLanguageString("Zurück");
			LabelStep1.Content = GetLanguageString("Schritt 1: Verzeichnisse erstellen");
			LabelStep2.Content = GetLanguageString("Schritt 2: Einrichten der NTFS-Berechtigungen");
			LabelStep3.Content = GetLanguageString("Schritt 3: Erstellen der Freigaben");
			// The bullet texts are joined with Environment.NewLine, and the matching keys in
			// GetLanguageString are built the same way; a change on either side alone breaks the
			// match.
			TextBoxStep1.Text = GetLanguageString("● Erstellen Sie ein Verzeichnis namens 'USBSecure', z.B. C:\\USBSecure. Erstellen Sie unterhalb dieses Verzeichnisses das Verzeichnis 'Devices'. Erstellen Sie unterhalb von 'Devices' das Verzeichnis 'Backup'. Kopieren Sie in das Verzeichnis 'Devices' die Dateien usb.cfg, bluetooth.cfg, cd.cfg, esata.cfg, firewire.cfg, floppy.cfg und sdcard.cfg." + Environment.NewLine + "● Erstellen Sie unterhalb des USBSecure-Verzeichnisses außerdem das Verzeichnis 'DevicesRW'. Erstellen Sie unterhalb von 'DevicesRW' die Verzeichnisse 'AdditionalDevices', 'ExistingUsbDevices', 'Notify' und 'ServiceRestart'.");
			TextBoxStep2.Text = GetLanguageString("● Fügen Sie für das Verzeichnis 'Devices' folgende NTFS-Berechtigungen hinzu: LESEN-Recht für die Gruppe 'Jeder' (bei englischen Betriebssystemen: Everyone)." + Environment.NewLine + "● Fügen Sie für das Verzeichnis 'DevicesRW' folgende NTFS-Berechtigungen hinzu: ÄNDERN-Recht für die Gruppe 'Jeder' (bei englischen Betriebssystemen: Everyone).");
			TextBoxStep3.Text = GetLanguageString("● Geben Sie das in Schritt 1 erstellte Verzeichnis 'Devices' als 'devices$' frei. Erteilen Sie der Gruppe 'Jeder' (engl. Everyone) die Freigabeberechtigung LESEN." + Environment.NewLine + "● Geben Sie das in Schritt 1 erstellte Verzeichnis 'DevicesRW' als 'devicesRW$' frei. Erteilen Sie der Gruppe 'Jeder' (engl. Everyone) die Freigabeberechtigung ÄNDERN.");
			
		}

		/// <summary>
		/// Same scheme as in the share dialog: "german" returns the input, other languages need an
		/// exact key match, and unmatched texts stay German.
		/// </summary>
		public string GetLanguageString(string ToTranslate)
		{
			string Result;

			Result = ToTranslate;

			// The language is read again from the application's main window on every call rather
			// than from the myMainWindow field.
			if(((MainWindow) Application.Current.MainWindow).USBSecure_Language == "german")
			{
				return Result;
			}

			// Keys for the multi-line step texts repeat their full German wording, so they must
			// stay identical to the strings passed in the constructor.
			if		(ToTranslate == "Erstellen der Freigaben")	{	Result = "Create the shares" ;	return Result;	}
			else if	(ToTranslate == "Manuelles Erstellen der Freigaben devices$ und devicesRW$")		{	Result = "Manually creating the devices$ and devicesRW$ shares" ;	return Result;	}
			else if	(ToTranslate == "Zurück")		{	Result = "Close" ;	return Result;	}
			else if	(ToTranslate == "Schritt 1: Verzeichnisse erstellen")		{	Result = "Step 1: Create folders" ;	return Result;	}
			else if	(ToTranslate == "Schritt 2: Einrichten der NTFS-Berechtigungen")		{	Result = "Step 2: Configure NTFS permissions" ;	return Result;	}
			else if	(ToTranslate == "Schritt 3: Erstellen der Freigaben")		{	Result = "Step 3: Create shares" ;	return Result;	}
			else if	(ToTranslate == "● Erstellen Sie ein Verzeichnis namens 'USBSecure', z.B. C:\\USBSecure. Erstellen Sie unterhalb dieses Verzeichnisses das Verzeichnis 'Devices'. Erstellen Sie unterhalb von 'Devices' das Verzeichnis 'Backup'. Kopieren Sie in das Verzeichnis 'Devices' die Dateien usb.cfg, bluetooth.cfg, cd.cfg, esata.cfg, firewire.cfg, floppy.cfg und sdcard.cfg." + Environment.NewLine + "● Erstellen Sie unterhalb des USBSecure-Verzeichnisses außerdem das Verzeichnis 'DevicesRW'. Erstellen Sie unterhalb von 'DevicesRW' die Verzeichnisse 'AdditionalDevices', 'ExistingUsbDevices', 'Notify' und 'ServiceRestart'.")		{	Result = "● Create a directory called 'USBSecure', e.g. C:\\USBSecure. Below this directory, create the 'Devices' directory. Below 'Devices', create the 'Backup' directory. In the 'Devices' directory, copy the usb.cfg, bluetooth.cfg, cd.cfg, esata.cfg, firewire.cfg, floppy.cfg, and sdcard.cfg files." + Environment.NewLine + "● Below the USBSecure directory, also create the 'DevicesRW' directory. Below 'DevicesRW', create the directories 'AdditionalDevices', 'ExistingUsbDevices', 'Notify', and 'ServiceRestart'." ;	return Result;	}
			else if	(ToTranslate == "● Fügen Sie für das Verzeichnis 'Devices' folgende NTFS-Berechtigungen hinzu: LESEN-Recht für die Gruppe 'Jeder' (bei englischen Betriebssystemen: Everyone)." + Environment.NewLine + "● Fügen Sie für das Verzeichnis 'DevicesRW' folgende NTFS-Berechtigungen hinzu: ÄNDERN-Recht für die Gruppe 'Jeder' (bei englischen Betriebssystemen: Everyone).")		{	Result = "● Add the following NTFS permissions for the 'Devices' directory: READ permission for the 'Everyone' group." + Environment.NewLine + "● Add the following NTFS permissions for the 'DevicesRW' directory: CHANGE permission for the 'Everyone' group (for English operating systems: Everyone)." ;	return Result;	}
			else if	(ToTranslate == "● Geben Sie das in Schritt 1 erstellte Verzeichnis 'Devices' als 'devices$' frei. Erteilen Sie der Gruppe 'Jeder' (engl. Everyone) die Freigabeberechtigung LESEN." + Environment.NewLine + "● Geben Sie das in Schritt 1 erstellte Verzeichnis 'DevicesRW' als 'devicesRW$' frei. Erteilen Sie der Gruppe 'Jeder' (engl. Everyone) die Freigabeberechtigung ÄNDERN.")		{	Result = "● Share the 'Devices' directory created in step 1 as 'devices$'. Grant the group 'Everyone' the share permission READ." + Environment.NewLine + "● Share the 'DevicesRW' directory created in step 1 as 'devicesRW$'. Grant the group 'Everyone' the share permission CHANGE." ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			else if	(ToTranslate == "")		{	Result = "" ;	return Result;	}
			
			// Only reached without a match, returning the German text unchanged.
			return Result;
		}
	}
}
