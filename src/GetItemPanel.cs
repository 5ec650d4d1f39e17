/*
 * Plays a chest-opening animation every time the panel is enabled, keeping its button disabled
 * until the animation ends and half a second has passed. When an OpenBoxPanel is in standby, the
 * panel switches to box mode and swaps in chest sprites that match the box type being opened. On
 * close, outside box mode and once the tutorial is finished, it shows a message about the summon's
 * extra currency or item. In box mode it only clears the flag. After either path it sends a
 * tutorial event to the game manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SyreVik.UUI;
using Item;
using SyreVik.Localization;
using SyreVik.Framework;
using Util;

public class GetItemPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/Item/GetItemPanel";
	public ItemUI ItemUI;
	public Animator Aniamtor;
	public Button Button;
    public Image Chest;
    public Image ChestOpen;
    public Image ChestOpen01;

    public bool GetBoxMode = false;

    /// <summary>
    /// If GetBoxMode was already set, for example through the public field, the lookup is skipped
    /// and any sprites set earlier are kept.
    /// </summary>
    IEnumerator Play()
    {
        OpenBoxPanel openBox = CanvasControl.Instance.FindPanel<OpenBoxPanel>();

        if (openBox != null && !GetBoxMode)
        {
            GetBoxMode = openBox.OpenStanby;

            if (GetBoxMode)
            {
                CheckChestImage(openBox);
            }
        }

        Aniamtor.Play("openchest");
        UISound.Play("rrd_open_treasure");
        yield return SyreVik.Util.AnimatorHelper.WaitAnimationEnd(Aniamtor);
        yield return new WaitForSeconds(0.5f); //動畫時間比較多，資料不符合
        // Re-enabling only here keeps the button unusable for the whole animation and the extra
        // wait.
        Button.interactable = true;
    }

    /// <summary>
    /// Only gold, silver and bronze boxes change the sprites here; DiamondBox is handled by
    /// SetChestIamge only when it is called directly.
    /// </summary>
    void CheckChestImage(OpenBoxPanel inOpenBoxPanel)
    {
        if (inOpenBoxPanel.OpenBoxTypeNow != EItemType.GoldBox &&
            inOpenBoxPanel.OpenBoxTypeNow != EItemType.SliverBox &&
            inOpenBoxPanel.OpenBoxTypeNow != EItemType.BronzeBox)
        {
            return;
        }

        SetChestIamge(inOpenBoxPanel.OpenBoxTypeNow);
    }

    /// <summary>
    /// Each box type maps to its own set of three numbered sprites; any other type leaves the
    /// current sprites unchanged.
    /// </summary>
    public void SetChestIamge(EItemType inChestType)
    {
        if (inChestType == EItemType.GoldBox)
        {
            Chest.sprite = SpriteHelper.GetUISprite("chest04");
            ChestOpen.sprite = SpriteHelper.GetUISprite("chest04Open");
            ChestOpen01.sprite = SpriteHelper.GetUISprite("chest04Open01");
        }
        else if (inChestType == EItemType.SliverBox)
        {
            Chest.sprite = SpriteHelper.GetUISprite("chest03");
            ChestOpen.sprite = SpriteHelper.GetUISprite("chest03Open");
            ChestOpen01.sprite = SpriteHelper.GetUISprite("chest03Open01");
        }
        else if (inChestType == EItemType.BronzeBox)
        {
            Chest.sprite = SpriteHelper.GetUISprite("chest02");
            ChestOpen.sprite = SpriteHelper.GetUISprite("chest02Open");
            ChestOpen01.sprite = SpriteHelper.GetUISprite("chest02Open01");
        }
        else if (inChestType == EItemType.DiamondBox)
        {
            Chest.sprite = SpriteHelper.GetUISprite("chest05");
            ChestOpen.sprite = SpriteHelper.GetUISprite("chest05Open");
            ChestOpen01.sprite = SpriteHelper.GetUISprite("chest05Open01");
        }
    }

	/// <summary>
	/// Runs on every show, so the button is locked again and the animation restarts each time.
	/// </summary>
	void OnEnable()
	{
        Button.interactable = false;
        StartCoroutine(Play());
	}

	public override void ClosePanel ()
	{
		base.ClosePanel ();

        if(GetBoxMode == false)
        {
            // Returning here also skips the tutorial event at the end.
            if(GameManager.GetFramework<TutorialManager>().IsTutorialFinished == false)
            {
                return;
            }
            
            SummonPanel summonPanel           = CanvasControl.Instance.FindPanel<SummonPanel>();
            
            // With extra currency, both format slots are filled with empty strings and the
            // currency is passed to the message box; otherwise the item's name and its count
            // (count 3 gives "x3") fill them.
            if(summonPanel.AdditionalCurreny != Currency.Zero)
            {
                string message  = string.Format(WelviraLocalization.Localize("SUMMON_IS_ADDITIONAL"), string.Empty, string.Empty);
                MessageBox.Instance.ShowMessage(string.Empty, message, summonPanel.AdditionalCurreny, null);
            }
            else
            {
                string message  = string.Format(WelviraLocalization.Localize("SUMMON_IS_ADDITIONAL"), summonPanel.AdditionalItem.ItemTableData.LocalName, "x" + summonPanel.AdditionalItem.Count);
                MessageBox.ShowMessage(string.Empty, message, null);
            }
        }
        else
        {
            // Cleared so the next opening checks OpenBoxPanel standby again.
            GetBoxMode = false;
        }
		
        // Unity's SendMessage calls a method with this name on the components of the GameManager
        // instance's GameObject.
        GameManager.Instance.SendMessage("EventTutorialOpenBox");
	}
}
