/*
 * Draws one item cell from an ItemData and a set of style bits. Every Refresh overload ends in
 * Refresh(int), which stores the style and redraws. The icon and quality frame are always drawn;
 * the quality background, name, count, level stars and enhance controls each appear only when
 * their bit is set. The three buttons only pass this cell to the callback the owner assigned.
 */
using System;
using Item;
using SyreVik.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具格子：圖示、品質外框，依顯示樣式再加上名稱、數量、強化等級與強化素材的加減按鈕。
/// </summary>
public class ItemUI : MonoBehaviour
{
    /// <summary>
    /// 顯示樣式，可組合；呼叫者也直接傳數字（如 4、5；EquipSlotUI 的 72 = ShowLevel 加上圖示不理會的尺寸位元）。
    /// </summary>
    [Flags]
    public enum UiStyle
    {
        ShowId = 0,         // 只有圖示與外框
        ShowQuality = 1,    // 品質底圖
        ShowName = 2,       // 名稱
        ShowCount = 4,      // 數量
        ShowLevel = 8,      // 強化等級星星
        Enhance = 16,       // 強化素材：已選/擁有數量與加減按鈕
        ShowIdLevelBg = ShowQuality | ShowLevel,
    }

    public enum EShowType
    {
        /// <summary>
        /// Equals 5, the same bits as ShowQuality | ShowCount.
        /// </summary>
        Drop = (int)(UiStyle.ShowQuality | UiStyle.ShowCount),   // 掉落、開寶箱所得
    }

    public Image Icon;
    public Image FrameImage;
    public GameObject QualityBg;
    public Text NameText;
    public Text CountText;
    public ItemLevelUI LevelUI;
    public GameObject EnhanceRoot;
    public Text EnhanceCountText;
    public GameObject EnhanceReduceButton;

    public Action<ItemUI> OnButtonClickCb;
    public Action<ItemUI> OnEnhanceAddItemCb;
    public Action<ItemUI> OnEnhanceReduceItemCb;

    public int EnhanceCount;

    private UiStyle _style = UiStyle.ShowId;

    public ItemData Data { get; set; }

    public ItemTableData TableData
    {
        // Null-safe accessors: with no Data they give null or an empty string.
        get { return Data == null ? null : Data.ItemTableData; }
    }

    public string Id
    {
        get { return Data == null ? string.Empty : Data.Id; }
    }

    public string Name
    {
        get { return TableData == null ? string.Empty : TableData.Name; }
    }

    public string LocalName
    {
        get { return TableData == null ? string.Empty : TableData.LocalName; }
    }

    public void Refresh(string inItemId, int inStyle)
    {
        // Fetches the ItemData for the id from ItemManager before drawing.
        Data = GameManager.GetFramework<ItemManager>().GetItemData(inItemId);
        Refresh(inStyle);
    }

    public void Refresh(string inItemId, UiStyle inStyle)
    {
        Refresh(inItemId, (int)inStyle);
    }

    public void Refresh(ItemData inData, int inStyle)
    {
        Data = inData;
        Refresh(inStyle);
    }

    public void Refresh(EShowType inShowType)
    {
        Refresh((int)inShowType);
    }

    public void Refresh(UiStyle inStyle)
    {
        Refresh((int)inStyle);
    }

    public void Refresh(int inStyle)
    {
        _style = (UiStyle)inStyle;
        Refresh();
    }

    public void Refresh()
    {
        // Without Data the cell keeps whatever it last drew.
        if (Data == null)
        {
            Debug.LogWarning("ItemUI refresh, but Data is null.");
            return;
        }

        ItemTableData tableData = TableData;
        Icon.sprite = Util.SpriteHelper.GetItemSprite(tableData.SpriteName);
        // The frame sprite name carries the quality, e.g. Qualty 3 uses "icon_frame_3".
        FrameImage.sprite = Util.SpriteHelper.GetItemSprite("icon_frame_" + tableData.Qualty);
        QualityBg.SetActive(HasStyle(UiStyle.ShowQuality));

        NameText.gameObject.SetActive(HasStyle(UiStyle.ShowName));
        NameText.text = tableData.LocalName;

        CountText.gameObject.SetActive(HasStyle(UiStyle.ShowCount));
        // Count reads "x" plus the number, e.g. "x12".
        CountText.text = "x" + Data.Count;

        LevelUI.gameObject.SetActive(HasStyle(UiStyle.ShowLevel));

        EnhanceRoot.SetActive(HasStyle(UiStyle.Enhance));
        // The enhance text is written only when that bit is set.
        if (HasStyle(UiStyle.Enhance))
        {
            RefreshEnHance();
        }
    }

    public void RefreshLevel(int inLevel, int inMaxLevel)
    {
        LevelUI.Refresh(inLevel, inMaxLevel);
    }

    // 強化素材已選的數量
    public void RefreshEnHance()
    {
        // Shows selected over owned, e.g. 2 chosen of 5 reads "2/5", and hides the reduce button
        // at 0; the owner, not this cell, changes EnhanceCount.
        EnhanceCountText.text = EnhanceCount + "/" + Data.Count;
        EnhanceReduceButton.SetActive(EnhanceCount > 0);
    }

    public void OnButtonClicked()
    {
        if (OnButtonClickCb != null)
        {
            OnButtonClickCb(this);
        }
    }

    public void OnEnhanceAddButtonClicked()
    {
        if (OnEnhanceAddItemCb != null)
        {
            OnEnhanceAddItemCb(this);
        }
    }

    public void OnEnhanceReduceButtonClicked()
    {
        if (OnEnhanceReduceItemCb != null)
        {
            OnEnhanceReduceItemCb(this);
        }
    }

    private bool HasStyle(UiStyle inStyle)
    {
        // Every bit of inStyle must be present, e.g. style 5 has ShowCount but not ShowName;
        // ShowId is 0, so it always counts as present.
        return (_style & inStyle) == inStyle;
    }
}
