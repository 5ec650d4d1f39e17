/*
 * Match history panel with an attack tab and a defense tab. Refresh shows the player's icon, name,
 * score and rank icon, and builds one row per record from PvpRecordManager's attack and defense
 * boxes under each tab's root. It then shows the root that matches Page. Switching tabs goes
 * through the Page setter, which reruns RefreshPage, and points the scroll view at the newly shown
 * root. Closing the panel asks the record manager to sync the record boxes.
 */
using System;
using SyreVik;
using SyreVik.Framework;
using SyreVik.UUI;
using Player;
using UnityEngine;
using UnityEngine.UI;

public class PvpRecordPanel : BaseUiPanel {
    
    public enum EPage
    {
        Attack,
        Defense
    }

    public static string Name = "UIPrefabs/Pvp/PvpRecordPanel";
    
    public Image RankImage;
    public Image IconImage;
    public Text NameText;
    public Text ScroeText;
    public GameObject AttackPageRoot;
    public GameObject DefensePageRoot;

    public ScrollRect ScrollRectRoot;//进入记录页面时，指定滚动条跟随的记录页泡泡

    public PvpRecordListUI PvpAttackRecordListUiPerfab;
    public PvpRecordListUI PvpDefenseRecordListUiPerfab;

    private EPage _page;

    /// <summary>
    /// Setting Page immediately shows or hides the two page roots.
    /// </summary>
    public EPage Page
    {
        get
        {
            return _page; 
        }
        set
        {
            _page = value;
            RefreshPage();
        }
    }

    public void Refresh()
    {
        Player.PlayerManager player = GameManager.GetFramework<Player.PlayerManager>();
        PvpRankData data = player.AccountData.PvpRankData;
        if (data.Icon == string.Empty)
        {
            // Writes "0" into the account's rank data when the icon is empty, so the role sprite
            // lookup has a key.
            data.Icon = "0";
        }
        IconImage.sprite = Util.SpriteHelper.GetRoleSprite(Role.RoleTableData.GetIconSpriteName(data.Icon));
        UICommon.SetLabel(NameText, data.Name);
        UICommon.SetLabel(ScroeText, data.Score.ToString());
        PvpRankTableData tableData = PvpRankTableData.GetId(data.Score);
        RankImage.sprite = Util.SpriteHelper.GetUISprite(tableData.IconName);
        
        RefreshRecordList();   
        RefreshPage();
    }

    public void RefreshRecordList()
    {
        PvpRecordManager recordManager = GameManager.GetFramework<PvpRecordManager>();

        var attackRecords = recordManager.AttackRecordBox.Records;
        var defenseRecords = recordManager.DefenseRecordBox.Records;

        var attackRecordUIList = AttackPageRoot.gameObject.GetComponentsInChildren(PvpAttackRecordListUiPerfab,
            attackRecords.Count);
        for (int i = 0; i < attackRecordUIList.Count; i++)
        {
            if (i >= attackRecordUIList.Count) continue;

            Pvp.PvpMatchRecord inMatchRecord = attackRecords[i];
            // Each row's rank row comes from the score stored in that record: the attacker's for
            // attacks and the defender's for defenses.
            PvpRankTableData tableData = PvpRankTableData.GetId(inMatchRecord.ResultData.AttackerRankData.Score);

            PvpRecordListUI attackRecordUI = attackRecordUIList[i];
            attackRecordUI.RefreshAttack(inMatchRecord, tableData);
        }

        var defenseRecordUIList = DefensePageRoot.gameObject.GetComponentsInChildren(PvpDefenseRecordListUiPerfab,
            defenseRecords.Count);
        for (int i = 0; i < defenseRecordUIList.Count; i++)
        {
            if (i >= defenseRecordUIList.Count) continue;

            Pvp.PvpMatchRecord inMatchRecord = defenseRecords[i];
            PvpRankTableData tableData = PvpRankTableData.GetId(inMatchRecord.ResultData.DefenderRankData.Score);

            PvpRecordListUI defenseRecordUI = defenseRecordUIList[i];
            defenseRecordUI.RefreshDefense(inMatchRecord, tableData);
        }
    }

    public void RefreshPage()
    {
        // Either root may be unassigned; only the roots that exist are toggled.
        if (AttackPageRoot != null)
        {
            AttackPageRoot.SetActive( Page == EPage.Attack );
        }

        if (DefensePageRoot != null)
        {
            DefensePageRoot.SetActive(Page == EPage.Defense);
        }
    }

    public void OnAttackButtonClicked()
    {
        Page = EPage.Attack;

        // The scroll view scrolls only the shown tab's root, so its content is swapped along with
        // the tab.
        ScrollRectRoot.content = AttackPageRoot.GetComponent<RectTransform>();
    }

    public void OnDefenseButtonClicked()
    {
        Page = EPage.Defense;

        ScrollRectRoot.content = DefensePageRoot.GetComponent<RectTransform>();
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
        // The sync is requested after the panel is closed, with no callback.
        GameManager.GetFramework<PvpRecordManager>().RequestRecordBoxSync(null);
    }
}
