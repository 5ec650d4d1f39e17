/*
 * Sets a PvP container's content sprite and fill level from its PvpObjectData. It then copies the
 * reference canvas's layer and sorting onto every renderer, so the sprites draw with that canvas.
 */
using Item;
using Pvp;
using UnityEngine;

// A PvP container's look (prefab PvpContainerTableData.PrefabName): what it holds and how full it is,
// in the map editor (sorted with its canvas) and on the PvP board.
public class BlockContainerUI : MonoBehaviour
{
    public SpriteRenderer ContentSprite;
    public GameObject EmptyObject;
    public GameObject HalfObject;
    public GameObject FullObject;

    private EBlockContainerStatus _status;

    public EBlockContainerStatus Status
    {
        get { return _status; }
        set
        {
            // Exactly one of the three objects is active, matching Empty, Half or Full.
            _status = value;
            EmptyObject.SetActive(_status == EBlockContainerStatus.Empty);
            HalfObject.SetActive(_status == EBlockContainerStatus.Half);
            FullObject.SetActive(_status == EBlockContainerStatus.Full);
        }
    }

    public void SetContentSprite(string inSpriteName)
    {
        ContentSprite.sprite = Util.SpriteHelper.GetItemSprite(inSpriteName);
    }

    public void Refresh(PvpObjectData inData, Canvas inReferenceCanvas)
    {
        // 種子容器顯示生產中的種子, 元素容器顯示其元素
        string contentSpriteName = string.Empty;
        if (inData.Type == EPvpObjectType.SeedContainer)
        {
            // A seed container shows the seed item's sprite only while producing or waiting for
            // harvest. In any other state, or when a table row is missing, the sprite name stays
            // empty.
            if (inData.Status == EPvpObjectStatus.InProduction || inData.Status == EPvpObjectStatus.WaitForHarvest)
            {
                PvpSeedTableData seedTableData = PvpSeedTableData.GetTableData(inData.ProductInfo.SeedId);
                ItemTableData itemTableData = seedTableData == null ? null : ItemTableData.GetTableData(seedTableData.SeedItemId);
                if (itemTableData != null)
                {
                    contentSpriteName = itemTableData.SpriteName;
                }
            }
        }
        else
        {
            // Other containers use the element's item id as the sprite name.
            contentSpriteName = ItemTableData.GetElementItemId(inData.ElementType);
        }

        SetContentSprite(contentSpriteName);
        Status = inData.GetContainerStatus;

        // The true argument includes inactive children, so the objects hidden now get the same
        // layer and sorting and are ready when the status changes.
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.gameObject.layer = inReferenceCanvas.gameObject.layer;
            r.sortingLayerName = inReferenceCanvas.sortingLayerName;
            r.sortingOrder = inReferenceCanvas.sortingOrder;
        }
    }
}
