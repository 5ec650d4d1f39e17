/*
 * Rank-up popup after a PVP match. It plays a sound and shows the attacker's score and a localized
 * rank-change line, then sets the old and new rank icons looked up from the response's old and new
 * rank.
 */
using System;
using SyreVik.UUI;
using UnityEngine.UI;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;

public class PvpRankUpgradPanel :BaseUiPanel
{
    public const string Name = "UIPrefabs/Pvp/RankUpgradePanel";

    public Image OldRankImage;
    public Image NewRankImage;
    public Text ScoreText;
    public Text RankText;
    public Action PanelClosedCallback;

    public void Refresh(ResponsePvpEndMatch inResponse)
    { 
        UISound.Play("rrd_pvplvup");
        ScoreText.text = inResponse.ResultData.AttackerRankData.Score.ToString();
        RankText.text = string.Format(WelviraLocalization.Localize("PVP_RANK_CHANGE"), inResponse.NewRank);
        PvpRankTableData oldTableData = PvpRankTableData.GetSpritName(inResponse.OldRank);
        PvpRankTableData newTableData = PvpRankTableData.GetSpritName(inResponse.NewRank);
        // If either rank has no table row, both icons keep their previous sprites, while the score
        // and text are already updated.
        if (oldTableData == null || newTableData == null)
            return;
        OldRankImage.sprite = Util.SpriteHelper.GetUISprite(oldTableData.IconName);
        NewRankImage.sprite = Util.SpriteHelper.GetUISprite(newTableData.IconName);
    }

    public void OnCloseButtonClicked()
    {
        ClosePanel();
    }
}
