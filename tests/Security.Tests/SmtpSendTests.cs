using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Security.Tests
{
    // Alle Tests in einer Klasse: sie teilen sich den festen Port 25 des Programms.
    public class SmtpSendTests
    {
        record Mail(string From, string To, string Subject, string Body);

        // Minimaler SMTP-Empfaenger auf 127.0.0.1:25; jede Verbindung eine eigene Sitzung, bis das Programm endet.
        static async Task<List<Mail>> MitSmtpServer(Func<Task> lauf)
        {
            // The port is fixed at 25, so any other listener on it makes Start throw.
            var listener = new TcpListener(IPAddress.Loopback, 25);
            listener.Start();
            var sitzungen = new List<Task<List<Mail>>>();
            // Stop in the finally block makes the pending accept throw, which ends this loop.
            var annahme = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var client = await listener.AcceptTcpClientAsync();
                        // Sessions are only added here, and the list is read only after this loop
                        // has finished.
                        sitzungen.Add(Task.Run(() => { using (client) return Sitzung(client); }));
                    }
                }
                catch (Exception) { }
            });
            try
            {
                await lauf();
            }
            finally
            {
                listener.Stop();
                await annahme;
            }
            // Sessions still running are awaited, and the mails from all connections are merged
            // into one list.
            return (await Task.WhenAll(sitzungen)).SelectMany(m => m).ToList();
        }

        static List<Mail> Sitzung(TcpClient client)
        {
            var mails = new List<Mail>();
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 localhost");
            string from = "", to = "";
            string zeile;
            while ((zeile = reader.ReadLine()) != null)
            {
                string befehl = zeile.ToUpperInvariant();
                // "MAIL FROM:" is 10 characters and "RCPT TO:" is 8. The match ignores case, but
                // the address is cut from the original line. Only the last recipient is kept.
                if (befehl.StartsWith("MAIL FROM:")) from = zeile.Substring(10).Trim('<', '>', ' ');
                if (befehl.StartsWith("RCPT TO:")) to = zeile.Substring(8).Trim('<', '>', ' ');
                if (befehl == "QUIT")
                {
                    writer.WriteLine("221 bye");
                    break;
                }
                // Every command except QUIT and DATA is answered with 250, so greetings and other
                // commands are accepted.
                if (befehl != "DATA")
                {
                    writer.WriteLine("250 ok");
                    continue;
                }
                writer.WriteLine("354 go");
                var daten = new StringBuilder();
                while ((zeile = reader.ReadLine()) != null && zeile != ".")
                {
                    daten.Append(zeile).Append("\r\n");
                }
                // Headers and body are split at the first blank line. The body must be base64
                // UTF-8, and its line breaks are removed before decoding.
                string[] teile = daten.ToString().Split("\r\n\r\n", 2);
                string subject = teile[0].Split("\r\n").First(h => h.StartsWith("Subject: ")).Substring(9);
                string body = Encoding.UTF8.GetString(Convert.FromBase64String(teile[1].Replace("\r\n", "")));
                mails.Add(new Mail(from, to, subject, body));
                writer.WriteLine("250 queued");
            }
            return mails;
        }

        static (int ExitCode, string Ausgabe, string Fehler) SmtpSend(params string[] args)
        {
            return ProgramRun.Starten("SmtpSend.dll", null, null, args);
        }

        [Fact]
        public async Task EineMailKommtAn()
        {
            string ausgabe = null;
            var mails = await MitSmtpServer(async () =>
            {
                // The program blocks until it exits, so it runs on a worker thread while the
                // listener keeps accepting.
                ausgabe = await Task.Run(() => SmtpSend("127.0.0.1", "admin@firma.de", "it@firma.de", "Neues Geraet", "Text der Mail").Ausgabe);
            });

            var mail = Assert.Single(mails);
            Assert.Equal(new Mail("admin@firma.de", "it@firma.de", "Neues Geraet", "Text der Mail"), mail);
            Assert.Contains("Mail has been sent successfully.", ausgabe);
        }

        [Fact]
        public async Task OrdnerModusSendetJedenBerichtUndVerschiebtIhn()
        {
            string ordner = Path.Combine(Path.GetTempPath(), "smtpsend_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            File.WriteAllLines(Path.Combine(ordner, "bericht1.txt"), new[] { "USBSecure Report", "Datum: 10.12.2026", "User: mueller", "Computer: PC-BUCHHALTUNG", "Device: USB\\VID_0781&PID_5567" });
            File.WriteAllLines(Path.Combine(ordner, "bericht2.txt"), new[] { "USBSecure Report", "Datum: 10.12.2026", "User: meier", "Computer: PC-LAGER", "Device: USB\\VID_1234&PID_0001" });
            // Ein Bericht ohne Computer-Zeile haelt die uebrigen nicht auf.
            File.WriteAllLines(Path.Combine(ordner, "bericht3.txt"), new[] { "USBSecure Report", "Datum: 10.12.2026", "User: schulz" });
            try
            {
                var mails = await MitSmtpServer(() => Task.Run(() => SmtpSend("127.0.0.1", "usbsecure@firma.de", "it@firma.de", "USB-Geraet an %COMPUTER%", "-folder:" + ordner)));

                // Sorted, because the order of files and connections is not fixed.
                Assert.Equal(new[] { "USB-Geraet an ", "USB-Geraet an PC-BUCHHALTUNG", "USB-Geraet an PC-LAGER" }, mails.Select(m => m.Subject).OrderBy(s => s));
                var lager = mails.Single(m => m.Subject.EndsWith("PC-LAGER"));
                Assert.Contains("User: meier", lager.Body);
                Assert.Contains("Device: USB\\VID_1234&PID_0001", lager.Body);
                // Sent reports have left the folder; the finally block removes them from done.
                Assert.Empty(Directory.GetFiles(ordner, "*.txt"));
            }
            finally
            {
                foreach (var datei in new[] { "bericht1.txt", "bericht2.txt", "bericht3.txt" })
                {
                    File.Delete(ordner + "\\done\\" + datei);
                }
                Directory.Delete(ordner + "\\done");
                Directory.Delete(ordner, true);
            }
        }

        [Fact]
        public void OrdnerModusOhneServerBehaeltDenBericht()
        {
            string ordner = Path.Combine(Path.GetTempPath(), "smtpsend_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            File.WriteAllLines(Path.Combine(ordner, "bericht1.txt"), new[] { "USBSecure Report", "Datum: 10.12.2026", "User: mueller", "Computer: PC-BUCHHALTUNG" });
            try
            {
                var lauf = SmtpSend("127.0.0.1", "usbsecure@firma.de", "it@firma.de", "USB-Geraet an %COMPUTER%", "-folder:" + ordner);

                // Without a listener the report stays where it is and nothing is moved to done.
                Assert.Contains("Mail has not been sent!", lauf.Ausgabe);
                Assert.True(File.Exists(Path.Combine(ordner, "bericht1.txt")));
                Assert.False(File.Exists(ordner + "\\done\\bericht1.txt"));
            }
            finally
            {
                File.Delete(ordner + "\\done\\bericht1.txt");
                Directory.Delete(ordner + "\\done");
                Directory.Delete(ordner, true);
            }
        }

        [Fact]
        public void ZuWenigeArgumenteZeigenDieSyntax()
        {
            // Four arguments are one short of what the program needs.
            var lauf = SmtpSend("127.0.0.1", "admin@firma.de", "it@firma.de", "Betreff");

            Assert.Equal(1, lauf.ExitCode);
            Assert.Contains("Syntax:", lauf.Ausgabe);
        }

        [Fact]
        public void OhneServerWirdKeineMailGesendet()
        {
            // No listener is started, so the send fails; only the output is checked.
            var lauf = SmtpSend("127.0.0.1", "admin@firma.de", "it@firma.de", "Betreff", "Text");

            Assert.Contains("Mail has not been sent!", lauf.Ausgabe);
        }
    }
}
