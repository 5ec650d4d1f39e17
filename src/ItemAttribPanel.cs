/*
 * A Unity panel that shows one item's icon, count, attributes and required level, and shows or
 * hides buttons by mode. Refresh stores the item data on the lazily created ItemUI and refreshes
 * the sub-views from it. It then assigns Mode, whose setter reads TableData through ItemUI, so the
 * data has to be set first. Button handlers play a sound and invoke the matching Action when one
 * is assigned. The compose panel is created lazily, and opening or closing it plays animations on
 * both panels and refreshes counts.
 */
using System;
using Item;
using SyreVik.UUI;
using SyreVik.Localization;
using SyreVik;
using Shop;
using Role;
using UnityEngine;
using UnityEngine.UI;
using SyreVik.Framework;
public class ItemAttribPanel : BaseUiPanel
{
	public const string Name = "UIPrefabs/Item/ItemAttribPanel";

	public UnityEngine.Object ItemUIPrefab;
	public ItemComposePanel ItemComposePanelPrefab;

	public GameObject ItemUIPlace;
	public Image AttribPanelBg;
	public GameObject ComposePanelPlace;

	public Text NameText;
	public Text CountText;

	public Image AttribBg;
	public Text AttribText;
	public Text DescriptionText;

	public Text RequireLvText;

	public Image PanelBg;

	public ItemBuyConfirmUI BuyConfirmModeRoot;
	public ItemAttribUI AttribRoot;

	public ItemSellUI SellRoot;

	public Button ButtonBack;
	public Button ButtonEquipCompose;
	public Button ButtonWayToGet;
	public Button ButtonEquip;

	public Text ButtonBackText;
	public Text ButtonEquipComposeText;
	public Text ButtonWayToGetText;
	public Text ButtonBuyConfirmText;
	public Text ButtonSellText;
	public Text ButtonDetailText;
	public Text ButtonUseText;
	public Text ButtonComposeText;
	public Text ButtonEquipText;
	public Text SellPriceLabelText;

	public Button DebugAddItemButton;

	/// <summary>
	/// Handlers invoke these only when they are non-null, so leaving one unassigned makes its
	/// button do nothing beyond sound and logging.
	/// </summary>
	public Action OnButtonBackClickedCb;
	public Action OnButtonEquipComposeClickedCb;
	public Action OnButtonWayToGetClickedCb;
	public Action OnButtonBuyConfirmClickedCb;
	public Action OnButtonCancelClickedCb;
	public Action OnButtonSellClickedCb;
	public Action OnButtonDetailClickedCb;
	public Action OnButtonUseClickedCb;
	public Action OnButtonComposeClickedCb;
	public Action OnButtonEquipClickedCb;
	public Action OnButtonSummonClickedCb;

	ItemComposePanel _composePanel;
	EMode _mode = EMode.Attrib;
	Animator _animator;
	/// <summary>
	/// These are set only by the three-argument Refresh overloads and are never cleared, so they
	/// carry over into later two-argument Refresh calls.
	/// </summary>
	Shop.ProductTableData _currentProduct = null;
	RoleInfo _currentRoleInfo = null;
	ItemUI _itemUI = null;
	
