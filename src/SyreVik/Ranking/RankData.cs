/*
 * One ranking entry: a name, its rank and a float score.
 */
namespace SyreVik.Ranking
{
    public class RankData
    {
        public string Name = string.Empty;
        public int Rank;
        public float Score;
    }
}
