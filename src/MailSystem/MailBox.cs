/*
 * Holds the player's mails together with the sync cursor, and is persisted locally and replaced by
 * server syncs.
 */
using System.Collections.Generic;

namespace MailSystem
{
    public class MailBox
    {
        /// <summary>
        /// Highest mail id known locally. It is sent to the server on sync, and a different value
        /// in the reply triggers replacing the whole box.
        /// </summary>
        public int LastMailId;
        public string LastGroupMailUid = string.Empty;
        public string LastSpecifyMailUid = string.Empty;
        public List<Mail> Mails = new List<Mail>();

        /// <summary>
        /// Counts mails whose Viewed flag is false. It is recomputed on every read and is zero for
        /// an empty list.
        /// </summary>
        public int NewMailCount
        {
            get
            {
                int tmpCount = 0;
                for (int i = 0; i < this.Mails.Count; i++)
                {
                    if (this.Mails[i].Viewed == false)
                    {
                        tmpCount++;
                    }
                }

                return tmpCount;
            }
        }
    }
}
