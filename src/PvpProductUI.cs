/*
 * Shows one PVP shop product. Refresh binds the table row and sets the localized name, the price
 * from the current PVP data and the item sprite, then calls RefreshAllowBuy. RefreshAllowBuy reads
 * the player level, rank data and PVP data through the manager properties. It asks
 * PvpLevelTableData.CheckAllowBuy whether buying is allowed and how many are owned versus allowed,
 * and enables the buy button and blocking image from that answer. For the main castle it hides the
 * count and starts a coroutine that shows the shield-purchase cooldown once per second until it
 * ends.
 */
using Pvp;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using Player;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PvpProductUI : MonoBehaviour {

    public Button ButtonBuy;
    public Text ProductNameText;
    public Image Background;
    public Image ProductPlace;
    public Image CannotBuyImage;
    public Text CountText;
    public CurrencyUI Price;
    public PvpProductTableData TableData;
    public Text ShieldBuyCDLabel;
    public Text ShieldBuyCDText;

    private PlayerPvpData _pvpData;
    private PvpRankData _pvpRankData;
    private int _playerLevel;

    private PvpEditorManager _pvpEditorManager;

    public PvpEditorManager PvpEditorManager
    {
        // Looked up from the framework on first use and cached after that.
        get { return _pvpEditorManager ?? (_pvpEditorManager = GameManager.GetFramework<PvpEditorManager>()); }
    }

    private PlayerManager _playerManager;

    public PlayerManager PlayerManager
    {
        get { return _playerManager ?? (_playerManager = GameManager.GetFramework<PlayerManager>()); }
    }

    public void Refresh(PvpProductTableData inData)
    {
        this.TableData = inData;
        ProductNameText.text = WelviraLocalization.Localize("PVP_PRODUCT_NAME_" + this.TableData.Id);
        Price.Refresh(this.TableData.GetPrice(this.PvpEditorManager.PvpData));
        ProductPlace.sprite = Util.SpriteHelper.GetItemSprite(this.TableData.SpriteName);
        RefreshAllowBuy();
    }

    public void RefreshAllowBuy()
    {
        // These fields are refilled on every call, so the cooldown coroutine always reads the
        // latest rank data.
        _playerLevel = PlayerManager.PlayerInfo.Level;
        _pvpRankData = PlayerManager.AccountData.PvpRankData;
        _pvpData = this.PvpEditorManager.PvpData;
        var allowAmount = 0;
        var amount = 0;
        var isShow = PvpLevelTableData.CheckAllowBuy(_playerLevel, _pvpData, _pvpRankData, this.TableData.Type,
            this.TableData.ElementTypeId.ToString(), out amount, out allowAmount);

        //主堡和其他的按键显示方式不同
        if (this.TableData.Type == EPvpObjectType.MainCastle)
        {
            CountText.gameObject.SetActive(false);
        }
        else
        {
            // For example, 2 owned of 5 allowed shows "2/5".
            CountText.text = string.Format("{0}/{1}", amount, allowAmount);
            ShieldBuyCDLabel.gameObject.SetActive(false);
            ShieldBuyCDText.gameObject.SetActive(false);
        }

        CannotBuyImage.gameObject.SetActive(!isShow);
        ButtonBuy.interactable = isShow;

        if (this.TableData.Type == EPvpObjectType.MainCastle)
        {
            // Stopping earlier coroutines keeps repeated refreshes from running two countdowns
            // that write the same labels.
            StopAllCoroutines();
            StartCoroutine(ProcessShieldBuyCD());
        }
    }

    IEnumerator ProcessShieldBuyCD()
    {
        if (_pvpRankData == null) yield break;

        // Checked every second of game time; the labels hide once the cooldown end time has passed
        // or is empty.
        while (!_pvpRankData.IsShieldBuyCDEnd)
        {
            ShieldBuyCDLabel.gameObject.SetActive(true);
            ShieldBuyCDText.gameObject.SetActive(true);
            ShieldBuyCDText.text = _pvpRankData.ShieldBuyCDLeftTimeString;
            yield return new WaitForSeconds(1);
        }

        ShieldBuyCDLabel.gameObject.SetActive(false);
        ShieldBuyCDText.gameObject.SetActive(false);
    }
}
