/*
 * Runs the summon screen: a click on a SummonUI is checked against currency or a free summon,
 * confirmed with the player, then sent to the server as a SummonItem request. The response updates
 * currency, roles, items, the profile and quest progress before the received role or item is shown
 * in its own panel. During the tutorial the cost check and confirmation are skipped and the
 * request is flagged as a tutorial summon.
 */
using System;
using System.Collections.Generic;
using Item;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using SyreVik.Util;
using Player;
using Quest;
using Role;
using Summon;
using UnityEngine;


public class SummonPanel : BaseUiPanel
{
    public static string Name = "UIPrefabs/SummonPanel";
    public System.Action OnRoleUpdateCallback;

    private void Start()
    {
       
    }

    /// <summary>
    /// Each time the panel is enabled it tells the tutorial system it is shown and refreshes every
    /// summon button.
    /// </summary>
    void OnEnable()
    {
        GameManager.Instance.SendMessage("EventTutorialSummonPanelShow");
        foreach (SummonUI summonUi in SummonUIs)
        {
            summonUi.Refresh();
        }
    }

    void OnDisable()
    {
        GameManager.Instance.SendMessage("EventTutorialSummonPanelHide");
    }

    public List<SummonUI> SummonUIs;

    /// <summary>
    /// Bonus item from the last summon response, and its value as currency when it is an element
    /// item; otherwise the currency stays zero.
    /// </summary>
    public Item.ItemData AdditionalItem;
    public Currency AdditionalCurreny;
    
    public void OnSummonUIClicked(SummonUI inSummonUi)
    {
        UISound.Button();
        SummonItem(inSummonUi);
    }

    /// <summary>
    /// The localized cost and summon type names are set through the out parameters even when the
    /// check fails; the caller uses only the summon type name.
    /// </summary>
    bool CheckSummonCost(PlayerInfo inInfo, Summon.SummonProfile inProfile, out string outCostTypeStr, out string outSummonTypeStr)
    {
        bool result = true;
        // These defaults cover types the switch does not list, which get the normal texts.
        outCostTypeStr = WelviraLocalization.Localize("ELEMENT");
        outSummonTypeStr = WelviraLocalization.Localize("SUMMON_COIN");
        switch (inProfile.SummonData.SummonType)
        {
            case Summon.ESummonType.Normal:
                outCostTypeStr = WelviraLocalization.Localize("ELEMENT");
                outSummonTypeStr = WelviraLocalization.Localize("SUMMON_COIN");
                break;
            case Summon.ESummonType.DiamondOne:
            case Summon.ESummonType.DiamondTen:
                outCostTypeStr = WelviraLocalization.Localize("CASH");
                outSummonTypeStr = WelviraLocalization.Localize("SUMMON_CASH");
                break;
        }

        PlayerManager playerManager = GameManager.GetFramework<PlayerManager>();
        // Fails only when currency is short and no free summon is available; a free summon passes
        // regardless of balance.
        if (playerManager.PlayerInfo.Currency < inProfile.SummonData.Cost&& !inProfile.IsFreeNow)
        {
            MessageBox.ShowMessage(string.Empty, WelviraLocalization.Localize("NO_CURRENCY"), null);
            result = false;
        }
        
        return result;
    }
    
    public void SummonItem(SummonUI inSummonUi)
    {
        PlayerManager playerManager = GameManager.GetFramework<PlayerManager>();
        Summon.SummonProfile profile = playerManager.AccountData.SummonProfiles.GetSummonProfile(inSummonUi.Type);
        
        if (!GameManager.GetFramework<TutorialManager>().IsTutorialFinished)
        {
            ProcessSummon(inSummonUi, profile);
            return;
        }
        
        string costTypeStr = string.Empty;
        string summonTypeStr = string.Empty;
        if (!CheckSummonCost(playerManager.PlayerInfo, profile, out costTypeStr, out summonTypeStr))
        {
            return;
        }
        
        string SummonMessageWithoutSpender = string.Format(WelviraLocalization.Localize("CONFIRM_SUMMON_MSG_COST"), summonTypeStr);
        string SummonMessageWithSpender = string.Format(WelviraLocalization.Localize("CONFIRM_SUMMON_MSG_FREE"), summonTypeStr);

        // A free summon gets a plain confirmation, and a paid one uses the overload that also
        // passes the cost to the box.
        if (profile.IsFreeNow)
        {
            MessageBox.ShowConfirmMessage(string.Empty, SummonMessageWithSpender, (isOk) =>{
                if (isOk)
                {
                    ProcessSummon(inSummonUi, profile);
                }
            });
        }
        else
        {
            MessageBox.Instance.ShowConfirmMessage(string.Empty, SummonMessageWithoutSpender, profile.SummonData.Cost, (isOk) =>{
                if (isOk)
                {
                    ProcessSummon(inSummonUi, profile);
                }
            });
        }
    }
    
