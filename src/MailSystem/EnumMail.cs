/*
 * Mail enums: eleven attachment kinds numbered 0 to 10 and four mail types numbered 0 to 3.
 */
namespace MailSystem
{
    public enum EMailAttachmentType
    {
        Item,
        Cash,
        Coin,
        Role,

        Fire,
        Water,
        Wood,
        Light,
        Dark,
        Exp,

        Energy,
    };

    public enum EMailType
    {
        SystemMail,
        GroupMail,
        SpecifyMail,
        PresentMail,
    };
}
