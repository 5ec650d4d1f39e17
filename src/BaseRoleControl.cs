/*
 * Abstract MonoBehaviour base for a character that stands on a grid block. It keeps combat flags
 * and stats, and wraps a SmoothMoves bone animation with gating rules: a dead role only plays
 * death, tired or revive, and a high-priority clip blocks ordinary plays. It lazily creates a
 * BuffManager child and an HP UI binding, and adds skill components at runtime. Awake adds a
 * trigger sphere collider and then calls OnRoleControlAwake, Start calls OnRoleControlStart, and
 * OnDestroy unbinds the HP UI. AllAttribReset reads the party from GameStageManager, recomputes
 * each member's MaxHp and stamina, and pushes the stamina total to the leader and to the stage's
 * dig stamina.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Buff;
using Role;
using RoleSkill;
using GameStage;

public abstract class BaseRoleControl : MonoBehaviour
{
    public BaseFightBehavior FightBehavior;
    /// <summary>
    /// The setter also caches the RoleAnimationControl found on the same GameObject, or clears it
    /// when given null. The cached AnimationNames list is not rebuilt here; call
    /// RefreshAnimationName after swapping animations.
    /// </summary>
    public SmoothMoves.BoneAnimation RoleBoneAnimation 
    {
        get
        {
            return _boneAnimation;
        }
        set
        {
            _boneAnimation = value;
            if (_boneAnimation == null)
            {
                AniamtionControl = null;
            }
            else
            {
                AniamtionControl = _boneAnimation.GetComponent<RoleAnimationControl>();
            }
        }
    }

    public RoleAnimationControl AniamtionControl { get; set; }

    public virtual bool IsLeader { get { return false; } }

    /// <summary>
    /// Static and shared by all roles; the channels are divided by 255 because Color takes
    /// components in the 0 to 1 range.
    /// </summary>
    public static Color GhostColor = new Color(200f/255f, 150f/255f, 200f/255f, 200f/255f);
    public bool GhostMode { get; set; }
    private SmoothMoves.BoneAnimation _boneAnimation;
    public bool IsAnimationWaiting;
    //角色正在复活動畫中
    public bool IsReviving;
    //是否是魔王
    public bool IsBoss;
    //正在打洞
    public bool IsDigging;
    //正在戰鬥中
    public bool IsFighting;
    //正在使用技能
    public bool IsSkillUsing;
    //目標角色已死亡
    public bool IsEnemyDead;
    //主角正在使用技能
    public bool IsActiveSkillUsing;
    //要打洞時 不用判斷體力
    public bool IsDigUnlimit;
    //正在換普攻動畫
    public bool IsChangeAtkAnimation;
    //正在換跑步動畫
    public bool IsChangeRunAnimation;
    //正在播放高優先樂動畫
    public bool HighLevelPlaying;
    //角色的技能
    public BaseRoleSkill RoleSkill;

    /// <summary>
    /// Plain auto-properties by default; subclasses such as BossRoleControl override Hp with their
    /// own backing field.
    /// </summary>
    public virtual int MaxHp { get; set; }
    public virtual int Hp { get; set; }
    public virtual float Sp { get; set; }
    public virtual int Stamina { get; set; }
    public virtual int MaxStamina { get; set; }
    public virtual float StaminaReg { get; set; }
    public virtual int Level { get { return 1; } }

    public virtual Attrib.AttribTableData CurrentAttrib
    {
        get
        {
            return new Attrib.AttribTableData();
        }
    }

    public BasePartnerSkill PartnerSkill;

    /// <summary>
    /// Zero Hp already counts as dead, so Play, HighPlay and AliveCheck treat Hp == 0 the same as
    /// negative Hp.
    /// </summary>
    public virtual bool IsDead { get { return Hp <= 0; } }

    public System.Type UsingSkill;

    public virtual Role.EElementType ElementType{ get{ return Role.EElementType.Dark; } }

    /// <summary>
    /// Created on first access as a child GameObject named BuffManager, with Role pointing back at
    /// this control. SetParent with worldPositionStays false keeps its local transform. Later reads
    /// return the same instance, and CanMove, CanAttack and the other capability properties also go
    /// through here.
    /// </summary>
    public Buff.BuffManager Buffs
    {
        get
        {
            if (_buffs != null)
            {
                return _buffs;
            }

            GameObject aBuffObj = new GameObject("BuffManager");
            _buffs = aBuffObj.AddComponent<BuffManager>();
            _buffs.Role = this;
            _buffs.transform.SetParent(transform, false);

            return _buffs;
        }
    }

    private BuffManager _buffs;

	
    /// <summary>
    /// Number of buff-carrying hits that BeAttackedCheck absorbs; each absorbed hit decrements it
    /// by one.
    /// </summary>
    public int ResistBuffAllow;
    public int ResistPhysic;

    /// <summary>
    /// Gathers the RoleInfo from SelectRoleList for each living party role, matched by type. If no
    /// role is alive, it returns without changing anything. Otherwise it resets the attributes of
    /// every party role, dead ones included, against that living list. It then applies the
    /// percentage rates, clamps Hp and sums the boosted stamina.
    /// </summary>
    public virtual void AllAttribReset()
    {
        List<Role.RoleInfo> aRoleInfos = new List<Role.RoleInfo>();
        foreach(BaseRoleControl role in GameStageManager.Instance.GameStage.PartyRoles)
        {
            if (role.IsDead) { continue; }

            RoleInfo aInfo = GameStageManager.Instance.SelectRoleList.Find(x => x.Type == role.RoleData.RoleTableData.Type);
            aRoleInfos.Add(aInfo);
        }
        if (aRoleInfos.Count == 0) { return; }

        float aTotal = 0;

        foreach(BaseRoleControl aControl in GameStageManager.Instance.GameStage.PartyRoles)
        {
            aControl.RoleData.RoleInfo.ResetAttrib(true, aRoleInfos, true);
           
            // MaxHpRate is a percentage, so MaxHp 1000 with rate 20 becomes 1000 * 1.2 = 1200.
            aControl.RoleData.CurrentAttrib.MaxHp = aControl.RoleData.CurrentAttrib.MaxHp * (1 + (aControl.RoleData.CurrentAttrib.MaxHpRate/100));

            if (aControl.Hp > aControl.RoleData.CurrentAttrib.MaxHp)
            {
                aControl.Hp = (int)aControl.RoleData.CurrentAttrib.MaxHp;
            }

            // Runs after the clamp above and may lower MaxHp again, in which case it clamps Hp a
            // second time.
            aControl.SuccubusAuraCheck();

            aControl.RoleData.CurrentAttrib.Stamina = aControl.RoleData.CurrentAttrib.Stamina * (1 +  (aControl.RoleData.CurrentAttrib.StaminaRate/100));

            // The sum includes dead members because this loop does not skip them.
            aTotal += aControl.RoleData.CurrentAttrib.Stamina;
        }
        
        // The float total is truncated to int. The leader's MaxStamina and the stage's TotalDigSta
        // both take it, and CurrentDigSta is capped to it.
        GameStageManager.Instance.GameStage.LeaderRole.MaxStamina = (int)aTotal;
        GameStageManager.Instance.GameStage.TotalDigSta = (int)aTotal;
        if (GameStageManager.Instance.GameStage.CurrentDigSta > GameStageManager.Instance.GameStage.TotalDigSta)
        {
            GameStageManager.Instance.GameStage.CurrentDigSta = GameStageManager.Instance.GameStage.TotalDigSta;
        }
    }

    /// <summary>
    /// Looks for a party role whose RoleInfo.Type is "18" and does nothing if there is none or if
    /// it is dead. For roles whose element is not Dark, it removes the aura's MaxHpRate from this
    /// role's rate. It then recomputes MaxHp from the SelectRoleList MaxHp, so with a base of 1200
    /// and an aura rate of 20, 1200 / 1.2 = 1000. Hp is clamped to the new MaxHp.
    /// </summary>
    public virtual void SuccubusAuraCheck()
    {
        BaseRoleControl aLeader = GameStageManager.Instance.GameStage.PartyRoles.Find(x => x.RoleData.RoleInfo.Type == "18");
        if (aLeader == null || aLeader.IsDead) { return; }

        if (ElementType != Role.EElementType.Dark)
        {
            Attrib.AttribTableData aAttrib = aLeader.RoleData.RoleInfo.GetAuraSkillAttrib();
            if (aAttrib == null)
            {
                return;
            }

            //利用原始資料反推正確數值
            RoleInfo aRoleInfo = GameStageManager.Instance.SelectRoleList.Find(x => x.Type == this.RoleData.RoleInfo.Type);
            if(aRoleInfo == null)
            {
                return;
            }
            RoleData.CurrentAttrib.MaxHpRate -= aAttrib.MaxHpRate;
            RoleData.CurrentAttrib.MaxHp = aRoleInfo.MaxHp / (1 + (aAttrib.MaxHpRate/100));

            if (Hp > RoleData.CurrentAttrib.MaxHp) { Hp = (int)RoleData.CurrentAttrib.MaxHp; }
        }
    }

    /// <summary>
    /// Must be started as a coroutine. It polls once per frame while Hp &lt;= 0, then runs
    /// AllAttribReset once when the role comes back.
    /// </summary>
    public IEnumerator AliveCheck()
    {
        while (IsDead)
        {
            yield return new WaitForEndOfFrame();
        }

        AllAttribReset();
    }


    public virtual float Height
    {

        get { return Map.Instance.Generator.BlockSize; }
    }


    //塔data, prefab source
    public virtual Game.Monster.MonsterTableData MonsterTableData
    {
        get { return _monsterTableData; }

        set { _monsterTableData = value; }
    }
    //角色data
    public virtual Game.Character.CharacterRoleData RoleData
    {
        get { return _roleData; }
        set { _roleData = value; }
    }

    /// <summary>
    /// Only subclasses can set it; BossRoleControl replaces the getter with its own checks.
    /// </summary>
    public virtual bool CanAttackEnemy { get; protected set; }

    public virtual bool AllowAttack
    {
        get
        {
            return Hp > 0;                  
        }
    }

    /// <summary>
    /// Proxies the bone animation's transform. Without one, the getter returns unit scale and the
    /// setter does nothing.
    /// </summary>
    public virtual Vector3 LocalScale
    {
        get
        {
            return RoleBoneAnimation != null ? RoleBoneAnimation.transform.localScale : new Vector3(1f, 1f, 1f);
        }
        set
        {
            if (RoleBoneAnimation != null)
            {
                RoleBoneAnimation.transform.localScale = value;
            }
        }
    }

    public virtual Block OwnerBlock
    {
        get{ return _ownerBlock; }
        set{ _ownerBlock = value; }
    }


    public System.Action<BaseRoleControl> OnDeadNotify;
    public BaseRoleControl EnemyRoleControl;

    public SphereCollider Collider; //to detect attacks
    public ECharacterControlType ControlType { get; protected set; }

    protected Game.Monster.MonsterTableData _monsterTableData;
    protected Game.Character.CharacterRoleData _roleData;

    private Block _ownerBlock;
    private CharacterHpUi _hpUi;
    /// <summary>
    /// The first read binds a UI through UIControl's GameHUD and caches it, so later reads return
    /// the same binding.
    /// </summary>
    public CharacterHpUi HpUi
    {
        get
        {
            return _hpUi ?? (_hpUi = UIControl.s_UIControl.GameHUD.HpUiManaager.BindHpUi(this));
        }
        set
        {
            _hpUi = value;
        }
    }

    /// <summary>
    /// Returns quietly when the canvas or the GameHUD panel is already gone, which lets OnDestroy
    /// call it during teardown.
    /// </summary>
    protected void UnbindHpUi()
    {
        if (SyreVik.UUI.CanvasControl.Instance == null) { return; }
        GameHUD aGameHUD = SyreVik.UUI.CanvasControl.Instance.FindPanel<GameHUD>();
        if(aGameHUD != null)
        {
            aGameHUD.HpUiManaager.UnbindHpUi(this);
        }
    }

    /// <summary>
    /// Destroys any existing RoleSkill first, so at most one is attached. If GetRoleSkillType
    /// returns null for the type, the role is left with no RoleSkill.
    /// </summary>
    protected void AddRoleSkill(string inRoleType, bool inPvpDeffender=false)
    {
        if (this.RoleSkill != null)
        {
            Destroy(this.RoleSkill);
            this.RoleSkill = null;
        }

        System.Type theSkillType = BaseRoleSkill.GetRoleSkillType(inRoleType);
        if (theSkillType == null) { return; }

        this.RoleSkill = gameObject.AddComponent(theSkillType) as BaseRoleSkill;
        this.RoleSkill.RoleControl = this;
        this.RoleSkill.IsPvpDeffender = inPvpDeffender;
    }

    /// <summary>
    /// Replaces the current partner skill component with the type chosen by hero type and element
    /// type.
    /// </summary>
    protected void AddPartnerSkill(Role.EHeroType inHeroType, Role.EElementType inElementType, bool inPvpRole=false)
    {
        if (PartnerSkill != null)
        {
            Destroy(PartnerSkill);
        }
        PartnerSkill = null;

        System.Type theSkillType = BasePartnerSkill.GetSkillType(inHeroType, inElementType);
        PartnerSkill = gameObject.AddComponent(theSkillType) as BasePartnerSkill;
        PartnerSkill.IsPvpRole = inPvpRole;
    }

    public virtual void StartAttack(BaseRoleControl inControl)
    {
    }
    public virtual void StopAttack()
    {
    }

    public virtual void Reset()
    {
    }

    /// <summary>
    /// True only while a bone animation exists and the clip named in the call is playing.
    /// </summary>
    public virtual bool IsDiging()
    {
        return RoleBoneAnimation != null && IsPlaying("dick");
    }

    public virtual void Init(Block inBlock, Game.Monster.MonsterTableData inMonsterTableData)
    {
        Debug.Log("BaseRoleContronl.Init");
    }

    /// <summary>
    /// Awake is private, so subclasses customize it through OnRoleControlAwake, which runs after
    /// the trigger collider exists. The radius is in local units and scales with the transform.
    /// </summary>
    void Awake()
    {
        Collider = gameObject.AddComponent<SphereCollider>();
        Collider.isTrigger = true;
        Collider.radius = 70;

        OnRoleControlAwake();
    }

    protected virtual void OnRoleControlStart()
    {
    }

    protected virtual void OnRoleControlAwake()
    {
    }

    void Start()
    {
        OnRoleControlStart();
    }

    void OnDestroy()
    {
        UnbindHpUi();
    }

    public virtual int ProcessOnHit(AttackData inAttackData)
    {
        return 0;
    }

    /// <summary>
    /// Does nothing without an OwnerBlock. FinalDamage is shown in yellow at the block. A critical
    /// hit doubles the number's scale, plays the critical sound and shakes the camera by BombShake.
    /// Any positive ExtraDamage is shown as a second number in red.
    /// </summary>
    public virtual void ProcessShowHitNumber(AttackData inAttackData)
    {
        if (OwnerBlock == null) { return; }

        NumberControl aTheControl = GameStageManager.Instance.ShowHitNumber(inAttackData.FinalDamage,
                                                                            Color.yellow,
                                                                            OwnerBlock.transform, true);

        if (inAttackData.IsCritical)
        {
            UISound.Play(10, "rrd_critical");
            aTheControl.transform.localScale *= 2;

            GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake*1, MiscSetting.Instance.BombShakePeriod);
        }
        else
        {
            UISound.Play(11, "rrd_damage");
        }
        if (inAttackData.ExtraDamage > 0)
        {
            GameStageManager.Instance.ShowHitNumber(inAttackData.ExtraDamage,
                                                    Color.red,
                                                    OwnerBlock.transform, true);
        }
    }

    /// <summary>
    /// Stays null until AnimationNames is read while a bone animation exists.
    /// </summary>
    private List<string> _animationNames;

    /// <summary>
    /// Builds the clip-name list once and then keeps returning the cache. It returns null while
    /// RoleBoneAnimation is null.
    /// </summary>
    public List<string> AnimationNames
    {
        get
        {
            if (_animationNames != null)
            {
                return _animationNames;
            }
            if (RoleBoneAnimation != null)
            {
                _animationNames = new List<string>();
                for (int i = 0; i < RoleBoneAnimation.mAnimationClips.Length; i++)
                {
                    _animationNames.Add(RoleBoneAnimation.mAnimationClips[i].animationName);
                }
            }
            return _animationNames;

        }
    }

    /// <summary>
    /// Rebuilds the cached list in place, reusing the same list instance, from the current clips.
    /// </summary>
    public void RefreshAnimationName()
    {
        if (RoleBoneAnimation == null) { return; }
        if (_animationNames == null) { _animationNames = new List<string>(); }
        else if (_animationNames.Count != 0) { _animationNames.Clear(); }
        for (int i = 0; i < RoleBoneAnimation.mAnimationClips.Length; i++)
        {
            _animationNames.Add(RoleBoneAnimation.mAnimationClips[i].animationName);
        }
    }
    public virtual void SetDeath()
    {
    }

    /// <summary>
    /// If the stage's NowNode lies to the right of the enemy's block, this role turns to 180
    /// degrees and the enemy to 0, so they face each other. For example, with NowNode at x 5 and
    /// the enemy at x 3, this role gets y = 180.
    /// </summary>
    public virtual void PrcoessTrunFace(BaseRoleControl inEnemy)
    {
        if (GameStageManager.Instance.GameStage.NowNode.Coordinate.x > inEnemy.OwnerBlock.Locate.x)
        {
            RoleBoneAnimation.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            inEnemy.RoleBoneAnimation.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
        else
        {
            RoleBoneAnimation.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            inEnemy.RoleBoneAnimation.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        }
    }

    public virtual IEnumerator ProcessSkill()
    {
        yield return null;
    }

    /// <summary>
    /// The push direction is this role's grid coordinate minus NowNode's. With the role at (4,2)
    /// and NowNode at (3,2), the direction is (1,0) and the target is (5,2).
    /// </summary>
    public virtual void Repulse()
    {
        Vector2 aDirection = OwnerBlock.GridNode.Coordinate - GameStageManager.Instance.GameStage.NowNode.Coordinate;
        StartCoroutine(ProcessRepulse(aDirection));
    }

    /// <summary>
    /// Stops without moving if the target block is missing, marked CantDig or already held by a
    /// control.
    /// </summary>
    protected virtual IEnumerator ProcessRepulse(Vector2 inDirection)
    {
        Vector2 theRepulseLocation = OwnerBlock.GridNode.Coordinate + inDirection;
        Block theRepulseBlock = Map.Instance.GetBlock(theRepulseLocation);
        if (theRepulseBlock == null) { yield break; }
        if (theRepulseBlock.CantDig) { yield break; }
        if (theRepulseBlock.HoldControl != null) { yield break; }

        Vector2 theDiff = theRepulseBlock.GridNode.Position - OwnerBlock.GridNode.Position;

        // Digs the target block one life at a time until it is cleared, all within the same frame.
        while (theRepulseBlock.Life > 0)
        {
            theRepulseBlock.BeDug(1);
        }

        // Occupancy and OwnerBlock switch to the new block before the visual move, and the new
        // block's mist is cleared.
        Block theOldBlock = OwnerBlock;
        theOldBlock.HoldControl = null;
        theRepulseBlock.HoldControl = this;
        OwnerBlock = theRepulseBlock;
        theRepulseBlock.Mist = false;
        Map.Instance.BlockMistOff(theRepulseBlock);

        Vector3 theNextPosition = this.transform.localPosition + new Vector3(theDiff.x, theDiff.y, 0);

        // Eases toward the target with Lerp each frame until it is within sqrt(10), about 3.16
        // units, then snaps exactly onto it.
        while ((transform.localPosition - theNextPosition).sqrMagnitude > 10f)
        {
            yield return new WaitForEndOfFrame();

            transform.localPosition = Vector3.Lerp(transform.localPosition,
                                                  theNextPosition,
                                                  Time.deltaTime * MiscSetting.Instance.RepulseSpeed);
        }
        transform.localPosition = theNextPosition;
    }

    /// <summary>
    /// Skips when another wait or a high-level play is active, or when the clip does not exist.
    /// IsAnimationWaiting stays true for the whole wait: a looping clip waits one clip length, and
    /// any other clip waits until it stops playing. The single end-of-frame yield lets Play take
    /// effect first.
    /// </summary>
    public virtual IEnumerator ProcessPlayAndWait(string inAnimationName)
    {
        if (IsAnimationWaiting) { yield break; }
        if (HighLevelPlaying) { yield break; }

        SmoothMoves.AnimationStateSM aniState = RoleBoneAnimation[inAnimationName];
        if (aniState == null) { yield break; }

        Play(inAnimationName);

        IsAnimationWaiting = true;

        yield return new WaitForEndOfFrame();
        if (aniState.wrapMode == WrapMode.Loop)
        {
            yield return new WaitForSeconds(aniState.length);
        }
        else
        {
            while (RoleBoneAnimation.IsPlaying(inAnimationName))
            {
                yield return new WaitForEndOfFrame();
            }
        }
        IsAnimationWaiting = false;
    }

    /// <summary>
    /// Plays the first clip and cross-fade-queues the rest, then holds IsAnimationWaiting for the
    /// sum of their lengths, so 0.5 s and 1.2 s wait 1.7 s. A missing clip logs an error and
    /// aborts, though clips already started keep playing.
    /// </summary>
    public virtual IEnumerator ProcessPlayQueueAndWait(string[] inAnimationNames)
    {
        if (IsAnimationWaiting) { yield break; }
        if (HighLevelPlaying) { yield break; }

        int aCurrentStep = 0;
        float aTotalWaitTime = 0;
        for (int i = 0; i < inAnimationNames.Length; i++)
        {
            string aAnimationName = inAnimationNames[i];

            SmoothMoves.AnimationStateSM aniState = RoleBoneAnimation[aAnimationName];
            if (aniState == null)
            {
                Debug.LogError("ProcessPlayQueueAndWait, but animation [" + aAnimationName + "] not found.");
                yield break;
            }

            aTotalWaitTime += aniState.length;
            if (aCurrentStep == 0)
            {
                Play(aAnimationName);
            }
            else
            {
                CrossFadeQueued(aAnimationName);
            }

            aCurrentStep++;
        }

        IsAnimationWaiting = true;
        yield return new WaitForSeconds(aTotalWaitTime);
        IsAnimationWaiting = false;
    }


    /// <summary>
    /// Blocks any request while the role is dead and tired is playing. While death is playing, or
    /// while the role is dead and asks for anything other than death or tired, only revive passes.
    /// Revive can still be blocked afterwards by HighLevelPlaying.
    /// </summary>
    public virtual void Play(string inAnimationName)
    {
        if (RoleBoneAnimation == null) { return; }

        if (RoleBoneAnimation.IsPlaying("tired") && IsDead)
        {
            Debug.Log("Play Tired Block [" + inAnimationName + "]");
            return;
        }
        else if (RoleBoneAnimation.IsPlaying("death") || (IsDead && inAnimationName != "death" && inAnimationName != "tired"))
        {
            if (inAnimationName != "revive")
            {
                Debug.Log("Play Death Block [" + inAnimationName + "]");
                return;
            }
        }
        
        if (HighLevelPlaying) { return; }


        if (IsAnimationExist(inAnimationName))
        {
            RoleBoneAnimation.Play(inAnimationName);
        }
        else
        {
            Debug.LogWarning(name + ":AnimationName[" + inAnimationName + "] can't found.");
        }
    }

    //可以播優先動畫
    public void HighLevelPlay(string inAnimationName, bool inCantChange=true)
    {
        // Always asks HighPlay to return to idle when the clip ends.
        StartCoroutine(HighPlay(inAnimationName, true, inCantChange));
    }

    /// <summary>
    /// Uses the same death gates as Play but skips the HighLevelPlaying check, so it can interrupt
    /// another high-level clip. It stops all clips, sets HighLevelPlaying from inCantChange, waits
    /// one frame and plays directly on the bone animation. When inCantChange is false, ordinary
    /// Play calls can still override the clip.
    /// </summary>
    public IEnumerator HighPlay(string inAnimationName, bool inBackToIdle, bool inCantChange=true)
    {
        if (RoleBoneAnimation == null) { yield break; }

        if (RoleBoneAnimation.IsPlaying("tired") && IsDead)
        {
            yield break;
        }
        else if (RoleBoneAnimation.IsPlaying("death") || (IsDead && inAnimationName != "death" && inAnimationName != "tired"))
        {
            if (inAnimationName != "revive")
            {
                yield break;
            }
        }


        if (IsAnimationExist(inAnimationName))
        {
            RoleBoneAnimation.Stop();

            if (inCantChange)
            {
                HighLevelPlaying = true;
            }
            else
            {
                HighLevelPlaying = false;
            }
            yield return new WaitForEndOfFrame();
            RoleBoneAnimation.Play(inAnimationName);
        }
        else
        {
            yield break;
        }

        // If the role dies mid-clip, this clears the flag and switches to death. The loop ends
        // once the high-level clip is no longer playing.
        while (IsPlaying(inAnimationName))
        {
            if (IsDead)
            {
                HighLevelPlaying = false;
                Play("death");
            }
            yield return new WaitForEndOfFrame();
        }

        // The flag is cleared before queuing idle, so the CrossFadeQueued guard does not swallow
        // it.
        HighLevelPlaying = false;
        if (inBackToIdle)
        {
            if (!IsPlaying("death"))
            {
                CrossFadeQueued("idle");                     
            }
        }
    }


    /// <summary>
    /// Waits at least one frame, then until the buffs allow attacking, and crossfades to idle
    /// unless atk is playing.
    /// </summary>
    public IEnumerator RetrunFromAbnormal()
    {
        yield return new WaitForEndOfFrame();
        while (!Buffs.CanAttack)
        {
            yield return new WaitForEndOfFrame();
        }
        if (!IsPlaying("atk"))
        {
            CrossFade("idle");
        }
    }

    /// <summary>
    /// Returns false for null or empty names; otherwise checks the cached AnimationNames.
    /// </summary>
    public bool IsAnimationExist(string inAnimationName)
    {
        return !string.IsNullOrEmpty(inAnimationName) && AnimationNames.Contains(inAnimationName);
    }

    public virtual void Stop(string inAnimationName)
    {
        if (RoleBoneAnimation == null)
        {
            Debug.LogWarning(name + ",Stop Animation:" + inAnimationName + ",but RoleBoneAnimation is null");
            return;
        }
        RoleBoneAnimation.Stop(inAnimationName);
    }

    public virtual void Stop()
    {
        if (RoleBoneAnimation == null) { return; }
        RoleBoneAnimation.Stop();
    }

    /// <summary>
    /// Ignored while HighLevelPlaying is set. CrossFade below has no such check.
    /// </summary>
    public virtual void CrossFadeQueued(string inAnimationName)
    {
        if (RoleBoneAnimation == null || HighLevelPlaying) { return; }
        
        Debug.Log(name + ",CrossFadeQueued:" + inAnimationName);
        if (IsAnimationExist(inAnimationName))
        {
            RoleBoneAnimation.CrossFadeQueued(inAnimationName);
        }
    }

    public virtual void CrossFade(string inAnimationName)
    {
        if (RoleBoneAnimation == null) { return; }
        if (IsAnimationExist(inAnimationName))
        {
            RoleBoneAnimation.CrossFade(inAnimationName);
        }
    }

    public virtual bool IsPlaying(string inAnimationName)
    {
        if (RoleBoneAnimation == null) { return false; }
        return RoleBoneAnimation.IsPlaying(inAnimationName);
    }

    /// <summary>
    /// Local Y below 90 means facing right (1,0); anything else means left. This matches the 0 and
    /// 180 degree rotations used by FaceTo and PrcoessTrunFace.
    /// </summary>
    public Vector2 FaceDirection
    {
        get
        {
            return RoleBoneAnimation.transform.localEulerAngles.y < 90 ? new Vector2(1f, 0f) : new Vector2(-1f, 0f);            
        }
    }

    public EFace Face
    {
        get
        {
            return FaceDirection.x > 0 ? EFace.Forward : EFace.Back;
        }
    }

    /// <summary>
    /// A negative target is clamped to 0. It works on the absolute X scale and picks the direction
    /// once, then moves by inSpeed * deltaTime each frame and writes a uniform X/Y with Z = 1.
    /// Going from 1 to 2 at speed 2 takes about 0.5 s, and an equal target returns at once.
    /// </summary>
    public IEnumerator ProcessScaleTo(float inSize, float inSpeed)
    {
        if (inSize < 0) { inSize = 0; }
        float aCurScale = Mathf.Abs(RoleBoneAnimation.transform.localScale.x);
        
        bool IsBiger = inSize > aCurScale;

        while ((IsBiger && aCurScale < inSize) || (!IsBiger && aCurScale > inSize))
        {
            aCurScale = Mathf.MoveTowards(aCurScale, inSize, Time.deltaTime * inSpeed);
            RoleBoneAnimation.transform.localScale = new Vector3(aCurScale, aCurScale, 1);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Each of these capability checks reads Buffs, which creates the BuffManager if it does not
    /// exist yet.
    /// </summary>
    public bool CanMove { get { return Buffs.CanMove; } }

    public bool CanAnimation { get { return Buffs.CanAnimation; } }

    public bool CanUseSkill { get { return Buffs.CanUseSkill; } }

    public bool CanAttack { get { return Buffs.CanAttack; } }

    public virtual void InterruptSkill()
    {
        
    }

    /// <summary>
    /// Loads Prefabs/&lt;name&gt; from Resources and parents the instance to this role at local Z
    /// -1. A missing prefab does nothing.
    /// </summary>
    public void AddFx(string inFxName)
    {
        Object aFxObj = Resources.Load("Prefabs/"+inFxName);
        if (aFxObj != null)
        {
            GameObject aTheFxObj = Instantiate(aFxObj) as GameObject;
            if (aTheFxObj != null)
            {
                aTheFxObj.transform.SetParent(transform, false);
                aTheFxObj.transform.localPosition = new Vector3(0f, 0f, -1f);
            }
        }
    }

    /// <summary>
    /// Compares local X, so both transforms must share a parent; a target at equal X counts as
    /// facing right. FaceToByWorld uses world X for targets under other parents.
    /// </summary>
    public void FaceTo(Transform inTarget)
    {
        RoleBoneAnimation.transform.localEulerAngles = (inTarget.localPosition.x - transform.localPosition.x) >= 0 ? new Vector3(0,0,0) : new Vector3(0,180f,0);
    }

    public void FaceToByWorld(Transform inTarget)
    {
        RoleBoneAnimation.transform.localEulerAngles = (inTarget.position.x - transform.position.x) >= 0 ? new Vector3(0,0,0) : new Vector3(0,180f,0);
    }

    /// <summary>
    /// Stops and destroys the partner skill. RoleSkill only has its coroutines stopped and stays
    /// attached.
    /// </summary>
    public void SkillClear()
    {
        UsingSkill = null;
        if (PartnerSkill != null)
        {
            PartnerSkill.StopAllCoroutines();
            PartnerSkill.enabled = false;
            Destroy(PartnerSkill);
        }
        if(this.RoleSkill != null) { this.RoleSkill.StopAllCoroutines(); }
        PartnerSkill = null;
    }

    public void ActiveSkillUsingPosition()
    {
        Vector3 theTargetPosition = GameStageManager.Instance.GameStage.LeaderRole.transform.localPosition;
        transform.localPosition = theTargetPosition + new Vector3(0, 0, -1);
    }

    /// <summary>
    /// Requires RoleSkill and its PassiveSkill on this role and on every party role. When the hit's
    /// skill carries an enemy buff, ResistBuffAllow absorbs one hit each, so with 2 the third such
    /// hit gets through. An unabsorbed hit adds the buff only if AutoApplyEnemyBuff is set. It
    /// still triggers the party's PartyBeBuffAttacked passives either way.
    /// </summary>
    public virtual void BeAttackedCheck(AttackData inAttackData)
    {
        //目標被打中的被動技能
        if (this.RoleSkill.PassiveSkill.SkillTableData.TriggerType == Skill.ESkillTriggerType.SelfBeAttacked)
        {
            this.RoleSkill.RunPassiveSkill();
        }

        if (inAttackData.SkillInfo != null && !string.IsNullOrEmpty(inAttackData.SkillInfo.SkillTableData.AddEnemyBuffId))
        {
            if (ResistBuffAllow != 0)
            {
                ResistBuffAllow--;
            }
            else
            {
                if (inAttackData.SkillInfo.AutoApplyEnemyBuff)
                {
                    Buffs.AddBuff(inAttackData.SkillInfo.SkillTableData.AddEnemyBuffId, inAttackData.SkillInfo.Level);
                }

                foreach (BaseRoleControl aControl in GameStageManager.Instance.GameStage.PartyRoles)
                {
                    if (aControl.RoleSkill.PassiveSkill.SkillTableData.TriggerType == Skill.ESkillTriggerType.PartyBeBuffAttacked)
                    {
                        aControl.RoleSkill.RunPassiveSkill();
                    }
                }
            }
        }
    }

    public virtual void DeathProcess()
    {

    }

}
