/*
 * Result page for leaving a stage. Run resets the result symbols. Unless the player chose to
 * restart, it hides the HUD and registers PlayLeaveAnimation as the processor's before-leave step;
 * the page finishes right away either way. The animation plays the end stair three columns right
 * of the boss, turns on forced movement, and then walks the leader block by block from the boss
 * block until no valid block remains.
 */
using UnityEngine;
using System.Collections;
using SyreVik.Util;
using SyreVik.UUI;
using System.Collections.Generic;
using Player;
using Game;
using Role;
using Pvp;

public class ResultPageLeaveStage : IResultPage
{
    const int GoalBlockOffset = 3;
    Animator _stairAnimator;
	static Vector2 Upward = new Vector2( 0, 1 );
	public IEnumerator Run( BaseGameResultProcessor inProcessor )
	{
        ResultSymbolControl.Reset();

        if ( inProcessor.ResultLeave != EResultLeave.Restart )
        {
            // Hide GameHUD panel
            CanvasControl.Instance.HidePanel<GameHUD>();
            // The animation is only registered here; it runs later, when the processor calls its
            // before-leave callback.
            inProcessor.OnBeforeLeaveCallback = this.PlayLeaveAnimation;
        }
		inProcessor.OnPageFinish();
		yield break;
	}

	IEnumerator PlayLeaveAnimation( BaseGameResultProcessor inProcessor )
	{
        var bossBlock = inProcessor.GameStage.BossRole.OwnerBlock;
        // The goal block sits GoalBlockOffset (3) columns right of the boss, on row 0; it is used
        // only as the parent of the stair animation.
        var goalBlock = Map.Instance.GetBlock(new Vector2(bossBlock.GridNode.Coordinate.x + GoalBlockOffset, 0));

        //傳送
        yield return this.PlayEndStairAnimation( goalBlock );
		
		// 強制移動leader和planeer
		BaseGameResultProcessor.IsEnforceMove = true;
		// 隊員強制順暢
		PartnerRoleControl.IsFollowLeader = true;
		
		// 沒動畫 找爬升路
		yield return Move( inProcessor, inProcessor.GameStage.LeaderRole, bossBlock );

		yield return new WaitForSeconds( 0.5f );
	}

	protected IEnumerator PlayEndStairAnimation( Block inBlock )
    {
        _stairAnimator = ResourceHelper.Load<Animator>("UIPrefabs/EndObject");
        if( _stairAnimator == null ) { yield break; }

        _stairAnimator.gameObject.transform.SetParent( inBlock.transform );
        _stairAnimator.gameObject.SetActive( true );
        yield return inBlock.StartCoroutine( AnimatorHelper.WaitAnimationEnd( _stairAnimator ) );
	}

    void DestroyEndStair()
    {
        if( _stairAnimator != null )
        {
            GameObject.Destroy( _stairAnimator.gameObject );
            _stairAnimator = null;
        }
    }

    // =========================================================
	IEnumerator Move( BaseGameResultProcessor inProcessor, BaseRoleControl inRole, Block inCurrentBlock )
	{
		var nextBlock = this.GoPath( inRole, inCurrentBlock.GridNode.Coordinate );
		if( nextBlock != null )
		{
			inProcessor.GameStage.OnMapBlockClicked( nextBlock );
			yield return new WaitForSeconds( 0.2f );
			yield return Move( inProcessor, inRole, nextBlock );
		}
	}

    Block GoPath(BaseRoleControl inRole, Vector2 inCurrentLoc)
    {
		// Tries the block the role is facing first, then the block above, at (0, 1) from the
		// current position.
		var nextBlock = this.GetValidBlock( inCurrentLoc + inRole.FaceDirection );
		if( nextBlock == null )
		{
			nextBlock = this.GetValidBlock( inCurrentLoc + Upward );
		}
		return nextBlock;
	}

	Block GetValidBlock( Vector2 inLoc )
	{
		var currentBlock = this.CheckValid( Map.Instance.GetBlock( inLoc ) );
		if( currentBlock == null ) { return null; }

		return currentBlock;
	}

	/// <summary>
	/// Rejects missing blocks, mines or obstacles that still have life, blocks under mist, and
	/// undiggable blocks.
	/// </summary>
	Block CheckValid( Block inBlock )
	{
		if( inBlock == null ) { return null; }
		if( inBlock.Life > 0 )
		{
			if( inBlock.BlockCategory == EBlockCategory.MINE || inBlock.BlockCategory == EBlockCategory.OBSTACLE ) { return null; }
		}
		if( inBlock.Mist ) { return null; }
		if( inBlock.CantDig ) { return null; }
		return inBlock;
	}
}
