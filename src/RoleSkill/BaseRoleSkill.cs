/*
 * Base component for a role's skills. It maps role type keys to skill subclasses and forwards
 * Unity Awake, Update and Start to virtual hooks. The active pipeline runs RunActiveSkill, then
 * ProcessGeneralActiveSkill (camera, board, FX), then ProcessPlaySkill, with subclass hooks
 * ProcessRoleActiveSkill and ProcessAfterPlayActiveSkill, then buffs. The passive pipeline runs
 * RunPassiveSkill, then ProcessGeneralPassiveSkill, then ProcessPassiveSkill and
 * ProcessAfterPassiveSkill, then buffs. Hits go through ProcessBlockOnHit into DoBlockDamage,
 * which either hits the role standing on a block or digs the block out. PassiveSkill is filled by
 * the RoleControl setter, so the setter must run before Start for the first cooldown to be set.
 */
using SyreVik;
using SyreVik.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RoleSkill
{
	public class BaseRoleSkill : MonoBehaviour
	{
		/// <summary>
		/// Time.time at which the passive may fire again; CheckPassiveTrigger compares against it.
		/// </summary>
		protected float PassiveSkillAllowTime;

		/// <summary>
		/// Scale targets and speed that ProcessGeneralActiveSkill passes to ProcessScaleTo.
		/// </summary>
		public static float BiggerSize = 1.8f;
		public static float NormalSize = 1.0f;
		public static float SizeSpeed = 5.0f;

		/// <summary>
		/// Selects the defending side in PvP, which changes HUD display, the spell item list, hit
		/// targeting and which control types count as valid.
		/// </summary>
		public bool IsPvpDeffender = false;

		/// <summary>
		/// Keyed by role type string; any key not listed falls back to BaseRoleSkill through
		/// GetRoleSkillType.
		/// </summary>
		public static Dictionary<string, Type> RoleSKillTypes = new Dictionary<string, Type>()
		{
			{"1", typeof(CrusaderSkill)},
			{"2", typeof(ThiefSkill)},
			{"3", typeof(MageSkill)},
			{"4", typeof(ElementSkill)},
			{"5", typeof(EzalorSkill)},
			{"6", typeof(MPaladinSkill)},
			{"7", typeof(AxeFighterSkill)},
			{"8", typeof(BerserkerSkill)},
			{"9", typeof(WhiteMagicianSkill)},
			{"10", typeof(UndeadFighterSkill)},
			{"11", typeof(ThunderMagicianSkill)},
			{"12", typeof(DarkElfArcherSkill)},
			{"13", typeof(FElfArcherSkill)},
			{"14", typeof(MinerSkill)},
			{"15", typeof(KhanSkill)},
			{"16", typeof(BlackSmithSkill)},
			{"17", typeof(TaurenSkill)},
			{"18", typeof(SuccubusSkill)},
			{"19", typeof(StoneSkill)},
			{"20", typeof(RobotSkill)}
		};

		private BaseRoleControl _roleControl;
		public BaseRoleControl RoleControl
		{
			get
			{
				return _roleControl;
			}
			// Copies all three skills from the role info, so the value must be non-null and
			// already carry its RoleData.
			set
			{
				_roleControl = value;
				ActiveSkill = _roleControl.RoleData.RoleInfo.ActiveSkill;
				PassiveSkill = _roleControl.RoleData.RoleInfo.PassiveSkill;
				AuraSkill = _roleControl.RoleData.RoleInfo.AuraSkill;
			}
		}

		public Skill.SkillInfo ActiveSkill = null;
		public Skill.SkillInfo PassiveSkill = null;
		public Skill.SkillInfo AuraSkill = null;

		private void Awake()
		{
			OnAwake();
		}

		protected virtual void OnAwake()
		{

		}

		private void Update()
		{
			OnUpdate();
		}

		protected virtual void OnUpdate()
		{

		}

		private void Start()
		{
			if (null != PassiveSkill)
			{
				// The first cooldown uses the level table's CooldownTime with no attack-speed
				// scaling, unlike RunPassiveSkill.
				PassiveSkillAllowTime = Time.time + PassiveSkill.SkillLevelTableData.CooldownTime;
			}
			OnStart();
		}

		protected virtual void OnStart()
		{

		}

		/// <summary>
		/// For example, "7" gives AxeFighterSkill and an unknown key such as "99" gives
		/// BaseRoleSkill.
		/// </summary>
		public static Type GetRoleSkillType(string inRoleType)
		{
			Type result;
			if (RoleSKillTypes.TryGetValue(inRoleType, out result))
			{
				return result;
			}
			else
			{
				return typeof(BaseRoleSkill);
			}
		}

		public void RunActiveSkill()
		{
			Debug.Log(name + " RunActiveSkill");
			RoleControl.HpUi.Show(false);
			StartCoroutine(ProcessGeneralActiveSkill());
		}

		/// <summary>
		/// True only when the cooldown has passed, a passive exists, its trigger type matches, and
		/// rank and level both allow it.
		/// </summary>
		public virtual bool CheckPassiveTrigger(Skill.ESkillTriggerType inTriggerType = Skill.ESkillTriggerType.None)
		{
			return Time.time >= PassiveSkillAllowTime && null != PassiveSkill && PassiveSkill.SkillTableData.TriggerType == inTriggerType
				&& PassiveSkill.IsRankAllow(RoleControl.RoleData.RoleInfo) && PassiveSkill.IsLevelAllow(RoleControl.RoleData.RoleInfo);
		}

		public virtual void RunPassiveSkill()
		{
			if (null == PassiveSkill || RoleControl.IsDead) return;
			// Sets the cooldown before the passive runs, so a repeat call during the run does not
			// pass CheckPassiveTrigger.
			PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
			StartCoroutine(ProcessGeneralPassiveSkill());
		}

		public virtual bool CheckAuraTrigger()
		{
			return null != AuraSkill && AuraSkill.IsRankAllow(RoleControl.RoleData.RoleInfo) && AuraSkill.IsLevelAllow(RoleControl.RoleData.RoleInfo);
		}

		/// <summary>
		/// Takes the skill and role explicitly, so it does not depend on RoleControl.
		/// </summary>
		public virtual bool CheckAuraTriggerForDisplay(Skill.SkillInfo inSkillInfo, Role.RoleInfo inRoleInfo)
		{
			return null != inSkillInfo && inSkillInfo.IsRankAllow(inRoleInfo) && inSkillInfo.IsLevelAllow(inRoleInfo);
		}

		public virtual void RunAuraSkill()
		{

		}

		public virtual void RunAuraSkillOff()
		{

		}

		/// <summary>
		/// Default adds nothing and returns outResult unchanged.
		/// </summary>
		public virtual List<Role.RoleInfo> RunAuraSkillForDisplay(ref List<Role.RoleInfo> outResult, List<Role.RoleInfo> inSource, Role.RoleInfo inSkillUser, Skill.SkillInfo inAura)
		{
			return outResult;
		}

		protected Block GetOwnerBlock()
		{
			// The leader is placed by the stage's current node, not by its own OwnerBlock.
			return RoleControl.IsLeader ? GameStage.GameStageManager.Instance.GameStage.NowNode.Block : RoleControl.OwnerBlock;
		}

		/// <summary>
		/// Instantiates the prefab next to this object, half a block higher, and records it in the
		/// enemy or own spell list. It can add a 100-radius trigger sphere on the SpellItem layer,
		/// and returns the added SpellItem.
		/// </summary>
		public SpellItem CreateSpellItem(string inPrefabName, bool inNeedCollider = false)
		{
			GameObject itemInstance = ResourceHelper.LoadPrefab<GameObject>(inPrefabName) as GameObject;
			itemInstance.transform.SetParent(transform.parent, false);
			itemInstance.transform.localPosition = transform.localPosition + new Vector3(0f, Map.Instance.Generator.BlockSize * .5f, 0f);

			if (IsPvpDeffender)
			{
				GameStage.GameStageManager.Instance.GameStage.EnemySpellItmeList.Add(itemInstance);
			}
			else
			{
				GameStage.GameStageManager.Instance.GameStage.SpellItmeList.Add(itemInstance);
			}

			if (inNeedCollider)
			{
				itemInstance.gameObject.layer = LayerMask.NameToLayer("SpellItem");
				itemInstance.gameObject.AddComponent<SphereCollider>();
				var collider = itemInstance.GetComponent<SphereCollider>();
				collider.radius = 100.0f;
				collider.isTrigger = true;
			}
			return itemInstance.AddComponent<SpellItem>();

		}
		protected virtual IEnumerator ProcessRoleActiveSkill(Skill.SkillInfo inSkillInfo)
		{
			yield break;
		}

		protected IEnumerator ProcessGeneralActiveSkill()
		{
			// The camera move and enlarging happen only while the boss has not reached its
			// position.
			var isShowBigger = !GameStage.GameStageManager.Instance.GameStage.BossReachPosition;
			Skill.SkillInfo skillInfo = RoleControl.RoleData.RoleInfo.ActiveSkill;

			// Exits before any flag is set, so a role without an active skill leaves no state
			// changed.
			if (null == skillInfo)
			{
				yield break;
			}

			Map.Instance.SkillBackground.gameObject.SetActive(true);
			Vector3 rolePos = RoleControl.transform.localPosition;

			RoleControl.IsSkillUsing = true;
			RoleControl.IsActiveSkillUsing = true;
			RoleControl.ActiveSkillUsingPosition();
			// The camera target follows only the role's x; y and z stay at the saved camera
			// position, which is also where the camera returns.
			var oldPos = GameStage.GameStageManager.Instance.GameStage._oldCameraPosition;
			var targetPos = RoleControl.transform.position;
			targetPos.y = oldPos.y;
			targetPos.z = oldPos.z;

			UIControl.s_UIControl.GameHUD.ShowActiveSkillBoard(RoleControl.RoleData.RoleInfo, skillInfo);


			if (isShowBigger)
			{
				yield return StartCoroutine(GameStage.GameStageManager.Instance.GameStage.ProcessCameraMove(targetPos, MiscSetting.Instance.ActiveSkillCameraMoveSpeed));
			}
			// The effect waits until the HUD closes the active skill board.
			while (UIControl.s_UIControl.GameHUD.IsActiveSkillBoardShow)
			{
				yield return new WaitForEndOfFrame();
			}

			if (isShowBigger)
			{
				yield return StartCoroutine(RoleControl.ProcessScaleTo(BiggerSize, SizeSpeed));
			}
			yield return StartCoroutine(ProcessWaitSkillFX());

			var skillSound = skillInfo.SkillLevelTableData.SkillTableData.Sound;
			if (!string.IsNullOrEmpty(skillSound))
			{
				UISound.Play(UISound.SoundType.GameUI, skillSound);
			}
			var useFxName = skillInfo.SkillTableData.UseFX;
			if (!string.IsNullOrEmpty(useFxName))
			{
				GameObject fx = Instantiate(Resources.Load("Prefabs/" + useFxName)) as GameObject;
				fx.transform.SetParent(GameStage.GameStageManager.Instance.GameStage.NowNode.Block.transform, false);
				fx.transform.localPosition = new Vector3(0, 0, -1);
				if (GameStage.GameStageManager.Instance.LeaderRole.Face == EFace.Back)
				{
					fx.transform.localRotation = fx.transform.localRotation * Quaternion.Euler(0, 0, -180);
				}
			}

			// AddSelfBuffId is applied again by ApplyBuffAfterSkill at the end of
			// ProcessPlaySkill, so the self buff is added at both points.
			if (!string.IsNullOrEmpty(skillInfo.SkillTableData.AddSelfBuffId))
			{
				RoleControl.Buffs.AddBuff(skillInfo.SkillTableData.AddSelfBuffId, skillInfo.Level);
			}
			yield return StartCoroutine(ProcessPlaySkill(skillInfo));

			if (isShowBigger)
			{
				yield return StartCoroutine(GameStage.GameStageManager.Instance.GameStage.ProcessCameraMove(oldPos, MiscSetting.Instance.ActiveSkillCameraMoveSpeed));
				// Shrinking back is not awaited, so the flags clear while the role is still
				// scaling down.
				StartCoroutine(RoleControl.ProcessScaleTo(NormalSize, SizeSpeed));
			}
			RoleControl.IsSkillUsing = false;
			RoleControl.IsActiveSkillUsing = false;
			RoleControl.Play("idle");
			// Restores the position saved before ActiveSkillUsingPosition, and this also covers an
			// early exit from ProcessWaitSkillFX that leaves its z shift in place.
			RoleControl.transform.localPosition = rolePos;
			Map.Instance.SkillBackground.gameObject.SetActive(false);
		}

		public virtual IEnumerator ProcessWaitSkillFX()
		{

			Vector3 oldPosition = RoleControl.transform.position;
			// Pulls the role one unit along negative z while the skill-on FX plays, then puts it
			// back once the FX is no longer alive.
			RoleControl.transform.position += new Vector3(0f, 0f, -1f);
			GameObject fxObj = Instantiate(Resources.Load("Prefabs/fx/fx_skill_on")) as GameObject;
			if (fxObj == null) yield break;
			FXControl fx = fxObj.GetComponent<FXControl>();
			if (fx == null) yield break;
			fx.transform.SetParent(GameStage.GameStageManager.Instance.GameStage.NowNode.Block.transform, false);
			fx.transform.localPosition = new Vector3(0, 0, -2);
			while (fx.IsAlive)
			{
				yield return new WaitForEndOfFrame();
			}
			RoleControl.transform.position = oldPosition;
		}

		/// <summary>
		/// Starts the animation, runs the subclass effect, waits for the animation to end, runs the
		/// after hook, and then applies buffs.
		/// </summary>
		protected virtual IEnumerator ProcessPlaySkill(Skill.SkillInfo inSkillInfo)
		{
			string skillAni = inSkillInfo.SkillLevelTableData.SkillTableData.SkillAnimationName;
			RoleControl.Play(skillAni);
			yield return StartCoroutine(ProcessRoleActiveSkill(inSkillInfo));

			while (RoleControl.IsPlaying(skillAni))
			{
				yield return new WaitForEndOfFrame();
			}

			yield return StartCoroutine(ProcessAfterPlayActiveSkill(inSkillInfo));
			ApplyBuffAfterSkill(inSkillInfo);
		}

		protected virtual IEnumerator ProcessAfterPlayActiveSkill(Skill.SkillInfo inSkillInfo)
		{
			yield break;
		}

		protected virtual IEnumerator ProcessGeneralPassiveSkill()
		{
			// Unlike some overrides, the base version shows the board even for a PvP defender.
			UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
			yield return StartCoroutine(ProcessPassiveSkill());
			yield return StartCoroutine(ProcessAfterPassiveSkill());
			ApplyBuffAfterSkill(PassiveSkill);
		}

		protected virtual IEnumerator ProcessPassiveSkill()
		{
			yield break;
		}

		protected virtual IEnumerator ProcessAfterPassiveSkill()
		{
			yield break;
		}

		/// <summary>
		/// Applies up to three buffs at the skill's level: one to the party, one to the role
		/// itself, and one to the leader.
		/// </summary>
		protected virtual void ApplyBuffAfterSkill(Skill.SkillInfo inSkillInfo)
		{
			ApplyBuff(inSkillInfo.SkillTableData.AddPartyBuffId, inSkillInfo.Level, GameStage.GameStageManager.Instance.GameStage.PartyRoles);
			ApplyBuff(inSkillInfo.SkillTableData.AddSelfBuffId, inSkillInfo.Level, new List<BaseRoleControl>() { RoleControl });
			ApplyBuff(inSkillInfo.SkillTableData.AddLeaderBuffId, inSkillInfo.Level, new List<BaseRoleControl>() { GameStage.GameStageManager.Instance.LeaderRole });
		}

		protected virtual void ApplyBuff(string inBuffId, int inBuffLevel, List<BaseRoleControl> inTargets)
		{
			// An empty buff id or an empty target list does nothing.
			if (string.IsNullOrEmpty(inBuffId) || null == inTargets || inTargets.Count == 0) return;
			foreach (BaseRoleControl targetRole in inTargets)
			{
				targetRole.Buffs.AddBuff(inBuffId, inBuffLevel);
			}
		}

		protected IEnumerator ProcessBlockOnHit(Block inBlock, Skill.SkillInfo inSkillInfo, bool inBreakMine = false)
		{
			yield return ProcessBlockOnHit(inBlock, inSkillInfo.SkillLevelTableData.SkillTableData.AttackFX, inSkillInfo, inBreakMine);
		}

		protected IEnumerator ProcessBlockOnHit(Block inBlock, string inFxName, Skill.SkillInfo inSkillInfo, bool inBreakMine = false)
		{
			// Null, undiggable and misted blocks get neither FX nor damage.
			if (null == inBlock) yield break;
			if (inBlock.CantDig) yield break;
			if (inBlock.Mist) yield break;

			if (!string.IsNullOrEmpty(inFxName))
			{
				RoleSkillHelper.AddFx(inFxName, inBlock.transform);
			}

			DoBlockDamage(inBlock, inSkillInfo, inBreakMine);
		}

		/// <summary>
		/// Same as ProcessBlockOnHit, except the FX attaches to the given transform instead of the
		/// block.
		/// </summary>
		protected IEnumerator ProcessBlockOnHitTest(Block inBlock, Skill.SkillInfo inSkillInfo, Transform inTransform, bool inBreakMine = false)
		{
			yield return ProcessBlockOnHitTest(inBlock, inSkillInfo.SkillLevelTableData.SkillTableData.AttackFX, inSkillInfo, inTransform, inBreakMine);
		}

		protected IEnumerator ProcessBlockOnHitTest(Block inBlock, string inFxName, Skill.SkillInfo inSkillInfo, Transform inTransform, bool inBreakMine = false)
		{
			if (null == inBlock) yield break;
			if (inBlock.CantDig) yield break;
			if (inBlock.Mist) yield break;

			if (!string.IsNullOrEmpty(inFxName))
			{
				RoleSkillHelper.AddFx(inFxName, inTransform);
			}

			DoBlockDamage(inBlock, inSkillInfo, inBreakMine);
		}

		protected virtual void DoBlockDamage(Block inBlock, Skill.SkillInfo inSkillInfo, bool inBreakMine = false)
		{
			// A role standing on the block is hit with an AttackData built from this skill, but
			// only when its control type is valid. An empty block is dug out instead.
			var holdControl = GetTargetHoldControl(inBlock);
			if (null != holdControl)
			{
				if (IsValidControlType(holdControl.ControlType))
				{
					holdControl.ProcessOnHit(new AttackData(RoleControl, holdControl, inSkillInfo));
				}
			}
			else
			{
				// Mine, obstacle and NONE blocks survive unless inBreakMine is set.
				if (!inBreakMine && (inBlock.BlockCategory == EBlockCategory.MINE || inBlock.BlockCategory == EBlockCategory.OBSTACLE || inBlock.BlockCategory == EBlockCategory.NONE))
				{
					return;
				}
				else
				{
					// Relies on BeDug lowering Life to end the loop, so the block is removed
					// within this frame.
					while (inBlock.Life > 0)
					{
						inBlock.BeDug(1);
					}
				}
			}
		}

		protected BaseRoleControl GetTargetHoldControl(Block inBlock)
		{
			// On the attacking side the block's own holder is used. A defender searches the PvP
			// stage's party roles for one on this block, and gets null outside a PvP stage.
			if (!IsPvpDeffender)
			{
				return inBlock.HoldControl;
			}
			else
			{
				var pvpGameStage = GameStage.GameStageManager.Instance.GameStage as PvpGameStage;
				if (null != pvpGameStage)
				{
					return pvpGameStage.PartyRoles.Find(x => x.OwnerBlock == inBlock);
				}
				else
				{
					return null;
				}
			}
		}

		protected virtual bool IsValidControlType(ECharacterControlType inControlType)
		{
			// The attacker may hit any control type except None. The defender may hit any type
			// except PvP roles, containers and the main castle.
			if (!IsPvpDeffender)
			{
				return ECharacterControlType.None != inControlType;
			}
			else
			{
				return inControlType != ECharacterControlType.PvpRole && inControlType != ECharacterControlType.PvpContainer && inControlType != ECharacterControlType.PvpMainCastle;
			}
		}

		public bool CanAttack()
		{
			// Only death blocks attacking here; buff restrictions are checked elsewhere.
			if (RoleControl.IsDead)
			{
				return false;
			}
			return true;
		}

		public virtual IEnumerator PassiveSkillAniWait()
		{
			// With no partner skill this stays "idle", so a role already idle is not told to play
			// idle again.
			string partnerSkillAni = "idle";
			while (RoleControl.IsPlaying(PassiveSkill.SkillTableData.SkillAnimationName))
			{
				yield return new WaitForEndOfFrame();
			}

			BasePartnerSkill partnerSkill = RoleControl.GetComponent<BasePartnerSkill>();
			if (null != partnerSkill)
			{
				partnerSkillAni = partnerSkill.SkillInfo.SkillTableData.SkillAnimationName;
			}

			// Leaves the animation alone if the role was hurt, is playing its partner skill, died,
			// or cannot attack under its buffs.
			if (RoleControl.IsPlaying("hurt") || RoleControl.IsPlaying(partnerSkillAni) || RoleControl.IsDead || !RoleControl.Buffs.CanAttack)
			{
				yield break;
			}
			else
			{
				RoleControl.Play("idle");
			}
		}
	}
}