	/// <summary>
	/// Every read has side effects: it activates and reparents the panel, rewires its callbacks and
	/// plays "compose" on both animators. This includes the read in
	/// onComposePanelButtonBackClicked, which then plays "compose_back".
	/// </summary>
	public ItemComposePanel ComposePanel {
        get {
            if (_composePanel == null) {
                _composePanel = Instantiate(ItemComposePanelPrefab) as ItemComposePanel;
            }
            _composePanel.gameObject.SetActive(true);
            _composePanel.transform.SetParent(ComposePanelPlace.transform, false);
            _composePanel.PanelAnimator.Play("compose");
            _composePanel.OnButtonBackClickedCb = this.onComposePanelButtonBackClicked;
            _composePanel.OnButtonComposeClickedCb = this.onComposePanelButtonComposeClicked;
            this.Animator.Play("compose");
            return _composePanel;
        }
    }
    public enum EMode { Attrib, AttribOk, Sell, BuyConfirm, Use, Equip,EquipEmpty}
	public EMode Mode
	{
		get
		{
			return _mode;
		}
		set 
		{
			// The setter has no case for Use, so that mode leaves visibility unchanged and only
			// updates the labels.
			Debug.Log("ItemAttribPanel SetMode :" + value);
			_mode = value;

			switch(_mode)
			{
			case ItemAttribPanel.EMode.Attrib:
				Debug.Log("Run EMode.Attrib");
				ButtonBack.gameObject.SetActive(false);
				// The compose button appears only for items whose table data is composable.
				ButtonEquipCompose.gameObject.SetActive(this.TableData.IsCompose());
				ButtonWayToGet.gameObject.SetActive(false);
				ButtonEquip.gameObject.SetActive(false);
				RequireLvText.gameObject.SetActive(true);
				BuyConfirmModeRoot.gameObject.SetActive(false);
				PanelBg.gameObject.SetActive(false);
				SellRoot.gameObject.SetActive(false);
				break;

			// AttribOk does not touch RequireLvText, so that text keeps whatever visibility the
			// previous mode left.
			case ItemAttribPanel.EMode.AttribOk:
				Debug.Log("Run EMode.AttribOk");
				ButtonBack.gameObject.SetActive(true);
				ButtonEquipCompose.gameObject.SetActive(false);
				ButtonWayToGet.gameObject.SetActive(false);
				ButtonEquip.gameObject.SetActive(false);
				BuyConfirmModeRoot.gameObject.SetActive(false);
				PanelBg.gameObject.SetActive(true);
				SellRoot.gameObject.SetActive(false);
				break;

			case ItemAttribPanel.EMode.BuyConfirm:
				Debug.Log("Run EMode.BuyConfirm");
				ButtonBack.gameObject.SetActive(false);
				ButtonEquipCompose.gameObject.SetActive(false);
				ButtonWayToGet.gameObject.SetActive(false);
				ButtonEquip.gameObject.SetActive(false);
				RequireLvText.gameObject.SetActive(false);
				BuyConfirmModeRoot.gameObject.SetActive(true);
				PanelBg.gameObject.SetActive(true);
				SellRoot.gameObject.SetActive(false);
				break;
	
			case ItemAttribPanel.EMode.Sell:
				Debug.Log("Run EMode.Sell");
				ButtonBack.gameObject.SetActive(false);
				ButtonEquipCompose.gameObject.SetActive(false);
				ButtonWayToGet.gameObject.SetActive(false);
				ButtonEquip.gameObject.SetActive(false);
				RequireLvText.gameObject.SetActive(false);
				BuyConfirmModeRoot.gameObject.SetActive(false);
				PanelBg.gameObject.SetActive(false);
				// Sell hides every toggled element, including SellRoot itself.
				SellRoot.gameObject.SetActive(false);
				break;				
			
			case ItemAttribPanel.EMode.Equip:
				Debug.Log("Run EMode.Equip");
				ButtonBack.gameObject.SetActive(false);
				ButtonEquipCompose.gameObject.SetActive(false);
				ButtonWayToGet.gameObject.SetActive(false);
				ButtonEquip.gameObject.SetActive(true);
				RequireLvText.gameObject.SetActive(true);
				BuyConfirmModeRoot.gameObject.SetActive(false);
				PanelBg.gameObject.SetActive(true);
				SellRoot.gameObject.SetActive(false);
				break;

			case ItemAttribPanel.EMode.EquipEmpty:
				Debug.Log("Run EMode.EquipEmpty");
				// Exactly one of Back and EquipCompose is shown, depending on whether the item is
				// composable.
				ButtonBack.gameObject.SetActive(!this.TableData.IsCompose());
				ButtonEquipCompose.gameObject.SetActive(this.TableData.IsCompose());
				ButtonWayToGet.gameObject.SetActive(false);
				ButtonEquip.gameObject.SetActive(false);
				RequireLvText.gameObject.SetActive(true);
				BuyConfirmModeRoot.gameObject.SetActive(false);
				PanelBg.gameObject.SetActive(true);
				SellRoot.gameObject.SetActive(false);
				break;				
			}

			// Labels are re-localized on every Mode assignment, including the reassignment after
			// the compose panel closes.
			ButtonSellText.text	= WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_SELL");
			ButtonDetailText.text = WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_DETAIL");
			ButtonUseText.text = WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_USE");
			ButtonComposeText.text = WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_COMPOSE");
			ButtonBackText.text	= WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_BACK");
			ButtonEquipComposeText.text	= WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_EQUIP_COMPOSE");
			ButtonWayToGetText.text	= WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_WAYTOGET");
			ButtonBuyConfirmText.text = WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_BUYCONFIRM");
			ButtonEquipText.text = WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_EQUIP");
			SellPriceLabelText.text	= WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_SELLPRICELABEL_STRING");
		}
	}

