/*
 * Holds the login records carried by the daily login sync response.
 */
using System.Collections.Generic;

namespace DailyLogin
{
    public class DailyLoginData
    {
        public List<DailyLoginInfo> DailyLoginInfos = new List<DailyLoginInfo>();
    }
}
