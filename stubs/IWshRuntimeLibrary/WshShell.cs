// Stand-in for IWshRuntimeLibrary, the COM interop of the "Windows Script Host Object Model" that Visual Studio's
// MSBuild generates from a COMReference and `dotnet build` cannot. It holds only what 003 USBSecureSetup calls:
// WshShell (usable with `new WshShell()`) and its CreateShortcut, and IWshShortcut, whose Save() writes the
// shortcut's properties as text to its path instead of a Windows .lnk file. It is not the COM object: an object
// that Activator.CreateInstance makes from the real WScript.Shell class does not cast to this WshShell.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [Guid("5A0D3C8E-3B41-4C52-9E0B-2B7A64D1F0C3")]
    [CoClass(typeof(WshShellClass))]
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string Arguments { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        string TargetPath { get; set; }
        int WindowStyle { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshShortcut : IWshShortcut
    {
        private readonly string pfad;

        public WshShortcut(string pfad)
        {
            this.pfad = pfad;
        }

        public string Arguments { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            File.WriteAllLines(pfad, new[]
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "WorkingDirectory=" + WorkingDirectory,
                "IconLocation=" + IconLocation,
                "WindowStyle=" + WindowStyle,
                "Description=" + Description
            });
        }
    }
}
