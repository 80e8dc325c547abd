/*
 * Exercises Logger.Log with its alert flag set. Each call is expected to write a line to the day's
 * log file and to send an alert mail through Exchange Web Services, falling back to WebDAV when
 * that call fails. FakeExchange plays the mail server on loopback port 8025 over TLS. It records
 * each request on a background loop and answers with a status the test picks for the request path.
 * Each test finds its own requests by a fresh Guid in the text. Office mail sent through
 * Mail.SendEmails365 is checked against the message files found under /tmp/caldavel-mail/box/new.
 */
using CaldaVel.Resources;
using CaldaVel.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace CaldaVel.Tests
{
    /// <summary>
    /// The error log and its alert mail (Utils/Logger, Tools.SendNBEmail, Utils/Mail).
    /// </summary>
    public class AlertTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the shared test data is reset before every
        /// test.
        /// </summary>
        public AlertTests()
        {
            TestData.Reset();
        }

        private static string TodaysLog()
        {
            DateTime now = DateTime.Now;
            // The file is picked by today's local date, so the tests expect Logger to choose its
            // file by the same date.
            return File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "Logs\\" + now.ToString("yyyy") + "\\" + now.ToString("MM") + "\\" + now.ToString("dd") + "\\" + now.ToString("yyyyMMdd") + ".log");
        }

        [Fact]
        public void ErrorIsWrittenToTheDaysLogAndAlertedThroughExchange2010()
        {
            TestData.SignedIn();
            // A fresh Guid keeps this test's requests and log line apart from any others on the
            // shared port and file.
            string text = "Fallo de prueba " + Guid.NewGuid();
            // Every path answers 200, so the EWS call succeeds and no fallback is tried.
            // Assert.Single then checks that exactly one request carried the text.
            using (var exchange = new FakeExchange(url => 200))
            {
                Logger.Log(text, true);

                var alert = Assert.Single(exchange.Received(text));
                Assert.Equal(("POST", "/EWS/Exchange.asmx"), (alert.Method, alert.Url));
                // The subject holds the product name, then any text without '<', then a fixed user
                // name followed by ' - '.
                Assert.Matches("<t:Subject>" + Software.NameProduct + " [^<]*Ana Colegiada - ", alert.Body);
                Assert.Contains("<t:EmailAddress>alertas@notificaciones.example</t:EmailAddress>", alert.Body);
            }
            Assert.Contains("] -> " + text, TodaysLog());
        }

        [Fact]
        public void WhenExchange2010FailsTheAlertGoesByWebDavToTheAlertMailbox()
        {
            string text = "Fallo de prueba " + Guid.NewGuid();
            // EWS paths fail with 500 and every other path gets 201, which forces the fallback:
            // the failed POST, then a PUT to the WebDAV submission URI.
            using (var exchange = new FakeExchange(url => url.StartsWith("/EWS/") ? 500 : 201))
            {
                Logger.Log(text, true);

                var sent = exchange.Received(text);
                Assert.Equal(new[] { "POST", "PUT" }, sent.Select(x => x.Method));
                // sent[1] is the PUT, whose body is the raw mail with its To and Subject header
                // lines.
                Assert.Contains("DavMailSubmissionURI", sent[1].Url);
                Assert.Contains("\nTo: alertas@notificaciones.example\nSubject: " + Software.NameProduct + " ", sent[1].Body);
            }
            // With no mail server at all the line is still logged, and nothing is thrown.
            string offline = "Sin servidor " + Guid.NewGuid();
            // The fake was disposed above, so nothing listens on 8025 any more.
            Logger.Log(offline, true);

            string log = TodaysLog();
            // The EWS failure status itself is written to the log.
            Assert.Contains("CreateItem failed: 500", log);
            Assert.Contains("] -> " + text, log);
            Assert.Contains("] -> " + offline, log);
        }

        /// <summary>
        /// In the first case the body expects the given address, three fixed mailboxes and support;
        /// in the second case only support is expected.
        /// </summary>
        [Theory]
        [InlineData("Consulta de la farmacia 7001", new[] { "farmacia@central.example", "mailbox1@client.example", "mailbox2@client.example", "mailbox3@client.example", "support@vendor.example" })]
        [InlineData("Error del colegiado 311112", new[] { "support@vendor.example" })]
        public void OfficeMailGoesToTheFixedMailboxesOrOnlyToSupport(string body, string[] expected)
        {
            string subject = "Aviso " + Guid.NewGuid();
            // This is the hash of the certificate the mail server presents, read from the same
            // file that FakeExchange serves.
            string trusted = new X509Certificate2(File.ReadAllBytes("/tmp/caldavel-mail.crt")).GetCertHashString();
            var previous = ServicePointManager.ServerCertificateValidationCallback;
            // Only a server certificate with exactly that hash passes. ServicePointManager's
            // callback is process-wide, so the old callback is restored in finally even when
            // sending throws.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == trusted;
            try
            {
                Assert.True(Mail.SendEmails365(subject, body, new List<string> { "farmacia@central.example" }));
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = previous;
            }

            // Each file in the maildir's new folder is one delivered copy. Only copies carrying
            // this run's subject count, and the first X-RcptTo header in each gives its recipient.
            var recipients = Directory.GetFiles("/tmp/caldavel-mail/box/new").Select(File.ReadAllText)
                .Where(message => message.Contains(subject))
                .Select(message => Regex.Match(message, "^X-RcptTo: (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value);
            // Both sides are sorted, so order does not matter, but a missing, extra or duplicated
            // recipient fails the test.
            Assert.Equal(expected.OrderBy(x => x), recipients.OrderBy(x => x));
        }

        /// <summary>
        /// Exchange on https://127.0.0.1:8025, as MailProperties and MailProperties2003 name it, with
        /// the SMTP stand-in's certificate: records each request and answers with the status the
        /// test gives for its path.
        /// </summary>
        private sealed class FakeExchange : IDisposable
        {
            /// <summary>
            /// Start fails if the port is taken. xUnit runs the tests of one class one after
            /// another, so two fakes from this class do not meet.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 8025);
            private readonly X509Certificate2 certificate = X509Certificate2.CreateFromPemFile("/tmp/caldavel-mail.crt", "/tmp/caldavel-mail.key");
            private readonly List<(string Method, string Url, string Body)> requests = new List<(string, string, string)>();
            private readonly Func<string, int> status;

            public FakeExchange(Func<string, int> status)
            {
                this.status = status;
                listener.Start();
                // Serve runs on the thread pool until Dispose stops the listener.
                Task.Run(Serve);
            }

            public List<(string Method, string Url, string Body)> Received(string text)
            {
                // The lock is needed because Serve adds requests from another thread while the
                // test reads them.
                lock (requests)
                {
                    return requests.Where(x => x.Body.Contains(text)).ToList();
                }
            }

            private async Task Serve()
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        // Stopping the listener makes the pending accept throw, which ends the
                        // loop.
                        return;
                    }
                    try
                    {
                        using (client)
                        using (var tls = new SslStream(client.GetStream()))
                        {
                            tls.AuthenticateAsServer(certificate);
                            var head = new List<byte>();
                            // The header is read one byte at a time up to the blank line that ends
                            // it, so no body bytes are consumed. A closed stream throws here.
                            while (!Encoding.ASCII.GetString(head.ToArray()).EndsWith("\r\n\r\n"))
                            {
                                int b = tls.ReadByte();
                                head.Add(b < 0 ? throw new EndOfStreamException() : (byte)b);
                            }
                            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                            string[] start = lines[0].Split(' ');
                            // Exactly one Content-Length header is required; with none or two,
                            // Single throws and the request is dropped. Substring(15) skips
                            // "Content-Length:", and int.Parse accepts the leading space.
                            byte[] body = new byte[lines.Where(x => x.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)).Select(x => int.Parse(x.Substring(15))).Single()];
                            // ReadExactly throws if the connection ends before the whole body
                            // arrives, so the request is not recorded.
                            tls.ReadExactly(body);
                            lock (requests)
                            {
                                requests.Add((start[0], start[1], Encoding.UTF8.GetString(body)));
                            }
                            // The status comes from the test's function of the request path. The
                            // reply has an empty body and closes the connection.
                            tls.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status(start[1]) + " X\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                        }
                    }
                    catch (Exception)
                    {
                        // A client that gives up the handshake or the request gets no answer.
                    }
                }
            }

            public void Dispose()
            {
                listener.Stop();
            }
        }
    }
}
