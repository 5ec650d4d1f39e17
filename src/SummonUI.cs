/*
 * Refresh reads the summon profile for this Type from the player's account data. It shows either
 * the free label, or the cost with a countdown to the next free summon.
 */
using Player;
using Summon;
using SyreVik.Framework;
using SyreVik.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 召喚面板上的一種召喚：免費時顯示「免費」，否則顯示花費與下次免費的倒數。
/// </summary>
public class SummonUI : MonoBehaviour
{
    public ESummonType Type;
    public Image BoxImage;
    public Text FreeText;
    public Text NextFreeTimeText;
    public CurrencyUI CostCurrencyUI;

    public void Refresh()
    {
        SummonProfile profile = GameManager.GetFramework<PlayerManager>().AccountData.SummonProfiles.GetSummonProfile(Type);
        // This is called before IsFreeNow is read, on every refresh.
        profile.FreeCountCheck();

        bool isFree = profile.IsFreeNow;
        FreeText.gameObject.SetActive(isFree);
        FreeText.text = WelviraLocalization.Localize("SUMMON_FREE");
        CostCurrencyUI.gameObject.SetActive(!isFree);
        CostCurrencyUI.Refresh(profile.SummonData.Cost);

        string nextFreeTime = isFree ? string.Empty : profile.ToNextFreeTime;
        // The countdown is hidden while the summon is free, and also when ToNextFreeTime is empty;
        // its text is formatted either way.
        NextFreeTimeText.gameObject.SetActive(nextFreeTime != string.Empty);
        NextFreeTimeText.text = string.Format(WelviraLocalization.Localize("SUMMON_NEXT_FREE_TIME"), nextFreeTime);
    }
}
