/*
 * Fills the player's PVP rank panel from one PvpRankData. It shows the rank icon chosen by score,
 * the name, level, score, ranking, win and loss counts and a win rate. When either season widget
 * is assigned, it also shows a countdown to the season's end.
 */
using System;
using SyreVik.Localization;
using SyreVik.UUI;
using SmoothMoves;
using UnityEngine;
using Role;
using SyreVik;

public class PvpPlayerInfoUI : MonoBehaviour
{
    public UnityEngine.UI.Image RankingImage;
    public UnityEngine.UI.Text NameText;
    public UnityEngine.UI.Text LevelText;
    public UnityEngine.UI.Text RankingScroe;
    public UnityEngine.UI.Text Ranking;
    public UnityEngine.UI.Text WinRate;
    public UnityEngine.UI.Text NextRank;
    public UnityEngine.UI.Text WinCount;
    public UnityEngine.UI.Text LoseCount;
    public UnityEngine.UI.Text WinStreak;
    public UnityEngine.UI.Text SeasonTimeText;
    public UnityEngine.UI.Slider SeasonTime;

    private PvpRankData _rankData;

    public void Refresh(PvpRankData inData)
    {
        this._rankData = inData;

        // The rank row is looked up from the score, not from the ranking position.
        PvpRankTableData rankCoreData = PvpRankTableData.GetId(_rankData.Score);
        RankingImage.sprite = Util.SpriteHelper.GetUISprite(rankCoreData.IconName);

        UICommon.SetLabel(NameText, inData.Name);
        UICommon.SetLabel(LevelText, inData.Level.ToString());
        UICommon.SetLabel(RankingScroe, this._rankData.Score.ToString());
        UICommon.SetLabel(Ranking, this._rankData.Ranking.ToString());
        
        if ((_rankData.WinCount + _rankData.LoseCount) == 0)
        {
            // With no games played it shows 0% rather than dividing by zero.
            WinRate.text = 0 + "%";
        }
        else
        {
            // Rounded up: 1 win and 2 losses gives 33.3 and shows 34%.
            WinRate.text = Math.Ceiling((float)_rankData.WinCount / (_rankData.WinCount + _rankData.LoseCount) * 100) + "%";
        }

        UICommon.SetLabel(WinCount, this._rankData.WinCount.ToString());
        UICommon.SetLabel(LoseCount, this._rankData.LoseCount.ToString());
        
        if (SeasonTime != null || SeasonTimeText != null)
        {
            RefreshSeasonTime(this._rankData);
        }
    }

    private void RefreshSeasonTime(PvpRankData inData)
    {
        // Empty season times are replaced by a fixed fallback string, which is written back into
        // the rank data.
        if (inData.SeasonStartTime == String.Empty)
        {
            inData.SeasonStartTime = "2000/01/01";
        }

        if (inData.SeasonEndTime == String.Empty)
        {
            inData.SeasonEndTime = "2000/01/01";
        }
        DateTime seasonStartTime = DateTimeHelper.TimeStringToDate(inData.SeasonStartTime);
        DateTime nowTime = DateTimeHelper.TimeStringToDate(DateTimeHelper.GetCurrentDateTime());
        DateTime seasonEndTime = DateTimeHelper.TimeStringToDate(inData.SeasonEndTime);

        TimeSpan nowTimeSpan =  seasonEndTime - nowTime;
        TimeSpan seasonTimeSpan = seasonEndTime - seasonStartTime;
        
        // Only the days and hours parts of the remaining time are shown, so 2 days, 5 hours and 40
        // minutes reads as 2 days and 5 hours.
        int[] numArray = new int[]
        {
            nowTimeSpan.Days,
            nowTimeSpan.Hours
        };

        String timeText = WelviraLocalization.Localize("RECIPROCAL") + numArray[0] + WelviraLocalization.Localize("DAY")  + numArray[1] + WelviraLocalization.Localize("HOUR");
        SeasonTimeText.text = timeText;
        // The share of the season still left: 1 at the start and 0 at the end, so 15 of 30 days
        // left gives 0.5.
        SeasonTime.value = (float)nowTimeSpan.TotalHours /(float) seasonTimeSpan.TotalHours;
    }
}
