using CaldaVel.Resources;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CaldaVel.Utils
{
    public static class Mail
    {
        /// <summary>
        /// The message goes to every address of the to list.
        /// Returns false and logs when creating, authenticating or sending throws.
        /// </summary>
        public static bool createMailSend2010(string subject, string body, List<String> to)
        {
            try
            {
                Microsoft.Exchange.WebServices.Data.ExchangeService service = new Microsoft.Exchange.WebServices.Data.ExchangeService(Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2010);
                service.Credentials = new Microsoft.Exchange.WebServices.Data.WebCredentials(MailProperties.smtpUser, MailProperties.smtpPassword);

                // This callback is set on ServicePointManager, so it applies to every HTTPS
                // connection the process makes, not only this one. It accepts a server certificate
                // only when there are no policy errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(delegate
                                (object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) {
                                    return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                                });

                service.Url = new Uri(MailProperties.smtpHost);

                Microsoft.Exchange.WebServices.Data.EmailMessage email = new Microsoft.Exchange.WebServices.Data.EmailMessage(service);
                // The current date is appended to the subject in the current culture's short date
                // format.
                email.Subject = subject + " - " + DateTime.Now.Date.ToShortDateString();
                email.Body = body;
                email.ToRecipients.AddRange(to);
                email.Send();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one separate message per non-empty address. Returns false for an empty subject or
        /// body, or a null or empty list, and when any address attempted fails.
        /// </summary>
        public static bool createMailSend2003(string subject, string body, List<String> to)
        {
            bool sent = false;
            bool failed = false;
            if (!string.IsNullOrEmpty(subject) && !string.IsNullOrEmpty(body) && to != null && to.Count > 0)
            {

                foreach (string mail in to)
                {
                    if (!string.IsNullOrEmpty(mail))
                    {
                        sent = SendMailExchange2003(Tools.toUTF8(subject), body, mail);
                        failed |= !sent;

                    }

                }
            }
            return sent && !failed;
        }
        /// <summary>
        /// Submits one message by WebDAV PUT to the mailbox's submission URI. Returns true only
        /// when the whole exchange completes; any exception is logged and gives false.
        /// </summary>
        public static bool SendMailExchange2003(string subject, string body, string mailTo)
        {
            try
            {
                //Definición de los datos de Exchange
                string tMyExchangeServer = MailProperties2003.smtpHost;
                string tMyMailboxName = MailProperties2003.smtpAccount;
                string tMyName = MailProperties2003.smtpUser;

                //Crear la URI del buzón de correo de Exchange 

                Uri tUri = new Uri("https://" + tMyExchangeServer + "/Exchange/" + tMyMailboxName + "/" + "%23%23" + "DavMailSubmissionURI" + "%23%23" + "/");
                //Crear el objeto HttpWebRequest 
                HttpWebRequest tMyHttpWebRequest = (HttpWebRequest)WebRequest.Create(tUri);
                // Crear el mensaje de texto 
                string tMyEmailMessage = "From: " + tMyName +
                                        "\nTo: " + mailTo +
                                        "\nSubject: " + subject +
                                        "\nDate: " + DateTime.Now.ToString() +
                                        "\nX-Mailer: My DAV mailer" +
                                        "\nMIME-Version: 1.0" +
                                        "\nContent-Type: text/html; charset=\"utf-8\"" +
                                        "\nContent-Transfer-Encoding: 8bit" +
                                        "\n\n" + body;
                //Definir las credenciales necesarias 
                NetworkCredential tMyCredential = new NetworkCredential(MailProperties2003.smtpAccount, MailProperties2003.smtpPassword);
                // The credentials are registered for this exact URI with the Basic scheme only.
                CredentialCache tMyCredentialCache = new CredentialCache();
                tMyCredentialCache.Add(tUri, "Basic", tMyCredential);
                tMyHttpWebRequest.Credentials = tMyCredentialCache;
                //Definición de las propiedades del objeto HttpWebRequest          
                tMyHttpWebRequest.Headers.Set("Translate", "f");
                tMyHttpWebRequest.ContentType = "message/rfc822";
                // This character count is overwritten below by the UTF-8 byte count.
                tMyHttpWebRequest.ContentLength = tMyEmailMessage.Length;
                // 300000 ms is five minutes.
                tMyHttpWebRequest.Timeout = 300000;
                tMyHttpWebRequest.Method = "PUT";
                //Envio del mensaje            
                System.Text.UTF8Encoding tMyUTF8 = new System.Text.UTF8Encoding();
                //'Los caracteres acentuados los envía a interrogantes porque para la codificación tARGET (ASCII), 
                //'el lenguaje intenta cambiar el valor de los Ánsis a la página de códigos activa en ese momento. 
                //'En este caso, Unicode a ANSI no tiene ninguna matriz de caracteres que sustituya.
                // Accented characters take two UTF-8 bytes, so "á" is 1 char but 2 bytes.
                // ContentLength must be the byte count, or the server will see a truncated body.
                byte[] tMyBytesMessage = tMyUTF8.GetBytes(tMyEmailMessage); //solucion acentos
                tMyHttpWebRequest.ContentLength = tMyBytesMessage.Length;
                using (Stream tMyStream = tMyHttpWebRequest.GetRequestStream())
                {
                    tMyStream.Write(tMyBytesMessage, 0, tMyBytesMessage.Length);
                }
                //Esperar la respuesta del servitor y obtenerla
                HttpWebResponse tMyHttpWebResponse = (HttpWebResponse)tMyHttpWebRequest.GetResponse();
                string tStatusCode = Convert.ToString((int)tMyHttpWebResponse.StatusCode);
                Console.WriteLine("Status Code: {0}", tStatusCode);
                Console.WriteLine(tMyHttpWebRequest.Headers.ToString());
                Stream tMyResponseStream = tMyHttpWebResponse.GetResponseStream();
                string tRespuesta = new StreamReader(tMyResponseStream).ReadToEnd();
                Console.WriteLine("respuesta: {0}", tRespuesta);
                tMyResponseStream.Close();
                // Vaciado de variables
                tMyCredential = null;
                tMyCredentialCache = null;
                tMyHttpWebRequest = null;
                tMyHttpWebResponse = null;
                return true;
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Close();
                Logger.Log(ex);
                return false;
            }

        }

        /// <summary>
        /// Sends a single HTML message to one address over SMTP with SSL. Returns false and logs
        /// only the exception message when any step throws, including a non-numeric port.
        /// </summary>
        public static bool CreateMailSend365(string subject, string body, string mailTo)
        {
            try
            {
                MailMessage correo = new MailMessage();
                correo.To.Add(mailTo);
                correo.From = new MailAddress(MailPropertiesNew.smtpFrom, string.Empty, Encoding.UTF8);
                correo.Subject = subject;
                correo.IsBodyHtml = true;
                correo.Body = body;
                SmtpClient smtp = new SmtpClient(MailPropertiesNew.smtpHost) {
                    Port = Convert.ToInt32(MailPropertiesNew.smtpPort),
                    EnableSsl = true,
                    UseDefaultCredentials = false,
                    Credentials = new NetworkCredential(MailPropertiesNew.smtpFrom, MailPropertiesNew.smtpPassword),
                };
                using (correo)
                using (smtp)
                {
                    smtp.Send(correo);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message, true);
                return false;
            }
            return true;
        }


        /// <summary>
        /// The caller's list is changed in place: the fixed mailboxes are appended, and it may be
        /// cleared. A null list throws here, outside any catch.
        /// </summary>
        public static bool SendEmails365(string subject, string body, List<String> toList)
        {
            bool send = true;

            toList.Add("mailbox1@client.example");
            toList.Add("mailbox2@client.example");
            toList.Add("mailbox3@client.example");
            toList.Add("support@vendor.example");

            // A body containing any of these values is sent to support only, discarding every
            // other recipient.
            if (body.Contains("311111") || body.Contains("311112") ||
                body.Contains("100999"))
            {
                toList.Clear();
                toList.Add("support@vendor.example");
            }
            // Each address gets its own message. One failure makes the result false, but the
            // remaining addresses are still tried.
            foreach (string mail in toList)
            {
                send &= CreateMailSend365(subject, body, mail);
            }
            return send;
        }
    }
}
