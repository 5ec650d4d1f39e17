/*
 * A serializable request body holding the reporting player's id and the mail text.
 */
using System;


namespace MailSystem
{
    [Serializable]
    public class RequestSendReportMail
    {
        public string PlayerId;
        public string Content;
    }
}
