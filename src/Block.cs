/*
 * Represents one cell of the dig map. Its table data sets Life and category, which decide the
 * sprite, collider, mist and crack shown, and the cell can also host a monster, boss or PvP object
 * through HoldControl. Reset is the entry point when a cell is reused: BlockStatusReset clears
 * states, handlers, effects and any held object and binds the grid node, assigning BlockTableData
 * reruns ResetSprite, and the category from BlockInfoData picks what gets spawned. BeDug applies
 * damage, and ProcessBlockBroken finishes the visuals and drops once the block breaks.
 */
using UnityEngine;
using System.Collections.Generic;
using Item;
using System;
using Game;
using Role;
using Drop;
using Game.Character;
using Game.Monster;
using Pvp;
using UI;
using SyreVik.UUI;
using SyreVik.Util;
using SyreVik.Framework;
using System.Collections;
using SyreVik.Localization;
using GameStage;

public class Block : MonoBehaviour
{
    /// <summary>
    /// Per-cell placement data: Reset reads its Category, the PvP spawns use its BlockID as the
    /// role or object key, and BlockBehavior reads its DropList.
    /// </summary>
    public BlockInfoData BlockInfoData;

    private PvpMatchManager _pvpMatchManager = null;

    /// <summary>
    /// Looked up from the framework on first access and cached; the lookup repeats on later reads
    /// while it still returns null.
    /// </summary>
    public PvpMatchManager PvpMatchManager
    {
        get
        {
            if (_pvpMatchManager == null)
            {
                _pvpMatchManager = GameManager.GetFramework<PvpMatchManager>();
            }

            return _pvpMatchManager;
        }
    }

    /// <summary>
    /// True when table data exists and names a non-empty Section; BeDug then treats a zero-Life
    /// block as a door rather than breaking it, and ResetSprite shows the locked door sprite.
    /// </summary>
    public bool IsPortal
    {
        get
        {
            return (BlockTableData != null && BlockTableData.Section != string.Empty);
        }
    }

    /// <summary>
    /// Remaining hit points. Above zero the block counts as blocked and shows a crack once dug; at
    /// zero or below it is open unless undiggable. Seeded by the BlockTableData setter and lowered
    /// only by BeDug.
    /// </summary>
    public int Life;

    /// <summary>
    /// Block ID of the empty space entry, assigned before the role and container spawns so the cell
    /// itself turns into open space.
    /// </summary>
    private const string SPACEBLOCKID = "1";

    private BlockTableData _blockTableData;
    public BlockTableData BlockTableData { 
        get
        {
            return _blockTableData;
        }
        set
        {
            // Assigning table data resets Life and reruns ResetSprite, so a Life change made
            // before an assignment is lost. A null value is stored but leaves Life and the visuals
            // as they were. Monster cells get Life 0, so the cell counts as dug out and the
            // spawned monster blocks it through HoldControl instead.
            _blockTableData = value;
            if (BlockTableData == null)
                return;

            Life = _blockTableData.Life;
            if (_blockTableData.Category == EBlockCategory.MONSTER)
                Life = 0;

            ResetSprite();
        }
    }

    public string ID = string.Empty;

    /// <summary>
    /// Raised by the IsFire, IsVined and IsFreeze setters on every assignment, even when the value
    /// does not change; BlockStatusReset clears all three.
    /// </summary>
    public Action<Block,bool> OnFireStateChangedNotify;
    public Action<Block, bool> OnVinedStateChangedNotify;
    public Action<Block, bool> OnFreezeStateChangedNotify;

    public Node GridNode;
    public SpecialBlock Special;
    public Vector2 Locate;
    public SpriteRenderer BlockSprite;
    public GameObject SpriteSubObject;
    public SpriteRenderer BlockMist;
    public SpriteRenderer BlockCrack;
    public GameObject BlockFreeze;
    public SpriteRenderer CubeFreeze;
    public SpriteRenderer CubeIce;
    public SpriteRenderer BlockVined;
    public ParticleSystem FireWall;

    public BlockGenerator BlockGenerator;
    public Animator BlockAnimator;

    public GameObject BlockFX;

