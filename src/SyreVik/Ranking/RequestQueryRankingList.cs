/*
 * Request body for the ranking query; RankingManager fills all three fields and uses empty values
 * in place of nulls.
 */
using System.Collections.Generic;

namespace SyreVik.Ranking
{
    public class RequestQueryRankingList
    {
        public string PlayerId = string.Empty;
        public string ServerId = string.Empty;
        public List<string> FBFriends = new List<string>();
    }
}
