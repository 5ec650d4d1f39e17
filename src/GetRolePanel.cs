/*
 * Shows a newly obtained role. Refresh fills in the portraits, star rarity, localized name, and
 * hero and element type widgets. When the role is turned into fragments, it also shows a repeat
 * line taken from the rarity table. The close callback given to Refresh is stored first, even for
 * a null role. OnDisable invokes it and then clears it, so it fires at most once per Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik.UUI;
using SyreVik.Framework;
using System.Collections.Generic;
using Role;
using SyreVik.Localization;
using SyreVik.Util;

public class GetRolePanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/getrole/GetRolePanel";
    public Image BigHeroIcon;
    public List<Image> SmallHeroIcon;
    public Text HeroNameText;
    public Text ToFragmentText;
    public StarUI RoleStarUI;
    public RoleHeroTypeUI HeroTypeUI;
    public RoleElementTypeUI ElementTypeUI;

    public System.Action OnPanelClosedCallback;

    public void Refresh( RoleInfo inRole, bool inToFragment, System.Action inOnCloseCallback)
    {
        // The callback is stored before the null check, so the caller is still notified on close
        // even when no role is displayed.
        OnPanelClosedCallback = inOnCloseCallback;
        if (inRole == null)
        {
            return;
        }

        UISound.Play("get_role");
        // Sprites are replaced only when found; a missing sprite leaves whatever the image already
        // showed.
        Sprite bigHero = Util.SpriteHelper.GetBigRoleSprite(inRole.BigRoleSpriteName);
        if (bigHero != null)
        {
            BigHeroIcon.sprite = bigHero;
        }
        
        Sprite smallHero = Util.SpriteHelper.GetRoleSprite(inRole.IconSpriteName);
        if (smallHero != null)
        {
            if (SmallHeroIcon != null)
            {
                foreach (Image smallIcon in SmallHeroIcon)
                {
                    smallIcon.sprite = smallHero;
                }
            }
        }
        RoleStarUI.Refresh(inRole.RoleTableData.SummonRarity);

        HeroNameText.text = WelviraLocalization.instance.Get(inRole.RoleNameLocalizeKey);

        if (inToFragment)
        {
            // The rarity row is looked up by summon rarity and element type; with no matching row
            // the text is left empty instead of formatting a missing repeat value.
            RoleRarityTableData rarityData = RoleRarityTableData.GetTableData(inRole.RoleTableData.SummonRarity, inRole.ElementType);
            ToFragmentText.text = rarityData != null ? string.Format(WelviraLocalization.Localize("SUMMON_REAPET"), rarityData.Repeat) : string.Empty;
        }
        else
        {
            ToFragmentText.text = string.Empty;
        }

        HeroTypeUI.Refresh(inRole.RoleLevelTableData.HeroType);
        ElementTypeUI.Refresh(inRole.RoleLevelTableData.ElementType);
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        CanvasControl.Instance.HidePanel<GetRolePanel>();
    }

    void OnDisable()
    {
        UnityEngine.Debug.Log("On GetRolePanle Disabled");
        if (OnPanelClosedCallback != null)
        {
            OnPanelClosedCallback();
        }
        // Clearing after the call stops a later disable without a fresh Refresh from invoking the
        // same callback again.
        OnPanelClosedCallback = null;
    }

    public override void ClosePanel()
    {
        PanelAnimator = null;
        base.ClosePanel();
    }
}