    public bool IsFreeze
    {
        get
        {
            return BlockFreeze.activeSelf;
        }
        set
        {
            BlockFreeze.SetActive(value);
            // Freezing picks the overlay by Life: an intact block with Life 3 shows CubeFreeze, a
            // dug-out one with Life 0 shows CubeIce. Unfreezing only hides the whole BlockFreeze
            // object.
            if (value)
            {
                BlockAnimator.enabled = true;
                CubeFreeze.gameObject.SetActive(Life > 0);
                CubeIce.gameObject.SetActive(Life <= 0);
            }
            if (OnFreezeStateChangedNotify != null) OnFreezeStateChangedNotify(this, value);
        }
    }

    public string VinedBuffId;
    public int VinedBuffLevel;
    public bool IsVined
    {
        get
        {
            return BlockVined.gameObject.activeSelf;
        }
        set
        {
            BlockVined.gameObject.SetActive(value);
            if (value)
            {
                BlockAnimator.enabled = true;
            }
            if (OnVinedStateChangedNotify != null) OnVinedStateChangedNotify(this, value);
        }
    }

    public bool IsFire
    {
        get
        {
            return FireWall.gameObject.activeSelf;
        }
        set
        {
            if (FireWall != null)
            {
                FireWall.gameObject.SetActive(value);
            }
            if (OnFireStateChangedNotify != null) OnFireStateChangedNotify(this,value);
        }
    }

    public bool IsAnyState
    {
        get
        {
            return IsFire || IsVined || IsFreeze;
        }
    }

