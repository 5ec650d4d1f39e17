/*
 * Fills the search panel's challenge count and search cost from the player's PvP profile and the
 * main castle data.
 */
using Player;
using SyreVik.Framework;
using UnityEngine;
using UnityEngine.UI;

// The search cost (by the main castle's level) and the challenges left today.
public class PvpSearchUI : MonoBehaviour
{
    public CurrencyUI SearchCost;
    public Text ChallengeNumText;

    public void Refresh()
    {
        PvpProfile profile = GameManager.GetFramework<PlayerManager>().AccountData.PvpProfileData;
        // Runs before AllowChallengeNum is read, so the shown count reflects whatever
        // CheckRecharge updates.
        profile.CheckRecharge();
        ChallengeNumText.text = profile.AllowChallengeNum + "/" + PvpProfile.DailyChallengeNum;

        PvpMainCastleTableData castleData = GameManager.GetFramework<PvpEditorManager>().PvpData.GetMainCastleTableData();
        // Without castle data for the current level, a zero cost is shown.
        SearchCost.Refresh(castleData != null ? castleData.SearchCost : Currency.Zero);
    }
}
