// Stand-in SMTP server: receives the mail the scripts send (Core.EmailSender, the report with its
// PDF) on 127.0.0.1 and keeps each message as a file. It answers one connection at a time and speaks
// enough SMTP for System.Net.Mail.SmtpClient: EHLO/HELO, AUTH LOGIN and AUTH PLAIN (any credentials
// are accepted), MAIL, RCPT, DATA, RSET, NOOP and QUIT; it offers no STARTTLS (the scripts talk to it
// plainly when LAB_SMTP_SERVER points at it). A message is written as it arrived (headers and MIME
// body, an attachment base64-encoded) to mail-N.eml in its folder, N counting from 1.
// Started by the server with --smtp N (LAB_SMTP_PORT), the mail kept in the data folder's "mail".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LabServer
{
    public static class Smtp
    {
        /// <summary>Listens on the port (0 = a free one) in a thread of its own until the listener is stopped.</summary>
        public static TcpListener Start(int port, string folder)
        {
            Directory.CreateDirectory(folder);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true) Serve(listener.AcceptTcpClient(), folder);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(TcpClient client, string folder)
        {
            using var connection = client;
            using var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.Latin1);
            var writer = new StreamWriter(stream, Encoding.Latin1) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 127.0.0.1 stand-in SMTP ready");
            try
            {
                for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    switch (words.Length == 0 ? "" : words[0].ToUpperInvariant())
                    {
                        case "EHLO":
                            writer.WriteLine("250-127.0.0.1");
                            writer.WriteLine("250 AUTH LOGIN PLAIN");
                            break;
                        case "AUTH":
                            // LOGIN asks for the user (unless given) and the password; PLAIN for both at once (unless given).
                            var login = words.Length > 1 && words[1].ToUpperInvariant() == "LOGIN";
                            if (words.Length < 3) { writer.WriteLine(login ? "334 VXNlcm5hbWU6" : "334 "); reader.ReadLine(); }
                            if (login) { writer.WriteLine("334 UGFzc3dvcmQ6"); reader.ReadLine(); }
                            writer.WriteLine("235 accepted");
                            break;
                        case "DATA":
                            writer.WriteLine("354 end the message with a line holding one dot");
                            var message = new StringBuilder();
                            for (var data = reader.ReadLine(); data != null && data != "."; data = reader.ReadLine())
                                message.Append(data.StartsWith("..") ? data.Substring(1) : data).Append("\r\n");
                            var count = Directory.GetFiles(folder, "mail-*.eml").Length + 1;
                            File.WriteAllText(Path.Combine(folder, "mail-" + count + ".eml"), message.ToString(), Encoding.Latin1);
                            Console.WriteLine("mail kept: mail-" + count + ".eml");
                            writer.WriteLine("250 kept");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 bye");
                            return;
                        default:
                            writer.WriteLine("250 OK");
                            break;
                    }
                }
            }
            catch (IOException) { }
        }
    }
}
