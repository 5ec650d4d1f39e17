/*
 * Sets the hero type icon from a hero type whose int value selects the sprite name through
 * RoleTableData.
 */
using Role;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class RoleHeroTypeUI : MonoBehaviour
{
    /// <summary>
    /// D2 pads to two digits. Example: 4 gives "Role_Hero04".
    /// </summary>
    public static readonly string HeroTypeSpriteName = "Role_Hero{0:D2}";
    public static readonly string RoleIconSpriteCollectionName = "roleiconSpriteCollection";

    public Image HeroTypeImage;

    public void Refresh(EHeroType inHeroType)
    {
        HeroTypeImage.sprite = SpriteHelper.GetRoleSprite(RoleTableData.GetHeroSpriteName((int)inHeroType));
    }
}
