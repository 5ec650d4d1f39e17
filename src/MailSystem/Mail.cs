/*
 * Holds one mail with per-language contents and attachments; GetLocalizeMailData picks the content
 * to show for a language and falls back when that language is absent.
 */
using System;
using System.Collections.Generic;

namespace MailSystem
{
    [Serializable]
    public class Mail
    {
        public int Id;
        public EMailType Type;
        public string FormatId = string.Empty;
        public List<string> FormatParams = new List<string>();
        // 群組信/指定信/禮物信的各語系內容(key: 語系)
        public Dictionary<string, MailData> MailDatas = new Dictionary<string, MailData>();
        public string SendDate = string.Empty;
        public List<MailAttachment> Attachments = new List<MailAttachment>();
        public bool IsCollected;
        public bool Viewed;

        public bool IsAttachment
        {
            // True when there is any attachment, whether or not it has been collected.
            get { return Attachments.Count > 0; }
        }

        // 取得指定語系的內容，沒有該語系時用第一個
        public MailData GetLocalizeMailData(string inLanguage)
        {
            MailData data;
            // A null language skips the lookup because Dictionary lookups reject a null key; the
            // fallback is whichever entry the dictionary enumerates first, or an empty MailData
            // when there are none.
            if (inLanguage != null && MailDatas.TryGetValue(inLanguage, out data))
            {
                return data;
            }
            foreach (var pair in MailDatas)
            {
                return pair.Value;
            }
            return new MailData();
        }
    }
}
