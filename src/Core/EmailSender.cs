/*
 * Sends feedback mail over SMTP in two ways: one overload appends machine details from
 * HarwareInfoSettings and mails a fixed support inbox without being awaitable, and the other
 * validates a recipient the caller supplies, attaches a file and can be awaited. Both overloads
 * build the message and SMTP client the same way, taking the server and password from environment
 * variables. Both report the outcome only through the shared static OnMessageSent callback,
 * passing true on success and false when sending throws. Recipient validation runs before any
 * network work, so a bad recipient shows up as a FormatException rather than through the callback.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using UnityEngine;
using Utilities;
using Default.ActivationSettings.Core;

namespace Core
{
    public static class EmailSender
    {
        /// <summary>
        /// Return false if sending is failed.
        /// </summary>
        public static Action<bool> OnMessageSent;
        /// <summary>
        /// Because this is async void, callers cannot await it or catch its exceptions, so
        /// OnMessageSent is the only completion signal. Exceptions thrown before the try block,
        /// such as one from parsing LAB_SMTP_SERVER, are not reported through the callback.
        /// </summary>
        public static async void SendMessage(string title, string message)
        {
            var receiverEmail = "support@labsupport.example";
            // The machine details are appended after the user's text, so the recipient sees them
            // below it, each on its own line.
            message += CollectMachineUserData();

            using var mail = new MailMessage
            {
                From = new MailAddress("feedback@labfeedback.example"),
                Subject = title,
                Body = message
            };
            mail.To.Add(receiverEmail);

            // LAB_SMTP_SERVER (host:port) sends the mail to an SMTP server on this machine, plainly;
            // LAB_SMTP_PASSWORD is the sending account's password.
            var server = (Environment.GetEnvironmentVariable("LAB_SMTP_SERVER") ?? "smtp.yandex.com:587").Split(':');
            // The variable must hold host:port, because Split(':') yields [host, port]; a value
            // without a colon leaves server[1] out of range.
            using var client = new SmtpClient(server[0])
            {
                Port = int.Parse(server[1]),
                Credentials = new NetworkCredential("feedback@labfeedback.example", Environment.GetEnvironmentVariable("LAB_SMTP_PASSWORD")),
                EnableSsl = Environment.GetEnvironmentVariable("LAB_SMTP_SERVER") == null,
            };

            // validate the server certificate
            ServicePointManager.ServerCertificateValidationCallback =
                delegate(object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                    System.Security.Cryptography.X509Certificates.X509Chain chain,
                    System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    Debug.Log("Email auth success!");
                    // ServerCertificateValidationCallback lives on ServicePointManager and is
                    // process-wide, so it also governs TLS connections the app makes later. A
                    // certificate passes only when SslPolicyErrors is None.
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };

            try
            {
                // Any failure while sending is caught below and becomes OnMessageSent(false), and
                // the exception message goes only to the Unity log.
                await client.SendMailAsync(mail);
                Debug.Log("Email sent!");
                OnMessageSent?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.Log("Email error: " + e.Message);
                OnMessageSent?.Invoke(false);
            }
        }

        /// <summary>
        /// This awaitable variant throws FormatException for a bad recipient before building
        /// anything. Like the other overload, it swallows send failures and reports them through
        /// OnMessageSent, and it appends no machine details.
        /// </summary>
        public static async Task SendMessage(string title, string message, string receiverEmail, string attachmentPath)
        {
            // This one literal address is rejected with the same error as a malformed address.
            if (receiverEmail == "example@mail.com")
            {
                throw new FormatException("Email has incorrect format");
            }
            
            if(!IsValidEmail(receiverEmail))
            {
                throw new FormatException("Email has incorrect format");
            }

            // new Attachment(attachmentPath) opens the file while the message is being built, so a
            // missing path fails here, outside the try block, and the exception reaches the
            // awaiting caller.
            using var mail = new MailMessage
            {
                From = new MailAddress("feedback@labfeedback.example"),
                Subject = title,
                Body = message,
                Attachments = { new Attachment(attachmentPath) }
            };
            mail.To.Add(receiverEmail);

            // LAB_SMTP_SERVER (host:port) sends the mail to an SMTP server on this machine, plainly;
            // LAB_SMTP_PASSWORD is the sending account's password.
            var server = (Environment.GetEnvironmentVariable("LAB_SMTP_SERVER") ?? "smtp.yandex.com:587").Split(':');
            using var client = new SmtpClient(server[0])
            {
                Port = int.Parse(server[1]),
                Credentials = new NetworkCredential("feedback@labfeedback.example", Environment.GetEnvironmentVariable("LAB_SMTP_PASSWORD")),
                EnableSsl = Environment.GetEnvironmentVariable("LAB_SMTP_SERVER") == null,
            };

            // validate the server certificate
            ServicePointManager.ServerCertificateValidationCallback =
                delegate(object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                    System.Security.Cryptography.X509Certificates.X509Chain chain,
                    System.Net.Security.SslPolicyErrors sslPolicyErrors)
                {
                    Debug.Log("Email auth success!");
                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                };

            try
            {
                await client.SendMailAsync(mail);
                Debug.Log("Email sent!");
                OnMessageSent?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.Log("Email error: " + e.Message);
                OnMessageSent?.Invoke(false);
            }
        }

        /// <summary>
        /// An address is accepted only if MailAddress can parse it and its normalized Address
        /// equals the input exactly. Input with a display name and angle brackets still parses, but
        /// Address then holds only the bracketed part, so the comparison fails.
        /// </summary>
        private static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Builds five labelled lines by reading the HarwareInfoSettings array by position, 0 to 4.
        /// The block starts with a newline so it is separated from the message, and it also ends
        /// with one.
        /// </summary>
        private static string CollectMachineUserData()
        {
            var harwareInfo = new HarwareInfoSettings();
            var harwareInfoArr = harwareInfo.GetHarwareInfoSettings();

            var systemInfo = "";

            systemInfo +=
                "\nAPP_UNIQUE_IDENTIFIER: " + harwareInfoArr[0] +
                "\nDEVICE_NAME: " + harwareInfoArr[1] +
                "\nCPU: " + harwareInfoArr[2] +
                "\nGPU: " + harwareInfoArr[3] +
                "\nRAM: " + harwareInfoArr[4] + "\n";

            return systemInfo;
        }
    }
}
