/*
 * Holds the cached ranking list, the player's own rank entry, and the last update time kept as a
 * formatted string.
 */
using System.Collections.Generic;
using SyreVik;
using Player;

public class PvpRankingDatas
{
    public PvpRankData PlayerRankData;

    public string LastUpdateTimeString = string.Empty;

    public System.DateTime LastUpdateTime
    {
        get
        {
            // An empty string reads as DateTime tick zero, which is earlier than any real update
            // time.
            return string.IsNullOrEmpty(LastUpdateTimeString) ? new System.DateTime(0) : DateTimeHelper.GetDate(LastUpdateTimeString);
        }
        set
        {
            LastUpdateTimeString = value.ToString("yyyy/MM/dd HH:mm:ss");
        }
    }

    public List<PvpRankData> Rankings = new List<PvpRankData>();

    /// <summary>
    /// The new list holds the same entry objects, and PlayerRankData is not copied.
    /// </summary>
    public PvpRankingDatas Clone()
    {
        return new PvpRankingDatas()
        {
            LastUpdateTimeString = this.LastUpdateTimeString,
            Rankings = new List<PvpRankData>(this.Rankings),
        };
    }
}