    /// <summary>
    /// Blocked when the cell holds a role or PvP object, is frozen, still has Life, or is flagged
    /// undiggable. The checks run in that order, so CantDig and its table read are reached only
    /// when the earlier checks are false.
    /// </summary>
    public bool IsBlocked
    {
        get
        {
            if (HoldControl != null)
                return true;
            if (IsFreeze)
                return true;

            if (Life > 0)
                return true;

            if (CantDig)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Shows or hides the main sprite together with its optional sub-object, which BlockStatusReset
    /// shrinks to zero scale.
    /// </summary>
    public bool BlockSpriteEnable
    {
        get
        {
            return BlockSprite.gameObject.activeSelf;
        }
        set
        {
            BlockSprite.gameObject.SetActive(value);
            if (SpriteSubObject != null)
            {
                SpriteSubObject.SetActive(value);
            }
        }
    }

    [HideInInspector]
    public GameObject PlugObject;
    /// <summary>
    /// Mist hides the cell: OnBlockClicked ignores it and Open is false. OnMistTurnOffNotify fires
    /// only on a change from true to false, before the mist object is hidden. ResetSprite turns
    /// mist back on by activating the object directly, so no event fires there.
    /// </summary>
    public bool Mist
    {
        get
        {
            return BlockMist.gameObject.activeSelf;
        }
        set
        {
            if (BlockMist.gameObject.activeSelf && !value && OnMistTurnOffNotify != null) OnMistTurnOffNotify();
            BlockMist.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Open means dug out, unmisted and diggable; unlike IsBlocked it ignores freeze and held
    /// objects.
    /// </summary>
    public bool Open
    {
        get
        {
            return Life <= 0 && !Mist && !CantDig;
        }
    }

    public bool Ladder
    {
        get
        {
            // A block counts as a ladder when its visible sprite is named exactly "stairs"; that
            // sprite comes from the style table in SetBlockSpriteAndFX.
            return BlockSpriteEnable && BlockSprite.sprite.name == "stairs";
        }
        set
        {

        }
    }

    /// <summary>
    /// This and the properties below read BlockTableData directly, so they need it assigned.
    /// </summary>
    public bool CantDig
    {
        get
        {
            return BlockTableData.CantDig;
        }
    }

    public bool IsEmptyBlockType
    {
        get
        {
            return BlockTableData.Category == EBlockCategory.SPACE;
        }
    }

    public string Type
    {
        get
        {
            return BlockTableData.Type;
        }
    }

    public EBlockCategory BlockCategory
    {
        get
        {
            return BlockTableData.Category;
        }
    }

    /// <summary>
    /// Looks up the monster table data by ID and returns silently when none is found.
    /// </summary>
    private void SpawnMonster(string inMonsterID, BlockGenerator inBlockGenerator, bool inIsBoss = false)
    {
        MonsterTableData itsMonsterTableData = MonsterTableData.GetTableData(inMonsterID);
        if (itsMonsterTableData == null)
            return;
        SpawnMonster(itsMonsterTableData, inIsBoss);
    }

    /// <summary>
    /// Turns the cell into empty space, then places the defender's role from the match data as a
    /// sibling of the block. It sits at the grid node position shifted down 87 and forward to z -1,
    /// is turned 180 degrees about Y, and takes the leader role's layer. The role becomes
    /// HoldControl, so IsBlocked is true while it stands here, and the stage is told of the spawn.
    /// </summary>
    private void SpawnPvpRole(PvpMatchData inMatchData)
    {
        BlockTableData = global::BlockTableData.GetTableDataByBlockID(SPACEBLOCKID);

        RoleInfo roleInfo = inMatchData.GetRole(BlockInfoData.BlockID);
        if (roleInfo == null)
        {
            Debug.LogError("GetRole(" + BlockInfoData.BlockID + ") failed.");
            return;
        }

        string rolePath = "Prefabs/Role/" + roleInfo.RoleTableData.Model;
        SmoothMoves.BoneAnimation roleObject = ResourceHelper.Load<SmoothMoves.BoneAnimation>(rolePath);
        if (roleObject == null)
        {
            UnityEngine.Debug.LogWarning("GameStageManager:Load Role Model [" + rolePath + "] failed.");
            return;
        }
        
        PvpRoleControl control = roleObject.gameObject.AddComponent<PvpRoleControl>();
        roleObject.transform.SetParent(transform.parent, false);
        roleObject.transform.localPosition = new Vector3(GridNode.Position.x, GridNode.Position.y - 87, -1);
        roleObject.transform.Rotate(Vector3.up, 180f);
        roleObject.gameObject.layer = GameStageManager.Instance.LeaderRole.gameObject.layer;
        control.RoleBoneAnimation = roleObject;
        control.RoleData = new CharacterRoleData(roleInfo);
        // The defender map's record for this role type is fetched or created, and the control
        // works on that record.
        control.PvpObjectData = inMatchData.DefenderPvpData.MapData.AllObjects.GetOrCreateRoleData(roleInfo.Type);
        HoldControl = control;
        control.OwnerBlock = this;

        GameStageManager.Instance.GameStage.OnPvpObjectSpawn(control);
    }

    /// <summary>
    /// Turns the cell into space and builds a container UI for the object found by the block's ID
    /// as serial. Its table data is keyed by element and level. A missing object returns silently,
    /// while a missing table entry or prefab is logged, and in every case nothing is spawned.
    /// </summary>
    private void SpawnPvpContainer(PvpMatchData inMatchData)
    {
        BlockTableData = global::BlockTableData.GetTableDataByBlockID(SPACEBLOCKID);

        PvpObjectData ownerData = inMatchData.GetDataBySerialId(BlockInfoData.BlockID);
        if (ownerData == null)
            return;

        PvpContainerTableData tableData = PvpContainerTableData.GetTableData(ownerData.ElementType, ownerData.Level);
        if (tableData == null)
        {
            Debug.LogError("PvpObjectUI RefreshContainer, PvpContainerTableData Level:" + ownerData.Level + ",Element:" + ownerData.ElementType + " not found.");
            return;
        }

        
        BlockContainerUI container = ResourceHelper.Load<BlockContainerUI>(tableData.PrefabName);
        if (container == null)
        {
            Debug.Log("PvpObjectUI RefreshContianer, Prefab:" + tableData.PrefabName + " not found.");
            return;
        }

        // A seed container shows its seed item's sprite only while producing or waiting for
        // harvest and stays empty otherwise; other containers use the element's item ID as the
        // sprite name.
        string contentSpriteName = string.Empty;
        if (ownerData.Type == EPvpObjectType.SeedContainer)
        {
            if (ownerData.Status == EPvpObjectStatus.InProduction || ownerData.Status == EPvpObjectStatus.WaitForHarvest)
            {
                PvpSeedTableData seedTableData = PvpSeedTableData.GetTableData(ownerData.ProductInfo.SeedId);
                if (seedTableData != null)
                {
                    ItemTableData itemTableData = ItemTableData.GetTableData(seedTableData.SeedItemId);
                    if (itemTableData != null)
                    {
                        contentSpriteName = itemTableData.SpriteName;
                    }
                }
            }
        }
        else
        {
            contentSpriteName = ItemTableData.GetElementItemId(tableData.ElementType);
        }

        container.SetContentSprite(contentSpriteName);
        // Unlike roles and monsters, the container is a child of the block itself, so it moves
        // with the block; z -1 draws it in front.
        container.transform.SetParent(transform, false);
        container.transform.localPosition = new Vector3(0, 0,-1);
        container.Status = ownerData.GetContainerStatus;

        PvpContainerControl control = container.gameObject.AddComponent<PvpContainerControl>();
        control.Init(ownerData, tableData);
        HoldControl = control;
        control.OwnerBlock = this;

        GameStageManager.Instance.GameStage.OnPvpObjectSpawn(control);
    }

    private void SpawnPvpTrap(PvpMatchData inMatchData)
    { 
    }

    /// <summary>
    /// Keeps the cell's own table data and takes the castle from the defender's map rather than
    /// from the block ID. It builds a control object under the block with a child sprite scaled 100
    /// by 100 at z -1.
    /// </summary>
    private void SpawnPvpMainCastle(PvpMatchData inMatchData)
    {
        PvpObjectData data = inMatchData.DefenderPvpData.MapData.MainCastleData;
        if (data == null)
            return;

        PvpMainCastleTableData tableData = PvpMainCastleTableData.GetTableData(data.Level);
        if (tableData == null)
        {
            Debug.LogError("PvpObjectUI RefresMainCastle,PvpMainCastleTableData Level:" + data.Level + " not found.");
            return;
        }

        GameObject container = new GameObject("MainCastle");
        container.transform.SetParent(transform, false);
        PvpMainCastleControl control = container.AddComponent<PvpMainCastleControl>();
        control.Init(data, tableData);

        GameObject spriteObject = new GameObject("Sprite");
        spriteObject.transform.SetParent(container.transform, false);
        spriteObject.transform.localScale = new Vector3(100, 100, 1); 
        spriteObject.transform.localPosition = new Vector3(0, 0, -1);
        SpriteRenderer spriteRenderer = spriteObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = Util.SpriteHelper.GetMapSprite(tableData.SpriteName);

        HoldControl = control;
        control.OwnerBlock = this;

        GameStageManager.Instance.GameStage.OnPvpObjectSpawn(control);
    }

    /// <summary>
    /// Loads the model prefab under Prefabs/Role and places the instance as a sibling of the block
    /// at the grid node shifted by (0, -87, 1), so z ends at 0: a node at (200, 300) gives (200,
    /// 213, 0). A boss gets BossRoleControl and is registered as the stage's BossRole. Either
    /// control is initialised with this block and becomes HoldControl.
    /// </summary>
    private void SpawnMonster(MonsterTableData theMonsterTableData, bool inIsBoss = false)
    {
        string path = "Prefabs/Role/" + theMonsterTableData.Model;
        UnityEngine.Object resource = Resources.Load(path);

        if (resource == null)
        {
            Debug.LogError("Resource not found:" + path);
            return;
        }

        GameObject obj = Instantiate(resource) as GameObject;
        if (obj == null)
        {
            Debug.LogError(theMonsterTableData.Model + " spwan error ");
            return;
        }
        obj.transform.SetParent(transform.parent, false);
        obj.transform.localPosition = new Vector3(GridNode.Position.x, GridNode.Position.y, -1) + new Vector3(0, -87, 1);

        if(inIsBoss)
        {
            HoldControl = obj.AddComponent<BossRoleControl>();
            GameStageManager.Instance.GameStage.BossRole = HoldControl as BossRoleControl;
        }
        else
        {
            HoldControl = obj.AddComponent<MonsterRoleControl>();
        }
        HoldControl.Init(this, theMonsterTableData);
    }

    /// <summary>
    /// Clears the mist handler first, then sets the broken, freeze, vine and fire flags to false
    /// while their handlers are still attached, so current listeners get a final false; only then
    /// are those handlers dropped.
    /// </summary>
    private void BlockStatusReset(BlockGenerator inBlockGenerator)
    {
        this.OnMistTurnOffNotify = null;
        IsBroken = false;
        IsFreeze = false;
        IsVined = false;
        IsFire = false;
        this.OnFireStateChangedNotify = null;
        this.OnFreezeStateChangedNotify = null;
        this.OnVinedStateChangedNotify = null;

        if (PlugObject != null) Destroy(PlugObject);

        if (BlockAnimator != null)
        {
            BlockAnimator.enabled = true;
            SpriteSubObject.transform.localScale = Vector3.zero;
        }

        BlockGenerator = inBlockGenerator;
        
        if (HoldControl != null)
        {
            Destroy(HoldControl.gameObject);
            HoldControl = null;
        }

        if (BlockFX != null)
        {
            Destroy(BlockFX);
        }

        // The cell binds to the grid node at the index derived from Locate, creating the node when
        // that index is new and reusing it otherwise.
        int gIndex = BlockGenerator.Grid.GetIndex(Locate);

        if(BlockGenerator.Grid.Nodes.ContainsKey(gIndex) == false)
        {
            GridNode = BlockGenerator.Grid.AddNode(gIndex, transform.localPosition, this);
        }else
        {
            GridNode = BlockGenerator.Grid.Nodes[gIndex];
        }
    }

    /// <summary>
    /// Reuses the block for a new ID. State is cleared first, so the grid node and generator are
    /// set before table data is assigned and ResetSprite runs. The spawn branch follows
    /// BlockInfoData.Category, so PvP cells spawn even when the ID has no table entry, and a
    /// PVP_TRAP cell spawns nothing. Other cells need table data; then a boss box spawns a boss and
    /// a MONSTER category spawns a monster, both from RefID.
    /// </summary>
    public void Reset(string inBlockID, BlockGenerator inBlockGenerator)
    {
        BlockStatusReset(inBlockGenerator);
        BlockTableData = global::BlockTableData.GetTableDataByBlockID(inBlockID);

        switch (BlockInfoData.Category)
        {
            case EBlockCategory.PVP_ROLE:
                SpawnPvpRole(PvpMatchManager.MatchData);
                break;
            case EBlockCategory.PVP_ELEMENT_CONTAINER:
            case EBlockCategory.PVP_SEED_CONTAINER:
                SpawnPvpContainer(PvpMatchManager.MatchData);
                break;
            case EBlockCategory.PVP_TRAP:
                break;
            case EBlockCategory.PVP_MAIN_CASTLE:
                SpawnPvpMainCastle(PvpMatchManager.MatchData);
                break;
            default:
                if (BlockTableData == null)
                {
                    Debug.LogError("Block Not Found[" + inBlockID + "]");
                    return;
                }

                if (BlockTableData.IsBossBox)
                {
                    SpawnMonster(BlockTableData.RefID, inBlockGenerator, true);
                }
                else if (BlockTableData.Category == EBlockCategory.MONSTER)
                {
                    SpawnMonster(BlockTableData.RefID, inBlockGenerator);
                }
                break;
        }
    }

    /// <summary>
    /// SPECIAL hides the sprite, shows the special object and makes the collider solid. SPACE and
    /// MONSTER hide both and make the collider a trigger so the cell can be passed. Every other
    /// category shows the sprite with a solid collider and prepares a crack sprite only when Life
    /// is above 1. Each category ends with mist on, the crack hidden and Special reset.
    /// </summary>
    private void ResetSprite()
    {
        if (BlockCategory == EBlockCategory.SPECIAL)
        {
            BlockSpriteEnable = false;
            Special.gameObject.SetActive(true);
            GetComponent<Collider>().isTrigger = false;
        }
        else if (BlockCategory == EBlockCategory.SPACE
            || BlockCategory == EBlockCategory.MONSTER)
        {
            BlockSpriteEnable = false;
            Special.gameObject.SetActive(false);
            GetComponent<Collider>().isTrigger = true;
        }
        else
        {
            BlockSpriteEnable = true;
            Special.gameObject.SetActive(false);
            GetComponent<Collider>().isTrigger = false;

            if (Life > 1)
            {
                BlockCrack.sprite = Util.SpriteHelper.GetMapSprite(BlockStyleTableData.GetCrackName(Map.Instance.StageTableDatas, this));
            }

            if (!IsPortal)
            {
                SetBlockSpriteAndFX();
            }
            else
            {
                BlockSprite.sprite = Util.SpriteHelper.GetMapSprite("door_locked");
            }
        }

        BlockMist.gameObject.SetActive(true);
        BlockCrack.gameObject.SetActive(false);

        Special.Reset(this);
    }

    /// <summary>
    /// Sprite and FX names come from the block style table for the current stage data. A named FX
    /// is parented under the sprite so it hides with it, and it is kept in BlockFX so a reset or
    /// break can destroy it.
    /// </summary>
    public void SetBlockSpriteAndFX()
    {
        BlockSprite.sprite = Util.SpriteHelper.GetMapSprite(BlockStyleTableData.GetSpriteName(Map.Instance.StageTableDatas, this));

        string fxName = BlockStyleTableData.GetBlockFxName(Map.Instance.StageTableDatas, this);
        if (!string.IsNullOrEmpty(fxName))
        {
            BlockFX = Instantiate(Resources.Load(fxName)) as GameObject;
            BlockFX.transform.SetParent(BlockSprite.transform, false);
        }
    }

    /// <summary>
    /// Plays the touch animation for an intact, non-special, unoccupied block, or for any frozen
    /// block; misted cells ignore clicks.
    /// </summary>
    public void OnBlockClicked()
    {
        if (Mist)
            return;

        if ((Life > 0
            && BlockCategory != EBlockCategory.SPECIAL
            && HoldControl == null) || IsFreeze)
        {
            BlockAnimator.enabled = true;
            BlockAnimator.SetTrigger("Touch");
        }
    }

    public void BeDug(int inHit)
    {
        BeDug(inHit, true);
    }

    public void BeDug(int inHit, bool withSound)
    {
        // A broken block ignores further hits unless it is frozen.
        if (IsBroken && !IsFreeze) return;

        if (withSound)
        {
            // Undiggable cells play the can't-dig sound except on portals; other cells play the
            // table's dig sound, or a default stone sound when that is empty.
            if (CantDig)
            {
                if(!IsPortal)
                    UISound.Play(30, "rrd_cant_dig");
            }
            else if (BlockTableData.DigSound.Equals(string.Empty))
                UISound.Play(30, "rrd_stone_break");
            else
                UISound.Play(30, BlockTableData.DigSound);
        }

        // A freeze absorbs the whole hit: it is removed with its own effect, and Life is
        // untouched.
        if (IsFreeze)
        {
            IsFreeze = false;
            BlockAnimator.enabled = true;
            BlockAnimator.SetTrigger("Hit");

            GameObject obj = Instantiate(Resources.Load("Prefabs/fx/fx_dick09")) as GameObject;
            obj.transform.SetParent(transform, false);
            obj.transform.localPosition = new Vector3(0, 0, -1);
            return;
        }

        // Life only falls from a positive value, so a cell already at 0 goes straight to the break
        // handling. Example: Life 3 and a hit of 2 leave 1 and show the crack; a second hit of 2
        // gives -1 and breaks the block.
        if (Life > 0)
        {
            Life -= inHit;
        }

        if (BlockCategory != EBlockCategory.SPECIAL && !IsPortal)
        {
            BlockAnimator.enabled = true;
            BlockAnimator.SetTrigger("Hit");
            string digFXPrefab = BlockStyleTableData.GetDigPrefabName(Map.Instance.StageTableDatas, this);

            GameObject obj = Instantiate(Resources.Load(digFXPrefab)) as GameObject;
            obj.transform.SetParent(transform, false);
            obj.transform.localPosition = new Vector3(0, 0, -1);
        }

        if (Life <= 0)
        {
            // The collider becomes a trigger first; undiggable blocks set it back to solid below.
            GetComponent<Collider>().isTrigger = true;
            if (BlockCategory == EBlockCategory.SPECIAL)
            {
                BlockBehavior.SpecialCharacter(this);
            }
            else
            {
                if (IsPortal)
                {
                    // "-1" asks for confirmation and then quits the stage, "-2" finishes the
                    // stage, and any other section changes section and restarts the game music
                    // after one second. Portals return early, so Map.OnBlockBroken is not called
                    // for them.
                    if (BlockTableData.Section != "-1" && BlockTableData.Section != "-2" && BlockTableData.Section != string.Empty)
                    {
                        UISound.Play(30, "rrd_portal");
                        ChangeSectionPanel.ChangeSection(this);
                        AlarmTimer.GetTimer(gameObject).StartTimer(1f, () =>
                        {
                            UISound.StartBGM("game", true);
                        });
                    }
                    else if (BlockTableData.Section == "-1")
                    {
                        MessageBox.ShowConfirmMessage(MilloLocalization.instance.Get("CONFIRM_EXIT_STAGE_TITLE"), MilloLocalization.instance.Get("CONFIRM_EXIT_STAGE"), (isConfirm) =>
                        {
                            if (isConfirm)
                            {
                                GameStageManager.Instance.GameStage.GameOver(EResultState.Quit);
                            }
                        });
                    }
                    else
                    {
                        GameStageManager.Instance.GameStage.GameOver(EResultState.Finish);
                    }
                    return;
                }

                if (CantDig)
                {
                    GetComponent<Collider>().isTrigger = false;
                    BlockAnimator.SetTrigger("Hit");
                }
                else
                {
                    // The block is marked broken before the notify, so handlers see the final
                    // state. The handler is then cleared so it runs once, and the visual teardown
                    // and drops are left to ProcessBlockBroken.
                    IsBroken = true;
                    if (OnBrokenNotify != null)
                    {
                        OnBrokenNotify(this);
                    }
                    OnBrokenNotify = null;
                    if (!BlockTableData.BreakSound.Equals(string.Empty))
                        UISound.Play(30, BlockTableData.BreakSound);
                    StartCoroutine(ProcessBlockBroken());
                }
            }
            // Reached by special, undiggable and broken blocks alike.
            Map.Instance.OnBlockBroken(this);
        }
        else
        {
            BlockCrack.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Waits a frame at a time until layer 0 is in the hit_block state, then one more frame, before
    /// stopping the animator and hiding the sprite, crack and FX. Only MINE, CHEST and BOX blocks
    /// spawn drops from their drop list.
    /// </summary>
    IEnumerator ProcessBlockBroken()
    {
        BlockAnimator.SetTrigger("Hit");
        int theAnimationHash = Animator.StringToHash("Base Layer.hit_block");

        while(BlockAnimator.GetCurrentAnimatorStateInfo(0).nameHash != theAnimationHash)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();

        BlockAnimator.enabled = false;

        if (BlockFX != null)
        {
            Destroy(BlockFX);
        }

        BlockSpriteEnable = false;
        BlockCrack.gameObject.SetActive(false);

        DropManager dropManager = GameManager.GetFramework<DropManager>();
        if (BlockCategory == EBlockCategory.MINE
            || BlockCategory == EBlockCategory.CHEST
            || BlockCategory == EBlockCategory.BOX)
        {
            BlockBehavior.Nugget(this);
        }
    }

    /// <summary>
    /// Centres an object on the block by its rendered bounds rather than its pivot: if the bounds
    /// centre sits 5 units above the pivot, the object ends up 5 units below the block's position.
    /// An object without a Renderer keeps the pivot placement.
    /// </summary>
    public void SetBoundPositionInBlock(GameObject inData)
    {
        inData.transform.position = transform.position;
        Renderer renderer = inData.GetComponent<Renderer>();
        if (renderer == null)
            return;
        Bounds b = renderer.bounds;
        inData.transform.position += transform.position - b.center;
    }

    /// <summary>
    /// The role or PvP object occupying the cell. While it is set, IsBlocked is true and the touch
    /// animation is suppressed, and BlockStatusReset destroys its game object.
    /// </summary>
    public BaseRoleControl HoldControl;

    public bool IsBroken;

    /// <summary>
    /// One-shot: BeDug clears it after it fires, and a reset replaces it only through the caller.
    /// </summary>
    public Action<Block> OnBrokenNotify;
    public Action OnMistTurnOffNotify;
}
