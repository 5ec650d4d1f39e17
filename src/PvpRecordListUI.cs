/*
 * Fills one row of the match history. RefreshAttack shows the defender as the opponent together
 * with the attacker's score change. RefreshDefense shows the attacker and their team together with
 * the defender's score change. Both then use the same helpers for the rank icon, the score-change
 * marks, the elapsed time and the loot. Rank icons come from the score stored in the record's
 * result data, not from the player's current rank data.
 */
using System.Collections.Generic;
using Item;
using SyreVik;
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

public class PvpRecordListUI : MonoBehaviour
{
    public Image IconImage;
    public Image RankImage;
    public GameObject RankUpMark;
    public GameObject RankDownMark;
    public Text WinText;
    public Text LoseText;
    public Text RankUpText;
    public Text RankDownText;
    public Text NameText;
    public Text RankUpdateText;
    public Text TimeText;
    public ScrollRect RewardItemScrollRect;
    public GridLayoutGroup RewardItemLayoutGroup;
    public PvpTeamUI TeamUi;
    public PvpRewardItemUI RewardItemPrefab;
    public CurrencyUI CurrencyUi;

    private Pvp.PvpMatchRecord _pvpMatchData;

    public void RefreshAttack(Pvp.PvpMatchRecord inMatchRecord, PvpRankTableData inTableData)
    {
        _pvpMatchData = inMatchRecord;
        if (_pvpMatchData.ResultData.DefenderRankData.Icon == string.Empty)
        {
            // An empty icon is replaced with "0" in the record itself, so the role icon lookup
            // always gets a key.
            _pvpMatchData.ResultData.DefenderRankData.Icon = "0";
        }
        IconImage.sprite = Util.SpriteHelper.GetRoleSprite(Role.RoleTableData.GetIconSpriteName(_pvpMatchData.ResultData.DefenderRankData.Icon));
        UICommon.SetLabel(NameText, _pvpMatchData.ResultData.DefenderRankData.Name);
        // In the attack view, the rank icon follows the attacker's own score, not that of the
        // opponent shown beside it.
        RefreshRankingImage(_pvpMatchData.ResultData.AttackerRankData.Score);
        RefreshRankScoreChange(_pvpMatchData.ResultData.AttackScoreChange);
        RefreshTime();
        RefreshLootItems();
        CurrencyUi.Refresh(_pvpMatchData.ResultData.LootCurrency);
    }

    public void RefreshDefense(Pvp.PvpMatchRecord inMatchRecord, PvpRankTableData inTableData)
    {
        _pvpMatchData = inMatchRecord;
        if (_pvpMatchData.ResultData.AttackerRankData.Icon == string.Empty)
        {
            _pvpMatchData.ResultData.AttackerRankData.Icon = "0";
        }
        IconImage.sprite = Util.SpriteHelper.GetRoleSprite(Role.RoleTableData.GetIconSpriteName(_pvpMatchData.ResultData.AttackerRankData.Icon));
        UICommon.SetLabel(NameText, _pvpMatchData.ResultData.AttackerRankData.Name);
        TeamUi.Refresh(_pvpMatchData.MatchData.AttackTeamInfo);
        RefreshRankingImage(_pvpMatchData.ResultData.DefenderRankData.Score);
        RefreshRankScoreChange(_pvpMatchData.ResultData.DefenderScoreChange);
        RefreshTime();
        RefreshLootItems();
        CurrencyUi.Refresh(_pvpMatchData.ResultData.LootCurrency);
    }

    private void RefreshRankingImage(int inScore)
    {
        PvpRankTableData rankTableData = PvpRankTableData.GetId(inScore);
        RankImage.sprite = Util.SpriteHelper.GetUISprite(rankTableData.IconName);
    }

    private void RefreshRankScoreChange(int inScore)
    {
        // The win and lose labels are optional, but both marks are always reset before one of them
        // is chosen.
        if (WinText != null &&  LoseText != null)
        {
            WinText.gameObject.SetActive(false);
            LoseText.gameObject.SetActive(false);
        }
        RankUpMark.gameObject.SetActive(false);
        RankDownMark.gameObject.SetActive(false);

        // Zero counts as a loss: +12 shows the up mark with "+12", while 0 or -8 shows the down
        // mark with the plain number.
        if (inScore > 0)
        {
            RankUpMark.gameObject.SetActive(true);
            UICommon.SetLabel(RankUpdateText, "+" + inScore);
            if (WinText != null)
                WinText.gameObject.SetActive(true);
        }
        else
        {
            RankDownMark.gameObject.SetActive(true);
            UICommon.SetLabel(RankDownText, inScore.ToString());
            if (LoseText != null)
                LoseText.gameObject.SetActive(true);
        }
    }

    private void RefreshTime()
    {
        if (_pvpMatchData.RecordTime == string.Empty)
        {
            // A missing record time falls back to a fixed early date, which shows as a large
            // number of days.
            _pvpMatchData.RecordTime = "2000/01/01";
        }
        System.DateTime lastTime = DateTimeHelper.TimeStringToDate(_pvpMatchData.RecordTime);
        System.DateTime currentTime = DateTimeHelper.TimeStringToDate(DateTimeHelper.GetCurrentDateTime());
        System.TimeSpan intervalSpan = currentTime - lastTime;
        string displayStr = string.Empty;
        // Only the largest non-zero unit is shown: 1 day 5 hours shows the day count alone, and 3
        // minutes 40 seconds shows 3 minutes. Days are not rolled into larger units, so long spans
        // stay in days.
        int[] minutes = new int[4] { intervalSpan.Days, intervalSpan.Hours, intervalSpan.Minutes ,intervalSpan.Seconds };
        if (minutes[0] != 0)
        {
            displayStr += minutes[0] + WelviraLocalization.Localize("DAY");
        }
        else if (minutes[1] != 0)
        {
            displayStr += minutes[1] + WelviraLocalization.Localize("HOUR");
        }
        else if (minutes[2] != 0)
        {
            displayStr += minutes[2] + WelviraLocalization.Localize("MINUTE");
        }
        else
        {
            displayStr += minutes[3] + WelviraLocalization.Localize("SECOND");
        }
        UICommon.SetLabel(TimeText, displayStr + "前");
    }

    private void RefreshLootItems()
    {
        List<ItemData> recordItems = _pvpMatchData.ResultData.LootItems;

        // One reward cell per loot item, each refreshed with the item at the same index.
        List<PvpRewardItemUI> rewardItemUIList = RewardItemLayoutGroup.gameObject.GetComponentsInChildren(RewardItemPrefab, recordItems.Count);
        for (int i = 0; i < rewardItemUIList.Count; ++i)
        {
            PvpRewardItemUI rewardItemUI = rewardItemUIList[i];

            ItemData recordItem = recordItems[i];

            rewardItemUI.Refresh(recordItem);
        }
    }
}
