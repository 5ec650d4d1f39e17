/*
 * Shows a role category icon and a localized name popup while it is long-pressed. Both the sprite
 * name and the localization key come from the enum's integer value; for example, category 2 uses
 * sprite "RoleCategory2" and key "ROLE_CATEGORY_2".
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik.Framework;
using Role;
using Player;
using SyreVik.Util;
using SyreVik.UUI;
using SyreVik.Localization;

public class RoleCategoryUI : MonoBehaviour {

    public Image Icon;

    ItemNameUI _nameUI; 
    public ItemNameUI NameUI
    {
        get 
        {
            // The popup is loaded on first use and parented under this object with its local
            // transform kept.
            if (_nameUI == null)
            {
                _nameUI = ResourceHelper.Load<ItemNameUI>("UIPrefabs/Item/ItemNameUI");
                _nameUI.transform.SetParent(transform, false);
            }

            return _nameUI;
        }
    }

    RoleCategory _category;

    public void Refresh(RoleCategory inCategory)
    {
        _category = inCategory;
        Icon.sprite = Util.SpriteHelper.RoleSpriteCollection.GetSprite("RoleCategory" + (int)_category);
    }

    //NOTE: Button LongPress with Events listener.
    public void OnLongPress()
    {
        NameUI.Refresh(WelviraLocalization.Localize(string.Format("ROLE_CATEGORY_{0}", (int)_category)));
        NameUI.SetActive(true);
    }

    public void OnLongPressReleased()
    {
        NameUI.SetActive(false);
    }

}
