/*
 * Message data for a test call that summons every role for one player and lists them.
 */
using System.Collections.Generic;

namespace Role
{
    public class RequestTestSummonAllRoles
    {
        public string PlayerId = string.Empty;
    }

    public class ResponseTestSummonAllRoles
    {
        public List<RoleInfo> RoleInfos = new List<RoleInfo>();
    }
}
