/*
 * Serializable localized subject, sender and body of one mail.
 */
using System;

namespace MailSystem
{
    [Serializable]
    public class MailData
    {
        public string Subject = string.Empty;
        public string Sender = string.Empty;
        public string Content = string.Empty;

        /// <summary>
        /// Copies all three strings from another instance; inData must not be null.
        /// </summary>
        public void SetData(MailData inData)
        {
            this.Subject = inData.Subject;
            this.Sender = inData.Sender;
            this.Content = inData.Content;
        }
    }
}
