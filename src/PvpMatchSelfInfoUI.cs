/*
 * Shows the player's own score and the points to be gained on a win or lost on a loss against this
 * defender.
 */
using SyreVik;
using SyreVik.Framework;
using UnityEngine;
using UnityEngine.UI;

public class PvpMatchSelfInfoUI : MonoBehaviour
{
    public Text ScoreText;
    public Text PreWinScoreText;
    public Text PreLoseScoreText;

    public void Refresh(PvpMatchData inMatchData)
    {
        var playerMrg = GameManager.GetFramework<Player.PlayerManager>();

        var selfRankData = playerMrg.AccountData.PvpRankData;
        var enemyRankData = inMatchData.DefenderRankData;

        ScoreText.text = selfRankData.Score.ToString();
        PreWinScoreText.text = "+" + PvpScoreRuleTableData.GetWinnerScore(selfRankData.Score, enemyRankData.Score);
        // The argument order is swapped: the winner's score comes first, so the loss is looked up
        // with the enemy as the winner.
        PreLoseScoreText.text = "-" + PvpScoreRuleTableData.GetLoserScore(enemyRankData.Score, selfRankData.Score);
    }
}
