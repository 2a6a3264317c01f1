/*
 * Builds a text report of USB devices from .txt listings in the ExistingUsbDevices folder under
 * the main window's gl_DevicesRwPath. On OK, vendor and product names are first loaded from
 * vendors.txt into vendorAndProductsList. Then one of three builders, chosen by radio button,
 * reads each listing through ReadSpecificUSBdevices, GetVendorAndProductName and GetVendorName, in
 * that order. It groups the lines by user, computer or device, writes USBSecure_Report.txt to the
 * local application data folder and opens it in Notepad. All UI text goes through
 * GetLanguageString.
 */
using System;
using System.IO;
using System.Windows;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Linq;


namespace USBSecureAdmin
{
    /// <summary>
    /// Interaktionslogik für ReportDlgBox.xaml
    /// </summary>
    public partial class ReportDlgBox : Window
    {
        /// <summary>
        /// This field initializer runs before the constructor body, so
        /// Application.Current.MainWindow must already be a MainWindow when this dialog is created,
        /// or the cast throws.
        /// </summary>
        private MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;

        public MainWindow mainWindowRef;

        /// <summary>
        /// Folder scanned for *.txt listings; the constructor sets it even when the OK button ends
        /// up disabled.
        /// </summary>
        private string filesPath = "";
        /// <summary>
        /// Scratch array shared by the report builders; it is reassigned for every listing file, so
        /// it only holds the file currently being processed.
        /// </summary>
        private string[] devices;
        /// <summary>
        /// Report destination; USBSecure_Report.txt in this folder is overwritten on every run.
        /// </summary>
        private string savingPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        /// <summary>
        /// Filled by ReadVendorAndProducts. Vendor lines have an empty ProductID, and product lines
        /// carry the vendor they were listed under.
        /// </summary>
        private List<VendorAndProducts> vendorAndProductsList = new List<VendorAndProducts>();

        /// <summary>
        /// One row of the by-device report: the bracketed device line and the name taken from the
        /// listing file, both ending in "\n", which becomes Environment.NewLine on writing.
        /// </summary>
        private class USBandUsers
        {
            public string USBDevice { get; set; }
            public string User { get; set; }
        }

        /// <summary>
        /// One parsed line of vendors.txt; the IDs are the first four characters from the file and
        /// are compared case-insensitively with device lines.
        /// </summary>
        private class VendorAndProducts
        {
            public string VendorID { get; set; }
            public string Vendor { get; set; }
            public string ProductID { get; set; }
            public string Product { get; set; }
        }

        public ReportDlgBox()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;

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
            LabelPath.Content = (myMainWindow.gl_DevicesRwPath + "\\ExistingUsbDevices");
            // A path shorter than two characters counts as unset: the label shows the unknown
            // marker and no report can be started.
            if (myMainWindow.gl_DevicesRwPath.Length < 2)
            {
                LabelPath.Content = (GetLanguageString("<unbekannt>"));
                ButtonOK.IsEnabled = false;
            }

            filesPath = myMainWindow.gl_DevicesRwPath + "\\ExistingUsbDevices";

            // Checked after the path test, so a blank gl_CfgPath overwrites whichever label text
            // was set above and also disables OK.
            if (myMainWindow.gl_CfgPath.Trim() == "")
            {
                LabelPath.Content = GetLanguageString("<keinen USBSecure-Server gefunden>");
                ButtonOK.IsEnabled = false;
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps a repeated run from adding a second copy of vendors.txt. If the
            // file is missing, the list stays empty and devices are reported without names.
            vendorAndProductsList.Clear();
            ReadVendorAndProducts();

            // IsChecked is a nullable bool, hence the comparison with true. If no radio button is
            // checked, no report is written, but the dialog still closes.
            if (RadioButtonUser.IsChecked == true)
            {
                SortByUser();
                
            }
            else if (RadioButtonComputer.IsChecked == true)
            {
                SortByComputer();
                
            }
            else if (RadioButtonUSB.IsChecked == true)
            {
                SortByUSB();
                
            }
            // The dialog closes whether or not the report succeeded; builder errors have already
            // been shown in a message box.
            this.Close();
        }

