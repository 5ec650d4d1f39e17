/*
 * Awake binds each text label to its renew key, so every renew message writes its TextString
 * straight into that label. The icon key instead gets OnRenewIcon, which swaps the sprite.
 * OnDestroy unregisters every key in RenewKeys, so that list must hold each key Awake registers.
 * OnEnable sets the name directly, then asks PlayerManager to resend account data and the icon
 * event, so the labels refill each time the panel shows. Clicking the name or the icon opens the
 * matching edit panel.
 */
using Player;
using SyreVik.Framework;
using SyreVik.Renew;
using SyreVik.UUI;
using UnityEngine.UI;
using Util;

// 主畫面上方的玩家資訊：名字、頭像、等級、體力與各種貨幣，隨 RenewManager 的更新訊息刷新
public class PlayerInfoHUD : BaseUiPanel
{
    public Text NameText;
    public Image IconImage;
    public Text LevelText;
    public Text EnergyText;
    public Text CoinText;
    public Text CashText;
    public Text FireText;
    public Text WaterText;
    public Text WoodText;
    public Text LightText;
    public Text DarkText;

    /// <summary>
    /// Used only for unregistering; adding a label means adding its key here as well as in Awake.
    /// </summary>
    private static readonly string[] RenewKeys =
    {
        "RENEW_PLAYER_NAME", "RENEW_PLAYER_ICON", "RENEW_PLAYER_LEVEL", "RENEW_ENERGY", "RENEW_COIN", "RENEW_CASH",
        "RENEW_FIRE_ELEMENT_COUNT", "RENEW_WATER_ELEMENT_COUNT", "RENEW_WOOD_ELEMENT_COUNT",
        "RENEW_LIGHT_ELEMENT_COUNT", "RENEW_DARK_ELEMENT_COUNT",
    };

    void Awake()
    {
        RegisterText("RENEW_PLAYER_NAME", NameText);
        RegisterText("RENEW_PLAYER_LEVEL", LevelText);
        RegisterText("RENEW_ENERGY", EnergyText);
        RegisterText("RENEW_COIN", CoinText);
        RegisterText("RENEW_CASH", CashText);
        RegisterText("RENEW_FIRE_ELEMENT_COUNT", FireText);
        RegisterText("RENEW_WATER_ELEMENT_COUNT", WaterText);
        RegisterText("RENEW_WOOD_ELEMENT_COUNT", WoodText);
        RegisterText("RENEW_LIGHT_ELEMENT_COUNT", LightText);
        RegisterText("RENEW_DARK_ELEMENT_COUNT", DarkText);
        GameManager.Instance.RegisterEvent("RENEW_PLAYER_ICON", this, OnRenewIcon);
    }

    void OnDestroy()
    {
        foreach (string key in RenewKeys)
        {
            GameManager.Instance.UnRegisterEvent(key, this);
        }
    }

    void OnEnable()
    {
        PlayerManager playerManager = GameManager.GetFramework<PlayerManager>();
        NameText.text = playerManager.InfoHelper.GetName();
        playerManager.RenewAccountData();
        playerManager.InfoHelper.SendRenewIconEvent();
    }

    void RegisterText(string inKey, Text inText)
    {
        // The lambda captures inText, so each key updates its own label; the payload must be a
        // RenewData.
        GameManager.Instance.RegisterEvent(inKey, this, (inData) =>
        {
            inText.text = ((RenewData)inData).TextString;
        });
    }

    void OnRenewIcon(object inData)
    {
        // The icon payload is a RenewSpriteData whose TextString names the role sprite.
        IconImage.sprite = SpriteHelper.GetRoleSprite(((RenewSpriteData)inData).TextString);
    }

    // 改名字
    public void OnNameClicked()
    {
        UISound.Button();
        EnterPlayerInfoPanel panel = CanvasControl.Instance.ShowPanel<EnterPlayerInfoPanel>(EnterPlayerInfoPanel.Name);
        panel.SetCloseButton(true);
        // Caller tells the name panel that it was opened from the HUD.
        panel.Caller = typeof(PlayerInfoHUD);
    }

    // 改頭像
    public void OnIconClicked()
    {
        UISound.Button();
        CanvasControl.Instance.ShowPanel<ChangePlayerImagePanel>(ChangePlayerImagePanel.Name);
    }
}
