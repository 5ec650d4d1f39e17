/*
 * Plain data holder for a player id, login time and login id.
 */
using SyreVik.Framework;
using SyreVik.Util;

namespace Player
{
    public class PlayerLogin
    {
        public string PlayerId;
        public string LoginTime;
        public string LoginId;

    }
}
