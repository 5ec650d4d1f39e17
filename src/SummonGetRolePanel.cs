/*
 * Shows a summoned role with its box sprite, art, name, stars, hero type and element, and a
 * fragment line when the role is converted to fragments. Showing and hiding the panel send
 * tutorial events through the GameManager bus. On close, once the tutorial is finished, it shows
 * one message about the summon's extra reward, read from the SummonPanel.
 */
using Role;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

// 召喚得到角色：開出的寶箱與角色；已擁有的角色轉成碎片；關閉後提示召喚附贈的道具
public class SummonGetRolePanel : BaseUiPanel
{
    public Image BoxImage;
    public Image BigHeroIcon;
    public Text HeroNameText;
    public Text ToFragmentText;
    public StarUI RoleStarUI;
    public RoleHeroTypeUI HeroTypeUI;
    public RoleElementTypeUI ElementTypeUI;

    void OnEnable()
    {
        // The event is sent with no data, so its listeners receive null.
        GameManager.Instance.SendMessage("EventTutorialGetRolePanelShow");
    }

    void OnDisable()
    {
        GameManager.Instance.SendMessage("EventTutorialGetRolePanelHide");
    }

    public void Refresh(RoleInfo inRole, bool inToFragment, Sprite inBoxSprite)
    {
        UISound.Play("get_role");
        BoxImage.sprite = inBoxSprite;
        BigHeroIcon.sprite = Util.SpriteHelper.GetBigRoleSprite(inRole.BigRoleSpriteName);
        HeroNameText.text = WelviraLocalization.instance.Get(inRole.RoleNameLocalizeKey);
        RoleStarUI.Refresh(inRole.RoleTableData.SummonRarity);
        HeroTypeUI.Refresh(inRole.RoleLevelTableData.HeroType);
        ElementTypeUI.Refresh(inRole.RoleLevelTableData.ElementType);

        if (inToFragment)
        {
            // The rarity row is looked up by the role's summon rarity and its element; if there is
            // no row, the fragment line stays empty.
            RoleRarityTableData rarityData = RoleRarityTableData.GetTableData(inRole.RoleTableData.SummonRarity, inRole.ElementType);
            ToFragmentText.text = rarityData != null ? string.Format(WelviraLocalization.Localize("SUMMON_REAPET"), rarityData.Repeat) : string.Empty;
        }
        else
        {
            ToFragmentText.text = string.Empty;
        }
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }

    public override void ClosePanel()
    {
        // base.ClosePanel runs before any reward message is shown.
        base.ClosePanel();

        if (!GameManager.GetFramework<TutorialManager>().IsTutorialFinished)
        {
            return;
        }

        SummonPanel summonPanel = CanvasControl.Instance.FindPanel<SummonPanel>();
        // A non-zero extra currency goes to the currency message box with both text slots empty.
        // Otherwise the extra item's name and a count such as "x3" fill the two slots.
        if (summonPanel.AdditionalCurreny != Currency.Zero)
        {
            string message = string.Format(WelviraLocalization.Localize("SUMMON_IS_ADDITIONAL"), string.Empty, string.Empty);
            MessageBox.Instance.ShowMessage(string.Empty, message, summonPanel.AdditionalCurreny, null);
        }
        else
        {
            string message = string.Format(WelviraLocalization.Localize("SUMMON_IS_ADDITIONAL"), summonPanel.AdditionalItem.ItemTableData.LocalName, "x" + summonPanel.AdditionalItem.Count);
            MessageBox.ShowMessage(string.Empty, message, null);
        }
    }
}