	public ItemTableData TableData {
		get {
			// Reading this instantiates ItemUI on first access, and it returns the table data of
			// the item last set there, not a stored field.
			return this.ItemUI.TableData;
		}
	}

	public Animator Animator {
		get {
			return _animator ?? (_animator = AttribPanelBg.GetComponent<Animator>());
		}
	}

    public ItemUI ItemUI
    {
        get
        {
            if (_itemUI == null)
            {
                _itemUI = ((GameObject)Instantiate(ItemUIPrefab)).GetComponent<ItemUI>();
                _itemUI.gameObject.SetActive(true);
                // Passing false to SetParent keeps local values, and the position is then zeroed
                // so the icon sits at the placeholder's origin.
                _itemUI.transform.SetParent(ItemUIPlace.transform, false);
                _itemUI.transform.localPosition = Vector3.zero;
            }
            return _itemUI;
        }
    }

    #region EventHandler

    void OnEnable()
	{
		GameManager.Instance.SendMessage("EventTutorialItemAttribPanelShow");
		if(DebugAddItemButton != null)
		{
			// The debug button is shown only when running inside the editor.
			DebugAddItemButton.gameObject.SetActive(Application.isEditor);
		}
	}

	void OnDisable()
	{
		GameManager.Instance.SendMessage("EventTutorialItemAttribPanelHide");
		if(_composePanel != null)
		{
			// The compose panel is hidden but kept, so the ComposePanel getter reuses it next
			// time.
			_composePanel.gameObject.SetActive(false);
		}
	}

	#endregion


	public void Refresh(EMode inMode, ItemTableData inTableData, ProductTableData inProductData)
	{
		_currentProduct = inProductData;
		Refresh (inMode, inTableData);
	}

	public void Refresh(EMode inMode, ItemTableData inTableData, RoleInfo inRoleInfo)
	{
		_currentRoleInfo = inRoleInfo;
		Refresh (inMode, inTableData);
	}

    public void Refresh(EMode inMode, ItemTableData inTableData)
	{
		// A null table leaves the panel as it was, including its mode.
		if(inTableData == null)
		{
			Debug.LogWarning("ItemAttrib refresh, but TableData is null.");
			return;
		}

		Debug.Log("PanelItemAttrib.Refresh(" + inTableData.Id + ":" + inTableData.LocalName + "," + inMode + ")");
		var itemManager = GameManager.GetFramework<ItemManager>();
		var itemData = itemManager.GetItemData (inTableData.Id);

		// This must come before the refresh calls and the Mode assignment, because all of them
		// read the item through ItemUI.
		this.ItemUI.Data = itemData;
		this.RefreshIcon ();
		this.RefreshAttribsText ();
		this.RefreshButtonEquipable ();

		Mode = inMode;
		// The purchase details are filled in only in BuyConfirm mode, and only after a product has
		// been stored by the product overload.
		if (Mode == EMode.BuyConfirm && _currentProduct != null) {
			this.BuyConfirmModeRoot.Refresh (_currentProduct);
		}

	}

