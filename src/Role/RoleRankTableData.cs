namespace Role
{
    /// <summary>
    /// Hero ranks (Rank 0 up to RANK_MAX); each rank's equipment is in RoleEquipTableData, its attributes in RoleTableData.RankAttribIds.
    /// </summary>
    public class RoleRankTableData
    {
        public const int RANK_MAX = 5;
    }
}
