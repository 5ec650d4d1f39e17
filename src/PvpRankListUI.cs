/*
 * Fills one row of the ranking list: name, level, score, and the rank-tier icon from the given
 * table row. It also picks a placement badge from the entry's Ranking. Ranks 1 to 3 each get their
 * own badge sprite, while rank 0 and every rank from 4 up share the fourth one.
 */
using SyreVik.UUI;
using Player;
using UnityEngine;
using UnityEngine.UI;

public class PvpRankListUI : MonoBehaviour
{
    public Image IconImage;
    public Image RankImage;
    public Image RankingImage;
    public Text LevelText;
    public Text NameText;
    public Text ScroeText;
    public Text RankingText;
    
    private PvpRankData _rankData;

    public void Refresh(PvpRankTableData inTableData, PvpRankData inData, int inRanking)
    {
        _rankData = inData;

        UICommon.SetLabel(NameText, _rankData.Name);
        UICommon.SetLabel(LevelText, _rankData.Level.ToString());
        if (_rankData.Icon == string.Empty)
        {
            // An empty icon is replaced with "0" in the data itself, so the role icon lookup
            // always gets a key.
            _rankData.Icon = "0";
        }
        IconImage.sprite = Util.SpriteHelper.GetRoleSprite(Role.RoleTableData.GetIconSpriteName(_rankData.Icon));
        RankImage.sprite = Util.SpriteHelper.GetUISprite(inTableData.IconName);
        UICommon.SetLabel(ScroeText, _rankData.Score.ToString());
        RefreshRanking(inData);
    }

    private void RefreshRanking(PvpRankData inData)
    {
        UICommon.SetLabel(RankingText, inData.Ranking.ToString());
        // For example, Ranking 2 uses "PVPplace2", and Ranking 0 or 57 uses "PVPplace4".
        if (inData.Ranking < 4 && inData.Ranking != 0)
        {
            RankingImage.sprite = Util.SpriteHelper.GetUISprite(string.Format("PVPplace{0}", inData.Ranking));
        }
        else
        {
            RankingImage.sprite = Util.SpriteHelper.GetUISprite(string.Format("PVPplace{0}", 4));
        }
    }
}
