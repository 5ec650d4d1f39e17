/*
 * Push registration fields for a player: _id, OS, App and Language, all empty by default.
 */
namespace SyreVik.Push
{
    public class PlayerServerPushInfo
    {
        public string _id = string.Empty;
        public string OS = string.Empty;
        public string App = string.Empty;
        public string Language = string.Empty;
    }
}
