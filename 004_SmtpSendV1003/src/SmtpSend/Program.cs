using System;
using System.Net.Mail;
using System.IO;
using System.Net;
using System.Security;
using System.Linq; 

namespace SmtpSend
{
	class Program
	{
        public static string owndir;

        static void Main(string[] args)
		{
			if(args.Length < 5 )
			{
				Console.WriteLine("\nSends E-Mail via SMTP on port 25");
                Console.WriteLine("\nSyntax:");
				Console.WriteLine("SmtpSend.exe <mailserver> <from address> <to address> <subject> <body> [<username> <password>]");
				Console.WriteLine("\nExample1: ");
				Console.WriteLine("SmtpSend.exe MyMailServer sender@mydomain.de recipient@mydomain.de \"This is the subject\" \"...and the text\"");
				Console.WriteLine("\nExample2: ");
                Console.WriteLine("SmtpSend.exe MyMailServer sender@mydomain.de recipient@mydomain.de \"This is the subject\" -folder:\"C:\\USBSecure\\Devices\"");
                // Exit code 1 signals wrong usage.
                Environment.Exit(1);
            }
            // Pads to 7 so the optional username and password always exist. New slots are null and
            // become "".
            Array.Resize(ref args, 7);
            if (args[5] == null)
            {
                args[5] = "";
            }
            if (args[6] == null)
            {
                args[6] = "";
            }
            //--- OWNDIR
            string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int lastSlash = assemblyPath.LastIndexOf("\\");
            if (lastSlash > -1)
            {
                // Stays null when the path has no backslash.
                owndir = assemblyPath.Substring(0, lastSlash);
            }

            if (args[4].Trim().ToLower().StartsWith("-folder:"))
            {
                // The path is lowercased, which Windows tolerates. The trimmed check above does
                // not trim the path itself.
                string folder = args[4].ToLower().Replace("-folder:", "");
                string subject = "";
                if (!Directory.Exists(folder + "\\done"))
                {
                    Directory.CreateDirectory(folder + "\\done");
                }
                try
                {
                    // Sent oldest created first.
                    var dirFiles = Directory.GetFiles(folder, "*.txt").Select(fn => new FileInfo(fn)).OrderBy(f => f.CreationTime);
                    foreach (FileInfo file in dirFiles)
                    {
                        // At most 100 lines are read. A longer file hits the index exception,
                        // which the catch swallows, so only the first 100 lines are kept. All 100
                        // slots are joined below, and unused ones add empty lines.
                        string[] infoLines = new string[100];
                        int counter = 0;
                        try
                        {
                            StreamReader sr = new StreamReader(file.ToString(), System.Text.Encoding.Default);
                            while (sr.Peek() != -1)
                            {
                                infoLines[counter] = sr.ReadLine();
                                counter = counter + 1;
                            }
                            sr.Close();
                        }
                        catch (Exception)
                        {

                        }
                        // The fourth line holds the computer name after a 10-character label.
                        // Lines shorter than 10, or a missing fourth line, give "".
                        string compname = infoLines[3]?.Length >= 10 ? infoLines[3].Substring(10).Trim() : "";
                        // Only these three spellings of the placeholder are replaced.
                        subject = args[3].Replace("%COMPUTER%", compname);
                        subject = subject.Replace("%computer%", compname);
                        subject = subject.Replace("%Computer%", compname);
                        bool gesendet = SendMailNow(args[0], args[1], args[2], subject, string.Join(Environment.NewLine, infoLines), args[5], args[6]);
                        try
                        {
                            if (gesendet && Directory.Exists(folder + "\\done"))
                            {
                                // File.Move fails when the target exists, so an older copy in done
                                // is removed first. Files are moved only after a successful send,
                                // so failed ones are retried on the next run.
                                File.Delete(folder + "\\done\\" + file.Name);
                                File.Move(file.ToString(), folder + "\\done\\" + file.Name);
                            }
                        }
                        catch (Exception) { 
                        
                        }
                    }
                }
                catch (Exception)
                { }

            }
            else
            {
                SendMailNow(args[0], args[1], args[2], args[3], args[4], args[5], args[6]);
            }
		}

        static bool SendMailNow(string server, string from, string to ,string subject, string body, string user, string password)
        {
            try {
				 SmtpClient smtp = new SmtpClient();
                smtp.Port = 25;

                smtp.Host = server;
                smtp.EnableSsl = false;
                // In milliseconds, so 10 s.
                smtp.Timeout = 10000;
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;

                Console.WriteLine("Sending Mail from " + from + " to " + to + " on Port 25, using mailserver " + server);

                // Credentials are set only when both values are non-empty. Otherwise the send is
                // anonymous.
                if (user != "" && password != "")
                {
                    Console.WriteLine("Username: " + user + " | password: ******");
                    smtp.Credentials = new System.Net.NetworkCredential(user, password);
                }
				MailMessage mail = new MailMessage(from,to  , subject, body);
                mail.BodyEncoding = System.Text.Encoding.UTF8;
                mail.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;
                smtp.Send(mail);
                Console.WriteLine("\nMail has been sent successfully.");
                return true;
            }
            catch (Exception )
            {
                Console.WriteLine("\nMail has not been sent!");
                return false;
            }
        }
	}
}
