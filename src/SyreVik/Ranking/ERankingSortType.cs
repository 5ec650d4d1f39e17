/*
 * Sort direction for rankings: Ascending 0, Descending 1.
 */
namespace SyreVik.Ranking
{
    public enum ERankingSortType
    {
        Ascending,  //遞增排列
        Descending, //遞減排列
    }
}