    void ProcessSummon(SummonUI inSummonUi, Summon.SummonProfile inProfile)
    {
        var playerManager = GameManager.GetFramework<PlayerManager>();
        Summon.RequestSummonItem request = new Summon.RequestSummonItem();
        request.PlayerId = playerManager.PlayerInfo._id;
        request.SummonTypeId = (int)inSummonUi.Type;
        // Worked out again at send time, so the flag matches whether SummonItem bypassed the
        // checks.
        request.TutorialSummon = !GameManager.GetFramework<TutorialManager>().IsTutorialFinished;
        
        SimpleJson.JsonObject jsonObject = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
        // The callback runs when the server answers; on error it only logs, leaving all local
        // state unchanged.
        GameManager.GetFramework<WWWManager>().Request("SummonHandler.SummonItem", jsonObject, (inError, inResult) =>
        {
            if (inError != null)
            {
                Debug.LogError(inError.ToString());
                return;
            }
                        
            var response = JsonSerializer.s_JsonSerializer.Deserialize<Summon.ResponseSummonItem>(inResult);
            playerManager.CurrencyUpdate(response.UpdateCurrency);
            
            AdditionalItem = response.AdditionalItem;
            // Reset on every response so a bonus from an earlier summon is not carried over.
            AdditionalCurreny = Currency.Zero;
            
            if (Item.ItemTableData.IsElementItemId(AdditionalItem.Id))
            {       
                AdditionalCurreny.AddValue(AdditionalItem);
            }
                                
            Role.RoleManager roleManager = GameManager.GetFramework<Role.RoleManager>();
            RoleInfo newRoleInfo = null;

            if (response.AddedRoleInfos.Count > 0)
            {
                // Only the first added role is shown, even when the response adds several.
                newRoleInfo = response.AddedRoleInfos[0];
                //a role may be summoned twice, leading to two fragments of it, result in updating two roles; so the same role only add to list onece
                foreach (RoleInfo addedRole in response.AddedRoleInfos)
                {
                    // The check also covers roles already owned, so a role whose Type is already
                    // in the list is not added again from the response.
                    if (!roleManager.RoleList.Exists(x => x.Type == addedRole.Type))
                    {
                        roleManager.RoleList.Add(addedRole);
                    }
                }
            }
            

            Item.ItemManager itemManager = GameManager.GetFramework<Item.ItemManager>();
            Item.ItemData newItemData = null;
            // The updated item data goes to the item manager, and only the first newly added item
            // is picked for display.
            itemManager.UpdateItemDatas(response.UpdateItemDatas);
            
            if (response.AddItemDatas.Count > 0)
            {
                newItemData = response.AddItemDatas[0];
            }
                        
            // The server's profile overwrites the local counters and last free time before the
            // button refreshes, so the button reflects the summon just made.
            inProfile.SetData(response.Profile);
            inSummonUi.Refresh();

            // Fired after the currency and profile changes so listeners on the player manager see
            // them.
            ObjectEventControl.Instance.FireDataUpdateEvent(playerManager, playerManager);
            
            // SummonRole decides which result panel appears; nothing is shown if the matching list
            // was empty.
            if (response.SummonRole)
            {
                if (newRoleInfo != null)
                {
                    ProcessShowRole(newRoleInfo, response.ToFragment, inSummonUi.BoxImage.sprite);
                }
            }
            else
            {
                if (newItemData != null)
                {
                    ProcessShowItem(newItemData, inSummonUi.Type);
                }                
            }
            
            Quest.QuestManager questManager = GameManager.GetFramework<Quest.QuestManager>();
            questManager.UpdateQuestProgress(response.UpdateQuestProgress);

            // Lets the owner refresh its role displays after every successful summon.
            if (OnRoleUpdateCallback != null)
            {
                OnRoleUpdateCallback.Invoke();
            }
        }, true);
    }
    
    /// <summary>
    /// Shows the received item with the chest art for its summon type; other types set no chest
    /// image.
    /// </summary>
    void ProcessShowItem(Item.ItemData inItemData, Summon.ESummonType inSummonType)
    {
        Debug.Log("Process Show Item:" + inItemData.Id + "," + inItemData.Count);
        GetItemPanel panel = CanvasControl.Instance.ShowPanel<GetItemPanel>("UIPrefabs/Item/GetItemPanel");
        if (panel != null)
        {
            panel.ItemUI.Data = inItemData;
            panel.ItemUI.Refresh(4);
            switch (inSummonType)
            {
                case ESummonType.Normal:
                    panel.SetChestIamge(EItemType.BronzeBox);
                    break;
                    
                case ESummonType.DiamondOne:
                case ESummonType.DiamondTen:
                    panel.SetChestIamge(EItemType.DiamondBox);
                    break;
            }            
        }
    }

    void ProcessShowRole(Role.RoleInfo inRole, bool inToFragment, Sprite inBoxSprite)
    {
        Debug.Log("Process Show Role:" + inRole.Type + ",ToFragment =" + inToFragment);
        // Shows the role reveal panel with the clicked button's box sprite, passing ToFragment
        // through for the panel to use.
        SummonGetRolePanel panel = CanvasControl.Instance.ShowPanel<SummonGetRolePanel>("UIPrefabs/SummonGetRole/SummonGetRolePanel");
        if (panel != null)
        {
            panel.Refresh(inRole, inToFragment, inBoxSprite);
        }
    }
    

}