        /// <summary>
        /// Makes one row per matching device line per file, tagged with that file's name prefix.
        /// Rows are sorted by device text, and each distinct device is written once as a heading
        /// followed by the names that reported it.
        /// </summary>
        private void SortByUSB()
        {
            try
            {
                List<USBandUsers> USBandUsersList = new List<USBandUsers>();
                string allContent;

                // Every file in the directory
                foreach (string currentFile in Directory.EnumerateFiles(filesPath, "*.txt"))
                {
                    // The label is the file name up to its last underscore, e.g.
                    // "pc01_alice_x.txt" gives "pc01_alice". A name with no underscore makes
                    // Substring throw, and the catch below reports it.
                    string username = currentFile.Substring(currentFile.LastIndexOf('\\') + 1);
                    username = username.Substring(0, username.LastIndexOf('_'));

                    devices = ReadSpecificUSBdevices(currentFile);
                    devices = GetVendorAndProductName(devices);
                    devices = GetVendorName(devices);
                    foreach (string device in devices)

                    {
                        USBandUsersList.Add(new USBandUsers()
                        {
                            USBDevice = "[" + device + "]\n",
                            User = username + "\n"
                        });
                    }
                }

                // Sort by usb device
                USBandUsersList.Sort((m1, m2) => string.Compare(m1.USBDevice, m2.USBDevice));

                // The using block below disposes the writer, which also closes this stream before
                // Notepad opens the file.
                FileStream writeStream = File.Open(savingPath + "\\USBSecure_Report.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                allContent = "";
                using (StreamWriter sw2 = new StreamWriter(writeStream, Encoding.Default))
                {
                    foreach (USBandUsers entry in USBandUsersList)
                    {
                        // allContent holds the previous row's device, so a blank line and heading
                        // are written only when the device changes. Sorting keeps equal devices
                        // adjacent. A name that reported the same device twice is listed twice
                        // under it.
                        if (allContent != entry.USBDevice)
                        {
                            sw2.Write("" + Environment.NewLine);
                            sw2.Write(entry.USBDevice.Replace("\n", Environment.NewLine));
                        }
                        sw2.Write(entry.User.Replace("\n", Environment.NewLine));
                        allContent = entry.USBDevice;
                    }
                }

                // If launching Notepad fails, the exception reaches the catch below, though the
                // report file is already written.
                Process.Start("notepad.exe", savingPath + "\\USBSecure_Report.txt");
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Fehler bei der Auswertung der USB-Geräte\n\n") + ex.Message);
            }
        }

        /// <summary>
        /// Makes one block per lower-cased computer name, taken from the file name before the first
        /// underscore. Devices from further files of the same computer are merged into its existing
        /// block.
        /// </summary>
        private void SortByComputer()
        {
            try
            {
                // Sort bei computer name
                string compName = "";
                List<string> fileContentList = new List<string>();

                foreach (string currentFile in Directory.EnumerateFiles(filesPath, "*.txt"))
                {
                    compName = currentFile.Substring(currentFile.LastIndexOf('\\') + 1).Split('_')[0];
                    compName = compName.ToLower();

                    devices = ReadSpecificUSBdevices(currentFile);
                    devices = GetVendorAndProductName(devices);
                    devices = GetVendorName(devices);

                    // check if computername is already contained in list
                    int fileContentListPosition = fileContentList.FindIndex(stringToCheck => stringToCheck.Contains("[" + compName + "]"));
                    // The lookup matches "[name]" anywhere in a block, not only in its heading
                    // line.
                    if (fileContentListPosition < 0)
                    {
                        // A computer whose file yields no devices gets no block yet; a later file
                        // of the same computer that has devices creates it.
                        if (devices.Length > 0) fileContentList.Add("\n\n[" + compName + "]\n" + string.Join("\n", devices));
                    }
                    else
                    {
                        // further file of the same computer: add the devices not listed yet
                        foreach (string detectedDevice in devices)
                        {
                            // Duplicates are found by substring, so a device whose text is
                            // contained in an already listed line is also skipped.
                            if (!fileContentList[fileContentListPosition].Contains(detectedDevice))
                            {
                                fileContentList[fileContentListPosition] = fileContentList[fileContentListPosition] + "\n" + detectedDevice;
                            }
                        }
                    }
                }

                // Every block starts with "\n\n[", so sorting the strings orders them by name with
                // the default culture-aware comparison. The leading newlines also separate the
                // blocks in the written file.
                fileContentList.Sort();

                using (StreamWriter sw2 = new StreamWriter(File.Open(savingPath + "\\USBSecure_Report.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default))
                {
                    foreach (string entry in fileContentList)
                    {
                        sw2.Write(entry.Replace("\n", Environment.NewLine));
                    }
                }

                Process.Start("notepad.exe", savingPath + "\\USBSecure_Report.txt");
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Fehler bei der Auswertung der USB-Geräte\n\n") + ex.Message);
            }
        }

        /// <summary>
        /// Same grouping as SortByComputer, but keyed on the lower-cased second
        /// underscore-separated part of the file name, e.g. "alice" from "pc01_alice_x.txt". A file
        /// name with no underscore throws IndexOutOfRangeException, which the catch below reports.
        /// </summary>
        private void SortByUser()
        {
            try
            {
                // Sort by user name
                string username = "";
                List<string> fileContentList = new List<string>();

                foreach (string currentFile in Directory.EnumerateFiles(filesPath, "*.txt"))
                {
                    username = currentFile.Substring(currentFile.LastIndexOf('\\') + 1).Split('_')[1];
                    username = username.ToLower();


                    devices = ReadSpecificUSBdevices(currentFile);
                    devices = GetVendorAndProductName(devices);
                    devices = GetVendorName(devices);

                    // A user is only added once a file yields at least one device, so files with
                    // no matching lines leave no block.
                    if (devices.Length > 0)   // Username has devices
                    {
                        string fullName = "\n\n[" + username + "]\n";

                        // Matching the full "\n\n[name]\n" prefix ties the lookup to the heading
                        // line, so one user name cannot match inside another user's device list.
                        int fileContentListPosition = fileContentList.FindIndex(x => x.StartsWith(fullName));


                        if (fileContentListPosition > -1)    // Username already exists in file content
                        {
                            foreach (string detectedDevice in devices)
                            {
                                if (!fileContentList[fileContentListPosition].Contains(detectedDevice))
                                {
                                    fileContentList[fileContentListPosition] = fileContentList[fileContentListPosition] + "\n" + detectedDevice;
                                }
                            }
                        }
                        else
                        {
                            fileContentList.Add(fullName + string.Join("\n", devices));
                        }

                    }
                }

                fileContentList.Sort();

                using (StreamWriter sw2 = new StreamWriter(File.Open(savingPath + "\\USBSecure_Report.txt", FileMode.Create, FileAccess.ReadWrite, FileShare.Read), Encoding.Default))
                {
                    foreach (string entry in fileContentList)
                    {
                        sw2.Write(entry.Replace("\n", Environment.NewLine));
                    }
                }

                Process.Start("notepad.exe", savingPath + "\\USBSecure_Report.txt");
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Fehler bei der Auswertung der USB-Geräte\n\n") + ex.Message);
            }
        }

        /// <summary>
        /// Reads the file once per checked class and returns matching lines grouped in this order:
        /// hubs, HID, mass storage, printers, scanners, others. Matching is a case-insensitive
        /// substring test on the whole line. A line naming two classes therefore appears twice when
        /// both boxes are checked.
        /// </summary>
        private string[] ReadSpecificUSBdevices(string file)
        {
            List<string> outputStrings = new List<string>();
            
            string[] knownDevices = new string[] { "usbhub", "usbhub3", "iusb3hub", "hidusb", "usbstor", "usbprint", "usbscan"  };

            // The "usbhub" test already matches "usbhub3"; "iusb3hub" does not contain "usbhub"
            // and needs its own test.
            if (CheckBoxHubs.IsChecked == true)  outputStrings.AddRange
                (File.ReadAllLines(file, System.Text.Encoding.Default)
                .Where(l => l.ToLower().Contains("usbhub") || l.ToLower().Contains("usbhub3") || l.ToLower().Contains("iusb3hub") ).ToArray());

            if (CheckBoxHid.IsChecked == true) outputStrings.AddRange
                (File.ReadAllLines(file, System.Text.Encoding.Default)
                .Where(l => l.ToLower().Contains("hidusb")).ToArray());

            if (CheckBoxMassStorage.IsChecked == true) outputStrings.AddRange
                (File.ReadAllLines(file, System.Text.Encoding.Default)
                .Where(l => l.ToLower().Contains("usbstor")).ToArray());

            if (CheckBoxPrinter.IsChecked == true) outputStrings.AddRange
                (File.ReadAllLines(file, System.Text.Encoding.Default)
                .Where(l => l.ToLower().Contains("usbprint")).ToArray());

            if (CheckBoxScanner.IsChecked == true) outputStrings.AddRange
                (File.ReadAllLines(file, System.Text.Encoding.Default)
                .Where(l => l.ToLower().Contains("usbscan")).ToArray());

            // Other devices are non-empty lines that do not start with '#' and mention none of the
            // known names. Lines starting with '#' are only excluded here, not in the class
            // filters above.
            if (CheckBoxOthers.IsChecked == true) outputStrings.AddRange
                (File.ReadAllLines(file, System.Text.Encoding.Default)
                .Where(l => l != "" && (!l.StartsWith("#")) && (!knownDevices.Any(l.ToLower().Contains)) ).ToArray());
            
            return outputStrings.ToArray();
        }

        

        /// <summary>
        /// Unindented lines in vendors.txt start a vendor; tab-indented lines are products of the
        /// last vendor read before them.
        /// </summary>
        private void ReadVendorAndProducts()    // Read USB vendor and product IDs
        {
            string output = "";

            // Search in working directory first
            string workingPath = AppDomain.CurrentDomain.BaseDirectory;

            // Some speculation about where the needed file might be located
            string vendorPath = "";
            // Candidates are tested in sequence, and each hit overwrites the previous one. The
            // application's base directory therefore wins, then the x86 folder, then Program
            // Files.
            if (File.Exists("C:\\Program Files\\USBSecure\\bin\\vendors.txt")) vendorPath =  "C:\\Program Files\\USBSecure\\bin\\vendors.txt";
            if (File.Exists("C:\\Program Files (x86)\\USBSecure\\bin\\vendors.txt")) vendorPath = "C:\\Program Files (x86)\\USBSecure\\bin\\vendors.txt";
            if (File.Exists(workingPath + "\\vendors.txt")) vendorPath = File.Exists(workingPath + "\\vendors.txt") ? workingPath + "\\vendors.txt" : vendorPath;
            
            StreamReader sr = null;
            try
            {
                // With no candidate found, vendorPath is empty and the StreamReader constructor
                // throws. That leads to the message below and leaves vendorAndProductsList empty.
                sr = new StreamReader(vendorPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(GetLanguageString("Datei vendors.txt konnte nicht gefunden werden. Bitte überprüfen Sie, ob die Datei im Ordner\n\n") + workingPath + GetLanguageString("\n\nvorhanden ist. Die Auswertung wird ohne Herstellerauflösung erstellt."));
                return;
            }

            if (sr == null) return;
            string currentvendor = "";
            string currentvendorID = "";
            
            while ((output = sr.ReadLine()) != null)
            {
                if (!output.StartsWith("#") && output != "")
                {
                    string currentProduct = "";
                    string currentProductID = "";
                    try
                    {
                        // Vendor line, e.g. "abcd  Some Vendor": the first four characters are the
                        // ID and the trimmed text after the first space is the name. A line
                        // shorter than four characters or without a space throws, and the catch
                        // shows a message for each such line.
                        if (!output.StartsWith("\t"))
                        {
                            currentvendorID = output.Substring(0, 4);
                            currentvendor = output.Substring(output.IndexOf(' ')).Trim(new char[] { ' ', '\r', '\t' });
                        }
                        else
                        {
                            // Product line, e.g. "\t1234  Some Product", keeps the current
                            // vendor's ID and name; before any vendor line these are empty.
                            output = output.Trim(new char[] { '\t' });
                            currentProductID = output.Substring(0, 4);
                            currentProduct = output.Substring(output.IndexOf(' ')).Trim(new char[] { ' ', '\r', '\t' });
                        }

                        // Both kinds of line add an entry; vendor entries keep ProductID empty,
                        // which GetVendorName relies on to find them.
                        vendorAndProductsList.Add(new VendorAndProducts()
                        {
                            VendorID = currentvendorID,
                            Vendor = currentvendor,
                            ProductID = currentProductID,
                            Product = currentProduct
                        });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(GetLanguageString("Fehler beim Lesen der USB-Gerätehersteller"));
                    }
                } 
            }
            sr.Close();
        }
        
        /// <summary>
        /// Appends " (Vendor | Product)" to each device line whose four characters after "vid_" and
        /// "pid_" both match an entry; the first match wins. The array is changed in place and also
        /// returned.
        /// </summary>
        private string[] GetVendorAndProductName(string[] USBDevices)
        {
            try
            {
                

                for (int i = 0; i < USBDevices.Count(); i++)
                {
                    if (USBDevices[i].ToLower().Contains("vid") && USBDevices[i].ToLower().Contains("pid"))
                    {
                        int vidpos = USBDevices[i].ToLower().IndexOf("vid_");
                        int pidpos = USBDevices[i].ToLower().IndexOf("pid_");
                        if (pidpos > -1 && vidpos > -1)
                        {
                            // For "USB\VID_ABCD&PID_1234\x" this gives "ABCD" and "1234". If fewer
                            // than four characters follow either marker, Substring throws, the
                            // catch ends the whole loop, and later lines stay unannotated.
                            string vid_product_info = USBDevices[i].Substring(vidpos + 4, 4);
                            string pid_product_info = USBDevices[i].Substring(pidpos + 4, 4);

                            foreach (VendorAndProducts VPListEntry in vendorAndProductsList)
                            {
                                if (string.Equals(vid_product_info, VPListEntry.VendorID, StringComparison.OrdinalIgnoreCase) && string.Equals(pid_product_info, VPListEntry.ProductID, StringComparison.OrdinalIgnoreCase))
                                {
                                    USBDevices[i] = USBDevices[i] + " (" + VPListEntry.Vendor + " | " + VPListEntry.Product + ")";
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
        /// Gives the vendor name alone to lines the product pass left unannotated. Only vendor
        /// entries (empty ProductID) match, and lines already containing a parenthesis are skipped.
        /// It must therefore run after GetVendorAndProductName, or lines could be labelled twice.
        /// </summary>
        private string[] GetVendorName(string[] USBDevices)
        {
            try
            {
                

                for (int i = 0; i < USBDevices.Count(); i++)
                {
                    if (USBDevices[i].ToLower().Contains("vid") && USBDevices[i].ToLower().Contains("pid"))
                    {
                        int vidpos = USBDevices[i].ToLower().IndexOf("vid_");
                        int pidpos = USBDevices[i].ToLower().IndexOf("pid_");
                        if (pidpos > -1 && vidpos > -1)
                        {
                            string vid_product_info = USBDevices[i].Substring(vidpos + 4, 4);
                            string pid_product_info = USBDevices[i].Substring(pidpos + 4, 4);

                            foreach (VendorAndProducts VPListEntry in vendorAndProductsList)
                            {
                                if (string.Equals(vid_product_info, VPListEntry.VendorID, StringComparison.OrdinalIgnoreCase) && VPListEntry.ProductID == "" &&
                                    !USBDevices[i].Contains("(") && !USBDevices[i].Contains(")"))
                                {
                                    USBDevices[i] = USBDevices[i] + " (" + VPListEntry.Vendor + ")";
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
        /// Exact-match lookup; an unknown string is returned unchanged, so new UI text needs a
        /// branch here or it shows in German.
        /// </summary>
        public string GetLanguageString(string ToTranslate) // Translates German UI texts to English
        {
            string rConvertedText = ToTranslate;
            // Any language value other than "german" gets the English texts below.
            if (myMainWindow.USBSecure_Language == "german")  return ToTranslate;


            if (ToTranslate == "Auswertung")
            {
                rConvertedText = "Report";
                return rConvertedText;
            }

            if (ToTranslate == "nach Benutzer")
            {
                rConvertedText = "by user";
                return rConvertedText;
            }

            if (ToTranslate == "nach Computer")
            {
                rConvertedText = "by computer";
                return rConvertedText;
            }

            if (ToTranslate == "nach USB-Gerät")
            {
                rConvertedText = "by USB device";
                return rConvertedText;
            }

            if (ToTranslate == "USB-Massenspeicher (usbstor)")
            {
                rConvertedText = "USB mass storage (usbstor)";
                return rConvertedText;
            }

            if (ToTranslate == "USB-Hubs (usbhub, usbhub3, iusb3hub)")
            {
                rConvertedText = "USB hubs (usbhub, usbhub3, iusb3hub)";
                return rConvertedText;
            }

            if (ToTranslate == "USB-Tastaturen und -Mäuse (hidusb)")
            {
                rConvertedText = "USB keyboards and mice (hidusb)";
                return rConvertedText;
            }

            if (ToTranslate == "USB-Drucker (usbprint)")
            {
                rConvertedText = "USB printer (usbprint)";
                return rConvertedText;
            }

            if (ToTranslate == "USB-Scanner (usbscan)")
            {
                rConvertedText = "USB scanner (usbscan)";
                return rConvertedText;
            }

            if (ToTranslate == "andere USB-Geräte")
            {
                rConvertedText = "other USB devices";
                return rConvertedText;
            }

            if (ToTranslate == "Fehler beim Lesen der USB-Gerätehersteller")
            {
                rConvertedText = "Error on reading USB vendors";
                return rConvertedText;
            }

            if (ToTranslate == "Datei vendors.txt konnte nicht gefunden werden. Bitte überprüfen Sie, ob die Datei im Ordner\n\n")
            {
                rConvertedText = "File vendors.txt couldn't be found. Please check if the file exists in folder\n\n";
                return rConvertedText;
            }

            if (ToTranslate == "\n\nvorhanden ist. Die Auswertung wird ohne Herstellerauflösung erstellt.")
            {
                rConvertedText = "\n\nReport will be created without vendor resolution.";
                return rConvertedText;
            }

            if (ToTranslate == "Fehler beim Vergleichen der USB-Gerätehersteller")
            {
                rConvertedText = "Error comparing USB vendors";
                return rConvertedText;
            }
            if (ToTranslate == "Folgende Geräte einschließen")
            {
                rConvertedText = "Include devices";
                return rConvertedText;
            }

            if (ToTranslate == "Erstellen Sie eine Auswertung Ihrer ermittelten USB-Gerätedaten. Die Daten werden im Verzeichnis \\\\IhrServer\\devicesRW$\\ExistingUsbDevices erwartet. Sie können die Daten ermitteln, indem Sie in der Datei USBSecure.ini den Parameter LocalDevicesCopy auf einen Wert ungleich 0 setzen.")
            {
                rConvertedText = "Create a report of your collected USB device data. Data for this report is expected in folder \\\\YourServer\\devicesRW$\\ExistingUsbDevices. You can collect the data by setting LocalDevicesCopy to a value not equal to 0 in configuration file USBSecure.ini.";
                return rConvertedText;
            }
            if (ToTranslate == "Abbrechen")
            {
                rConvertedText = "Cancel";
                return rConvertedText;
            }

            if (ToTranslate == "<keinen USBSecure-Server gefunden>")
            {
                rConvertedText = "<No USBSecure server found>";
                return rConvertedText;
            }

            if (ToTranslate == "Pfad der ExistingUsbDevices-Dateien:")
            {
                rConvertedText = "Path of ExistingUsbDevices files:";
                return rConvertedText;
            }

            if (ToTranslate == "Fehler bei der Auswertung der USB-Geräte\n\n")
            {
                rConvertedText = "Error while analyzing USB devices\n\n";
                return rConvertedText;
            }

            if (ToTranslate == "<unbekannt>")
            {
                rConvertedText = "<unknown>";
                return rConvertedText;
            }

            return rConvertedText;
        }


        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();   // Closing dialog box without taking over changes
        }
    }
}
