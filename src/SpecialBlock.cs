/*
 * Runs a special map block that holds an animated role. Reset binds the component to a Block,
 * empties the explosion queue and spawns the role prefab named by the block's sprite name;
 * ProcessAnimation sets the role's pose shortly afterwards. Cast then picks a coroutine by the
 * block's RefID. Each coroutine plays the role's release animation and destroys the role, then
 * heals or refills the party, blasts nearby blocks, or fires a rocket in a straight line, hitting
 * any held monster with an AttackData from the leader. Reset must run before Cast, because mBlock
 * and CurrentRole are set there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SyreVik.Util;

public class SpecialBlock : MonoBehaviour
{
    private const int AXE_RANGE = 5;
    private const int UNDEAD_RANGE = 3;
    private const int ARCHER_RANGE = 2;

    private const int THUNDER_AMOUNT = 3;
    private const float THUNDER_DELAY = 1.5f;

    private const float EXPLODE_INTERVAL = 0.1f;

    /// <summary>
    /// Set by Reset and destroyed by ProcessRelease; Cast does nothing while it is null.
    /// </summary>
    public SmoothMoves.BoneAnimation CurrentRole = null;

    Block mBlock = null;
    /// <summary>
    /// Number of partner icons to animate besides the leader, set at the start of each heal from
    /// the selected role count minus one.
    /// </summary>
    int _partnerCount = 0;

    /// <summary>
    /// Groups of blocks that Explode digs one group per interval; Reset creates the queue on first
    /// use and empties it on every call.
    /// </summary>
    private Queue<List<Block>> TargetBlocks = null;

    IEnumerator ProcessHeal()
	{
        _partnerCount = GameStage.GameStageManager.Instance.SelectRoleList.Count - 1;
        UISound.Play(UISound.ID.GAME, "rrd_pre_heal");
        // The effect is applied only after the release animation has finished, because this waits
        // on ProcessRelease.
        yield return StartCoroutine(ProcessRelease());

        if (mBlock.BlockTableData.RefID == ESpecialRefID.Heal)
        {
            // Price is a percentage of maximum HP, in integer math: MaxHp 1234 at Price 10 gives
            // 12340/100 = 123. The tip shows the leader's amount, while each living party member
            // gains a share of its own MaxHp and dead members are skipped.
            int leaderRoleAddHp = GameStage.GameStageManager.Instance.LeaderRole.MaxHp * mBlock.BlockTableData.Price / 100;

            UISound.Play(UISound.ID.GAME, "rrd_heal");
            GameStage.GameStageManager.Instance.ShowTipNumber(leaderRoleAddHp, Color.green, GameStage.GameStageManager.Instance.LeaderRole.transform);

			foreach( BaseRoleControl role in GameStage.GameStageManager.Instance.PartyRoles )
			{
				if( role.IsDead == false )
				{
					role.Hp += (role.MaxHp * mBlock.BlockTableData.Price / 100);
				}
			}

            // Play Animation
            UIControl.s_UIControl.GameHUD.LeaderRoleIconUI.HpRecoveryFx.gameObject.SetActive(true);
            StartCoroutine(ProcessWaitAnimationEnd(UIControl.s_UIControl.GameHUD.LeaderRoleIconUI.HpRecoveryFx));

            RoleIconUI[] partnerRoleIcons = UIControl.s_UIControl.GameHUD.ListContainer.GetComponentsInChildren<RoleIconUI>();
            // Plays the recovery effect on the first _partnerCount partner icons, skipping indices
            // past the icons found; each effect hides itself when its animation ends.
            for (int i = 0; i < _partnerCount; i++)
            {
                if (i >= partnerRoleIcons.Length) continue;
                partnerRoleIcons[i].HpRecoveryFx.gameObject.SetActive(true);
                StartCoroutine(ProcessWaitAnimationEnd(partnerRoleIcons[i].HpRecoveryFx));
            }
        }
        else if (mBlock.BlockTableData.RefID == ESpecialRefID.AddSP)
        {
            UISound.Play(UISound.ID.GAME, "rrd_heal2");

            // SP is a flat Price added to every party role, dead ones included, and is skipped
            // entirely while the tutorial denies active skills; the sound still plays.
            if (GameStage.GameStageManager.Instance.GameStage.TutorialActiveSkillDeny == false)
            {
                GameStage.GameStageManager.Instance.ShowTipNumber(mBlock.BlockTableData.Price, Color.blue, GameStage.GameStageManager.Instance.LeaderRole.transform);

                foreach (BaseRoleControl role in GameStage.GameStageManager.Instance.PartyRoles)
                {
                    role.Sp += mBlock.BlockTableData.Price;
                }

                // Play Animation
                UIControl.s_UIControl.GameHUD.LeaderRoleIconUI.SpRecoveryFx.gameObject.SetActive(true);
                StartCoroutine(ProcessWaitAnimationEnd(UIControl.s_UIControl.GameHUD.LeaderRoleIconUI.SpRecoveryFx));

                RoleIconUI[] partnerRoleIcons = UIControl.s_UIControl.GameHUD.ListContainer.GetComponentsInChildren<RoleIconUI>();
                for (int i = 0; i < _partnerCount; i++)
                {
                    if (i >= partnerRoleIcons.Length) continue;
                    partnerRoleIcons[i].SpRecoveryFx.gameObject.SetActive(true);
                    StartCoroutine(ProcessWaitAnimationEnd(partnerRoleIcons[i].SpRecoveryFx));
                }
            }
        }
        else if (mBlock.BlockTableData.RefID == ESpecialRefID.AddSTA)
        {
            // The stamina gain is Price percent of the stage's TotalDigSta, so 200 at Price 15
            // gives 30; it is added only outside the tutorial restriction.
            int totalAddSta = GameStage.GameStageManager.Instance.GameStage.TotalDigSta * mBlock.BlockTableData.Price / 100;
            UISound.Play(UISound.ID.GAME, "rrd_heal2");

            if (GameStage.GameStageManager.Instance.GameStage.TutorialActiveSkillDeny == false)
            {
                GameStage.GameStageManager.Instance.ShowTipNumber(totalAddSta, Color.yellow, GameStage.GameStageManager.Instance.LeaderRole.transform);
                GameStage.GameStageManager.Instance.GameStage.CurrentDigSta += totalAddSta;
            }
        }
	}

    IEnumerator ProcessWaitAnimationEnd(Animator inAnimator)
    {
        // Waits for the animator's animation to end, then hides the effect object so it can be
        // shown again on a later heal.
        yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(inAnimator));
        inAnimator.gameObject.SetActive(false);
    }

    IEnumerator ProcessBomb()
    {
        UISound.Play(UISound.ID.GAME, "rrd_pre_bomb");
        // The release is started but not awaited; the blast follows after a fixed 0.35 seconds,
        // whether or not the role has been destroyed yet.
        StartCoroutine(ProcessRelease());
        yield return new WaitForSeconds(0.35f);

        ProcessBomb(mBlock);
    }

    /// <summary>
    /// Static so a blast can start from any Block without this component. The four orthogonal
    /// neighbors take a dig of strength 2, and the outer ring (the four cells two away and the four
    /// diagonals) takes 1. A live block with no holder is dug and shows the bomb effect; a block
    /// with a holder is not dug, but its holder takes a normal leader attack; a block with no life
    /// and no holder is skipped.
    /// </summary>
    public static void ProcessBomb(Block inBlock)
    {
        GameStage.GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake, MiscSetting.Instance.BombShakePeriod);

        Vector2 theXY = inBlock.Locate;

        List<Block> theNearPowerBlocks = new List<Block>();
        AddNearBlock(inBlock, new Vector2(1, 0), theNearPowerBlocks);
        AddNearBlock(inBlock, new Vector2(-1, 0), theNearPowerBlocks);
        AddNearBlock(inBlock, new Vector2(0, 1), theNearPowerBlocks);
        AddNearBlock(inBlock, new Vector2(0, -1), theNearPowerBlocks);

				UISound.Play(UISound.ID.GAME, "rrd_bomb");

        foreach (Block theBlock in theNearPowerBlocks)
        {
            if (theBlock.Life > 0 && theBlock.HoldControl == null)
            {
                GameObject fx = Instantiate(Resources.Load("Prefabs/fx/fx_bomb")) as GameObject;
                fx.transform.SetParent(theBlock.transform, false);
                fx.transform.localPosition = new Vector3(0, 0, -1);
                theBlock.BeDug(2, false);
            }
            else if (theBlock.HoldControl != null)
            {
                theBlock.HoldControl.ProcessOnHit(new AttackData(GameStage.GameStageManager.Instance.LeaderRole, theBlock.HoldControl));
            }
        }

        List<Block> theBackupPowerBlocks = new List<Block>();
        AddNearBlock(inBlock, new Vector2(2, 0), theBackupPowerBlocks);
        AddNearBlock(inBlock, new Vector2(-2, 0), theBackupPowerBlocks);
        AddNearBlock(inBlock, new Vector2(0, 2), theBackupPowerBlocks);
        AddNearBlock(inBlock, new Vector2(0, -2), theBackupPowerBlocks);
        AddNearBlock(inBlock, new Vector2(1, 1), theBackupPowerBlocks);
        AddNearBlock(inBlock, new Vector2(-1, 1), theBackupPowerBlocks);
        AddNearBlock(inBlock, new Vector2(1, -1), theBackupPowerBlocks);
        AddNearBlock(inBlock, new Vector2(-1, -1), theBackupPowerBlocks);
        foreach (Block theBlock in theBackupPowerBlocks)
        {
            if (theBlock.Life > 0 && theBlock.HoldControl == null)
            {
                theBlock.BeDug(1);
                GameObject fx = Instantiate(Resources.Load("Prefabs/fx/fx_bomb")) as GameObject;
                fx.transform.SetParent(theBlock.transform, false);
                fx.transform.localPosition = new Vector3(0, 0, -1);
            }
            else if (theBlock.HoldControl != null)
            {
                theBlock.HoldControl.ProcessOnHit(new AttackData(GameStage.GameStageManager.Instance.LeaderRole, theBlock.HoldControl));
            }
        }
    }

    static void AddNearBlock(Block inBlock, Vector2 inLocation, List<Block> inBlocks)
    {
        // Looks up the cell at the given offset from the block and leaves null results out, so
        // blocks near the edge collect fewer targets.
        Block theBlock = Map.Instance.GetBlock(inBlock.Locate + inLocation);
        if (theBlock != null)
        {
            inBlocks.Add(theBlock);
        }
    }

    /// <summary>
    /// Same lookup, centered on the bound block.
    /// </summary>
    void AddNearBlock(Vector2 inLocation, List<Block> inBlocks)
    {
        AddNearBlock(mBlock, inLocation, inBlocks);
    }

    IEnumerator ProcessDirection(Vector2 vector2)
    {
        UISound.Play(UISound.ID.GAME, "rrd_pre_rocket");
        yield return StartCoroutine(ProcessRelease());

        GameObject theRocket = Instantiate(Resources.Load("Prefabs/Map/Block/DirectRocket")) as GameObject;
        theRocket.transform.SetParent(mBlock.transform.parent);
        theRocket.transform.localPosition = mBlock.transform.localPosition;
        // The rocket prefab faces +x, so it is turned toward the travel direction.
        theRocket.transform.rotation *= Quaternion.FromToRotation(new Vector3(1, 0, 0), new Vector3(vector2.x, vector2.y,0));
        // The rocket travels at most five cells with a dig budget of five and stops at the first
        // cell that is missing or can't be dug.
        int theLife = 5;
        for (int i = 0; i < 5 && theLife >0;++i )
        {
            Block theBlock = Map.Instance.GetBlock(mBlock.Locate + (vector2 * (i+1)));
            
            if(theBlock!=null && theBlock.CantDig ==false)
            {
                Vector3 theStartPoint = theRocket.transform.localPosition;

                
                
                float theTime =0;
                // Moves to the cell over 0.2 seconds: theTime × 5 reaches 1 at 0.2, and Lerp
                // clamps any overshoot.
                while(theTime < 0.2f)
                {
                    yield return new WaitForEndOfFrame();
                    theTime += Time.deltaTime;
                    theRocket.transform.localPosition = Vector3.Lerp(theStartPoint, theBlock.transform.localPosition, theTime*5);
                    
                }
                // The effect and a half-strength shake appear only for live blocks with no holder.
                if (theBlock.Life > 0 && theBlock.HoldControl == null)
                {
                    GameObject fx = Instantiate(Resources.Load("Prefabs/fx/fx_release")) as GameObject;
                    fx.transform.SetParent(theBlock.transform, false);
                    fx.transform.localPosition = new Vector3(0, 0, -1);

                    GameStage.GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake * 0.5f, MiscSetting.Instance.BombShakePeriod);
                }
                // Digs once, then keeps digging until the block's Life is 0, and each BeDug call
                // spends one point of theLife. A block needing three calls leaves two points for
                // the cells beyond, and the outer loop ends once the budget reaches zero or below.
                theBlock.BeDug(1);
                theLife--;
                while (theBlock.Life > 0)
                {
                    theBlock.BeDug(1);
                    theLife--;
                }
                // Any holder is hit after its block has been cleared.
                if (theBlock.HoldControl != null)
                {
                    theBlock.HoldControl.ProcessOnHit(new AttackData(GameStage.GameStageManager.Instance.LeaderRole, theBlock.HoldControl));
                }
            }
            else
            {
                break;
            }
        }
        // The rocket is removed whether it ran out of cells or budget or reached a blocking cell.
        Destroy(theRocket);
    }

    IEnumerator ProcessRelease()
    {
        // Polls once per frame until the release clip is 90 percent through, then destroys the
        // role; once the destroy takes effect, Unity's null check makes CurrentRole compare equal
        // to null, so a second Cast does nothing until Reset.
        CurrentRole.Play("release");
        while (CurrentRole["release"].normalizedTime < 0.9f)
        {
            yield return new WaitForEndOfFrame();
        }
        Destroy(CurrentRole.gameObject);
    }

    public void Cast()
    {
        if (CurrentRole != null)
        {
            // Dispatches by RefID; any RefID not listed here does nothing.
            if (mBlock.BlockTableData.RefID == ESpecialRefID.Heal || mBlock.BlockTableData.RefID == ESpecialRefID.AddSP || mBlock.BlockTableData.RefID == ESpecialRefID.AddSTA)
            {
                StartCoroutine(ProcessHeal());
            }
            else if (mBlock.BlockTableData.RefID == ESpecialRefID.Bomb)
            {
                StartCoroutine(ProcessBomb());
            }
            else if (mBlock.BlockTableData.RefID == ESpecialRefID.Cannon_Right)
            {
                StartCoroutine(ProcessDirection(new Vector2(1, 0)));
            }
            else if (mBlock.BlockTableData.RefID == ESpecialRefID.Cannon_Left)
            {
                StartCoroutine(ProcessDirection(new Vector2(-1,0)));
            }
            else if (mBlock.BlockTableData.RefID == ESpecialRefID.Cannon_Up)
            {
                StartCoroutine(ProcessDirection(new Vector2(0,1)));
            }
            else if (mBlock.BlockTableData.RefID == ESpecialRefID.Cannon_Down)
            {
                StartCoroutine(ProcessDirection(new Vector2(0,-1)));
            }
        }
    }

    private void Explode()
    {
        // Digs the front group once, then restarts a timer on this game object for
        // EXPLODE_INTERVAL while groups remain, so the groups fall 0.1 seconds apart; an empty or
        // missing queue ends the chain.
        if (TargetBlocks != null && TargetBlocks.Count > 0)
        {
            List<Block> theBlocks = TargetBlocks.Dequeue();
            foreach (Block theBlock in theBlocks)
            {
                theBlock.BeDug(1);
            }

            if (TargetBlocks.Count > 0)
            {
                AlarmTimer.GetTimer(this.gameObject).StartTimer(EXPLODE_INTERVAL, delegate()
                {
                    Explode();
                });
            }
        }
    }

    public void Reset(Block block)
    {
        // The previous role is destroyed first, so rebinding never leaves two roles under the
        // block.
        if (this.CurrentRole != null)
        {
            Destroy(this.CurrentRole.gameObject);
        }

        // A non-special block leaves mBlock and the queue as they were.
        if (block.BlockCategory == EBlockCategory.SPECIAL)
        {


            if (TargetBlocks == null) { TargetBlocks = new Queue<List<Block>>(); }
            TargetBlocks.Clear();

            mBlock = block;
			string theRoleName = mBlock.BlockTableData.SpriteName;
			string theRoleResPath = "Prefabs/Role/"+theRoleName;
			UnityEngine.Object theRoleRes = Resources.Load(theRoleResPath);
			if (theRoleRes != null)
			{
				GameObject theRoleObj = Instantiate(theRoleRes) as GameObject;
				// The prefab's own local position and scale are kept through reparenting, and then
				// the role is lowered by half the map's block size.
				Vector3 theRoleLocalPos = theRoleObj.transform.localPosition;
				Vector3 theRoleScale = theRoleObj.transform.localScale;
				theRoleObj.transform.SetParent(this.transform, false);
                theRoleLocalPos.y -= (Map.Instance.Generator.BlockSize * 0.5f); 
				theRoleObj.transform.localPosition = theRoleLocalPos;
                theRoleObj.transform.localScale = theRoleScale;
				this.CurrentRole = theRoleObj.GetComponent<SmoothMoves.BoneAnimation>();
				// Stop runs before the coroutine's first Play, which comes after EXPLODE_INTERVAL,
				// so the role holds still until its pose is chosen.
				StartCoroutine(ProcessAnimation());
				this.CurrentRole.Stop();
			}
			else
			{
				Debug.LogError("Load Resource["+theRoleResPath+"] Failed.");
			}
        }
    }

    IEnumerator ProcessAnimation()
    {
        // Cannon blocks show their direction; every other special block plays the freeze pose.
        yield return new WaitForSeconds(EXPLODE_INTERVAL);

        if (mBlock.BlockTableData.RefID == ESpecialRefID.Cannon_Right)
        {
            CurrentRole.Play("right");
        }
        else if (mBlock.BlockTableData.RefID == ESpecialRefID.Cannon_Left)
        {
            CurrentRole.Play("left");
        }
        else if (mBlock.BlockTableData.RefID == ESpecialRefID.Cannon_Up)
        {
            CurrentRole.Play("up");
        }
        else if (mBlock.BlockTableData.RefID == ESpecialRefID.Cannon_Down)
        {
            CurrentRole.Play("down");
        }
        else
        {
            CurrentRole.Play("freeze");
        }
    }

    /// <summary>
    /// Continues a dig one step further along the line from block to _nowDigBlock: block at (2,3)
    /// and _nowDigBlock at (3,3) give direction (1,0) and target (4,3). A target that is missing,
    /// can't be dug or has no life is left alone; any other target takes a dig of strength 2.
    /// </summary>
    public static void DigBlock(Block block, Block _nowDigBlock)
    {
        Vector2 DigVec = _nowDigBlock.Locate - block.Locate;
        Block DigTarget = Map.Instance.GetBlock(_nowDigBlock.Locate + DigVec);

        if (DigTarget == null) 
        { return; }
        if (DigTarget.CantDig) 
        { return; }
        if (DigTarget.Life > 0) 
        { DigTarget.BeDug(2); }

        return;
    }
}
