/*
 * Runs the panel where the player opens the reward boxes dropped during a stage. Refresh reads the
 * processor's result state and the DropManager's key and box counts, builds one BoxUI per box, and
 * reveals them one at a time. Clicking a box starts a coroutine that pays with keys or diamonds,
 * waits for the box animation, asks the server to open it, and then updates the key count, the
 * HUD, the box costs and the pick-up list. Closing, or having no boxes at all, hides the panel and
 * raises OnFinsihed with the saved result state.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik.UUI;
using SyreVik.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using Player;
using Game;
using GameStage;
using Drop;
using SyreVik.Localization;
using Item;

public class OpenBoxPanel : BaseUiPanel
{
	//==================================================================
	// Variables
	//==================================================================
	public const string Name = "UIPrefabs/Drop/OpenBoxPanel";

	public BoxUI BoxUiPrefab;

	public ScrollRect ScrollRect;
	public GridLayoutGroup GridLayoutGorup;
	public Text KeyCountText;
	public Button CloseButton;

	/// <summary>
	/// Raised once the panel is hidden: right away when there are no boxes, or when the player
	/// leaves through the close button.
	/// </summary>
	public Action<EResultState> OnFinsihed;
	public EItemType OpenBoxTypeNow;
	/// <summary>
	/// Set when a box click starts an open request and cleared in the server callback, together
	/// with OpenBoxTypeNow; other code can read the pair to tell that an open is in progress.
	/// </summary>
	public bool OpenStanby;

	EResultState _resultState;
	BaseGameResultProcessor _processor;
	int _keyCount;
	int _totalBox;

    /// <summary>
    /// Set when the player declines the diamond confirmation, so the waiting loop in
    /// ProcessRequestOpenBox can stop; that loop clears it again.
    /// </summary>
    bool _cancelOpen;
    List<BoxUI> _boxUis = new List<BoxUI>();
	DropManager _dropManager;

	//==================================================================
	// Properties
	//==================================================================
	public DropManager DropManager
	{
		// Looked up from the framework on first use and kept for later calls.
		get { return _dropManager ?? ( _dropManager = SyreVik.Framework.GameManager.GetFramework<DropManager>() ); }
	}

	//==================================================================
	// Methods
	//==================================================================
    void OnEnable()
    {
        // The close button stays hidden until ProcessShowBoxs has revealed every box.
        this.CloseButton.gameObject.SetActive (false);
    }

    public void Refresh( BaseGameResultProcessor inProcessor )
	{
        this._processor = inProcessor;
        this._resultState = inProcessor.ResultState;
		this._keyCount = DropManager.KeyCount;
		this.KeyCountText.text = this._keyCount.ToString();
			
		this._totalBox = DropManager.GoldBoxCount + DropManager.SliverBoxCount + DropManager.BronzeBoxCount;

		// Presumably restarts the sound channel counter that BoxUI.PlaySound uses, so the reveal
		// sounds of a new batch begin from the first channel.
		BoxUI.SoundChannel = 0;
		this._boxUis.Clear();
		// Gets the BoxUI children under the grid, passing the prefab and the total number of
		// boxes; the loop below assigns types only to what is returned.
		this._boxUis = this.GridLayoutGorup.gameObject.GetComponentsInChildren<BoxUI>( this.BoxUiPrefab, this._totalBox );
		int goldEnd = DropManager.GoldBoxCount;
		int sliverEnd = DropManager.GoldBoxCount + DropManager.SliverBoxCount;
		for( int i = 0; i < this._boxUis.Count; i++ )
		{
			var box = this._boxUis[i];
			// Boxes are typed by position: gold first, then silver, then bronze. For example, with
			// 2 gold, 1 silver and 3 bronze, indices 0–1 are gold, index 2 is silver and indices
			// 3–5 are bronze.
			EItemType type = ( i < goldEnd )  ? EItemType.GoldBox   :
							 ( i < sliverEnd )? EItemType.SliverBox :
												EItemType.BronzeBox;

			box.Refresh( type, this._keyCount );
			// Each box is hidden here and shown later, one by one, by ProcessShowBoxs.
			box.gameObject.SetActive( false );
		}

        // No box
        if ( this._boxUis.Count == 0 )
        {
            CanvasControl.Instance.HidePanel<OpenBoxPanel>();
            if( OnFinsihed != null ) { OnFinsihed( this._resultState ); }
            return;
        }

		StartCoroutine( this.ProcessShowBoxs() );
	}

	/// <summary>
	/// Shows one box every 0.1 seconds with its sound, then shows the close button and sends the
	/// tutorial event.
	/// </summary>
	IEnumerator ProcessShowBoxs()
	{
		foreach( var box in this._boxUis )
		{
			yield return new WaitForSeconds( 0.1f );
			box.gameObject.SetActive( true );
			box.PlaySound();
		}
        this.CloseButton.gameObject.SetActive (true);
		SyreVik.Framework.GameManager.Instance.SendMessage( "EventTutorialOpenBoxPanel" );
	}

	public void OnCloseButtonClicked()
    {
        UISound.Button();
        // When boxes can still be opened, the player must confirm before leaving; declining keeps
        // the panel open.
        if( !this.CheckBoxAllOpen() )
        {
            MessageBox.ShowConfirmMessage( string.Empty,WelviraLocalization.Localize( "CONFIRM_OPENBOX_QUESTION" ),
                WelviraLocalization.Localize( "CONFIRM_OPENBOX_LEAVE" ),WelviraLocalization.Localize( "CONFIRM_OPENBOX_BACK" ), ( bool isOk ) =>
            {
                if( isOk )
                {
                    CanvasControl.Instance.HidePanel<OpenBoxPanel>();
                    if( OnFinsihed != null ) { OnFinsihed( this._resultState ); }
                }
            } );
        }
        else
        {
            CanvasControl.Instance.HidePanel<OpenBoxPanel>();
            if( OnFinsihed != null ) { OnFinsihed( this._resultState ); }
        }
    }

	public void OnBoxClicked( BoxUI inBox )
	{
		// Ignores clicks on boxes that are already open or are mid-animation, so the same box is
		// never requested twice.
		if( inBox.IsOpen || inBox.IsOpening ) { return; }
		OpenStanby = true;
		OpenBoxTypeNow = inBox.Type;
		this.StartCoroutine( this.ProcessRequestOpenBox( inBox ) );
	}

	IEnumerator ProcessRequestOpenBox( BoxUI inBox )
	{
		PlayerManager player = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
		// A visible diamond icon means this box costs diamonds; the price is read back from the
		// box's diamond label.
		if( inBox.DiamondNeedImage.gameObject.activeSelf )
		{
			if( player.AccountData.Player.Currency.Cash >= Convert.ToInt32( inBox.DiamondText.text ) )
			{
				Currency cost = new Currency() { Cash = Convert.ToInt32( inBox.DiamondText.text ) };
				MessageBox.Instance.ShowConfirmMessage( string.Empty,
					WelviraLocalization.Localize( "CONFIRM_OPENBOX_DIAMOND_CONFIRM" ), cost,
					( isOk ) =>
					{
						if( isOk )
						{
							inBox.OpenBox();
						}
						else
						{
						 	this._cancelOpen = true;
						}
					} );
			}
			else
			{
				MessageBox.ShowMessage( string.Empty, WelviraLocalization.Localize( "SHOP_CASH_NOT_ENOUGH" ), null );
				// When the player has too little cash, no box is opened and the pending state set
				// in OnBoxClicked is left as it is.
				yield break;
			}
		}
		else if( this._keyCount >= Convert.ToInt32( inBox.KeysText ) )
		{
			inBox.OpenBox();
		}
		else
		{
			yield break;
		}

		// Waits each frame until the box's open animation reports done. Declining the diamond
		// confirmation stops the wait before any server request is made.
		while( !inBox.IsOpen )
		{
			if( this._cancelOpen )
			{
                this._cancelOpen = false;
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}

		// The current key count is sent with the request; the response returns the updated count,
		// which replaces the local, DropManager and label values.
		player.RequestOpenBox( inBox.Type, this._keyCount, ( bool inResult, ResponseOpenBox inResponse ) =>
        {
			if( !inResult ) { return; }
			this._keyCount = inResponse.UpdateKeys;
			this.KeyCountText.text = this._keyCount.ToString();

			var dropManager = SyreVik.Framework.GameManager.GetFramework<DropManager>();
			dropManager.KeyCount = this._keyCount;

			var gameHud = CanvasControl.Instance.FindPanel<GameHUD>();
			gameHud.OnItemUpdate();

			foreach( var boxUi in this._boxUis )
			{
				// Every box recalculates its cost, because the key count has changed.
				boxUi.RefreshCost( this._keyCount );
			}

            // Show item get
            if( inResponse.RewardItem.Id != null )
            {
                var panel = CanvasControl.Instance.ShowPanel<GetItemPanel>( "UIPrefabs/Item/GetItemPanel" );
                if( panel != null )
                {
                    panel.ItemUI.Data = inResponse.RewardItem;
                    panel.ItemUI.Refresh( ItemUI.EShowType.Drop );
                }
            }

            // Add Item to stage currency
            GameStageManager.Instance.Currency.AddValue( inResponse.RewardItem.Id, inResponse.RewardItem.Count );
            
            this.AddItem( inResponse.RewardItem );
			this.OpenBoxTypeNow = EItemType.Equipment;
			this.OpenStanby = false;
		} );
	}

	/// <summary>
	/// Only item types that count amounts are tracked. A reward whose Id already exists adds to
	/// that entry's Count; any other reward is appended as a new entry.
	/// </summary>
	void AddItem( ItemData inItemData )
	{
        if( !inItemData.ItemTableData.IsItemCount ) { return; }
		var dropManager = SyreVik.Framework.GameManager.GetFramework<DropManager>();
		foreach( var item in dropManager.PickUpList )
		{
			if( inItemData.Id == item.Id )
			{
				item.Count += inItemData.Count;
				return;
			}
		}
		dropManager.PickUpList.Add( inItemData );
	}

    bool CheckBoxAllOpen() 
	{
		// With no keys left, the panel treats every box as done, so the close button leaves
		// without asking.
		if( this._keyCount == 0 ) { return true; }
		foreach( var boxUi in this._boxUis )
		{
			if( boxUi.Status == BoxUI.BoxStatus.Lock  )
			{
				return false;
			}
		}
		return true;
	}
}
