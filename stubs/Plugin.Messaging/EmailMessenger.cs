// Stand-in for Plugin.Messaging's e-mail task: the phone's mail app is replaced by printing the composed mail.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    /// <summary>
    /// Prints the composed mail to standard output instead of opening a mail app, and CanSendEmail
    /// is always true.
    /// </summary>
    public static class CrossMessaging
    {
        public static MessagingImplementation Current { get; } = new MessagingImplementation();
    }

    public class MessagingImplementation
    {
        public EmailTask EmailMessenger { get; } = new EmailTask();
    }

    public class EmailTask
    {
        public bool CanSendEmail
        {
            get { return true; }
        }

        public void SendEmail(EmailMessage email)
        {
            Console.WriteLine("[mail] subject: " + email.Subject);
            Console.WriteLine("[mail] body: " + email.Message);
            foreach (var attachment in email.Attachments)
                Console.WriteLine("[mail] attachment: " + attachment.Key + " (" + attachment.Value + ", "
                    + (System.IO.File.Exists(attachment.Key) ? new System.IO.FileInfo(attachment.Key).Length + " bytes)" : "no such file)"));
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Message { get; set; }
        public List<KeyValuePair<string, string>> Attachments { get; } = new List<KeyValuePair<string, string>>();
    }

    public class EmailMessageBuilder
    {
        readonly EmailMessage email = new EmailMessage();

        public EmailMessageBuilder Subject(string subject)
        {
            email.Subject = subject;
            return this;
        }

        /// <summary>
        /// The body is stored as given; nothing marks it as HTML.
        /// </summary>
        public EmailMessageBuilder BodyAsHtml(string body)
        {
            email.Message = body;
            return this;
        }

        public EmailMessageBuilder WithAttachment(string filePath, string contentType)
        {
            email.Attachments.Add(new KeyValuePair<string, string>(filePath, contentType));
            return this;
        }

        public EmailMessage Build()
        {
            return email;
        }
    }
}
