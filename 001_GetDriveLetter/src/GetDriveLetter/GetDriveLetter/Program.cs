/*
 * Resolves a USB device identifier, given on the command line, to the drive letters of its storage
 * volumes, and writes each match to the console and to a file. Main splits the first argument into
 * a vendor/product part and an optional serial, then builds a WMI query for matching USB hubs.
 * FindPath walks from those hubs through their controllers to collect device IDs and keeps the
 * USBSTOR ones in StorageDeviceIds. GetDriveLetter then follows each stored ID from disk drive to
 * partition to logical disk. The two methods share state only through the static lists, so
 * FindPath must run first.
 */
using System;
using System.Management;
using System.Collections.Generic;
using System.IO;

namespace GetDriveLetter
{
    class Program
    {
        private static List<String> USBobjects = new List<String>();
        private static List<String> StorageDeviceIds = new List<String>();

        public static string HubDeviceId;
        public static string SelectString;
        public static string DeviceId;
        public static string owndir;
        public static string VidPid;
        public static string FileName;
        public static string Serial;

        static void Main(string[] args)
        {
            // With fewer than two arguments the program exits without any output.
            if (args.Length < 2)
            {
                return;
            }
            var location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            owndir = "";
            // owndir becomes the executable's folder; the output file is written there.
            var indexlastslash = location.LastIndexOf(@"\");
            if (indexlastslash > -1)
            {
                owndir = location.Substring(0, indexlastslash);
            }
            FileName = args[1];
            VidPid = args[0];
            DeviceId = args[0];
            Serial = "";
            // Example: "USB\VID_1234&PID_5678\ABC123" gives VidPid "VID_1234&PID_5678" and Serial
            // "ABC123". DeviceId keeps the full argument for the output lines.
            var indexvid = VidPid.ToLower().IndexOf("vid_");
            if (indexvid > 0)
            {
                VidPid = VidPid.Substring(indexvid);                
            }
            var indexbackslash = VidPid.ToLower().IndexOf(@"\");
            if (indexbackslash > 0)
            {
                Serial = VidPid.Substring(indexbackslash + 1);
                // The serial is cut to at most 60 characters before it is used as a substring
                // match.
                if (Serial.Length > 60)
                {
                    Serial = Serial.Substring(0, 60);
                }
                VidPid = VidPid.Substring(0, indexbackslash);
            }

            // The % wildcards match any hub whose DeviceID contains VidPid. Apostrophes are
            // backslash-escaped so they stay inside the quoted WQL string.
            SelectString = "select * from Win32_USBHub Where DeviceID Like '%" + VidPid.Replace("'", "\\'") + "%'";
            FindPath();
            if (USBobjects.Count > 0)
            { 
                GetDriveLetter();
            }
        }

        public static void FindPath()
        {
            try
            {
                foreach (ManagementObject hub in new ManagementObjectSearcher(SelectString).Get())
                {
                    // HubDeviceId is overwritten on each hub, so the last matching hub is the one
                    // used below.
                    HubDeviceId = hub["DeviceID"].ToString();
                    foreach (ManagementObject controller in hub.GetRelated("Win32_USBController"))
                    {
                        // Lists every entity associated with the controller. Their device IDs are
                        // appended in query order.
                        foreach (ManagementObject device in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_USBController.DeviceID='" + controller["PNPDeviceID"].ToString() + "'}").Get())
                        {
                            if (device.ToString().Contains("DeviceID"))
                            {
                                USBobjects.Add(device["DeviceID"].ToString());
                            }
                        }
                    }
                }
                if (USBobjects.Count == 0)
                {
                    return;
                }
                // Scanning starts at the hub's own position in USBobjects, so only storage IDs
                // listed after it are kept. Duplicates are skipped.
                for (int i = USBobjects.IndexOf(HubDeviceId); i < USBobjects.Count; i++)
                {
                    if (USBobjects[i].Contains("USBSTOR") && !StorageDeviceIds.Contains(USBobjects[i]))
                    {
                        StorageDeviceIds.Add(USBobjects[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is reported. Entries added before the failure stay in the
                // lists.
                Console.Error.WriteLine(ex.Message);
            }
        }

        public static void GetDriveLetter()
        {
            string output = "";
            for (int i = 0; i < StorageDeviceIds.Count; i++)
            {
                // All disk drives are queried again for each stored ID, matching on an exact
                // PNPDeviceID.
                foreach (ManagementObject diskDrive in new ManagementObjectSearcher("select * from Win32_DiskDrive").Get())
                {
                    if (diskDrive["PNPDeviceID"].ToString() == StorageDeviceIds[i])
                    {
                        foreach (ManagementObject partition in diskDrive.GetRelated("Win32_DiskPartition"))
                        {
                            foreach (ManagementObject logicalDisk in partition.GetRelated("Win32_LogicalDisk"))
                            {
                                // When a serial was given, a logical disk is reported only if its
                                // storage ID contains the serial, ignoring case. Otherwise it is
                                // skipped.
                                if (Serial.Length > 0)
                                {
                                    if (StorageDeviceIds[i].ToLower().Contains(Serial.ToLower()))
                                    {
                                        output = DeviceId + "|" + logicalDisk["Name"].ToString();
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    output = DeviceId + "|" + logicalDisk["Name"].ToString();
                                }
                                Console.WriteLine(output);
                                // The file is opened in append mode for each match, so one
                                // "DeviceId|Name" line accumulates per logical disk found.
                                StreamWriter sw = new StreamWriter(owndir + "\\" + FileName, true);
                                sw.WriteLine(output);
                                sw.Close();
                            }
                        }
                    }
                }
            }
        }
    }
}
