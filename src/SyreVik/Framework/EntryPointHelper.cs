/*
 * Sends an EntryEvent under its enum name, which is the same name BaseEntryPoint registers for.
 */
namespace SyreVik.Framework
{
    public static class EntryPointHelper
    {
        public static void SendEvent(EntryEvent inEvent, object inData)
        {
            GameManager.Instance.SendMessage(inEvent.ToString(), inData);
        }
    }
}
