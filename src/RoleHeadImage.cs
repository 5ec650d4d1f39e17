/*
 * A selectable player head icon. SetData stores the id and a click callback, then loads the sprite
 * named by RoleTableData.GetIconSpriteName, so id 3 shows "icon03". Select and UnSelect toggle the
 * highlight object, and a click is forwarded to the stored callback, if any.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 可選的玩家頭像：Id 0 為預設頭像，其餘為英雄 Type。
/// </summary>
public class RoleHeadImage : MonoBehaviour
{
    public Image Image;
    public GameObject SelectedObject;

    private Action<RoleHeadImage> _onClicked;

    public int Id { get; private set; }

    public void SetData(int inId, Action<RoleHeadImage> inOnClicked)
    {
        Id = inId;
        _onClicked = inOnClicked;
        Image.sprite = Util.SpriteHelper.GetRoleSprite(Role.RoleTableData.GetIconSpriteName(Id.ToString()));
    }

    public void Select()
    {
        SelectedObject.SetActive(true);
    }

    public void UnSelect()
    {
        SelectedObject.SetActive(false);
    }

    public void OnClicked()
    {
        if (_onClicked != null)
        {
            _onClicked(this);
        }
    }
}
