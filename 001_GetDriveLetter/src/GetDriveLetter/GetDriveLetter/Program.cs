using System;
using System.Management;
using System.Collections.Generic;
using System.IO;

namespace GetDriveLetter
{
    class Program
    {
        private static List<String> USBobjects = new List<String>();
        private static List<String> Secondentity = new List<String>();

        public static string Entity;
        public static string SelectString;
        public static string args0;
        public static string owndir;
        public static string VidPid;
        public static string FileName;
        public static string Serial;

        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                return;
            }
            var location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            owndir = "";
            var indexlastslash = location.LastIndexOf(@"\");
            if (indexlastslash > -1)
            {
                owndir = location.Substring(0, indexlastslash);
            }
            FileName = args[1];
            VidPid = args[0];
            args0 = args[0];
            Serial = "";
            var ind = VidPid.ToLower().IndexOf("vid_");
            if (ind > 0)
            {
                VidPid = VidPid.Substring(ind);                
            }
            var ind2 = VidPid.ToLower().IndexOf(@"\");
            if (ind2 > 0)
            {
                Serial = VidPid.Substring(ind2 + 1);
                if (Serial.Length > 60)
                {
                    Serial = Serial.Substring(0, 60);
                }
                VidPid = VidPid.Substring(0, ind2);
            }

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
                var mos = new ManagementObjectSearcher(SelectString).Get();

                foreach (ManagementObject mo1 in mos)
                {
                    Entity = mo1["DeviceID"].ToString();
                    foreach (ManagementObject mo2 in mo1.GetRelated("Win32_USBController"))
                    {
                        foreach (ManagementObject mo3 in new ManagementObjectSearcher("ASSOCIATORS OF {Win32_USBController.DeviceID='" + mo2["PNPDeviceID"].ToString() + "'}").Get())
                        {
                            if (mo3.ToString().Contains("DeviceID"))
                            {
                                USBobjects.Add(mo3["DeviceID"].ToString());
                            }
                        }
                    }
                }
                if (USBobjects.Count == 0)
                {
                    return;
                }
                for (int i = USBobjects.IndexOf(Entity); i < USBobjects.Count; i++)
                {
                    if (USBobjects[i].Contains("USBSTOR") && !Secondentity.Contains(USBobjects[i]))
                    {
                        Secondentity.Add(USBobjects[i]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void GetDriveLetter()
        {
            string output = "";
            for (int i = 0; i < Secondentity.Count; i++)
            {
                foreach (ManagementObject mo in new ManagementObjectSearcher("select * from Win32_DiskDrive").Get())
                {
                    if (mo["PNPDeviceID"].ToString() == Secondentity[i])
                    {
                        foreach (ManagementObject partition in mo.GetRelated("Win32_DiskPartition"))
                        {
                            foreach (ManagementObject logicalDisk in partition.GetRelated("Win32_LogicalDisk"))
                            {
                                if (Serial.Length > 0)
                                {
                                    if (Secondentity[i].ToLower().Contains(Serial.ToLower()))
                                    {
                                        output = args0 + "|" + logicalDisk["Name"].ToString();
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    output = args0 + "|" + logicalDisk["Name"].ToString();
                                }
                                Console.WriteLine(output);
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
