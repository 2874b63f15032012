/*
 * Sends mail through the administration email adapter resolved from the Spring context, using the
 * SMTP settings of the administration configuration adapter. Delivery is checked by scanning the
 * directory where the local SMTP server stores each received message. Each test puts a random GUID
 * in its subject, so only its own messages match.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using TELRARA.Framework.Email.Domain;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Spring;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;
using Xunit;

namespace TELRARA.Tests.Notification
{
    public class EmailTests
    {
        // Where scripts/smtp-start keeps every mail the SMTP server received, one file each.
        private const string MailDirectory = "/tmp/telrara-smtp/Maildir/new";

        /// <summary>
        /// The configured settings are copied into a new object, so a test can change a field such
        /// as the port without touching the configuration source.
        /// </summary>
        private static AdministrationEmailServerConfiguration ConfiguredServer()
        {
            IAdministrationEmailConfigurationAdapter configuration = SpringApplicationContext
                .Resolve<IAdministrationEmailConfigurationAdapterProvider>("administrationEmailConfigurationAdapterProvider").CreateAdapter();
            return new AdministrationEmailServerConfiguration
            {
                SmtpHost = configuration.SmtpHost,
                SmtpPort = configuration.SmtpPort,
                UseSSL = configuration.UseSSL,
                SmtpUsername = configuration.SmtpUsername,
                SmtpPassword = configuration.SmtpPassword
            };
        }

        private static IAdministrationEmailAdapter EmailAdapter()
        {
            // The adapter is created with an empty dictionary configuration.
            return SpringApplicationContext.Resolve<IAdministrationEmailAdapterProvider>("administrationEmailAdapterProvider")
                .CreateAdministrationEmailAdapter(new DictionaryConfigurationAdapter());
        }

        private static Email Mail(string subject)
        {
            return new Email { From = "security@telrara.local", To = "alice@telrara.local", Subject = subject, Body = "Open the link to repair your password." };
        }

        private static string[] MailsWith(string subject)
        {
            // A missing directory counts as no mail received instead of an error.
            return Directory.Exists(MailDirectory)
                ? Directory.GetFiles(MailDirectory).Select(File.ReadAllText).Where(m => m.Contains(subject)).ToArray()
                : new string[0];
        }

        [Fact]
        public void Mail_sent_through_the_adapter_reaches_the_configured_smtp_server()
        {
            string subject = "Password repair " + Guid.NewGuid().ToString("N");

            EmailAdapter().SendMail(ConfiguredServer(), Mail(subject));

            // Exactly one stored message must carry this subject. Zero or a duplicate fails.
            string mail = Assert.Single(MailsWith(subject));
            Assert.Contains("Subject: " + subject, mail);
            // The envelope sender and recipient are checked through these headers of the stored
            // file.
            Assert.Contains("X-MailFrom: security@telrara.local", mail);
            Assert.Contains("X-RcptTo: alice@telrara.local", mail);
            Assert.Contains("Open the link to repair your password.", mail);
        }

        [Fact]
        public void Mail_to_a_server_that_does_not_answer_fails_and_is_not_delivered()
        {
            // Opening and stopping a listener yields a loopback port on which nothing listens, so
            // the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            AdministrationEmailServerConfiguration server = ConfiguredServer();
            server.SmtpPort = closedPort;
            string subject = "Refused " + Guid.NewGuid().ToString("N");

            Assert.Throws<SmtpException>(() => EmailAdapter().SendMail(server, Mail(subject)));
            // No stored message may carry the subject of the refused mail.
            Assert.Empty(MailsWith(subject));
        }
    }
}
