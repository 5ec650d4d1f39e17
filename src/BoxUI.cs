/*
 * Drives one end-of-stage chest. Refresh sets its type, locks it and shows the key and diamond
 * cost. OpenBox starts a coroutine that plays the open animation and then swaps in the open
 * sprite. Status moves from Lock to Opening to Open, and only a locked box can start opening.
 */
using System.Collections;
using Item;
using SyreVik.Util;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 關卡結束時的寶箱（金、銀、銅）：以鑰匙開啟，鑰匙不足時改以鑽石開啟。
/// </summary>
public class BoxUI : MonoBehaviour
{
    public enum BoxStatus
    {
        Lock,
        Opening,
        Open,
    }

    // 每把不足的鑰匙折合的鑽石
    public const int DiamondPerKey = 10;

    // 依序顯示寶箱時各用一個音效聲道，面板在顯示前歸 0
    public static int SoundChannel;

    public Image BoxImage;
    public Animator Animator;
    public GameObject CostRoot;
    public Text KeyCostText;
    public Image DiamondNeedImage;
    public Text DiamondText;

    public EItemType Type { get; private set; }

    public BoxStatus Status { get; private set; }

    public bool IsOpen
    {
        get { return Status == BoxStatus.Open; }
    }

    public bool IsOpening
    {
        get { return Status == BoxStatus.Opening; }
    }

    // 開啟所需的鑰匙數
    public string KeysText
    {
        get { return KeyCostText.text; }
    }

    /// <summary>
    /// Gold costs 3 keys, Sliver 2, and any other type 1.
    /// </summary>
    public static int GetKeyCost(EItemType inType)
    {
        switch (inType)
        {
            case EItemType.GoldBox: return 3;
            case EItemType.SliverBox: return 2;
            default: return 1;
        }
    }

    public static int GetDiamondCost(EItemType inType)
    {
        // The diamond price is the full key cost times DiamondPerKey, for example 30 for a gold
        // box, no matter how many keys the player holds.
        return GetKeyCost(inType) * DiamondPerKey;
    }

    public void Refresh(EItemType inType, int inKeys)
    {
        Type = inType;
        // Refresh always resets to Lock, even on a box that was already open.
        Status = BoxStatus.Lock;
        BoxImage.sprite = Util.SpriteHelper.GetUISprite(GetSpriteName());
        RefreshCost(inKeys);
    }

    public void RefreshCost(int inKeys)
    {
        CostRoot.SetActive(Status == BoxStatus.Lock);
        KeyCostText.text = GetKeyCost(Type).ToString();
        // The diamond marker appears when keys fall short; holding 2 keys for a gold box (cost 3)
        // shows it.
        DiamondNeedImage.gameObject.SetActive(inKeys < GetKeyCost(Type));
        DiamondText.text = GetDiamondCost(Type).ToString();
    }

    public void PlaySound()
    {
        // Each call plays on the current channel and then advances it, so boxes shown in turn each
        // get their own channel.
        UISound.Play(SoundChannel, "chest_appear");
        SoundChannel++;
    }

    public void OpenBox()
    {
        // Calls while the box is opening or already open are ignored.
        if (Status != BoxStatus.Lock)
        {
            return;
        }
        Status = BoxStatus.Opening;
        CostRoot.SetActive(false);
        StartCoroutine(ProcessOpen());
    }

    private IEnumerator ProcessOpen()
    {
        Animator.Play("open");
        UISound.Play("rrd_open_treasure");
        // Status stays Opening until the animation ends. The open sprite name is the closed name
        // plus "Open", for example chest04Open.
        yield return AnimatorHelper.WaitAnimationEnd(Animator);
        BoxImage.sprite = Util.SpriteHelper.GetUISprite(GetSpriteName() + "Open");
        Status = BoxStatus.Open;
    }

    private string GetSpriteName()
    {
        switch (Type)
        {
            case EItemType.GoldBox: return "chest04";
            case EItemType.SliverBox: return "chest03";
            default: return "chest02";
        }
    }
}
