/*
 * A generic ranking result that holds a Rank and a list of entries of type T.
 */
using System.Collections.Generic;

namespace SyreVik.Ranking
{
    public class RankingContainer<T>
    {
        // 自己的名次
        public int Rank;
        public List<T> RankList = new List<T>();
    }
}
