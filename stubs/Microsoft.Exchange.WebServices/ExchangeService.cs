// Stand-in for the Microsoft.Exchange.WebServices package (not served by the registries here):
// the members Utils/Mail.cs calls. EmailMessage.Send posts the message to the service Url as an
// EWS CreateItem request (SendOnly), authenticated with the service credentials.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013 }

    public class WebCredentials
    {
        public WebCredentials(string username, string password)
        {
            Credentials = new NetworkCredential(username, password);
        }

        internal NetworkCredential Credentials { get; }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; }
        public WebCredentials Credentials { get; set; }
        public Uri Url { get; set; }
    }

    /// <summary>
    /// This collection holds plain address strings, while the library's EmailAddressCollection
    /// holds EmailAddress objects and adds them from strings.
    /// </summary>
    public class EmailAddressCollection : List<string>
    {
    }

    public class EmailMessage
    {
        private readonly ExchangeService service;

        public EmailMessage(ExchangeService service)
        {
            this.service = service;
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public EmailAddressCollection ToRecipients { get; } = new EmailAddressCollection();

        public void Send()
        {
            var recipients = new StringBuilder();
            foreach (string address in ToRecipients)
            {
                recipients.Append("<t:Mailbox><t:EmailAddress>").Append(SecurityElement.Escape(address)).Append("</t:EmailAddress></t:Mailbox>");
            }
            string envelope =
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\" xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">" +
                "<soap:Header><t:RequestServerVersion Version=\"" + service.RequestedServerVersion + "\"/></soap:Header>" +
                "<soap:Body><m:CreateItem MessageDisposition=\"SendOnly\"><m:Items><t:Message>" +
                "<t:Subject>" + SecurityElement.Escape(Subject ?? "") + "</t:Subject>" +
                "<t:Body BodyType=\"HTML\">" + SecurityElement.Escape(Body ?? "") + "</t:Body>" +
                "<t:ToRecipients>" + recipients + "</t:ToRecipients>" +
                "</t:Message></m:Items></m:CreateItem></soap:Body></soap:Envelope>";

            var handler = new HttpClientHandler { Credentials = service.Credentials?.Credentials, PreAuthenticate = true };
            using (var client = new HttpClient(handler))
            {
                var content = new StringContent(envelope, Encoding.UTF8, "text/xml");
                HttpResponseMessage response = client.PostAsync(service.Url, content).GetAwaiter().GetResult();
                string answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode || answer.Contains("ResponseClass=\"Error\""))
                {
                    // Failures throw InvalidOperationException here, where the library throws its
                    // own ServiceRequestException or ServiceResponseException.
                    throw new InvalidOperationException("CreateItem failed: " + (int)response.StatusCode + " " + answer);
                }
            }
        }
    }
}
