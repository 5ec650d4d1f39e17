/*
 * One mail attachment: its type, the id it refers to and a count.
 */
using System;

namespace MailSystem
{
    [Serializable]
    public struct MailAttachment
    {
        public EMailAttachmentType AttacmentType;
        // 道具、角色或元素的id
        public string Value;
        public int Count;
    }
}
