/*
 * Shows a selectable set of player head icons and saves the chosen icon id. On enable,
 * DisplayRoles reads the stored icon id and fills one image for icon 0 plus one for each role in
 * sorted order. It then highlights the image whose id matches the stored id. Clicks move the
 * highlight through OnImageClicked. _lastSelectedImage keeps the selection made at opening, so
 * OnOk writes the id back only when it changed; both OK and cancel close the panel.
 */
using Role;
using SyreVik.UUI;
using SyreVik.Framework;
using Player;
using UnityEngine;
using UnityEngine.UI;


public class ChangePlayerImagePanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/ChangePlayerImagePanel";

    public RoleHeadImage HeadImagePrefab;
    public LayoutGroup AllRoles;
    public Image CurrentRoleImage;

    private RoleHeadImage _lastSelectedImage;
    private RoleHeadImage _currentSelectedImage;


    public void OnEnable()
    {
        DisplayRoles();
    }

    void DisplayRoles()
    {

        string playerIconId = GameManager.GetFramework<PlayerManager>().InfoHelper.GetIconId();
        // An empty stored id is treated as icon 0, the default slot at index 0, so int.Parse
        // always gets a number here.
        if (playerIconId.Length == 0)
        {
            playerIconId = "0";
        }
        int currentId = int.Parse(playerIconId);

        var playerManager = GameManager.GetFramework<RoleManager>();

        var t = playerManager.RoleList;
        t.Sort();

        // Requests one image per role plus one for the default icon; if fewer images come back,
        // the loop skips the indexes that have none.
        var images = AllRoles.gameObject.GetComponentsInChildren<RoleHeadImage>(HeadImagePrefab, t.Count + 1);

        for (int i = 0; i < (t.Count + 1); i++)
        {
            if (i >= images.Count)
                continue;

            if (i == 0)
            {
                images[0].SetData(0, OnImageClicked);
                if (currentId == 0)
                {
                    _currentSelectedImage = images[0];
                }
            }
            else
            {
                // Image i shows role i-1 because index 0 is reserved for icon 0; for example, with
                // three roles, images 1 to 3 take sorted roles 0 to 2.
                var data = t[i - 1];

                var roleImage = images[i];
                roleImage.SetData(int.Parse(data.Type), OnImageClicked);
                if (int.Parse(data.Type) == currentId)
                {
                    _currentSelectedImage = roleImage;
                }

            }

            // Clears any highlight left from an earlier opening, so only the matched image is
            // selected after the loop.
            images[i].UnSelect();

        }


        _currentSelectedImage.Select();
        _lastSelectedImage = _currentSelectedImage;
    }

    void OnImageClicked(RoleHeadImage target)
    {
        if (_currentSelectedImage == target)
        {
            return;
        }

        if (_currentSelectedImage != null)
        {
            _currentSelectedImage.UnSelect();
        }

        target.Select();
        _currentSelectedImage = target;
    }

    /// <summary>
    /// 修改资料头图(确认)
    /// </summary>
    public void OnOk()
    {
        // Compares with the selection made at opening, so an unchanged choice sends no update.
        if (_lastSelectedImage != _currentSelectedImage)
        {
            GameManager.GetFramework<PlayerManager>().InfoHelper.SetIconId(_currentSelectedImage.Id.ToString());
        }

        ClosePanel();
    }

    /// <summary>
    /// 修改头像（取消）
    /// </summary>
    public void OnCancel()
    {
        ClosePanel();
    }

}
