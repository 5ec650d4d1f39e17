/*
 * Fills a hero name plate from RoleUIData, showing the localized name, one active rank frame, a
 * star count, and the hero type and element icons when present. An unsummoned hero, whose Role is
 * null, shows rank 0 and the table's SummonRarity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SyreVik.Localization;
using Role;

/// <summary>
/// 英雄名牌：名稱、階級外框、星數、職業與屬性。
/// </summary>
public class RoleUI : MonoBehaviour
{
    public Text NameText;
    public List<GameObject> RankFrames;
    public StarUI StarUI;
    public RoleHeroTypeUI HeroTypeUI;
    public RoleElementTypeUI ElementTypeUI;

    public RoleUIData UIData { get; private set; }

    public RoleInfo Role
    {
        get { return UIData == null ? null : UIData.Role; }
    }

    public void Refresh(RoleUIData inData)
    {
        UIData = inData;
        RoleTableData tableData = UIData.TableData;

        NameText.text = WelviraLocalization.instance.Get(tableData.NameLocalizeKey);

        // The rank is clamped to the frames available. With 4 frames, rank 5 lights frame 3.
        int rank = Role == null ? 0 : Mathf.Clamp(Role.Rank, 0, RankFrames.Count - 1);
        for (int i = 0; i < RankFrames.Count; i++)
        {
            RankFrames[i].SetActive(i == rank);
        }

        StarUI.Refresh(Role == null ? tableData.SummonRarity : Role.Rarity);

        // These two views are optional and may be left unassigned on the prefab.
        if (HeroTypeUI != null)
        {
            HeroTypeUI.Refresh(tableData.HeroType);
        }
        if (ElementTypeUI != null)
        {
            ElementTypeUI.Refresh(tableData.ElementType);
        }
    }
}
