/*
 * Message data for a role rank-up, returning the updated role and any changed quest progress.
 */
using System.Collections.Generic;
using Quest;

namespace Role
{
    public class RequestRoleRankUp
    {
        public string PlayerId;
        public string RoleType;
    }

    public class ResponseRoleRankUp
    {
        public RoleInfo Role;
        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
