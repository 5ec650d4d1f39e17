/*
 * Debug menu page of immediate-mode text fields and buttons that send test requests to ItemManager
 * and PlayerManager: add an item stack, add currency, set the player level, summon all roles and
 * refresh currency. Typed text is kept in string fields so it survives the redraw on every OnGUI
 * call. A button that needs a number is drawn only while its text parses as an int.
 */
using Item;
using SyreVik.UUI;
using SyreVik.Util;
using Player;
using UnityEngine;

public class DebugGuiMenuTestGame : BaseGUIMenu
{
    private ItemManager _itemManager;
    /// <summary>
    /// Fetched from the framework on first access and cached; a null result is not cached, so the
    /// next access asks again.
    /// </summary>
    public ItemManager ItemManager
    {
        get
        {
            return _itemManager ?? (_itemManager = SyreVik.Framework.GameManager.GetFramework<ItemManager>());
        }
    }

    private PlayerManager _playerManager;
    public PlayerManager PlayerManager
    {
        get
        {
            return _playerManager ?? (_playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>());
        }
    }

    private string _itemId = string.Empty;
    private string _count = "0";
    private string _currency = "0";

    private string _itemIdSt = string.Empty;
    private string _itemIdEd = string.Empty;
    private string _rangeCount = "0";

    private string _level = "1";

    public DebugGuiMenuTestGame() : base("TestGame")
    {
    }

    public override void OnGUI()
    {
        _itemId = GUI.TextField(new Rect(0, 40, 100, 40), _itemId);
        _count = GUI.TextField(new Rect(150, 40, 100, 40), _count);
        int count = 0;
        // The Add Item button also needs a non-empty item id; for example, count "5a" fails
        // TryParse, so no button appears until the text is fixed.
        if (int.TryParse(_count, out count) && !string.IsNullOrEmpty(_itemId))
        {
            if (GUI.Button(new Rect(250, 40, 100, 40), "Add Item"))
            {
                ItemManager.TestAddItem(_itemId, count);
            }
        }

        _currency = GUI.TextField(new Rect(0, 100, 100, 40), _currency);
        int currency = 0;
        if (int.TryParse(_currency, out currency))
        {
            if (GUI.Button(new Rect(250, 100, 100, 40), "Add Currency"))
            {
                PlayerManager.RequestTestAddCurrency(currency);
            }
        }

        _level = GUI.TextField(new Rect(0, 160, 100, 40), _level);
        int level = 1;
        if (int.TryParse(_level, out level))
        {
            if (GUI.Button(new Rect(250, 160, 100, 40), "Player Level"))
            {
                PlayerManager.RequestTestPlayerLevel(level);
            }
        }


        if (GUI.Button(new Rect(400, 40, 100, 40), "Summon All"))
        {
            SyreVik.Framework.GameManager.GetFramework<PlayerManager>().TestSummonAllRoles((inResult, inResponse) =>
            {

            });
        }

        if (GUI.Button(new Rect(0, 200, 100, 40), "Refresh Currency"))
        {
            SyreVik.Framework.GameManager.GetFramework<PlayerManager>().RequestRefreshCurrency();
        }
    }
}
