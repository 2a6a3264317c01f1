using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Each test runs GetDriveLetter as its own process in a fresh temp folder. The device list is
    /// handed over through WMI_DATA.
    /// </summary>
    public class GetDriveLetterTests : IDisposable
    {
        /// <summary>
        /// Every hub and PnP entry below points to this controller, so all devices hang on the same
        /// one.
        /// </summary>
        const string Controller = "Win32_USBController.DeviceID='PCI\\VEN_8086&DEV_A36D\\3&11583659&0&A0'";

        // Ein Controller mit Ressource, Root-Hub und zwei Sticks gleicher VID/PID auf E: und F:.
        static readonly string Geraete = string.Join("\n",
            "[Win32_USBController]", "DeviceID=PCI\\VEN_8086&DEV_A36D\\3&11583659&0&A0", "PNPDeviceID=PCI\\VEN_8086&DEV_A36D\\3&11583659&0&A0",
            "[Win32_IRQResource]", "IRQNumber=16", "-> " + Controller,
            "[Win32_USBHub]", "DeviceID=USB\\ROOT_HUB30\\4&2A8D3F2&0&0", "-> " + Controller,
            "[Win32_USBHub]", "DeviceID=USB\\VID_0781&PID_5567\\AAA111", "-> " + Controller,
            "[Win32_PnPEntity]", "DeviceID=USBSTOR\\DISK&VEN_SANDISK&PROD_CRUZER\\AAA111&0", "-> " + Controller,
            "[Win32_USBHub]", "DeviceID=USB\\VID_0781&PID_5567\\BBB222", "-> " + Controller,
            "[Win32_PnPEntity]", "DeviceID=USBSTOR\\DISK&VEN_SANDISK&PROD_CRUZER\\BBB222&0", "-> " + Controller,
            "[Win32_DiskDrive]", "DeviceID=\\\\.\\PHYSICALDRIVE1", "PNPDeviceID=USBSTOR\\DISK&VEN_SANDISK&PROD_CRUZER\\AAA111&0",
            "[Win32_DiskPartition]", "DeviceID=Disk #1, Partition #0", "-> Win32_DiskDrive.DeviceID='\\\\.\\PHYSICALDRIVE1'",
            "[Win32_LogicalDisk]", "DeviceID=E:", "Name=E:", "-> Win32_DiskPartition.DeviceID='Disk #1, Partition #0'",
            "[Win32_DiskDrive]", "DeviceID=\\\\.\\PHYSICALDRIVE2", "PNPDeviceID=USBSTOR\\DISK&VEN_SANDISK&PROD_CRUZER\\BBB222&0",
            "[Win32_DiskPartition]", "DeviceID=Disk #2, Partition #0", "-> Win32_DiskDrive.DeviceID='\\\\.\\PHYSICALDRIVE2'",
            "[Win32_LogicalDisk]", "DeviceID=F:", "Name=F:", "-> Win32_DiskPartition.DeviceID='Disk #2, Partition #0'");

        readonly string ordner = Directory.CreateTempSubdirectory("getdriveletter").FullName;

        // Auf Linux schreibt das Programm owndir + "\\" + FileName, also "\drives.txt" im Arbeitsordner.
        string Datei => Path.Combine(ordner, "\\drives.txt");

        (int ExitCode, string Ausgabe, string Fehler) Starten(string geraete, params string[] args)
        {
            File.WriteAllText(Path.Combine(ordner, "devices.txt"), geraete);
            var umgebung = new Dictionary<string, string> { ["WMI_DATA"] = Path.Combine(ordner, "devices.txt") };
            return ProgramRun.Starten("GetDriveLetter.dll", ordner, umgebung, args);
        }

        string GetDriveLetter(params string[] args)
        {
            return Starten(Geraete, args).Ausgabe;
        }

        [Fact]
        public void VidPidGibtJedesLaufwerkAusUndHaengtEsAn()
        {
            // The program appends to the file, so existing content must survive the run.
            File.WriteAllText(Datei, "alt\n");

            var ausgabe = GetDriveLetter("USB\\VID_0781&PID_5567", "drives.txt");

            var zeilen = File.ReadAllLines(Datei);
            Assert.Equal("alt", zeilen[0]);
            var neu = zeilen.Skip(1).ToArray();
            // Lines are sorted before comparing, so the order in which drives are found does not
            // matter. Standard output must hold the same new lines in file order.
            Assert.Equal(new[] { "USB\\VID_0781&PID_5567|E:", "USB\\VID_0781&PID_5567|F:" }, neu.OrderBy(z => z, StringComparer.Ordinal));
            Assert.Equal(string.Concat(neu.Select(z => z + Environment.NewLine)), ausgabe);
        }

        [Fact]
        public void SeriennummerWaehltNurDenPassendenStick()
        {
            // A lowercase serial still matches the uppercase device ID, and the output keeps the
            // argument's spelling.
            Assert.Equal("USB\\VID_0781&PID_5567\\aaa111|E:" + Environment.NewLine, GetDriveLetter("USB\\VID_0781&PID_5567\\aaa111", "drives.txt"));
            Assert.Equal(new[] { "USB\\VID_0781&PID_5567\\aaa111|E:" }, File.ReadAllLines(Datei));
        }

        [Fact]
        public void UnbekannteVidPidGibtNichtsAus()
        {
            Assert.Empty(GetDriveLetter("USB\\VID_9999&PID_0001", "drives.txt"));
            Assert.Empty(GetDriveLetter("USB\\VID_0781&PID_5567\\CCC333", "drives.txt"));
            // When nothing matches, no file is created at all.
            Assert.False(File.Exists(Datei));
        }

        [Fact]
        public void ZuWenigeArgumenteGebenNichtsAus()
        {
            // With only one argument, nothing is printed and no file is written.
            Assert.Empty(GetDriveLetter("USB\\VID_0781&PID_5567"));
            Assert.False(File.Exists(Datei));
        }

        [Fact]
        public void FehlerBeiDerSucheWirdGemeldet()
        {
            // Dem Controller fehlt die PNPDeviceID: die Suche bricht ab und sagt das, statt still nichts auszugeben.
            var lauf = Starten(Geraete.Replace("PNPDeviceID=PCI", "#"), "USB\\VID_0781&PID_5567", "drives.txt");

            Assert.Empty(lauf.Ausgabe);
            Assert.NotEmpty(lauf.Fehler);
        }

        public void Dispose()
        {
            // Removes the temp folder together with devices.txt and any drives file.
            Directory.Delete(ordner, true);
        }
    }
}
