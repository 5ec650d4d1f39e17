/*
 * A text string and an on/off flag, with no logic of their own.
 */
namespace SyreVik.Renew
{
    public class RenewData
    {
        public string TextString;
        public bool OnOff;
    }
}
