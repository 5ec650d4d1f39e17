/*
 * Shows one PVP object as a UI element: a role model, a block or main castle sprite, or a
 * container prefab, each under its own child placeholder. Refresh destroys what the previous
 * object created, hides all placeholders and then shows the one that matches the object's type.
 * Clear does the same teardown and hides the whole element. Roles can only be shown after
 * stRoleInfoSource has been filled, because their model comes from the matching role info.
 */
using System;
using System.Collections.Generic;
using SyreVik;
using SyreVik.Util;
using Role;
using SmoothMoves;
using UnityEngine;
using Util;

public class PvpObjectUI : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; while it is null, every role lookup returns null.
    /// </summary>
    public static List<RoleInfo> stRoleInfoSource;

    public Transform RolePlace;
    public UnityEngine.UI.Image BlockImage;
    public Transform ContainerPlace;

    public Pvp.PvpObjectData _data;

    private BoneAnimation _roleObject;
    private BlockContainerUI _containerUi;

    public static RoleInfo GetRefRolInfo(string inType)
    {
        // Matches the object's Id against RoleInfo.Type and returns the first match or null.
        return PvpObjectUI.stRoleInfoSource == null ? null : PvpObjectUI.stRoleInfoSource.Find(x => x.Type == inType);
    }

    public void DeactiveAll()
    {
        this.RolePlace.gameObject.SetActive(false);
        this.BlockImage.gameObject.SetActive(false);
        this.ContainerPlace.gameObject.SetActive(false);
    }

    public void Clear()
    {
        this._data = null;

        if (this._roleObject != null)
        {
            UnityEngine.Object.Destroy(this._roleObject.gameObject);
            this._roleObject = null;
        }

        if (this._containerUi != null)
        {
            UnityEngine.Object.Destroy(this._containerUi.gameObject);
            this._containerUi = null;
        }

        this.gameObject.SetActive(false);
    }

    public void Refresh(Canvas inReferenceCanvas, Pvp.PvpObjectData inData)
    {
        // Refreshing with the same role object again keeps the loaded model and skips the reload;
        // other types are rebuilt on every call.
        if (inData != null && this._data == inData && this._data.Type == Pvp.EPvpObjectType.Role)
        {
            return;
        }
        this._data = inData;
        if (this._data == null)
        {
            // A null object hides the element. The previous instances are not destroyed here, only
            // by a later Refresh or Clear.
            this.gameObject.SetActive(false);
            return;
        }
        // Earlier instances are destroyed first, so a change of type never leaves two visuals
        // attached.
        if (this._roleObject != null)
        {
            UnityEngine.Object.Destroy(this._roleObject.gameObject);
            this._roleObject = null;
        }
        if (this._containerUi != null)
        {
            UnityEngine.Object.Destroy(this._containerUi.gameObject);
            this._containerUi = null;
        }
        this.DeactiveAll();
        // Types without a case, such as traps, end with every placeholder hidden.
        switch (this._data.Type)
        {
            case Pvp.EPvpObjectType.Role:
                this.RefreshRole(inReferenceCanvas, this._data);
                break;
            case Pvp.EPvpObjectType.Block:
                this.RefreshBlock(this._data);
                break;
            case Pvp.EPvpObjectType.ElementContainer:
            case Pvp.EPvpObjectType.SeedContainer:
                this.RefreshContainer(inReferenceCanvas, this._data);
                break;
            case Pvp.EPvpObjectType.MainCastle:
                this.RefreshMainCastle(this._data);
                break;
        }
    }

    public void RefreshRole(Canvas inReferenceCanvas, Pvp.PvpObjectData inData)
    {
        // The placeholder is shown before the lookups, so if a lookup fails it stays active but
        // empty.
        this.RolePlace.gameObject.SetActive(true);
        var rInfo = GetRefRolInfo(inData.Id);
        if (rInfo == null)
        {
            Debug.LogError("GetRole(" + inData.Id + ") failed.");
            return;
        }
        var roleModelPath = "Prefabs/Role/" + rInfo.RoleTableData.Model;
        this._roleObject = ResourceHelper.Load<BoneAnimation>(roleModelPath);

        if (this._roleObject == null)
        {
            UnityEngine.Debug.LogWarning("GameStageManager:Load Role Model [" + roleModelPath + "] failed.");
            return;
        }

        // Passing false keeps the prefab's local transform values relative to RolePlace rather
        // than its world position; the position is then set to zero.
        this._roleObject.transform.SetParent(this.RolePlace, false);
        this._roleObject.transform.localPosition = new Vector3(0f, 0f, 0f);

        // Skinned mesh renderers are not drawn in canvas order. Each one copies the canvas's
        // layer, sorting layer and sorting order so it draws together with that canvas, and the
        // true argument includes inactive children.
        var rs = this._roleObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (var r in rs)
        {
            r.gameObject.layer = inReferenceCanvas.gameObject.layer;
            r.sortingLayerName = inReferenceCanvas.sortingLayerName;
            r.sortingOrder = inReferenceCanvas.sortingOrder;
        }
    }

    public void RefreshBlock(Pvp.PvpObjectData inData)
    {
        this.BlockImage.gameObject.SetActive(true);
        // The block sprite takes two lookups: level to block id in the PVP block table, then block
        // id to sprite name in the general block table.
        var pvpTableData = PvpBlockTableData.GetTableData(inData.Level);
        if (pvpTableData == null)
        {
            // When a lookup fails, the image stays active with whatever sprite it showed last.
            Debug.LogError("PvpObjectUI RefreshBlock ,PvpBLockTableData Level:" + inData.Level + " not found.");
            return;
        }
        var blockData = BlockTableData.GetTableDataByBlockID(pvpTableData.BlockId);
        if (blockData == null)
        {
            Debug.LogError("PvpObjectUI RefreshBlock,BlockTableData Id:" + pvpTableData.BlockId + " not found.");
            return;
        }

        BlockImage.sprite = SpriteHelper.GetMapSprite(blockData.SpriteName);
    }

    public void RefreshMainCastle(Pvp.PvpObjectData inData)
    {
        // The main castle uses the block image rather than a placeholder of its own.
        this.BlockImage.gameObject.SetActive(true);
        var pvpTableData = PvpMainCastleTableData.GetTableData(inData.Level);
        if (pvpTableData == null)
        {
            Debug.LogError("PvpObjectUI RefresMainCastle,PvpMainCastleTableData Level:" + inData.Level + " not found.");
            return;
        }
        BlockImage.sprite = SpriteHelper.GetMapSprite(pvpTableData.SpriteName);
    }

    public void RefreshContainer(Canvas inReferenceCanvas, Pvp.PvpObjectData inData)
    {
        this.ContainerPlace.gameObject.SetActive(true);
        // The row is keyed by element type and level, and seed containers pass ElementType None.
        var pvpTableData = PvpContainerTableData.GetTableData(inData.ElementType, inData.Level);
        if (pvpTableData == null)
        {
            Debug.LogError("PvpObjectUI RefreshContainer, PvpContainerTableData Level:" + inData.Level + ",Element:" + inData.ElementType + " not found.");
            return;
        }

        this._containerUi = ResourceHelper.Load<BlockContainerUI>(pvpTableData.PrefabName);
        if (this._containerUi == null)
        {
            Debug.Log("PvpObjectUI RefreshContianer, Prefab:" + pvpTableData.PrefabName + " not found.");
            return;
        }

        // The container is parented under ContainerPlace before it refreshes with the canvas.
        this._containerUi.transform.SetParent(this.ContainerPlace, false);
        this._containerUi.Refresh(inData, inReferenceCanvas);
    }
}
