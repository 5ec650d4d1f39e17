/*
 * Drives a monster's skill cycle and maps fight and element types to the concrete behavior class.
 * Awake loads the role and its skill rows, and Start runs ProcessAttack, which loops casting,
 * release and cooldown while the stage allows it. Subclasses customize the cycle through
 * ReleaseAttack, ExtraCastingProcess and the lifecycle hooks, or replace ProcessAttack outright.
 * OnInterrupt cancels a cast in progress so that cycle releases nothing.
 */
using System.Collections;
using UnityEngine;
using SyreVik.UUI;
using SyreVik.Util;
using Monster;
using GameStage;
using Skill;

public class BaseFightBehavior : MonoBehaviour
{
    protected bool Initialed;
    protected MonsterRoleControl Role;
    protected MonsterSkillMainTableData SkillMainData;
    protected MonsterSkillLevelTableData SkillLevelData;
    /// <summary>
    /// Holds the running cast. OnInterrupt nulls it, and ProcessAttack reads the null as cancelled.
    /// </summary>
    private Coroutine castingCoroutine;

    /// <summary>
    /// Rows are indexed by fight type and columns by element type. Column 0 and the whole first row
    /// map to NormalFightBehavior.
    /// </summary>
    private static readonly System.Type[][] FightBehaviorNames = new[] {
        new System.Type[]{typeof(NormalFightBehavior), typeof(NormalFightBehavior), typeof(NormalFightBehavior), typeof(NormalFightBehavior), typeof(NormalFightBehavior), typeof(NormalFightBehavior) },
        new System.Type[]{typeof(NormalFightBehavior), typeof(AttackFireFightBehavior), typeof(AttackWaterFightBehavior), typeof(AttackWoodFightBehavior), typeof(AttackLightFightBehavior), typeof(AttackDarkFightBehavior)},
        new System.Type[]{typeof(NormalFightBehavior), typeof(ControlFireFightBehavior), typeof(ControlWaterFightBehavior), typeof(ControlWoodFightBehavior), typeof(ControlLightFightBehavior), typeof(ControlDarkFightBehavior)},
        new System.Type[]{typeof(NormalFightBehavior), typeof(ObstacleFireFightBehavior), typeof(ObstacleWaterFightBehavior), typeof(ObstacleWoodFightBehavior), typeof(ObstacleLightFightBehavior), typeof(ObstacleDarkFightBehavior)},
    };

    /// <summary>
    /// Returns null when either index runs past the table. For example, fight type 1 with element 2
    /// yields AttackWaterFightBehavior.
    /// </summary>
    public static System.Type GetFightBehaviorType(Game.Monster.EFightType inFightType, Role.EElementType inElementType)
    {
        int fightType = (int)inFightType;
        if (FightBehaviorNames.Length <= fightType)
        {
            return null;
        }
        System.Type[] elementTypes = FightBehaviorNames[fightType];
        int elementType = (int)inElementType;
        if (elementTypes.Length <= elementType)
        {
            return null;
        }
        return elementTypes[elementType];
    }

    #region main logic
    void Awake()
    {
        Init();

        AfterAwake();
    }
    protected virtual void Init()
    {
        // Initialed becomes true only once the role and its main skill row are found. A missing
        // level row just logs, so SkillLevelData may still be null afterwards.
        Initialed = false;

        Role = gameObject.GetComponent<MonsterRoleControl>();
        if (Role == null)
        {
            Debug.LogError(name + " can't find any attach MonsterRoleControl");
            return;
        }
        SkillMainData = MonsterSkillMainTableData.GetTableData(Role.MonsterTableData.ElementType, Role.MonsterTableData.FightType);
        if (SkillMainData == null)
        {
            Debug.LogError(name + " can't find MonsterSkillMainTableData where:" + Role.MonsterTableData.ElementType + "," + Role.MonsterTableData.FightType);
            return;
        }
        SkillLevelData = SkillMainData.GetLevelData(Role.MonsterTableData.Lv);
        if (SkillLevelData == null)
        {
            Debug.LogError(name + " can't find MonsterSkillLevelTableData where:" + Role.MonsterTableData.ElementType + ", " + Role.MonsterTableData.FightType + ",Lv=" + Role.MonsterTableData.Lv);
        }

        Initialed = true;
    }
    /// <summary>
    /// ProcessAttack starts before AfterStart, so subclass start logic runs after the first loop
    /// step.
    /// </summary>
    void Start()
    {
        StartCoroutine(ProcessAttack());

        AfterStart();
    }
    void OnDestroy()
    {
        BeforeDestroy();
    }