	void RefreshIcon()
	{
		this.ItemUI.Refresh();

		NameText.text = this.ItemUI.LocalName;
		CountText.text = string.Format(WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_COUNT_STRING"), ItemUI.Data.Count);
	}

    void RefreshAttribsText()
    {
        this.AttribRoot.Refresh(this.ItemUI.TableData);
		// A required level of 0 means no requirement and clears the text.
		if(TableData.RequestLv == 0)
		{
			RequireLvText.text = string.Empty;
			return;
		}
        Debug.Log("Item " + TableData.Name + " require level " + TableData.RequestLv);
		if (_currentRoleInfo != null) {
			Debug.Log ("Role(" + _currentRoleInfo.Type + ") Level is " + _currentRoleInfo.Level);
		}
		// With RequestLv 10 and a role at level 8, the number is wrapped in a red color tag. With
		// no role info, or a level of 10 or more, it is plain "10".
		string requireLvText = (_currentRoleInfo != null && _currentRoleInfo.Level < TableData.RequestLv)
			? "<color=#ff0000>" + TableData.RequestLv + "</color>"
				: TableData.RequestLv.ToString();
		
	    RequireLvText.text = WelviraLocalization.Localize("ITEM_ATTRIB_PANEL_REQUIRELV_STRING") + requireLvText;
	}	

	void RefreshButtonEquipable()
	{
		ItemData itemData = GameManager.GetFramework<ItemManager>().GetItemData(this.TableData.Id);
		// Equip stays visible but can only be pressed when at least one unit is owned.
		ButtonEquip.interactable = itemData.Count > 0;
	}

	#region OnClick
	//Top 
	public void OnButtonBackClicked()
	{
		UISound.Button();
		Debug.Log("On ButtonBack Clicked.");
		if(OnButtonBackClickedCb != null)
		{
			OnButtonBackClickedCb();
		}
	}
		
	//Botton
	public void OnButtonEquipComposeClicked()
	{
		Debug.Log("On ButtonEquipCompose Clicked.");
		UISound.Button();
		// Opening the compose panel here replaces the compose button with the equip button and
		// rechecks whether it can be pressed.
		ComposePanel.Refresh(this.TableData);

		ButtonEquipCompose.gameObject.SetActive(false);
		ButtonEquip.gameObject.SetActive(true);
		RefreshButtonEquipable();

		if(OnButtonEquipComposeClickedCb != null)
		{
			OnButtonEquipComposeClickedCb();
		}

	}

	public void OnButtonWayToGetClicked()
	{
		UISound.Button();
		Debug.Log("On ButtonWayToGo Clicked.");
		// Unlike the compose button, this invokes its callback before opening the compose panel.
		if(OnButtonWayToGetClickedCb != null)
		{
			OnButtonWayToGetClickedCb();
		}

        ComposePanel.Refresh(this.TableData);

		ButtonWayToGet.gameObject.SetActive(false);
		ButtonEquip.gameObject.SetActive(true);
		RefreshButtonEquipable();
	}

	//Buy
	public void OnButtonBuyConfrimClicked()
	{
		Debug.Log("On ButtonBuyConfirm Clicked.");
		UISound.Button();
		if(OnButtonBuyConfirmClickedCb != null)
		{
			OnButtonBuyConfirmClickedCb();
		}

	}

	public void OnButtonCancelClicked()
	{
		// Cancel uses the back sound, while the other buttons use the standard one.
		UISound.ButtonBack();
		Debug.Log("On ButtonCancel Clicked.");
		if(OnButtonCancelClickedCb != null)
		{
			OnButtonCancelClickedCb();
		}
	}

	public void OnButtonSellClicked()
	{
		UISound.Button();
		Debug.Log("On ButtonSell Clicked.");
		if(OnButtonSellClickedCb != null)
		{
			OnButtonSellClickedCb();
		}
	}

	public void OnButtonDetailClicked()
	{
		UISound.Button();
		Debug.Log("On ButtonDetail Clicked.");
		if(OnButtonDetailClickedCb != null)
		{
			OnButtonDetailClickedCb();
		}
	}

	public void OnButtonUseClicked()
	{
		UISound.Button();
		Debug.Log("On ButtonUse Clicked.");
		if(OnButtonUseClickedCb != null)
		{
			OnButtonUseClickedCb();
		}
	}

	public void OnButtonComposeClicked()
	{
		UISound.Button();
		Debug.Log("On ButtonCompose Clicked.");
		if(OnButtonComposeClickedCb != null)
		{
			OnButtonComposeClickedCb();
		}

	}

	public void OnButtonSummonClicked()
	{
		UISound.Button();
		Debug.Log("On ButtonSummon Clicked.");
		if(OnButtonSummonClickedCb != null)
		{
			OnButtonSummonClickedCb();
		}

	}

	public void OnButtonEquipClicked()
	{
		UISound.Button();
		Debug.Log("On ButtonEquip Clicked.");
		if(OnButtonEquipClickedCb != null)
		{
			OnButtonEquipClickedCb();
		}
	}
	#endregion OnClick

	public void OnDebugAddItemButtonClicked()
	{
	}
		
	void onComposePanelButtonBackClicked()
	{
		UISound.Button();
		Debug.Log("On Compose Panel ButtonBackClicked.");
        // The getter first replays "compose" and then this immediately plays "compose_back".
        ComposePanel.PanelAnimator.Play("compose_back");
        //ベースを回す
        Animator.Play("compose_back");
		// Reassigning the current mode restores the button visibility that the compose and
		// way-to-get handlers changed.
		Mode = _mode;
		
		RefreshIcon();
		RefreshButtonEquipable();
	}

	void onComposePanelButtonComposeClicked()
	{
		UISound.Button();
		Debug.Log("On Compose Panel ButtonComposeClicked.");

		// Composing can change owned counts, so the icon count and the equip button state are
		// refreshed.
		RefreshIcon();
		RefreshButtonEquipable();
	}

	void onComposePanelTestAddItem()
	{
		UISound.Button();
		Debug.Log("On Compose panel test add item.");

		RefreshIcon();
		RefreshButtonEquipable();
	}


}
