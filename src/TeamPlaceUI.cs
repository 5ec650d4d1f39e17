/*
 * Shows one team slot: the role's stamina, level, stars and rank frame, the skill icon that
 * matches the slot type, and a role model loaded from a prefab and placed under RoleLocate.
 * Refresh skips the full rebuild when a role of the same type is shown again and only refreshes
 * the RoleUi fields. An empty slot hides the stamina and skill widgets, clears the name and shows
 * only the lowest rank frame. The model's renderer copies the layer and sorting settings of the
 * owning panel's canvas, and AfterPanelResorted applies them again when the panels are reordered.
 */
using SyreVik.UUI;
using SmoothMoves;
using UnityEngine;
using UnityEngine.UI;
using Util;

/// <summary>
/// 隊伍清單節點UI
/// </summary>
public class TeamPlaceUI : MonoBehaviour
{
    /// <summary>
    /// 隊伍節點類別
    /// </summary>
    public enum EPlaceType
    {
        Leader,// 隊長類別
        Member,// 隊伍成員類別
    }

    /// <summary>
    /// 清單1 - 角色UI
    /// </summary>
    public RoleUI RoleUi;

    /// <summary>
    /// 隊伍節點類別
    /// </summary>
    public EPlaceType Type;
    // 以下為介面物件
    public Image SkillImage;
    public Image DigStaBg;
    public Text RoleLevelText;
    public Text DigStaText;

    /// <summary>
    /// Parent transform that the loaded role model is attached to.
    /// </summary>
    public Transform RoleLocate;

    /// <summary>
    /// 角色資訊
    /// </summary>
    private Role.RoleInfo _roleInfo;

    /// <summary>
    /// 角色模型容器
    /// </summary>
    private BoneAnimation _boneAnimation;

    /// <summary>
    /// 刷新UI資訊
    /// </summary>
    /// <param name="inRoleInfo">角色資訊</param>
    /// <param name="inPanel">當前所在面板</param>
    public void Refresh(Role.RoleInfo inRoleInfo, BaseUiPanel inPanel)
    {
        // For a role of the same type as before, only the level, stars and RoleUi are refreshed;
        // the existing model, skill icon and stamina text stay as they are.
        if (this._roleInfo != null && inRoleInfo != null && this._roleInfo.Type == inRoleInfo.Type)
        {
            if (this.RoleUi != null)
            {
                this.RefreshRoleUi();
            }
            return;
        }
        this._roleInfo = inRoleInfo;
        var hasData = this._roleInfo != null;

        if (this.DigStaBg != null)
        {
            this.DigStaBg.gameObject.SetActive(hasData); 
        }
        if (this.SkillImage != null)
        {
            this.SkillImage.gameObject.SetActive(hasData);    
        }

        // The old model is hidden first so an empty slot shows none; when there is data, it is
        // destroyed and replaced below.
        if (this._boneAnimation != null)
        {
            this._boneAnimation.gameObject.SetActive(false);
        }
        
        // 無角色資訊時
        if (!hasData)
        {
            // 清空角色名字-節點是非數值類別
            if (this.RoleUi.NameText != null)
            {
                this.RoleUi.NameText.text = string.Empty; 
            }

            // 關閉稀有度顯示特效(全部關閉)
            for (var i = 0; i < this.RoleUi.RankFrames.Count; i++)
            {
                this.RoleUi.RankFrames[i].SetActive(false); 
            }
            // 開啟最低階稀有度顯示特效
            this.RoleUi.RankFrames[0].SetActive(true);
            
            this.RoleUi.StarUI.gameObject.SetActive(false); 
            
            return;
        }

        // Stamina is floored before display, so 12.8 shows as 12.
        this.DigStaText.SetLabel(Mathf.FloorToInt(this._roleInfo.Stamina).ToString()); 

        // 根據類別取得角色技能
        var info = this.Type == EPlaceType.Leader ? this._roleInfo.ActiveSkill : this._roleInfo.PartnerSkill;

        if (this.SkillImage != null)
        {
            this.SkillImage.sprite = Util.SpriteHelper.GetSkillSprite(info.SkillTableData.SpriteName); 
        }

        // 刷新角色ManualUI
        if (this.RoleUi != null)
        {
            this.RefreshRoleUi();
        }

        // 刷新角色模型
        if (this._boneAnimation != null)
        {
            // Destroying the old model before loading keeps a single model under RoleLocate.
            Destroy(this._boneAnimation.gameObject); 
        }
        // The prefab path is Prefabs/Role/ followed by the model name from the role's level table
        // data; if the load fails, _boneAnimation stays null and no model is shown.
        this._boneAnimation = SyreVik.Util.ResourceHelper.Load<BoneAnimation>("Prefabs/Role/" + this._roleInfo.RoleLevelTableData.Model);
        if (this._boneAnimation != null)
        {
            // worldPositionStays is false, so the prefab keeps its own local placement relative to
            // RoleLocate.
            this._boneAnimation.transform.SetParent(this.RoleLocate.transform, false); 
        }
        // Sorting is applied right after parenting so the new model draws at the same order as the
        // panel canvas.
        this.ResorteRole(inPanel);
    }

    private void RefreshRoleUi()
    {
        // Shows the level with an LV prefix, for example LV12.
        this.RoleLevelText.SetLabel("LV" + this._roleInfo.Level);
        this.RoleUi.StarUI.gameObject.SetActive(true);
        this.RoleUi.Refresh(new RoleUIData()
        {
            Role = this._roleInfo,
            TableData = this._roleInfo.RoleTableData
        });
    }

    /// <summary>
    /// 在PANEL重排序後需要做調整
    /// </summary>
    /// <param name="inPanel"></param>
    public void AfterPanelResorted(BaseUiPanel inPanel)
    {
        // 重新排序模型層級
        this.ResorteRole(inPanel);
    }

    /// <summary>
    /// 重新排序角色模型
    /// </summary>
    /// <param name="inPanel"></param>
    private void ResorteRole(BaseUiPanel inPanel)
    {
        // Only a SkinnedMeshRenderer on the model's root object is adjusted; without one, nothing
        // changes.
        if (this._boneAnimation != null)
        {
            SkinnedMeshRenderer renderer = this._boneAnimation.GetComponent<SkinnedMeshRenderer>();
            Canvas canvas = inPanel.PanelCanvas;

            if (renderer != null)
            {
                renderer.gameObject.layer = canvas.gameObject.layer;
                renderer.sortingLayerName = canvas.sortingLayerName;
                renderer.sortingOrder = canvas.sortingOrder;
            }
        }
    }
}
