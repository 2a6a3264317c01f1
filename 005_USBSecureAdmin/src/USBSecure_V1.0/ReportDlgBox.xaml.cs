/*
 * Builds a text report of USB devices listed in text files on a server share and opens it in
 * Notepad. Clicking OK first loads a vendor and product ID table from vendors.txt. The chosen
 * grouping method then reads every *.txt file and filters its lines by the ticked device
 * categories through ReadSpecificUSBdevices. It appends names through GetVendorAndProductName and
 * then GetVendorName, and writes USBSecure_Report.txt to the per-user local application data
 * folder. The devices field is shared scratch for the current file, and every visible text passes
 * through GetLanguageString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using USBSecure_V1._0;

namespace USBSecure_V1._0
{
    /// <summary>
    /// Interaction logic for ReportDlgBox.xaml
    /// </summary>
    public partial class ReportDlgBox : Window
    {
        public MainWindow mainWindowRef = null;

        /// <summary>
        /// Pairs one annotated device line with one key taken from a file name for the by-device
        /// report. Both carry a trailing "\n" so they can be written as ready-made lines.
        /// </summary>
        private class USBandUsers
        {
            public string USBDevice { get; set; }
            public string User { get; set; }
        }

        /// <summary>
        /// One row parsed from vendors.txt. A vendor row has an empty ProductID and Product, and a
        /// product row repeats the ID and name of the vendor line above it.
        /// </summary>
        private class VendorAndProducts
        {
            public string VendorID { get; set; }
            public string Vendor { get; set; }
            public string ProductID { get; set; }
            public string Product { get; set; }
        }

        /// <summary>
        /// This is initialized before the constructor body runs, so GetLanguageString can use it
        /// from the constructor. The cast throws if the application's main window is not a
        /// MainWindow.
        /// </summary>
        private MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;
        /// <summary>
        /// UNC path of the share that holds the device files, set in the constructor from the main
        /// window's server name.
        /// </summary>
        string filesPath = "";
        string savingPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Scratch array with the filtered and annotated lines of the file being processed. Each
        /// Sort method overwrites it for every file.
        /// </summary>
        private string[] devices;
        /// <summary>
        /// Filled by ReadVendorAndProducts and searched linearly, front to back, by the two
        /// name-resolution methods.
        /// </summary>
        private List<VendorAndProducts> vendorAndProductsList = new List<VendorAndProducts>();

        public ReportDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = GetLanguageString("Auswertung");
            LabelHeadline.Content = GetLanguageString("Auswertung");
            CheckBoxMassStorage.Content = GetLanguageString("USB-Massenspeicher (usbstor)");
            CheckBoxHubs.Content = GetLanguageString("USB-Hubs (usbhub, usbhub3, iusb3hub)");
            CheckBoxHid.Content = GetLanguageString("USB-Tastaturen und -Mäuse (hidusb)");
            CheckBoxPrinter.Content = GetLanguageString("USB-Drucker (usbprint)");
            CheckBoxScanner.Content = GetLanguageString("USB-Scanner (usbscan)");
            CheckBoxOthers.Content = GetLanguageString("andere USB-Geräte");
            GroupBoxEvaluation.Header = GetLanguageString("Auswertung");
            GroupBoxDevices.Header = GetLanguageString("Folgende Geräte einschließen");
            RadioButtonUser.Content = GetLanguageString("nach Benutzer");
            RadioButtonComputer.Content = GetLanguageString("nach Computer");
            RadioButtonUSB.Content = GetLanguageString("nach USB-Gerät");
            TextBoxExplanation.Text = GetLanguageString("Erstellen Sie eine Auswertung Ihrer ermittelten USB-Gerätedaten. Die Daten werden im Verzeichnis \\\\IhrServer\\devicesRW$\\ExistingUsbDevices erwartet. Sie können die Daten ermitteln, indem Sie in der Datei USBSecure.ini den Parameter LocalDevicesCopy auf einen Wert ungleich 0 setzen.");
            ButtonCancel.Content = GetLanguageString("Abbrechen");
            LabelPathDesc.Content = GetLanguageString("Pfad der ExistingUsbDevices-Dateien:");

            // The label first shows the expected share path. If the server name is blank, the
            // label is replaced below and OK is disabled, so no report can be started without a
            // server.
            LabelPath.Content = "\\\\" + myMainWindow.server + "\\devicesRW$\\ExistingUsbDevices";
            filesPath = "\\\\" + myMainWindow.server + "\\devicesRW$\\ExistingUsbDevices";

            if (myMainWindow.server.Trim() == "")
            {
                LabelPath.Content = GetLanguageString("<keinen USBSecure-Server gefunden>");
                ButtonOK.IsEnabled = false;
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before reloading so the lookup holds only entries from this read. If
            // vendors.txt cannot be opened, the list stays empty and the report still runs without
            // names.
            vendorAndProductsList.Clear();
            ReadVendorAndProducts();

            // One grouping runs, and if no radio button is checked no report is written. The
            // dialog closes either way, after any modal error message has been dismissed.
            if (RadioButtonUser.IsChecked == true)
                SortByUser();
            else if (RadioButtonComputer.IsChecked == true)
                SortByComputer();
            else if (RadioButtonUSB.IsChecked == true)
                SortByUSB();

            Close();
        }

        /// <summary>
        /// Inverts the data: one entry for each device line of each file, sorted by device text,
        /// then written as a device header followed by every key that reported it.
        /// </summary>
        private void SortByUSB()
        {
            try
            {
                List<USBandUsers> alle = new List<USBandUsers>();
                string lastDevice;
                foreach (string file in Directory.EnumerateFiles(filesPath, "*.txt"))
                {
                    // The key is the file name up to its last underscore, so "PC01_user1_a.txt"
                    // gives "PC01_user1". A name without an underscore makes Substring throw,
                    // which ends in the catch below with no report.
                    string user = file.Substring(file.LastIndexOf('\\') + 1);
                    user = user.Substring(0, user.LastIndexOf('_'));

                    devices = ReadSpecificUSBdevices(file);
                    devices = GetVendorAndProductName(devices);
                    devices = GetVendorName(devices);

                    foreach (string device in devices)
                    {
                        alle.Add(new USBandUsers { USBDevice = "[" + device + "]\n", User = user + "\n" });
                    }
                }

                // Sorting puts equal device strings next to each other so the writer below can
                // detect group changes. List.Sort is not stable, so the order of keys under one
                // device may vary.
                alle.Sort(delegate(USBandUsers m1, USBandUsers m2)
                {
                    return String.Compare(m1.USBDevice, m2.USBDevice);
                });

                // FileMode.Create overwrites the report from any earlier run.
                var rep = File.Open(savingPath + "\\USBSecure_Report.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                lastDevice = "";
                using (var sw = new StreamWriter(rep, Encoding.Default))
                {
                    foreach (USBandUsers a in alle)
                    {
                        // A header, preceded by a blank line, is written only when the device text
                        // differs from the previous entry. Keys are not deduplicated, so a device
                        // found twice in one file lists that key twice.
                        if (lastDevice != a.USBDevice)
                        {
                            sw.Write(Environment.NewLine);
                            sw.Write(a.USBDevice.Replace("\n", Environment.NewLine));
                        }
                        sw.Write(a.User.Replace("\n", Environment.NewLine));
                        lastDevice = a.USBDevice;
                    }
                }
                // Notepad is started only after the writer has been disposed, so the file is
                // already flushed and complete.
                System.Diagnostics.Process.Start("notepad.exe", savingPath + "\\USBSecure_Report.txt");
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Fehler bei der Auswertung der USB-Geräte\n\n") + ex.Message);
            }
        }

        /// <summary>
        /// Builds one block per computer key. Each block is a single string that starts with
        /// "\n\n[name]\n" and is followed by its device lines, and several files with the same key
        /// are merged into one block.
        /// </summary>
        private void SortByComputer()
        {
            try
            {
                string compName = "";
                List<string> lines = new List<string>();
                foreach (string file in Directory.EnumerateFiles(filesPath, "*.txt"))
                {
                    // The key is the text before the first underscore of the file name, so
                    // "PC01_user1_a.txt" gives "PC01".
                    compName = file.Substring(file.LastIndexOf('\\') + 1).Split('_')[0];
                    devices = ReadSpecificUSBdevices(file);
                    devices = GetVendorAndProductName(devices);
                    devices = GetVendorName(devices);
                    // Blocks are found by their header prefix. The closing "]\n" keeps "PC1" from
                    // matching a block for "PC10".
                    int pos = lines.FindIndex(stringToCheck => stringToCheck.StartsWith("\n\n[" + compName + "]\n"));
                    if (pos < 0)
                    {
                        // A computer whose first file yields no matching devices gets no block. A
                        // later file with devices for it still creates one, because pos is then
                        // negative.
                        if (devices.Length > 0)
                        {
                            lines.Add("\n\n[" + compName + "]\n" + string.Join("\n", devices));
                        }                                               
                    }
                    else
                    {
                        // further file of the same computer: add the devices not listed yet
                        foreach (var device in devices)
                        {
                            // A device counts as listed if its text occurs anywhere in the block,
                            // so lines repeated across files appear once. Duplicates inside the
                            // first file's join are kept as they are.
                            if (!lines[pos].Contains(device))
                            {
                                lines[pos] = lines[pos] + "\n" + device;
                            }
                        }
                    }
                }
                // Every block begins with "\n\n[", so sorting orders the blocks by key. The
                // leading newlines become the blank lines between blocks in the output.
                lines.Sort();

                using (var sw = new StreamWriter(File.Open(savingPath + "\\USBSecure_Report.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default))
                {
                    foreach (string l in lines)
                    {
                        sw.Write(l.Replace("\n", Environment.NewLine));
                    }
                }
                System.Diagnostics.Process.Start("notepad.exe", savingPath + "\\USBSecure_Report.txt");
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Fehler bei der Auswertung der USB-Geräte\n\n") + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same block structure as SortByComputer, but keyed by the second
        /// underscore-separated part of the file name. Files with no matching devices are skipped
        /// before the lookup.
        /// </summary>
        private void SortByUser()
        {
            try
            {
                string userName = "";
                List<string> lines = new List<string>();
                foreach (string file in Directory.EnumerateFiles(filesPath, "*.txt"))
                {
                    // "PC01_user1_a.txt" gives "user1". A name with no underscore throws
                    // IndexOutOfRangeException, which is caught below, so no report is produced.
                    userName = file.Substring(file.LastIndexOf('\\') + 1).Split('_')[1];
                    devices = ReadSpecificUSBdevices(file);
                    devices = GetVendorAndProductName(devices);
                    devices = GetVendorName(devices);
                    if (devices.Length > 0)
                    {
                        var fullName = "\n\n[" + userName + "]\n";
                        int pos = lines.FindIndex(
                         delegate (string x) { return x.StartsWith(fullName); }
                        );
                        // An existing block for this user is extended with the devices it does not
                        // yet contain, so the same key found in several files yields one merged
                        // list.
                        if (pos > -1)
                        {
                            foreach (var device in devices)
                            {
                                if (!lines[pos].Contains(device))
                                {
                                    lines[pos] = lines[pos] + "\n" + device;
                                }
                            }                           
                        }
                        else
                        {
                            lines.Add(fullName + string.Join("\n", devices));
                        }                        
                    }
                }
                lines.Sort();

                using (var sw = new StreamWriter(File.Open(savingPath + "\\USBSecure_Report.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default))
                {
                    foreach (string l in lines)
                    {
                        sw.Write(l.Replace("\n", Environment.NewLine));
                    }
                }
                System.Diagnostics.Process.Start("notepad.exe", savingPath + "\\USBSecure_Report.txt");
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Fehler bei der Auswertung der USB-Geräte\n\n") + ex.Message);
            }
        }

        /// <summary>
        /// Returns the lines of one file that match the ticked categories, grouped in the fixed
        /// order hubs, HID, mass storage, printer, scanner, others rather than in file order. The
        /// file is read again for each ticked box, and a line containing several driver names is
        /// returned once for each matching category.
        /// </summary>
        private string[] ReadSpecificUSBdevices(string file)
        {
            List<string> usb_devices = new List<string>();
            // A line containing any of these names, ignoring case, is excluded from "others".
            string[] knownDevices = { "usbhub", "usbhub3", "iusb3hub", "hidusb", "usbstor", "usbprint", "usbscan" };

            if (CheckBoxHubs.IsChecked == true)
            {
                // Matching is by substring on the lower-cased line, so the name may appear
                // anywhere in it. Only the "others" filter below skips empty lines and lines
                // starting with '#'.
                usb_devices.AddRange(File.ReadAllLines(file, Encoding.Default).Where(l => l.ToLower().Contains("usbhub") || l.ToLower().Contains("usbhub3") || l.ToLower().Contains("iusb3hub")).ToArray());
            }
            if (CheckBoxHid.IsChecked == true)
            {
                usb_devices.AddRange(File.ReadAllLines(file, Encoding.Default).Where(l => l.ToLower().Contains("hidusb")).ToArray());
            }
            if (CheckBoxMassStorage.IsChecked == true)
            {
                usb_devices.AddRange(File.ReadAllLines(file, Encoding.Default).Where(l => l.ToLower().Contains("usbstor")).ToArray());
            }
            if (CheckBoxPrinter.IsChecked == true)
            {
                usb_devices.AddRange(File.ReadAllLines(file, Encoding.Default).Where(l => l.ToLower().Contains("usbprint")).ToArray());
            }
            if (CheckBoxScanner.IsChecked == true)
            {
                usb_devices.AddRange(File.ReadAllLines(file, Encoding.Default).Where(l => l.ToLower().Contains("usbscan")).ToArray());
            }
            if (CheckBoxOthers.IsChecked == true)
            {
                // "Others" are non-empty lines that do not start with '#' and contain none of the
                // known driver names.
                usb_devices.AddRange(File.ReadAllLines(file, Encoding.Default).Where(l => (l != "" && !l.StartsWith("#") && !knownDevices.Any(l.ToLower().Contains))).ToArray());
            }
            return usb_devices.ToArray();
        }

        /// <summary>
        /// Fills vendorAndProductsList from vendors.txt. A line without a leading tab starts a
        /// vendor, and a tab-indented line is a product of the last vendor seen.
        /// </summary>
        private void ReadVendorAndProducts()
        {
            string line_ = "";
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string path = "";
            // Later checks win: a copy next to the executable is preferred over the Program Files
            // (x86) copy, which is preferred over the Program Files copy.
            if (File.Exists("C:\\Program Files\\USBSecure\\bin\\vendors.txt"))
                path = "C:\\Program Files\\USBSecure\\bin\\vendors.txt";
            if (File.Exists("C:\\Program Files (x86)\\USBSecure\\bin\\vendors.txt"))
                path = "C:\\Program Files (x86)\\USBSecure\\bin\\vendors.txt";
            if (File.Exists(baseDir + @"\vendors.txt"))
                path = baseDir + @"\vendors.txt";

            StreamReader sr = null;
            try
            {
                // If no candidate exists, path stays empty and the StreamReader constructor
                // throws. The message below then appears and the report runs with an empty list.
                sr = new StreamReader(path);
            }
            catch (Exception e)
            {
                MessageBox.Show(GetLanguageString("Datei vendors.txt konnte nicht gefunden werden. Bitte überprüfen Sie, ob die Datei im Ordner\n\n") + baseDir + GetLanguageString("\n\nvorhanden ist. Die Auswertung wird ohne Herstellerauflösung erstellt."));
                return;
            }

            if (sr != null)
            {
                string vendorName_ = "";
                string vendorID_ = "";
                // vendorID_ and vendorName_ live outside the loop so that each product line
                // inherits the ID and name of the most recent vendor line.
                while ((line_ = sr.ReadLine()) != null)
                {
                    if (!line_.StartsWith("#") && line_ != "")
                    {
                        string productName_ = "";
                        string productID_ = "";
                        try
                        {                            
                            // "1a2b  Vendor A" yields (1a2b, Vendor A, "", ""), and a following
                            // "\t3c4d  Device B" yields (1a2b, Vendor A, 3c4d, Device B). The ID
                            // is the first four characters, and the name is the trimmed rest from
                            // the first space on.
                            if (!line_.StartsWith("\t"))
                            {                                
                                vendorID_ = line_.Substring(0, 4);
                                vendorName_ = line_.Substring(line_.IndexOf(' ')).Trim(new char[] { ' ', '\r', '\t' });
                            }
                            else
                            {
                                // Trim removes every leading tab, so lines indented by two tabs
                                // are also parsed as products of the current vendor.
                                line_ = line_.Trim(new char[] { '\t' });
                                productID_ = line_.Substring(0, 4);
                                productName_ = line_.Substring(line_.IndexOf(' ')).Trim(new char[] { ' ', '\r', '\t' });
                            }
                            vendorAndProductsList.Add(new VendorAndProducts { VendorID = vendorID_, Vendor = vendorName_, ProductID = productID_, Product = productName_ });
                        }
                        catch (Exception ex)
                        {
                            // A line shorter than four characters or without a space throws. The
                            // message is shown once for each such line, and reading continues with
                            // the next one.
                            MessageBox.Show(GetLanguageString("Fehler beim Lesen der USB-Gerätehersteller"));
                        }
                    }
                }
                sr.Close();
            }
        }

        /// <summary>
        /// Appends " (vendor | product)" to each line whose vendor and product IDs both match a
        /// product row. It changes the passed array in place and returns that same array.
        /// </summary>
        private string[] GetVendorAndProductName(string[] USBDevices)
        {
            try
            {
                for (int i = 0; i < USBDevices.Count(); i++)
                {
                    // The outer check ignores case, but IndexOf is case-sensitive. Only lines with
                    // lowercase "vid_" and "pid_" are resolved, and the others pass through
                    // unchanged.
                    if (USBDevices[i].ToLower().Contains("vid") && USBDevices[i].ToLower().Contains("pid"))
                    {
                        var posVendor = USBDevices[i].IndexOf("vid_");
                        var posProdukt = USBDevices[i].IndexOf("pid_");
                        if (posProdukt > -1 && posVendor > -1)
                        {
                            // The four characters after each marker are the IDs, so
                            // "...vid_1a2b&pid_3c4d..." gives "1a2b" and "3c4d", which must match
                            // vendors.txt exactly, including case. Fewer than four characters
                            // after a marker throws, which shows the message below and leaves the
                            // remaining lines unannotated.
                            var subStrVendor = USBDevices[i].Substring(posVendor + 4, 4);
                            var subStrProdukt = USBDevices[i].Substring(posProdukt + 4, 4);
                            // Vendor rows have an empty ProductID, so only product rows can match
                            // here, and the first match wins.
                            foreach (var item in vendorAndProductsList)
                            {
                                if (subStrVendor == item.VendorID && subStrProdukt == item.ProductID)
                                {
                                    USBDevices[i] = USBDevices[i] + " (" + item.Vendor + " | " + item.Product + ")";
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Fehler beim Vergleichen der USB-Gerätehersteller"));
            }
            return USBDevices;
        }

        /// <summary>
        /// Runs after GetVendorAndProductName as a fallback. Lines still without a name get "
        /// (vendor)" from the vendor row with the matching vendor ID, using the same lowercase,
        /// case-sensitive ID extraction.
        /// </summary>
        private string[] GetVendorName(string[] USBDevices)
        {
            try
            {
                for (int i = 0; i < USBDevices.Count(); i++)
                {
                    if (USBDevices[i].ToLower().Contains("vid") && USBDevices[i].ToLower().Contains("pid"))
                    {
                        var posVendor = USBDevices[i].IndexOf("vid_");
                        var posProdukt = USBDevices[i].IndexOf("pid_");
                        if (posProdukt > -1 && posVendor > -1)
                        {
                            var subStrVendor = USBDevices[i].Substring(posVendor + 4, 4);
                            var subStrProdukt = USBDevices[i].Substring(posProdukt + 4, 4);
                            foreach (var item in vendorAndProductsList)
                            {
                                // The parenthesis test skips lines already annotated in the
                                // previous step, so the two calls must keep their order. A raw
                                // line that already contains a parenthesis is skipped as well.
                                if (subStrVendor == item.VendorID && item.ProductID == "" && !USBDevices[i].Contains("(") && !USBDevices[i].Contains(")"))
                                {
                                    USBDevices[i] = USBDevices[i] + " (" + item.Vendor + ")";
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Fehler beim Vergleichen der USB-Gerätehersteller"));
            }
            return USBDevices;
        }

        /// <summary>
        /// Translates the German UI texts to English by exact comparison unless the main window's
        /// language is "german". Text with no matching key is returned unchanged and so appears in
        /// German. Callers must pass the keys character for character, including the embedded
        /// "\n\n", so changing a caption at its call site needs the matching key changed here.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            string returnString = ToTranslate;

            if (myMainWindow.USBSecure_Language == "german")
            {
                return ToTranslate;
            }

            if (ToTranslate == "Auswertung") { returnString = "Report"; return returnString; };
            if (ToTranslate == "nach Benutzer") { returnString = "by user"; return returnString; };
            if (ToTranslate == "nach Computer") { returnString = "by computer"; return returnString; };
            if (ToTranslate == "nach USB-Gerät") { returnString = "by USB device"; return returnString; };
            if (ToTranslate == "USB-Massenspeicher (usbstor)") { returnString = "USB mass storage (usbstor)"; return returnString; };
            if (ToTranslate == "USB-Hubs (usbhub, usbhub3, iusb3hub)") { returnString = "USB hubs (usbhub, usbhub3, iusb3hub)"; return returnString; };
            if (ToTranslate == "USB-Tastaturen und -Mäuse (hidusb)") { returnString = "USB keyboards and mice (hidusb)"; return returnString; };
            if (ToTranslate == "USB-Drucker (usbprint)") { returnString = "USB printer (usbprint)"; return returnString; };
            if (ToTranslate == "USB-Scanner (usbscan)") { returnString = "USB scanner (usbscan)"; return returnString; };
            if (ToTranslate == "andere USB-Geräte") { returnString = "other USB devices"; return returnString; };
            if (ToTranslate == "Fehler beim Lesen der USB-Gerätehersteller") { returnString = "Error on reading USB vendors"; return returnString; };
            if (ToTranslate == "Datei vendors.txt konnte nicht gefunden werden. Bitte überprüfen Sie, ob die Datei im Ordner\n\n") { returnString = "File vendors.txt couldn't be found. Please check if the file exists in folder\n\n"; return returnString; };
            if (ToTranslate == "\n\nvorhanden ist. Die Auswertung wird ohne Herstellerauflösung erstellt.") { returnString = "\n\nReport will be created without vendor resolution."; return returnString; }
            if (ToTranslate == "Fehler beim Vergleichen der USB-Gerätehersteller") { returnString = "Error comparing USB vendors"; return returnString; }
            if (ToTranslate == "Folgende Geräte einschließen") { returnString = "Include devices"; return returnString; }
            if (ToTranslate == "Erstellen Sie eine Auswertung Ihrer ermittelten USB-Gerätedaten. Die Daten werden im Verzeichnis \\\\IhrServer\\devicesRW$\\ExistingUsbDevices erwartet. Sie können die Daten ermitteln, indem Sie in der Datei USBSecure.ini den Parameter LocalDevicesCopy auf einen Wert ungleich 0 setzen.")
            { returnString = "Create a report of your collected USB device data. Data for this report is expected in folder \\\\YourServer\\devicesRW$\\ExistingUsbDevices. You can collect the data by setting LocalDevicesCopy to a value not equal 0 in configuration file USBSecure.ini."; return returnString; }
            if (ToTranslate == "Abbrechen") { returnString = "Cancel"; return returnString; }
            if (ToTranslate == "<keinen USBSecure-Server gefunden>") { returnString = "<No USBSecure server found>"; return returnString; }
            if (ToTranslate == "Pfad der ExistingUsbDevices-Dateien:") { returnString = "Path of ExistingUsbDevices files:"; return returnString; }
            if (ToTranslate == "Fehler bei der Auswertung der USB-Geräte\n\n") { returnString = "Error while analyzing USB devices\n\n"; return returnString; }

            if (ToTranslate == "") { returnString = ""; return returnString; };
            return returnString;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