    public virtual void OnOwnerBlockMistOff()
    {
        Debug.Log(name + " block mist off!");
    }
    public virtual void OnRoleDead()
    {
    }
    /// <summary>
    /// Only affects the casting phase; a release or cooldown already under way continues.
    /// </summary>
    public virtual void OnInterrupt()
    {
        if (castingCoroutine != null)
        {
            StopCoroutine(castingCoroutine);
            castingCoroutine = null;
        }
    }

    public bool CheckTurtorial()
    {
        TutorialPanel _tutorialPanel = CanvasControl.Instance.FindPanel<TutorialPanel>();
        TalkPanel _talkPanel = CanvasControl.Instance.FindPanel<TalkPanel>();

        // True when either the tutorial panel or the talk panel exists and its object is active.
        // If both are missing or both are inactive, it returns false.
        if (_talkPanel == null && _tutorialPanel == null)
            return false;
        else if (_tutorialPanel != null && _tutorialPanel.gameObject.activeSelf)
            return true;
        else if (_talkPanel != null && _talkPanel.gameObject.activeSelf)
            return true;

        return false;
    }

    protected virtual IEnumerator ProcessCasting()
    {
        Role.Play("casting");

        if (SkillMainData != null && !string.IsNullOrEmpty(SkillMainData.CastingFx))
        {
            GameObject castingFx = ResourceHelper.LoadPrefab<GameObject>(SkillMainData.CastingFx);
            if (castingFx != null)
            {
                castingFx.transform.SetParent(Role.transform, false);
            }
        }

        // This hook runs after the casting effect spawns but before the wait, so subclasses can
        // capture targets at cast start.
        ExtraCastingProcess();

        if (SkillLevelData != null)
        {
            yield return new WaitForSeconds(SkillLevelData.CastingTime);
        }

        // The release animation plays here, before ProcessAttack calls ReleaseAttack.
        Role.Play("release");
        Role.CrossFadeQueued("idle");
    }

    protected virtual IEnumerator ProcessAttack()
    {
        // The loop ends for good on death, when the leader disallows attacks, when the boss
        // reaches position, or when the map state is STOP.
        while (!Role.IsDead && GameStageManager.Instance.LeaderRole.AllowAttack && !GameStageManager.Instance.GameStage.BossReachPosition)
        {
            Map.GameState gameState = Map.Instance.State;
            if (gameState == Map.GameState.STOP) yield break;

            // A party skill or an open tutorial or talk panel pauses casting one frame at a time
            // without consuming cooldown.
            if (GameStageManager.Instance.GameStage.CheckPartySkillUse() || CheckTurtorial())
            {
                yield return new WaitForEndOfFrame();
                continue;
            }
            else
            {
                if (!Map.Instance.SpellItemArea.IsInArea(Role.transform.position) || !Role.CanAttackEnemy)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                castingCoroutine = StartCoroutine(ProcessCasting());
                yield return castingCoroutine;

                // OnInterrupt clears it: an interrupted casting releases no attack
                if (castingCoroutine != null)
                {
                    castingCoroutine = null;
                    ReleaseAttack();
                }

                // Cooldown is waited even after an interrupted cast. Without level data, the cycle
                // stops after its first cast.
                if (SkillLevelData != null)
                    yield return new WaitForSeconds(SkillLevelData.CoolDownTime);
                else
                    yield break;
            }
        }
    }
    protected virtual void ReleaseAttack()
    {

    }
    protected virtual void ExtraCastingProcess()
    {
    }

    protected virtual void AfterAwake()
    {

    }
    protected virtual void AfterStart()
    {

    }
    protected virtual void BeforeDestroy()
    {

    }
    #endregion
}
