using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Security.Tests
{
    // Startet ein gebautes Programm (dll im Testordner) als eigenen Prozess.
    public static class ProgramRun
    {
        public static (int ExitCode, string Ausgabe, string Fehler) Starten(string dll, string arbeitsordner, IDictionary<string, string> umgebung, params string[] args)
        {
            // DOTNET_HOST_PATH, when set, names the host running the tests; otherwise "dotnet" is
            // looked up on PATH.
            var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = arbeitsordner ?? Directory.GetCurrentDirectory()
            };
            // The dll is taken from the test output folder, not from the working folder.
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
            foreach (var arg in args)
            {
                psi.ArgumentList.Add(arg);
            }
            if (umgebung != null)
            {
                foreach (var eintrag in umgebung)
                {
                    psi.Environment[eintrag.Key] = eintrag.Value;
                }
            }
            using var prozess = Process.Start(psi);
            // Standard error is read asynchronously while standard output is read to the end. This
            // way neither pipe fills up and blocks the child.
            var fehler = prozess.StandardError.ReadToEndAsync();
            string ausgabe = prozess.StandardOutput.ReadToEnd();
            prozess.WaitForExit();
            return (prozess.ExitCode, ausgabe, fehler.Result);
        }
    }
}
