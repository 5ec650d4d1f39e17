/*
 * Runs one play session of a grid-digging stage: it starts the run, walks the leader across map
 * nodes along A* paths, digs blocks against a stamina budget, fights monsters and a timed boss,
 * collects drops and ends with a result. Block clicks come in through a callback set in Awake and
 * fill an action queue. ProcessNextAction, Move and the tween callback TweenerMoveFinished then
 * step along _path one node at a time and hand off to Dig once the target block is adjacent. Every
 * frame, Update polls taps for fights, sets the map scroll speed and refills party SP. Most flow
 * is coroutines that share flags such as StartGameShow, IsBossPreparing, IsBossFightStart and
 * LeaderRole.IsFighting, and GameStart has to run before the intro coroutine builds the partners
 * and PartyRoles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using SyreVik.Util;
using SyreVik.Util.Animation;
using SyreVik.Framework;
using UnityEngine;
using Item;
using Role;
using Drop;
using Skill;

namespace GameStage {
    /// <summary>
    /// Abstract base for stages. Subclasses hook in through the empty virtual lifecycle methods,
    /// OnOutStamina and OnStartAnimationEnd, and can override the stamina properties or any of the
    /// virtual flow steps.
    /// </summary>
    public abstract class BaseGameStage : MonoBehaviour {
        public float CameraZoomInRate = 0.46f;
        /// <summary>
        /// Used as a per-second lerp factor in the first two ProcessCameraZoom overloads.
        /// ProcessOtherRoleStart multiplies it by 0.4 to slide partners in, which gives 7.2 per
        /// second at the default of 18.
        /// </summary>
        public float CameraZoomSpeed = 18f;
        /// <summary>
        /// Snapshot of the camera taken in GameStart before any zooming. Reset and OnChangeSection
        /// copy it back so the view returns to its starting framing.
        /// </summary>
        protected float _oldCameraSize = 0;
        public Vector3 _oldCameraPosition = Vector3.zero;

        /// <summary>
        /// Seconds the boss timer has been frozen while an active skill runs or the boss has 0 HP.
        /// ProcessBoss subtracts it from Time.time in the timeout check, and it goes back to 0 when
        /// the fight ends either way.
        /// </summary>
        public float BossTimeOffset = 0f;
        /// <summary>
        /// Time, already shifted by BossTimeOffset, when the current timer freeze began. A value of
        /// 0 means no freeze is in progress.
        /// </summary>
        private float _playerUseSkillStartTime = 0;

        public List<GameObject> SpellItmeList = new List<GameObject>();
        /// <summary>
        /// ProcessBoss destroys these objects when the boss fight begins but does not clear the
        /// list. The list is cleared only in ProcessStartAnimation and Reset.
        /// </summary>
        public List<GameObject> EnemySpellItmeList = new List<GameObject>();
        /// <summary>
        /// Guard against re-entry: ProcessPlayerDead leaves at once while it is true and clears it
        /// only after GameOver has been called.
        /// </summary>
        public bool IsProcessPlayerDeath = false;
        public bool IsBossPreparing { get; protected set; }
        public bool IsBossFightStart { get; protected set; }
        public float EndBossTime = 0;
        /// <summary>
        /// True while the intro animation plays. ProcessMapSpeed holds the scroll at 0 and UseSkill
        /// refuses to fire while it is set.
        /// </summary>
        public bool StartGameShow = false;

        public GameStartData GameStartData;
        public LeaderRoleControl LeaderRole;
        public BossRoleControl BossRole;
        public List<PartnerRoleControl> PartnerRoles = new List<PartnerRoleControl>();
        public List<BaseRoleControl> PartyRoles = new List<BaseRoleControl>();
        public Camera GameCamera {
            get {
                // The camera is fetched from Map on first access and cached, so later calls reuse
                // the same instance.
                return _camera ?? (_camera = Map.Instance.GameCamera);
            }
        }

        public bool TutorialPause = false;
        public bool TutorialAttackDeny = false;
        public bool TutorialActiveSkillDeny {
            get { return _tutorialActiveSkillDeny; }
            // Setting this also rewrites the leader's SP: true empties it to 0 and false fills it
            // to MaxSP. While it is true, SP pickups in CollectNugget still show a tip and are
            // recorded, but no SP is added.
            set { LeaderRole.Sp = value ? 0 : MiscSetting.Instance.MaxSP;  _tutorialActiveSkillDeny = value; }
        }
        public bool TutorialNuggetDeny = false;
        /// <summary>
        /// Selected roles minus the leader. It bounds the loops over partner HUD icons in
        /// ProcessPlayerDead and CollectNugget.
        /// </summary>
        protected int _partnerCount = 0;
        protected Camera _camera;
        private bool _tutorialActiveSkillDeny = false;
        public bool IsTutorialBossReachPosition = false;
        public bool IsTutorialPlayerReachBoss = false;

        protected Node _nowNode;
        public Node NowNode {
            get { return _nowNode; }
            // Besides storing the node, the setter raises GameStageManager.Distance to the
            // farthest column reached. Moving from x 7 to x 8 sets Distance to 8; moving back to 6
            // leaves it at 8. Writing _nowNode directly, as ProcessMovePlayerToBoss does, skips
            // this update.
            set {
                _nowNode = value;
                if (_nowNode != null) {
                    if (_nowNode.Coordinate.x > GameStageManager.Instance.Distance) {
                        GameStageManager.Instance.Distance = (int)_nowNode.Coordinate.x;
                    }
                }
            }
        }
        /// <summary>
        /// Seconds for one node-to-node tween, copied from LeaderRole.MoveSpeed in
        /// ProcessNextAction.
        /// </summary>
        protected float mTweenDuration;
        /// <summary>
        /// Block to dig once the leader stands next to it. Null means the current action is a plain
        /// move.
        /// </summary>
        protected Block _nowDigBlock = null;
        protected int mFallDistance = 0;
        /// <summary>
        /// Steps are taken from the end of the list. The last element is the next node to move to,
        /// and Move removes it before tweening.
        /// </summary>
        protected List<Node> _path = new List<Node>();
        /// <summary>
        /// Holds at most the latest clicked block, because OnMapBlockClicked clears the queue
        /// before enqueuing.
        /// </summary>
        protected Queue<Block> _actionQueue = new Queue<Block>();
        /// <summary>
        /// Set for one release of the mouse button by ProcessMouseEvent and cleared every frame by
        /// ProcessTapFighting, so each tap produces at most one attack.
        /// </summary>
        protected bool IsClick = false;
        protected bool IsMouseDown = false;

        /// <summary>
        /// Dig stamina is kept as whole numbers. TotalDigSta is the cap that DigStaAdd clamps to,
        /// and GameStart loads all three values from the leader.
        /// </summary>
        protected int _totalDigSta = 1;
        public virtual int TotalDigSta {
            get { return _totalDigSta; }
            set { _totalDigSta = value; }
        }
        protected int _currentDigSta = 0;
        public virtual int CurrentDigSta {
            get { return _currentDigSta; }
            set { _currentDigSta = value; }
        }
        protected float _digStaRegPerSec = 0.5f;
        public virtual float DigStaRegPerSec {
            get { return _digStaRegPerSec; }
            set { _digStaRegPerSec = value; }
        }

        protected BaseGameStage() {
        }

        void Awake() {
            // Routes map block clicks into OnMapBlockClicked before the subclass hook runs, so a
            // subclass can read or replace the callback in OnStageAwake.
            Map.Instance.OnBlockClickedNotify = OnMapBlockClicked;
            OnStageAwake();
        }

        void Start() {
            OnStageStart();
        }

        void OnDisable() {
            OnStageDisable();
        }

        void OnEnable() {
            OnStageEnable();
        }

        void OnDestroy() {
            OnStageDestroy();
        }

        // Update is called once per frame
        void Update() {
            // Input is read first so a tap released this frame is already visible to
            // ProcessTapFighting when it resumes after this Update.
            ProcessMouseEvent();
            ProcessMapSpeed();
            UpdateRoleSp();
        }

        /// <summary>
        /// Entry point for a run. It fills stamina, resets HUD and map state, places the leader on
        /// the first real block and starts the intro coroutine, which builds the party.
        /// </summary>
        public virtual void GameStart() {
            TotalDigSta = LeaderRole.MaxStamina;
            DigStaRegPerSec = LeaderRole.StaminaReg;
            CurrentDigSta = TotalDigSta;
            Map.Instance.UnRegisterOutScreenEvent();
            BossHUD.Reset();

            // Captured here, before ProcessStartAnimation halves the size, so later restores go
            // back to the normal framing and not the zoomed-in one.
            _oldCameraSize = GameCamera.orthographicSize;
            _oldCameraPosition = GameCamera.transform.position;
            _partnerCount = GameStageManager.Instance.SelectRoleList.Count - 1;

            // Without stage table data the method stops after stamina and HUD setup. The map never
            // starts and the intro never runs.
            if (this.GameStartData.StageTableData == null) {
                Debug.LogWarning("BaseGameStage.Start: But StageTableData is null.");
                return;
            }
            Map.Instance.StageTableDatas = this.GameStartData.StageTableData;
            Map.Instance.OnGameStart(this.GameStartData);

            PlayBGM();
            
            UIControl.s_UIControl.ShowGameUI();
            UIControl.s_UIControl.GameHUD.StartGame();
            ResultSymbolControl.Reset();

            // Places the leader on block 0 of the real block map. Through the NowNode setter this
            // also seeds the start node and Distance.
            SetNodePosition(Map.Instance.Generator.RealBlocksMap[0]);

            StartCoroutine(ProcessStartAnimation());
        }

        private void PlayBGM() {
            // The integer overload of Random.Range excludes its maximum, so this picks 1 or 2 and
            // plays "game1" or "game2".
            int bgmID = UnityEngine.Random.Range(1, 3);
            UISound.FadeInBGM("game" + bgmID);
        }

        /// <summary>
        /// Hard stop with no result screen: it ends every coroutine on this stage, then clears
        /// roles, camera and effects through Reset.
        /// </summary>
        public virtual void GameOver() {
            Debug.Log("BaseGameStage.GameOver");
            GameManager.Instance.SendMessage("EventStageGameOver");
            StopAllCoroutines();
            Reset();
            ResetAllRolesSkill();
            Map.Instance.TutorialReset();
        }

        /// <summary>
        /// Unlike the parameterless overload, this one neither stops coroutines nor calls Reset. It
        /// freezes the map and hands off to the result processor, so a calling coroutine such as
        /// ProcessPlayerDead keeps running after this returns.
        /// </summary>
        public virtual void GameOver(Game.EResultState inResultState) {
            GameManager.Instance.SendMessage("EventStageGameOver");
            ResetAllRolesSkill();
            Map.Instance.TutorialReset();
            Map.Instance.State = Map.GameState.STOP;
            StartCoroutine(ProcessResult(inResultState));
        }

        protected virtual IEnumerator ProcessResult(Game.EResultState inResultState) {
            // A new child object carrying a NormalGameStageResult is made on every call. The
            // coroutine finishes only when that processor's Begin finishes.
            GameObject theResultGameObj = new GameObject("GameStageResult");
            theResultGameObj.transform.SetParent(this.gameObject.transform, false);
            BaseGameResultProcessor resultProcessor = theResultGameObj.AddComponent<NormalGameStageResult>();
            resultProcessor.Init(this, inResultState);
            yield return resultProcessor.Begin();
        }

        protected void ResetAllRolesSkill() {
            // Clearing RoleDataMap matters for the next intro: ProcessStartAnimation builds
            // partners only when this map has entries.
            GameStageManager.Instance.RoleDataMap.Clear();
            if (this.LeaderRole != null) {
                this.LeaderRole.StopAllCoroutines();
                this.LeaderRole.SkillClear();
            }
            foreach (PartnerRoleControl partnerRoleControl in this.PartnerRoles) {
                if (partnerRoleControl == null)
                    continue;
                partnerRoleControl.StopAllCoroutines();
                partnerRoleControl.SkillClear();
            }
        }

        public virtual void OnMapEndNotify() {
            GameOver(EResultState.Dead);
        }

        #region Sub Action

        /// <summary>
        /// Intro sequence. It clears the previous party, zooms in on the start point, slides
        /// partners in, zooms out, plays the start jump while the leader tracks the animator, then
        /// attaches a PartnerRoleControl to each selected partner and rebuilds PartyRoles.
        /// </summary>
        public virtual IEnumerator ProcessStartAnimation() {
            StartGameShow = true;
            foreach (PartnerRoleControl partner in this.PartnerRoles) {
                if (partner != null) {
                    // Destroy on a component removes only the PartnerRoleControl, not its
                    // GameObject. The object stays in RoleMap and receives a fresh component
                    // further down.
                    Destroy(partner);
                }
            }
            this.PartnerRoles.Clear();
            this.PartyRoles.Clear();
            this.SpellItmeList.Clear();
            this.EnemySpellItmeList.Clear();
            this.LeaderRole.Sp = 0f;

            // Keeps IsFighting true during the intro, so OnMapBlockClicked drops clicks and Move
            // refuses to step until the flag is cleared after the jump.
            this.LeaderRole.IsFighting = true;
            yield return new WaitForEndOfFrame();
            LeaderRole.transform.position = Map.Instance.StartAnimator.transform.position;
            // Both colliders are recentred on the skinned mesh's local bounds.
            LeaderRole.gameObject.GetComponent<BoxCollider>().center = LeaderRole.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().localBounds.center;
            LeaderRole.gameObject.GetComponent<SphereCollider>().center = LeaderRole.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().localBounds.center;

            Vector3 theOldCameraPosition = GameCamera.transform.position;
            float theOldCameraSize = GameCamera.orthographicSize;
            Vector3 theStartPosition = Map.Instance.StartAnimator.transform.position;
            Vector3 theNewCameraPosition = theStartPosition;
            // The camera jumps to the start point but keeps its own z, and the size is halved to
            // zoom in 2x. With size 10 it shows 5, and ProcessCameraZoom then eases back to 10 and
            // the saved position.
            theNewCameraPosition.z = theOldCameraPosition.z;
            GameCamera.transform.position = theNewCameraPosition;
            GameCamera.orthographicSize = theOldCameraSize * 0.5f;

            yield return StartCoroutine(ProcessOtherRoleStart());
            yield return StartCoroutine(ProcessCameraZoom(theOldCameraSize, theOldCameraPosition));
            UISound.Play(6, "rrd_start_jump");

            Map.Instance.StartAnimator.gameObject.SetActive(true);
            Map.Instance.StartAnimator.Play("StartRoleAnimation");
            Debug.Log("StartAnimator start pos is " + Map.Instance.StartAnimator.transform.position);
            // The start jump is driven by the animator object, so the leader is copied onto it
            // each frame until the animation stops.
            while (AnimatorHelper.IsAnimationPlaying(Map.Instance.StartAnimator)) {
                yield return new WaitForEndOfFrame();
                LeaderRole.transform.position = Map.Instance.StartAnimator.transform.position;
            }
            yield return new WaitForSeconds(0.1f);
            Map.Instance.StartAnimator.gameObject.SetActive(false);
            // The animator is hidden and moved back to where it started, so the next run's intro
            // begins from the same point.
            Map.Instance.StartAnimator.gameObject.transform.position = theStartPosition;

            // Snaps the leader back onto the block of NowNode, the node set in GameStart, after
            // the jump animation has moved it.
            SetNodePosition(this.NowNode.Block);
            LeaderRole.IsFighting = false;
            LeaderRole.RefreshAnimationName();
            this.PartyRoles.Add(LeaderRole);

            LeaderRole.Partners.Clear();
            LeaderRole.Reset();
            if (GameStageManager.Instance.RoleDataMap.Count > 0) {
                // Index 0 of SelectRoleList is the leader. Partner i gets TeamOrder and
                // CurrentOrder i and a z offset of i*0.1, so with three selected roles the
                // partners sit at +0.1 and +0.2 and stack in team order.
                for (int i = 1; i < GameStageManager.Instance.SelectRoleList.Count; ++i) {
                    PartnerRoleControl partner = GameStageManager.Instance.RoleMap[GameStageManager.Instance.SelectRoleList[i].Type].AddComponent<PartnerRoleControl>();
                    partner.LeaderRole = LeaderRole;
                    partner.TeamOrder = i;
                    partner.CurrentOrder = i;
                    partner.RoleData = GameStageManager.Instance.RoleDataMap[GameStageManager.Instance.SelectRoleList[i].Type];
                    partner.gameObject.SetActive(true);
                    partner.transform.SetParent(LeaderRole.transform.parent, false);
                    partner.transform.position = LeaderRole.RoleBoneAnimation.transform.position + new Vector3(0f, 0f, i * 0.1f);
                    partner.ZPox = partner.transform.position.z;
                    this.PartnerRoles.Add(partner);
                    this.PartyRoles.Add(partner);
                    LeaderRole.Partners.Add(partner);
                }
            }

            // Aura checks run only after the whole party exists, so each role can see all the
            // others.
            foreach(var item in PartyRoles) {
                item.SuccubusAuraCheck();
            }

            StartGameShow = false;
            OnStartAnimationEnd();
        }

        /// <summary>
        /// Handles a click on a map block. It ignores the click while the leader is dead, cannot
        /// move or any party skill is active. While fighting or using a skill it also drops queued
        /// actions. Otherwise the click replaces whatever was queued and is processed at once.
        /// </summary>
        public virtual void OnMapBlockClicked(Block inBlock) {
            Debug.Log(inBlock.name + " clicked.");
            if (LeaderRole.IsDead) {
                Debug.Log("Player dead , return");
                return;
            }
            if (LeaderRole.IsFighting || LeaderRole.IsSkillUsing) {
                Debug.LogWarning("LeaderRole IsFighting is true.");
                _actionQueue.Clear();
                return;
            }
            if (!LeaderRole.CanMove) {
                Debug.LogWarning("LeaderRole BuffControl.CanMove is false!");
                return;
            }
            if (CheckPartySkillUse()) {
                return;
            }

            _actionQueue.Clear();
            _actionQueue.Enqueue(inBlock);
            ProcessNextAction();
        }

        /// <summary>
        /// Acts on _nowDigBlock. An occupied block that is not frozen is never dug: it becomes a
        /// single tap attack when the leader may attack, and otherwise nothing happens.
        /// </summary>
        public virtual void Dig() {
            TurnFace(_nowDigBlock.GridNode);
            if (_nowDigBlock.HoldControl != null && !_nowDigBlock.IsFreeze) {
                if (LeaderRole.CanAttackEnemy) {
                    StartCoroutine(ProcessTapMonster(_nowDigBlock));
                }
                return;
            }

            LeaderRole.IsDigging = true;
            //判斷體力
            if (CurrentDigSta < this.GameStartData.StageTableData.DigCostRate * _nowDigBlock.BlockTableData.DigCost && !_nowDigBlock.BlockTableData.IsHeal
                && !_nowDigBlock.BlockTableData.StaminaFree && !CheckPartyDigUnlimit()) {
                LeaderRole.IsDigging = false;
                UISound.Play(30, "rrd_sta_not_enough");
                GameObject theDigFailEffectPrefab = ResourceHelper.LoadPrefab<GameObject>("fx/fx_undick");
                theDigFailEffectPrefab.transform.SetParent(_nowDigBlock.transform, false);
                theDigFailEffectPrefab.transform.localPosition = new Vector3(0f, 0f, -1f);
                OnOutStamina();
                return;
            }

            // A block with no life left that is neither undiggable nor frozen is passed over.
            // ProcessDig runs only for blocks that still have life, are frozen or are undiggable.
            if (_nowDigBlock.Life <= 0 && !_nowDigBlock.CantDig && !_nowDigBlock.IsFreeze) {
                return;
            }
            StartCoroutine(ProcessDig());
        }

        /// <summary>
        /// Eases the camera toward the target by a fraction of the remaining distance each frame,
        /// then snaps once it is within 0.1 units.
        /// </summary>
        public virtual IEnumerator ProcessCameraMove(Vector3 inTargetPos, float inMoveSpeed) {
            while (Vector3.Distance(GameCamera.transform.position, inTargetPos) >= 0.1f) {
                GameCamera.transform.position = Vector3.Lerp(GameCamera.transform.position, inTargetPos, Time.deltaTime * inMoveSpeed);
                yield return new WaitForEndOfFrame();
            }
            GameCamera.transform.position = inTargetPos;
        }

        /// <summary>
        /// Polls every frame while TutorialPause is set. ProcessBoss uses it to hold the boss's
        /// first attack.
        /// </summary>
        public virtual IEnumerator ProcessTutorialWait() {
            while (TutorialPause) {
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        /// <summary>
        /// Boss sequence. It waits for the screen to reach the boss, shows the warning, walks the
        /// player in when close, starts a timed fight and ends either in ProcessPlayerDead on
        /// timeout or death, or in MAP_END when the boss block is cleared.
        /// </summary>
        public virtual IEnumerator ProcessBoss(BossRoleControl inBoss) {
            Debug.Log("<<ProcessBoss>>");
            inBoss.Stop();

            // Waits until the block at the screen's right edge is within 5 columns of the boss.
            // With the boss at x 40, this loop ends once the right edge passes x 35.
            while (Map.Instance.ScreenRightBlock.Locate.x <= inBoss.OwnerBlock.Locate.x - 5f) {
                yield return new WaitForEndOfFrame();
            }

            ProcessBossShow(Map.Instance.Generator.RealBlocksMap);
            GameManager.Instance.SendMessage("EventTutorialBossComing");

            bool pass = false;
            while (!pass) {
                // Loops until the camera centre passes the boss block. Meanwhile, once the player
                // is within 4 columns, the player is walked next to the boss a single time;
                // IsBossPreparing keeps that from repeating.
                while (!BossReachPosition) {
                    yield return new WaitForEndOfFrame();
                    if (PlayerReachBoss && IsBossPreparing == false) {
                        IsBossPreparing = true;
                        yield return StartCoroutine(ProcessMovePlayerToBoss(inBoss.OwnerBlock));
                    }
                }
                pass = true;
            }

            GameManager.Instance.SendMessage("EventTutorialBossReady");

            yield return StartCoroutine(ProcessStarFightingAnimator());

            yield return new WaitForSeconds(0.5f);

            IsBossPreparing = false;
            IsBossFightStart = true;

            foreach (GameObject spellItem in EnemySpellItmeList) {
                GameObject.Destroy(spellItem);
            }
            
            // In an unfinished tutorial on any stage whose ID is not 0, every party member starts
            // the fight with full SP.
            if ( ! GameManager.GetFramework<TutorialManager>().IsTutorialFinished && Map.Instance.GameStartDatas.StageTableData.ID != 0) {
                foreach (BaseRoleControl party in this.PartyRoles) {
                    party.Sp = MiscSetting.Instance.MaxSP;
                }
            }
            // The deadline is 900 seconds in tutorial starts and 20 otherwise. The HUD always gets
            // 20 as its second argument.
            EndBossTime = Time.time + (this.GameStartData.StartType == EGameStartType.Tutorial ? 900f : 20f); //Set Boss Time to 20 sec

           
            BossHUD.SetEnemy(BossRole);
            yield return new WaitForEndOfFrame();
            BossHUD.SetTime(EndBossTime - Time.time, 20f);

            GameManager.Instance.SendMessage("EventTutorialBossFightStart");

            BossRole.Play("idle");


            yield return StartCoroutine(ProcessTutorialWait());
            BossRole.StartAttack(LeaderRole);
            // The fight lasts while the boss block is still held and the boss is alive.
            // Subtracting BossTimeOffset pushes the deadline back by the frozen time: with an end
            // at 120 and 3 frozen seconds, timeout comes at Time.time 123.
            while (BossRole.OwnerBlock.HoldControl != null && !BossRole.IsDead) {
                if (EndBossTime <= Time.time - BossTimeOffset || (LeaderRole.IsDead && !LeaderRole.IsReviving)) {
                    Debug.Log("Timeout! or LeaderRole is Dead");
                    BossRole.StopAttack();
                    BossTimeOffset = 0f;
                    IsBossFightStart = false;
                    yield return StartCoroutine(ProcessPlayerDead());
                    yield break;
                }
                CheckBossTime();
                yield return new WaitForEndOfFrame();
            }

            // Win path. The timer state is cleared and MAP_END is set.
            Debug.Log("Boss is dead.........");
            BossTimeOffset = 0f;
            IsBossFightStart = false;
            BossHUD.Reset();
            Map.Instance.State = Map.GameState.MAP_END;
        }

        #region 打BOSS時間銷毀

        /// <summary>
        /// Updates the boss timer HUD or freezes the timer. The clock freezes while a party skill
        /// runs or the boss has 0 HP. The freeze start is stored in offset time, so offsets add up:
        /// with offset 2 and a freeze beginning at 50, the start is 48, and at 53 the offset is 5,
        /// keeping the shifted time at 48.
        /// </summary>
        void CheckBossTime() {
            if (BossRole.Hp != 0 && !CheckPartySkillUse()) {
                float theCurTime = Time.time - BossTimeOffset;
                if (theCurTime < 0f) {
                    theCurTime = 0f;
                }
                BossHUD.SetTime(EndBossTime - theCurTime, 20f);
                if (_playerUseSkillStartTime != 0f) {
                    _playerUseSkillStartTime = 0f;
                }
            } else {
                if (_playerUseSkillStartTime == 0f) {
                    _playerUseSkillStartTime = Time.time - BossTimeOffset;
                }
                BossTimeOffset = Time.time - _playerUseSkillStartTime;
            }
        }
        #endregion

        /// <summary>
        /// True if any party member has an active skill running. An empty party gives false.
        /// </summary>
        public bool CheckPartySkillUse() {
            foreach (BaseRoleControl role in this.PartyRoles) {
                if (role.IsActiveSkillUsing) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if any party member currently has unlimited digging, which waives both the stamina
        /// check and the stamina charge.
        /// </summary>
        public bool CheckPartyDigUnlimit() {
            foreach (BaseRoleControl role in this.PartyRoles) {
                if (role.IsDigUnlimit) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One tap attack on an occupied block, used from Dig outside fight mode. It is skipped
        /// while the monster or the leader is reviving or a party skill runs, and it waits for the
        /// attack animation before triggering passives.
        /// </summary>
        public virtual IEnumerator ProcessTapMonster(Block inBlock) {
            if (inBlock.HoldControl.IsReviving || LeaderRole.IsReviving) {
                yield break;
            }
            if (CheckPartySkillUse()) {
                yield break;
            }

            UISound.Play(6, LeaderRole.RoleData.RoleLevelTableData.Sound);
            LeaderRole.PlayAttack();
            inBlock.HoldControl.ProcessOnHit(new AttackData(LeaderRole, inBlock.HoldControl));
            while (LeaderRole.IsPlayingAttack()) {
                yield return new WaitForEndOfFrame();
            }
            LeaderRole.Play("idle");

            DoPartyAndSelfPassiveSkill(LeaderRole);
        }

        /// <summary>
        /// Fight mode against the block's occupant. It clears queued moves and loops each frame
        /// until the block is no longer held. A hit lands only on frames where a tap completed and
        /// the leader may attack, and each hit also fires self and party passives.
        /// </summary>
        public virtual IEnumerator ProcessTapFighting(Block inBlock) {
            if (LeaderRole.IsFighting) {
                yield break;
            }
            // fighting
            LeaderRole.IsFighting = true;
            ResetAction();
            LeaderRole.Play("idle");
            LeaderRole.EnemyRoleControl = inBlock.HoldControl;
            // Bosses are left out because ProcessBoss sets the boss HUD itself.
            if (!LeaderRole.EnemyRoleControl.IsBoss) {
                BossHUD.SetEnemy(LeaderRole.EnemyRoleControl);
            }
            LeaderRole.PrcoessTrunFace(LeaderRole.EnemyRoleControl);
            while (inBlock.HoldControl != null) {
                
                if (LeaderRole.CanAttackEnemy && LeaderRole.CanAttack && IsClick && !CheckPartySkillUse()) {

                    UISound.Play(6, LeaderRole.RoleData.RoleLevelTableData.Sound);
                    LeaderRole.PlayAttack();

                    LeaderRole.EnemyRoleControl.ProcessOnHit(new AttackData(LeaderRole, LeaderRole.EnemyRoleControl));
                    DoPartyAndSelfPassiveSkill(LeaderRole);
                }
                IsClick = false;
                yield return new WaitForEndOfFrame();
            }

            LeaderRole.EnemyRoleControl = null;
            LeaderRole.IsFighting = false;
        }

        /// <summary>
        /// Reorders partners after recoveries. Continuing the ProcessPartnerDead example, the party
        /// was A=1, C=2 and dead B=3. B, flagged IsDied, returns to its TeamOrder 2. A is already
        /// at 1. C moves from 2 to 3. Sorting gives A, B, C again.
        /// </summary>
        public virtual IEnumerator ProcessPartnerAlive() {
            if (PartnerRoles == null) {
                yield break;
            }
            for (int theOrder = 1; theOrder < this.PartnerRoles.Count + 1; theOrder++) {
                PartnerRoleControl partner = this.PartnerRoles[theOrder - 1];
                if (partner.IsDied) {
                    partner.CurrentOrder = partner.TeamOrder;
                    partner.Play("idle");
                    partner.IsDied = false;
                    continue;
                }
                if (partner.CurrentOrder == partner.TeamOrder) {
                    continue;
                }
                partner.CurrentOrder += 1;
            }

            this.PartnerRoles.Sort(delegate (PartnerRoleControl x, PartnerRoleControl y) {
                return x.CurrentOrder.CompareTo(y.CurrentOrder);
            });
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Death sequence. Against a boss it plays a slowed finishing blow with effects and a
        /// camera shake, then it kills and greys out all partners, plays the leader's death, waits
        /// one second and ends the run with a Dead result.
        /// </summary>
        public virtual IEnumerator ProcessPlayerDead() {
            if (IsProcessPlayerDeath)
            {
                Debug.LogWarning("Already in process player death");
                yield break;
            }
            if (LeaderRole == null)
                yield break;
            GameManager.Instance.SendMessage("EventStageGameOver");
            Debug.Log("ProcessPlayerDead");
            IsProcessPlayerDeath = true;
            LeaderRole.Hp = 0;

            if (LeaderRole.EnemyRoleControl != null && LeaderRole.EnemyRoleControl.IsBoss) {
                LeaderRole.EnemyRoleControl.StopAttack();
                // The leader and boss are moved 1 unit toward the camera, in front of the skill
                // background. The same offset is undone after the death animation.
                LeaderRole.transform.position += new Vector3(0f, 0f, -1f);
                BossRole.transform.position += new Vector3(0f, 0f, -1f);
                Map.Instance.SkillBackground.gameObject.SetActive(true);
                BossRole.Play("atk");

                // Waits until 30% of the boss attack has played before slowing time to 0.35 and
                // spawning hit effects. Shaking waits for 45%.
                while (BossRole != null && BossRole.RoleBoneAnimation["atk"].normalizedTime <= 0.3f) {
                    yield return new WaitForEndOfFrame();
                }
                UnityEngine.Time.timeScale = 0.35f;
                UISound.Play(3, LeaderRole.EnemyRoleControl.MonsterTableData.BossKoSound);

                GameObject theBossSkillFx = Instantiate(Resources.Load("Prefabs/fx/boss_skill")) as GameObject;
                theBossSkillFx.transform.SetParent(LeaderRole.transform, false);
                theBossSkillFx.transform.localPosition = new Vector3(0f, 0f, -5f);

                foreach (PartnerRoleControl partner in PartnerRoles) {
                    theBossSkillFx = Instantiate(Resources.Load("Prefabs/fx/boss_skill")) as GameObject;
                    theBossSkillFx.transform.SetParent(partner.transform, false);
                    theBossSkillFx.transform.localPosition = new Vector3(0f, 0f, -3f);
                }

                while (BossRole.RoleBoneAnimation["atk"].normalizedTime <= 0.45f) {
                    yield return new WaitForEndOfFrame();
                }

                GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake * 2f, MiscSetting.Instance.BombShakePeriod);
            }

            LeaderRole.Play("death");
            UISound.Play(5, LeaderRole.RoleData.RoleLevelTableData.DieSound);

            foreach (PartnerRoleControl partner in PartnerRoles) {
                partner.Hp = 0;
                partner.StopAllCoroutines();
                partner.Play("death");
                UISound.Play(9, partner.RoleData.RoleLevelTableData.DieSound);
            }

            // turn all partner icons to black and white
            RoleIconUI[] partnerRoleIcons = UIControl.s_UIControl.GameHUD.ListContainer.GetComponentsInChildren<RoleIconUI>();
            // Icons beyond those actually found under the HUD list are skipped, so a mismatch
            // between _partnerCount and the icons present does not index out of range.
            for (int i = 0; i < _partnerCount; ++i) {
                if (i >= partnerRoleIcons.Length)
                    continue;
                partnerRoleIcons[i].BlackAndWhiteControl.Active = true;
                partnerRoleIcons[i].SpIconAnimator.gameObject.SetActive(false);
                partnerRoleIcons[i].SpFullAnimator.gameObject.SetActive(false);
            }
            yield return StartCoroutine(LeaderRole.ProcessPlayAndWait("death"));

            if (LeaderRole.EnemyRoleControl != null && LeaderRole.EnemyRoleControl.IsBoss) {
                // timeScale is restored before the 1-second wait, so that wait runs at normal
                // speed after a boss death.
                UnityEngine.Time.timeScale = 1f;
                LeaderRole.transform.position += new Vector3(0f, 0f, 1f);
                BossRole.transform.position += new Vector3(0f, 0f, 1f);
            }
            Map.Instance.SkillBackground.gameObject.SetActive(false);
            yield return new WaitForSeconds(1f);
            Debug.Log("ProcessPlayerDead.GameOver");
            GameOver(EResultState.Dead);
            IsProcessPlayerDeath = false;
        }

        /// <summary>
        /// Reorders partners after deaths. The living ones take orders 1, 2, … in list order, and
        /// each dead one counts down from PartyRoles.Count. With party size 4 and partners A, B, C
        /// where B died: A=1, C=2, B=4-1=3, and the sort moves B to the back.
        /// </summary>
        public virtual IEnumerator ProcessPartnerDead() {
            if (PartnerRoles == null) {
                yield break;
            }
            int theDeathNum = 0;
            int theLiveNum = 0;
            for (int theOrder = 1; theOrder < this.PartnerRoles.Count + 1; theOrder++) {
                PartnerRoleControl partner = this.PartnerRoles[theOrder - 1];
                if (partner.IsDead == false) {
                    theLiveNum += 1;
                    partner.CurrentOrder = theLiveNum;
                    continue;
                }

                theDeathNum += 1;
                partner.CurrentOrder = this.PartyRoles.Count - theDeathNum;

                partner.Hp = 0;
                partner.Play("tired");
                UISound.Play(9, partner.RoleData.RoleLevelTableData.DieSound);
                partner.IsDied = true;
            }

            this.PartnerRoles.Sort(delegate (PartnerRoleControl x, PartnerRoleControl y) {
                return x.CurrentOrder.CompareTo(y.CurrentOrder);
            });
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Boss kill sequence. It scales the leader up, slows time, plays the finishing attack and
        /// the boss death, then restores everything. The drop callback is set first so nuggets the
        /// boss drops go through OnBossDropNuggets, which ends the stage.
        /// </summary>
        public virtual IEnumerator PrcoessBossDead() {
            Debug.Log("ProcessBossDead");
            Map.Instance.SkillBackground.gameObject.SetActive(true);
            LeaderRole.transform.position += new Vector3(0f, 0f, -1f);
            BossRole.transform.position += new Vector3(0f, 0f, -1f);
            BossRole.OnBossDropCallback = OnBossDropNuggets;

            UISound.Play(3, "rrd_boss_clear");
            UISound.StopBGM();
            UISound.Play("boss_dead");

            // The lerp aims at 1.45 but the loop stops at 1.4. A lerp by a fraction never fully
            // reaches its target, so aiming past the threshold makes sure the loop ends.
            while (LeaderRole.LocalScale.x < 1.4f) {
                LeaderRole.LocalScale = Vector3.Lerp(LeaderRole.LocalScale, new Vector3(1.45f, 1.45f, 0f), Time.deltaTime * 5f);
                yield return new WaitForEndOfFrame();
            }

            UnityEngine.Time.timeScale = 0.4f;
            if (LeaderRole.IsActiveSkillUsing == false) {
                yield return StartCoroutine(LeaderRole.ProcessPlayAndWait("atk"));
            }

            GameObject theBossDeathFx = Instantiate(Resources.Load("Prefabs/fx/boss_death")) as GameObject;
            theBossDeathFx.transform.SetParent(BossRole.transform, false);
            theBossDeathFx.transform.localPosition = new Vector3(0f, 0f, -4f);
            GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake * 2f, MiscSetting.Instance.BombShakePeriod);
            BossRole.Stop();
            yield return StartCoroutine(BossRole.ProcessPlayAndWait("death"));
            BossRole.RoleBoneAnimation.enabled = false;

            LeaderRole.transform.position += new Vector3(0f, 0f, 1f);
            BossRole.transform.position += new Vector3(0f, 0f, 1f);
            Map.Instance.SkillBackground.gameObject.SetActive(false);
            UnityEngine.Time.timeScale = 1f;
            // Same approach in reverse: easing toward 1 and stopping at 1.05, then snapping to
            // exactly one.
            while (LeaderRole.LocalScale.x > 1.05f) {
                LeaderRole.LocalScale = Vector3.Lerp(LeaderRole.LocalScale, Vector3.one, Time.deltaTime * 5f);
                yield return new WaitForEndOfFrame();
            }
            LeaderRole.LocalScale = Vector3.one;
            MapAnimPanel.PlayAnim(MapAnimPanel.MapAnimEnum.BOSS_DEAD);
        }

        /// <summary>
        /// Each boss drop is credited to the leader and collected straight away, while clicks are
        /// denied. After 1.5 seconds, enough for the item pop-ups, the stage ends with a Finish
        /// result.
        /// </summary>
        private void OnBossDropNuggets(List<Nugget> inNugget) {
            Map.Instance.IsClickDeny = true;
            BaseGameResultProcessor.IsEnforceGetItem = true;
            for (int i = 0; i < inNugget.Count; i++) {
                inNugget[i].TriggerEnter = this.LeaderRole;
                this.CollectNugget(inNugget[i]);
                StartCoroutine(inNugget[i].ProcessGetItem());
            }
            // Wait for processing item to finish showing pop up to user.
            GameManager.GetFramework<TimerManager>().WaitTime(1.5f, () => {
                // Play victory. This causes result panel shows up.
                UISound.StartBGM("result_victory_all", true);
                GameOver(EResultState.Finish);
            });
        }

        /// <summary>
        /// Destroys only the PartnerRoleControl components; the partner GameObjects remain in
        /// RoleMap.
        /// </summary>
        private void ClearRoles() {
            LeaderRole.Reset();
            foreach (PartnerRoleControl partner in PartnerRoles) {
                if (partner == null)
                    continue;
                UnityEngine.Object.Destroy(partner);
            }
            this.PartnerRoles.Clear();
            this.PartyRoles.Clear();
        }

        /// <summary>
        /// Full teardown used by the parameterless GameOver. It clears spell lists and roles,
        /// resets the HUD and puts the camera back to the snapshot from GameStart.
        /// </summary>
        public virtual void Reset() {
            this.SpellItmeList.Clear();
            this.EnemySpellItmeList.Clear();
            ClearRoles();
            BossHUD.Reset();
            GameCamera.orthographicSize = _oldCameraSize;
            GameCamera.transform.position = _oldCameraPosition;
            UIControl.s_UIControl.GameHUD.QTEControl.Close();
            Map.Instance.SkillBackground.SetActive(false);
            Map.Instance.Effect.AllEffectActive(false);
        }


        public virtual IEnumerator ProcessStarFightingAnimator() {
            MapAnimPanel.PlayAnim(MapAnimPanel.MapAnimEnum.FIGHT_START);
            yield return new WaitForSeconds(0.7f);
        }

        /// <summary>
        /// Slides a role to the block one column left of the target. It stops once within about
        /// 3.16 units, where the squared distance is 10, and then snaps.
        /// </summary>
        public IEnumerator ProcessMoveRole(BaseRoleControl inRole, Block inBlock) {
            Block thePreBlock = Map.Instance.GetBlock(new Vector2(inBlock.Locate.x - 1, inBlock.Locate.y));
            while ((inRole.transform.localPosition - thePreBlock.transform.localPosition).sqrMagnitude > 10f) {
                inRole.transform.localPosition = Vector3.Lerp(inRole.transform.localPosition, thePreBlock.transform.localPosition, Time.deltaTime * 10f);
                yield return new WaitForEndOfFrame();
            }
            inRole.transform.localPosition = thePreBlock.transform.localPosition;
        }

        /// <summary>
        /// Walks the leader to the column left of the boss and the partners into the columns
        /// behind. With the boss at x 40, the leader goes to 39 and the partners to 38, 37, and so
        /// on. NowNode is written directly here, so Distance does not change.
        /// </summary>
        public virtual IEnumerator ProcessMovePlayerToBoss(Block inBlock) {
            Block thePreBlock = Map.Instance.GetBlock(new Vector2(inBlock.Locate.x - 1, inBlock.Locate.y));
            _nowNode = thePreBlock.GridNode;

            // 挖土改打怪
            StopCoroutine("ProcessTapFighting");
            // Starts fight mode on the boss block now, so taps made after arrival already count as
            // attacks.
            StartCoroutine(ProcessTapFighting(this.BossRole.OwnerBlock));

            int preLoc = 1;
            while ((this.LeaderRole.transform.localPosition - thePreBlock.transform.localPosition).sqrMagnitude > 10f) {
                preLoc = 1;
                foreach (PartnerRoleControl partner in this.PartnerRoles) {
                    preLoc += 1;
                    Block thePartnerPreBlock = Map.Instance.GetBlock(new Vector2(inBlock.Locate.x - preLoc, inBlock.Locate.y));

                    // Partners are lerped only in x and y and keep their own z, which preserves
                    // their draw order.
                    Vector2 pos = partner.transform.localPosition;
                    Vector2 preBlockPos = thePartnerPreBlock.transform.localPosition;
                    pos = Vector2.Lerp(pos, preBlockPos, Time.deltaTime * 12f);

                    Vector3 newPos = pos;
                    newPos.z = partner.transform.localPosition.z;
                    partner.transform.localPosition = newPos;
                    partner.OwnerBlock = thePartnerPreBlock;
                }

                LeaderRole.transform.localPosition = Vector3.Lerp(this.LeaderRole.transform.localPosition, thePreBlock.transform.localPosition, Time.deltaTime * 10f);
                yield return new WaitForEndOfFrame();
            }
            this.LeaderRole.transform.localPosition = thePreBlock.transform.localPosition;
            preLoc = 1;
            foreach (PartnerRoleControl partner in this.PartnerRoles) {
                preLoc += 1;
                Block thePartnerPreBlock = Map.Instance.GetBlock(new Vector2(inBlock.Locate.x - preLoc, inBlock.Locate.y));
                // Once the leader arrives, each partner is reset onto its assigned block instead
                // of finishing its lerp.
                partner.Reset(thePartnerPreBlock);
            }
        }

        #endregion        

        #region Helper Method

        /// <summary>
        /// Lighter reset between sections. Unlike Reset it keeps partners and spell lists and only
        /// clears queued moves, HUD, camera and overlays.
        /// </summary>
        public virtual void OnChangeSection() {
            _actionQueue.Clear();
            
            LeaderRole.Reset();
            BossHUD.Reset();
            GameCamera.orthographicSize = _oldCameraSize;
            GameCamera.transform.position = _oldCameraPosition;
            UIControl.s_UIControl.GameHUD.QTEControl.Close();
            Map.Instance.SkillBackground.gameObject.SetActive(false);
        }

        /// <summary>
        /// Collects the party members whose passive skill fires for the given trigger. The result
        /// is a new list, empty when none match.
        /// </summary>
        public virtual List<BaseRoleControl> CheckPartyPassiveSkill(ESkillTriggerType inTriggerType) {
            List<BaseRoleControl> list = new List<BaseRoleControl>();
            foreach (BaseRoleControl role in this.PartyRoles) {
                if (role.RoleSkill != null && role.RoleSkill.CheckPassiveTrigger(inTriggerType)) {
                    list.Add(role);
                }
            }
            return list;
        }

        /// <summary>
        /// Runs the attacker's SelfAttack passive and then every PartyAttack passive. The party
        /// list comes from the stage held by GameStageManager, and a leader matching both triggers
        /// runs its passive twice.
        /// </summary>
        public virtual void DoPartyAndSelfPassiveSkill(BaseRoleControl inSelfRole) {
            if (inSelfRole != null && inSelfRole.RoleSkill != null && inSelfRole.RoleSkill.CheckPassiveTrigger(ESkillTriggerType.SelfAttack)) {
                inSelfRole.RoleSkill.RunPassiveSkill();
            }


            List<BaseRoleControl> skilledPartyRoleList = GameStageManager.Instance.GameStage.CheckPartyPassiveSkill(ESkillTriggerType.PartyAttack);
            if (skilledPartyRoleList.Count > 0) {
                foreach (BaseRoleControl role in skilledPartyRoleList) {
                    if (role.RoleSkill == null)
                        continue;
                    role.RoleSkill.RunPassiveSkill();
                }
            }

        }

        #endregion

        #region Life Cycle

        protected virtual void OnStageAwake() {
        }

        protected virtual void OnStageStart() {
        }

        protected virtual void OnStageDisable() {
        }

        protected virtual void OnStageEnable() {
        }

        protected virtual void OnStageDestroy() {
        }

        #endregion

        #region Dig Sta

        /// <summary>
        /// Called by Dig when stamina is too low for the block. The base does nothing.
        /// </summary>
        protected virtual void OnOutStamina() {
        }

        private float _digStaRegRemainder = 0f;

        /// <summary>
        /// Regeneration is kept in whole points, with the fraction carried across frames. At 0.5
        /// per second and 60 fps each frame adds about 0.0083, and the first point is added after
        /// roughly 2 seconds.
        /// </summary>
        protected virtual void ProcessDigStaReg() {
            float theReg = _digStaRegRemainder + Time.deltaTime * DigStaRegPerSec;
            _digStaRegRemainder = theReg - (int)theReg;
            DigStaAdd((int)theReg);
        }

        /// <summary>
        /// 類似挖土後設定體力最大值後會Call此函式
        /// </summary>
        /// <returns>迄今為止體力值</returns>
        protected virtual int DigStaAdd(int inStaDiff) {
            // Clamped to 0..TotalDigSta, so overspending stops at 0 and healing stops at the cap.
            CurrentDigSta = Mathf.Clamp(CurrentDigSta + inStaDiff, 0, TotalDigSta);
            return CurrentDigSta;
        }

        #endregion

        #region Role

        /// <summary>
        /// Uses z -1, the same depth Move tweens to, so the leader keeps one draw depth while
        /// walking.
        /// </summary>
        public void SetNodePosition(Block inBlock) {
            NowNode = inBlock.GridNode;
            LeaderRole.transform.localPosition = new Vector3(inBlock.transform.localPosition.x, inBlock.transform.localPosition.y, -1);
        }

        /// <summary>
        /// Uses the role's world z as its new local z. A null role or block is ignored.
        /// </summary>
        public void SetRolePosition(BaseRoleControl inRole, Block inBlock) {
            if (inRole != null && inBlock != null) {
                Vector3 thePos = new Vector3(inBlock.transform.localPosition.x, inBlock.transform.localPosition.y,
                    inRole.transform.position.z);
                Debug.Log("Set " + inRole.name + " to " + inBlock.name + " position:" + thePos);
                inRole.transform.localPosition = thePos;
            }
        }

        #endregion

        #region Drop System

        /// <summary>
        /// Applies a picked-up nugget by type. The sound always plays first, and every branch
        /// records the item through ProcessGetItem.
        /// </summary>
        public void CollectNugget(Nugget inNugget) {
            PlayGetDropsSound(inNugget);
            // HP
            if (inNugget.ItemTableData.Type == EItemType.HP) {
                // HP value is a percentage of MaxHp, using integer division. MaxHp 250 and value
                // 20 give 50. The tip shows the leader's amount, but each living member heals by
                // its own MaxHp.
                int theAddHp = LeaderRole.MaxHp * inNugget.ItemTableData.Value / 100;
                GameStageManager.Instance.ShowTipNumber(theAddHp, Color.green, LeaderRole.transform);

                ProcessGetItem(inNugget);

                // add hp for all party roles
                foreach (BaseRoleControl party in this.PartyRoles) {
                    if (!party.IsDead) {
                        party.Hp += party.MaxHp * inNugget.ItemTableData.Value / 100;
                    }
                }
                UIControl.s_UIControl.GameHUD.LeaderRoleIconUI.HpRecoveryFx.gameObject.SetActive(true);
                StartCoroutine(ProcessWaitAnimationEnd(UIControl.s_UIControl.GameHUD.LeaderRoleIconUI.HpRecoveryFx));
                RoleIconUI[] partnerRoleIcons= UIControl.s_UIControl.GameHUD.ListContainer.GetComponentsInChildren<RoleIconUI>();
                for (int i = 0; i < _partnerCount; ++i) {
                    if (i >= partnerRoleIcons.Length)
                        continue;
                    partnerRoleIcons[i].HpRecoveryFx.gameObject.SetActive(true);
                    StartCoroutine(ProcessWaitAnimationEnd(partnerRoleIcons[i].HpRecoveryFx));
                }
            }
            
            // SP
            else if (inNugget.ItemTableData.Type == EItemType.SP) {
                GameStageManager.Instance.ShowTipNumber(inNugget.ItemTableData.Value, Color.blue, LeaderRole.transform);
                ProcessGetItem(inNugget);
                if (!TutorialActiveSkillDeny) {
                    foreach (BaseRoleControl role in this.PartyRoles) {
                        role.Sp += inNugget.ItemTableData.Value;
                    }
                    UIControl.s_UIControl.GameHUD.LeaderRoleIconUI.SpRecoveryFx.gameObject.SetActive(true);
                    StartCoroutine(ProcessWaitAnimationEnd(UIControl.s_UIControl.GameHUD.LeaderRoleIconUI.SpRecoveryFx));

                    RoleIconUI[] partnerRoleIcons = UIControl.s_UIControl.GameHUD.ListContainer.GetComponentsInChildren<RoleIconUI>();
                    for (int i = 0; i < _partnerCount; ++i) {
                        if (i >= partnerRoleIcons.Length)
                            continue;
                        partnerRoleIcons[i].SpRecoveryFx.gameObject.SetActive(true);
                        StartCoroutine(ProcessWaitAnimationEnd(partnerRoleIcons[i].SpRecoveryFx));
                    }
                }
            }
            
            // Coin
            else if (inNugget.ItemTableData.Type == EItemType.Coin) {
                ProcessGetItem(inNugget);
                // Coins add the nugget's ItemCount, not the table Value.
                GameStageManager.Instance.Currency.Coin += inNugget.ItemCount;
            }

            //Element Item
            else if (ItemTableData.IsElementItemId(inNugget.ItemTableData.Id)) {
                ProcessGetItem(inNugget);
                GameStageManager.Instance.Currency.AddValue(inNugget.ItemTableData.Id, inNugget.ItemCount);
                // Element nuggets add to currency for everyone, but SP goes only to roles whose
                // element matches the item id, each id being paired with one element here.
                foreach (BaseRoleControl role in this.PartyRoles) {
                    switch (inNugget.ItemTableData.Id) {
                        case "451":
                            if (role.ElementType == EElementType.Fire) {
                                role.Sp += inNugget.ItemTableData.Value;
                            }
                            break;
                        case "452":
                            if (role.ElementType == EElementType.Water) {
                                role.Sp += inNugget.ItemTableData.Value;
                            }
                            break;
                        case "453":
                            if (role.ElementType == EElementType.Wood) {
                                role.Sp += inNugget.ItemTableData.Value;
                            }
                            break;
                        case "454":
                            if (role.ElementType == EElementType.Light) {
                                role.Sp += inNugget.ItemTableData.Value;
                            }
                            break;
                        case "455":
                            if (role.ElementType == EElementType.Dark) {
                                role.Sp += inNugget.ItemTableData.Value;
                            }
                            break;
                    }
                }
            }
            else {
                ProcessGetItem(inNugget);
            }
        }

        /// <summary>
        /// Maps item types to pickup sounds. Unlisted types share the coin sound, and a null nugget
        /// plays nothing.
        /// </summary>
        private void PlayGetDropsSound(Nugget inNugget) {
            if (inNugget == null) {
                return;
            }
            switch (inNugget.ItemTableData.Type) {
                case EItemType.HP:
                    UISound.Play(34, "rrd_heal");
                    break;
                case EItemType.SP:
                    UISound.Play(34, "rrd_heal2");
                    break;
                case EItemType.Coin:
                    UISound.Play(32, "wallet1");
                    break;
                case EItemType.FireElement:
                case EItemType.WaterElement:
                case EItemType.WoodElement:
                case EItemType.LightElement:
                case EItemType.DarkElement:
                    UISound.Play(32, "get_stone");
                    break;
                case EItemType.GoldBox:
                case EItemType.SliverBox:
                case EItemType.BronzeBox:
                    UISound.Play(32, "rrd_getbox");
                    break;
                default:
                    UISound.Play(32, "wallet1");
                    break;
            }
        }

        protected virtual void ProcessGetItem(Nugget inNugget) {
            DropManager theDropManager = GameManager.GetFramework<DropManager>();
            theDropManager.OnItemGet(inNugget);
            UIControl.s_UIControl.GameHUD.RefreshElementUI();
        }

        #endregion

        #region Pharse One

        /// <summary>
        /// Decides whether a new action may start. It is always refused when the map state forbids
        /// attacking. With no dig target and no dig running it is allowed. Otherwise a remaining
        /// path, a running dig or a fight blocks it.
        /// </summary>
        protected virtual bool IsCanChangeAction() {
            if (!Map.Instance.StateAllowAttack)
                return false;
            if (_nowDigBlock == null && !LeaderRole.IsDiging()) {
                return true;
            }
            bool theBC = _path.Count != 0 || LeaderRole.IsDiging() || LeaderRole.IsFighting;
            return !theBC;
        }

        /// <summary>
        /// Takes the next queued block and plans a path to it. For a blocked target it plans to the
        /// nearest open node and remembers the block as the dig target.
        /// </summary>
        protected virtual void ProcessNextAction() {
            if (LeaderRole.IsFighting) {
                Debug.LogWarning("LeaderRole IsFihgting Can't ProcessNextAction");
                return;
            }

            if (!IsCanChangeAction()) {
                Debug.Log("111:" + _path.Count + "  IsDiging:" + LeaderRole.IsDiging());
                return;
            }

            if (_actionQueue.Count == 0) {
                LeaderRole.Play("idle");
                return;
            }

            Block theBlock = _actionQueue.Dequeue();

            Node theNode = theBlock.GridNode;

            _nowDigBlock = null;
            if (theBlock.GridNode.IsBlocked) {
                // A frozen block on the leader's own node is dug in place, with no path.
                if (NowNode.Index == theBlock.GridNode.Index && theBlock.IsFreeze) {
                    _nowDigBlock = theBlock;
                    Dig();
                    return;
                }
                theNode = Map.Instance.Generator.Grid.GetNearestNonBlockedNode(NowNode.Index, theBlock.GridNode.Index);
                // When no open node leads toward the block, that click is dropped and the next
                // queued one is tried. An empty queue then ends in idle.
                if (theNode == null) {
                    ProcessNextAction();
                    return;
                }
                _nowDigBlock = theBlock;
            }

            List<Node> theList = PathFinder.AStar.FindPath(Map.Instance.Generator.Grid, NowNode.Index, theNode.Index);
            _path = theList;

            // The path ends with the start node. Removing it keeps the first tween from going to
            // where the leader already stands.
            if (_path.Count > 0 && _path[_path.Count - 1] == NowNode) {
                _path.RemoveAt(_path.Count - 1);
            }

            mTweenDuration = LeaderRole.MoveSpeed;
            mFallDistance = 0;

            Move();
        }

        /// <summary>
        /// Called by name through the tween's callWhenFinished string, so renaming this method
        /// stops movement after the first step. A vined node ends the walk, clears the vine and
        /// applies its buff.
        /// </summary>
        protected void TweenerMoveFinished() {
            if (NowNode.Block.IsVined) {
                Debug.Log(NowNode.Block.name + " is vined.");
                NowNode.Block.IsVined = false;
                _path.Clear();
                LeaderRole.Play("idle");
                GameStageManager.Instance.GameStage.LeaderRole.Buffs.AddBuff(NowNode.Block.VinedBuffId, NowNode.Block.VinedBuffLevel);
                
            }
            else {
                Move();
            }
        }

        /// <summary>
        /// Takes one step. An empty path means arrival: it digs if the target block is a neighbour,
        /// otherwise it processes the next action. A blocked node on the path cancels both the walk
        /// and the dig target.
        /// </summary>
        protected virtual void Move() {
            if (!Map.Instance.StateAllowAttack)
                return;
            if (LeaderRole.IsFighting) {
                return;
            }

            if (_path.Count == 0) {
                LeaderRole.Play("idle");
                if (_nowDigBlock != null && _nowDigBlock.GridNode.IsNeighbor(NowNode)) {
                    Dig();
                }
                else {
                    ProcessNextAction();
                }
                return;
            }

            Node theNode = _path[_path.Count - 1];

            _path.RemoveAt(_path.Count - 1);

            if (theNode.IsBlocked) {
                _path.Clear();
                _nowDigBlock = null;
                return;
            }

            if (NowNode != null) {
                // Stepping to a higher y marks the open block being left as a ladder.
                if (theNode.Coordinate.y > NowNode.Coordinate.y) {
                    Block theBlock = Map.Instance.GetBlock(NowNode.Coordinate);
                    if (theBlock.Open) {
                        theBlock.Ladder = true;
                    }
                }
            }

            TurnFace(theNode);
            Vector3 theMoveVector3 = new Vector3(theNode.Position.x, theNode.Position.y, -1);

            TweenPosition theTween = TweenPosition.Begin(LeaderRole.gameObject, mTweenDuration, theMoveVector3);
            theTween.ignoreTimeScale = false;
            theTween.eventReceiver = this.gameObject;
            theTween.callWhenFinished = "TweenerMoveFinished";

            // NowNode changes as the tween starts, not when it ends. Distance and PlayerReachBoss
            // therefore see the destination during the step.
            NowNode = theNode;

            LeaderRole.PlayRun();
            if (LeaderRole.IsChangeRunAnimation) {
                LeaderRole.RoleBoneAnimation["run02"].speed = LeaderRole.RoleData.MoveAnimationSpeed;
            }
            LeaderRole.RoleBoneAnimation["run"].speed = LeaderRole.RoleData.MoveAnimationSpeed;
        }

        protected virtual void TurnFace(Node node) {
            // A target to the left flips the model 180 degrees around y. The same column or one to
            // the right faces it forward.
            if (NowNode.Coordinate.x - node.Coordinate.x > 0) {
                LeaderRole.RoleBoneAnimation.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            } else {
                LeaderRole.RoleBoneAnimation.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }
        }

        protected virtual IEnumerator ProcessDig() {
            // Roles of type "17" use the "dick01" animation while unlimited digging is on;
            // everyone else uses "dick".
            if (LeaderRole.IsDigUnlimit && LeaderRole.RoleData.RoleInfo.Type == "17") {
                LeaderRole.Play("dick01");
            } else {
                LeaderRole.Play("dick");
            }


            _nowDigBlock.BeDug(1);
            if (_nowDigBlock != null && _nowDigBlock.BlockTableData != null && !_nowDigBlock.BlockTableData.StaminaFree && !_nowDigBlock.CantDig) {
                // Convert.ToInt32 rounds halves to even: a product of 2.5 charges 2 and 3.5
                // charges 4. Dig compares the unrounded product, so the check and the charge can
                // differ by a fraction.
                int theDigCost = System.Convert.ToInt32(_nowDigBlock.BlockTableData.DigCost * this.GameStartData.StageTableData.DigCostRate);
                GameStageManager.Instance.ShowTipNumber(-theDigCost, Color.yellow, GameStageManager.Instance.LeaderRole.transform);

                if (!CheckPartyDigUnlimit()) {
                    DigStaAdd(-theDigCost);
                }
            }

            // The dig target is cleared before waiting, so the next ProcessNextAction starts from
            // a plain move state.
            _nowDigBlock = null;

            while (LeaderRole.IsPlaying("dick") || LeaderRole.IsPlaying("dick01")) {
                yield return new WaitForEndOfFrame();
            }

            LeaderRole.IsDigging = false;
            LeaderRole.Play("idle");
            // Further queued actions run only while stamina remains. At 0 the leader stays idle.
            if (CurrentDigSta > 0) {
                ProcessNextAction();
            }
        }

        protected virtual void OnStartAnimationEnd() {
        }

        /// <summary>
        /// Puts each partner object 130*i units left of the leader's model, then after 0.7 seconds
        /// slides their local positions to the origin at CameraZoomSpeed*0.4 per second. Each
        /// partner snaps once within 0.1, and the loop ends when none is still moving or only the
        /// leader was selected.
        /// </summary>
        protected virtual IEnumerator ProcessOtherRoleStart() {
            for (int i = 1; i < GameStageManager.Instance.SelectRoleList.Count; ++i) {
                GameObject partner = GameStageManager.Instance.RoleMap[GameStageManager.Instance.SelectRoleList[i].Type];
                partner.SetActive(true); 
                partner.layer = LeaderRole.gameObject.layer;
                partner.transform.position = LeaderRole.RoleBoneAnimation.transform.position + new Vector3(-130f * i, 0f, i * 0.1f);  //因為場景上的以經有了故這邊得自行初始化角色
            }

            yield return new WaitForSeconds(0.7f);
            while(GameStageManager.Instance.SelectRoleList.Count > 1) {
                yield return new WaitForEndOfFrame();
                
                bool wait = false;
                for (int i = 1; i < GameStageManager.Instance.SelectRoleList.Count; ++i) {
                    GameObject partner = GameStageManager.Instance.RoleMap[GameStageManager.Instance.SelectRoleList[i].Type];
                    Vector2 pos = partner.transform.localPosition;
                    Vector3 newPos;
                    if (Vector2.Distance(pos, Vector2.zero) > 0.1f) {
                        wait = true;
                        newPos = Vector2.Lerp(pos, Vector2.zero, Time.deltaTime * CameraZoomSpeed * 0.4f);
                    } else {
                        newPos = Vector3.zero;
                    }
                    newPos.z = partner.transform.localPosition.z;
                    partner.transform.localPosition = newPos;
                }
                
                if (!wait)
                    break;
            }
        }

        /// <summary>
        /// Zooms and moves together, but only the position decides when to stop: within 1 unit, a
        /// squared distance of 1, both size and position snap to their targets.
        /// </summary>
        protected virtual IEnumerator ProcessCameraZoom(float inValue, Vector3 inPosition) {
            while ((GameCamera.transform.position - inPosition).sqrMagnitude > 1f) {
                GameCamera.orthographicSize = Mathf.Lerp(GameCamera.orthographicSize, inValue, Time.deltaTime * CameraZoomSpeed);
                GameCamera.transform.position = Vector3.Lerp(GameCamera.transform.position, inPosition, Time.deltaTime * CameraZoomSpeed);
                yield return new WaitForEndOfFrame();
            }
            GameCamera.orthographicSize = inValue;
            GameCamera.transform.position = inPosition;
        }

        /// <summary>
        /// Same as the two-target overload, but the leader's local position is also eased and
        /// snapped to the given point.
        /// </summary>
        protected virtual IEnumerator ProcessCameraZoom(float inValue, Vector3 inPosition, Vector3 inCharacterPosition) {
            while ((GameCamera.transform.position - inPosition).sqrMagnitude > 1f) {
                GameCamera.orthographicSize = Mathf.Lerp(GameCamera.orthographicSize, inValue, Time.deltaTime * CameraZoomSpeed);
                GameCamera.transform.position = Vector3.Lerp(GameCamera.transform.position, inPosition, Time.deltaTime * CameraZoomSpeed);
                LeaderRole.transform.localPosition = Vector3.Lerp(LeaderRole.transform.localPosition, inCharacterPosition, Time.deltaTime * CameraZoomSpeed);
                yield return new WaitForEndOfFrame();
            }
            GameCamera.orthographicSize = inValue;
            GameCamera.transform.position = inPosition;
            LeaderRole.transform.localPosition = inCharacterPosition;
        }

        /// <summary>
        /// Unlike the other overloads, this one stops on size, within 0.1 of the target. It takes
        /// separate zoom and move rates.
        /// </summary>
        protected virtual IEnumerator ProcessCameraZoom(float inTargetOrthographicSize, Vector3 inTargetPos, float inZoomSpeed, float inMoveSpeed) {
            while (Mathf.Abs(GameCamera.orthographicSize - inTargetOrthographicSize) >= 0.1f) {
                GameCamera.orthographicSize = Mathf.Lerp(GameCamera.orthographicSize, inTargetOrthographicSize, Time.deltaTime * inZoomSpeed);
                GameCamera.transform.position = Vector3.Lerp(GameCamera.transform.position, inTargetPos, Time.deltaTime * inMoveSpeed);
                yield return new WaitForEndOfFrame();
            }
            GameCamera.orthographicSize = inTargetOrthographicSize;
            GameCamera.transform.position = inTargetPos;
        }

        /// <summary>
        /// True once the boss block's x is at or left of the camera centre. The getter also fires
        /// the tutorial event on the first true result, and it is polled every frame from
        /// ProcessMapSpeed.
        /// </summary>
        public bool BossReachPosition {
            get {
                if (BossRole == null) {
                    return false;
                }
                bool result = BossRole.OwnerBlock != null && BossRole.OwnerBlock.transform.position.x <= GameCamera.transform.position.x;

                if (this.IsTutorialBossReachPosition == false && result == true) {
                    IsTutorialBossReachPosition = true;
                    GameManager.Instance.SendMessage("EventTutorialBossReachPosition");
                }
                return result;
            }
        }

        /// <summary>
        /// Same camera test as BossReachPosition, but with no OwnerBlock null check and no tutorial
        /// event.
        /// </summary>
        public bool ChestReachPosition {
            get {
                bool result = BossRole != null && BossRole.OwnerBlock.transform.position.x <= GameCamera.transform.position.x;
                return result;
            }
        }

        /// <summary>
        /// True when the leader's column is within 4 of the boss block. With the boss at x 40 that
        /// means x 36 or more. The first true result sends a tutorial event.
        /// </summary>
        public bool PlayerReachBoss {
            get {
                if (BossRole == null) {
                    return false;
                }
                if (_nowNode == null) {
                    return false;
                }
                bool result = _nowNode.Coordinate.x >= BossRole.OwnerBlock.Locate.x - 4;

                if (this.IsTutorialPlayerReachBoss == false && result == true) {
                    IsTutorialPlayerReachBoss = true;
                    GameManager.Instance.SendMessage("EventTutorialPlayerReachBoss");
                }
                return result;
            }
        }
        #endregion
        #region Other
        public void ResetAction() {
            _actionQueue.Clear();
            _path.Clear();
        }

        /// <summary>
        /// Fires the active skill of the role matching the icon. Any failed gate ends the whole
        /// call: a running skill, boss prep, the intro, death, SP below MaxSP, or CanUseSkill being
        /// false. On success the full SP is spent first.
        /// </summary>
        public void UseSkill(RoleIconUI inRoleIcon) {
            if (CheckPartySkillUse()) {
                return;
            }
            foreach (BaseRoleControl theRole in this.PartyRoles) {
                if (theRole.RoleData.RoleInfo != inRoleIcon.Role) {
                    continue;
                }
                if (theRole.IsSkillUsing || this.IsBossPreparing || StartGameShow == true || theRole.IsDead) {
                    return;
                }
                if (theRole.Sp < MiscSetting.Instance.MaxSP) {
                    return;
                }
                if (theRole.CanUseSkill == false) {
                    return;
                }
                if (theRole.RoleSkill != null) {
                    theRole.Sp = 0;
                    theRole.RoleSkill.RunActiveSkill();
                }
            }
        }

        public Block GetOffsetBlockFromNow(Vector2 inOffset) {
            // Offsets are applied to the grid coordinate of the current node's block. A coordinate
            // with no block is left to Map.GetBlock.
            Vector2 theCoordinate = GameStageManager.Instance.GameStage.NowNode.Block.GridNode.Coordinate + inOffset;
            return Map.Instance.GetBlock(theCoordinate);
        }

        public void ProcessBossShow(List<Block> inRealBlock) {
            UISound.Play(3, "rrd_boss_warning");
            UISound.StopBGM();
            // The warning sound plays at once, and the boss music starts after a 1-second timer on
            // this object.
            AlarmTimer.GetTimer(this.gameObject).StartTimer(1f, () => {
                UISound.StartBGM("last_boss", true);
            });
            MapAnimPanel.PlayAnim(MapAnimPanel.MapAnimEnum.BOSS_APPEAR);
        }
        #endregion
        #region Update function
        /// <summary>
        /// Regenerates party SP at SpAdditionSpeed per second, except while a skill runs or after
        /// the boss dies. In an unfinished tutorial SP is capped at MaxSP-10, with MaxSP 100 giving
        /// 90, which keeps UseSkill's full-SP gate shut. The cap is not applied during a boss fight
        /// when the stage ID is not 0.
        /// </summary>
        private void UpdateRoleSp() {
            if (CheckPartySkillUse()) {
                return;
            }


            if (BossRole != null && BossRole.IsDead == true) {
                return;
            }

            foreach (BaseRoleControl party in this.PartyRoles) {
                party.Sp += MiscSetting.Instance.SpAdditionSpeed * Time.deltaTime;
            }

            if (!GameManager.GetFramework<TutorialManager>().IsTutorialFinished) {
                if (Map.Instance.GameStartDatas.StageTableData.ID != 0) {
                    if (IsBossFightStart) {
                        return;
                    }
                }
                foreach (BaseRoleControl party in this.PartyRoles) {
                    party.Sp = Mathf.Clamp(party.Sp, 0, MiscSetting.Instance.MaxSP - 10f);  //能量最高為 MaxSp-10f  
                }
            }
        }

        private void ProcessMapSpeed() {
            // The first matching branch wins. Scrolling stops in any state but RUNNING, during the
            // intro, during skills and once the boss or chest is reached.
            if (Map.Instance.State != Map.GameState.RUNNING || StartGameShow) {
                Map.Instance.NowScrollSpeed = 0f;
            }
            else if (CheckPartySkillUse()) {
                Map.Instance.NowScrollSpeed = 0f;
            }
            else if (Map.Instance.State == Map.GameState.STOP || this.LeaderRole.IsSkillUsing || BossReachPosition || ChestReachPosition) {
                Map.Instance.NowScrollSpeed = 0f;
            }
            //體力0或到BOSS，角色要開始動的那瞬間，加速(其實從開始打第一隻就如此)
            else if (LeaderRole.Stamina <= 0 && GameStartData.StartType != EGameStartType.Tutorial || PlayerReachBoss) {
                Map.Instance.NowScrollSpeed = Map.Instance.BossScrollSpeed;
            }
            //是否是畫面往右捲動的關卡(指竹林隱鬼)
            else if (this.GameStartData.StageTableData.Scrolling || NowNode.Block.transform.position.x > GameCamera.transform.position.x) {
                if (NowNode.Block.transform.position.x >= MiscSetting.Instance.RightSideX) {
                    Map.Instance.NowScrollSpeed = this.GameStartData.StageTableData.ScrollSpeed * MiscSetting.Instance.RightSideSpeedRate;
                }
                else {
                    //捲動速度
                    Map.Instance.NowScrollSpeed = this.GameStartData.StageTableData.ScrollSpeed;
                }
                
            }
            else {
                Map.Instance.NowScrollSpeed = 0f;
            }
        }

        private void ProcessMouseEvent() {
            // Taps count only during a fight without a running skill or tutorial denial. A press
            // followed by a release anywhere on screen sets IsClick.
            if (!LeaderRole.IsFighting || LeaderRole.IsSkillUsing || TutorialAttackDeny) {
                return;
            }
            if (!IsMouseDown && Input.GetMouseButtonDown(0)) {
                IsMouseDown = true;
                IsClick = false;
            } else if (IsMouseDown && Input.GetMouseButtonUp(0)) {
                IsMouseDown = false;
                IsClick = true;
            }
        }
        #endregion
        #region CO retouine
        /// <summary>
        /// Hides the effect object once its animation has ended, so it can be turned on again for
        /// the next pickup.
        /// </summary>
        private IEnumerator ProcessWaitAnimationEnd(Animator inAnimator) {
            yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(inAnimator));
            inAnimator.gameObject.SetActive(false);
        }
        #endregion

        #region Play Skill Technique
        private void RolesPlayAnimation(List<BaseRoleControl> inRoles, string inName) {
            foreach (BaseRoleControl role in inRoles) {
                role.Play(inName);
            }
        }
        #endregion

        #region Pvp Object Event
        /// <summary>
        /// Called when pvp object dead
        /// </summary>
        public virtual void OnPvpObjectDead(BaseRoleControl inRoleControl) {
        }

        /// <summary>
        /// Called when pvp object spawn block
        /// </summary>
        public virtual void OnPvpObjectSpawn(BaseRoleControl inRoleControl) {
        }

        /// <summary>
        /// Called when pvp object on hit player
        /// </summary>
        public virtual void OnPvpObjectHit(BaseRoleControl inRoleControl) {
        }
        #endregion
    }
}
