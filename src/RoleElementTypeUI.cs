/*
 * Sets an element icon, and a background when one is assigned, from an element type whose int
 * value selects the sprite names through RoleTableData.
 */
using Role;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class RoleElementTypeUI : MonoBehaviour
{
    /// <summary>
    /// Format strings with D2 pad the number to two digits. Example: 3 becomes "Role_Element03".
    /// </summary>
    public static readonly string ElementTypeSpriteName = "Role_Element{0:D2}";
    public static readonly string ElementTypeBgSpriteName = "hero_rolebgb{0:D2}";
    public static readonly string RoleIconSpriteCollectionName = "roleiconSpriteCollection";


    public Image ElementTypeImage;
    public Image ElementBgImage;

    public void Refresh(EElementType inElementType)
    {
        ElementTypeImage.sprite = SpriteHelper.GetRoleSprite(RoleTableData.GetElementSpriteName((int)inElementType));
        // The background image is optional; without it, only the icon is set.
        if (ElementBgImage != null)
        {
            ElementBgImage.sprite = SpriteHelper.GetRoleSprite(RoleTableData.GetElementBgSpriteName((int)inElementType));
        }
    }
}
