/*
 * Victory page: it moves the party to blocks around the boss, has every member play the victory
 * pose, finishes the page, and plays the poses once more after 1.5 seconds. Followers stop
 * following the leader so each member can go to its own block.
 */
using UnityEngine;
using System.Collections;
using Game;
using GameStage;
using Role;
using System.Collections.Generic;
using UI;


public class ResultPageVictoryPose : IResultPage
{
    // Methods
    public IEnumerator Run( BaseGameResultProcessor inProcessor )
    {
		PartnerRoleControl.IsFollowLeader = false;
		
		var partRoles = inProcessor.GameStage.PartyRoles;
		var bossBlockLoc = inProcessor.GameStage.BossRole.OwnerBlock.GridNode.Coordinate;
		var bossBlock = Map.Instance.GetBlock( bossBlockLoc );
		var bossRightLoc = bossBlockLoc + new Vector2( 1, 0 );
		var bossLeftLoc = bossBlockLoc + new Vector2( -1, 0 );
		var offset = 2;
		// Members 0 and 1 go 1 and 3 columns right of the boss; members 2, 3 and so on go 1, 3 and
		// so on columns left. A missing block falls back to the boss block.
		for( int i = 0; i < partRoles.Count; i++ )
		{
			var targetBlock = bossBlock;
			if( i < 2 )
			{
				targetBlock = Map.Instance.GetBlock( bossRightLoc + new Vector2( i * offset, 0 ) );
			}
			else
			{
				targetBlock = Map.Instance.GetBlock( bossLeftLoc + new Vector2( ( i - 2 ) * -offset, 0 ) );
			}
			
			if( targetBlock == null )
			{
				targetBlock = bossBlock;
			}

			// 移到最後一位同隊員
			if( i == partRoles.Count - 1 )
			{
				// Only the last member's move is awaited; the other moves run alongside it on the
				// processor.
				yield return inProcessor.GameStage.ProcessMoveRole( partRoles[ i ], targetBlock );
			}
			else
			{
				inProcessor.StartCoroutine( inProcessor.GameStage.ProcessMoveRole( partRoles[ i ], targetBlock ) );
			}
		}
		
		yield return this.PlayTeamRolesVictory( partRoles );
        // The page finishes after the first round of poses, while this coroutine goes on to the
        // second round.
        inProcessor.OnPageFinish();
		
        yield return new WaitForSeconds( 1.5f );

        yield return this.PlayTeamRolesVictory( partRoles );
    }

	IEnumerator PlayTeamRolesVictory( List<BaseRoleControl> inPartyRoles )
	{
		// All poses start together, and only the last member's pose is awaited.
		for( int i = 0; i < inPartyRoles.Count; i++ )
		{
			if( i == inPartyRoles.Count - 1 )
			{
				yield return inPartyRoles[ i ].StartCoroutine( this.PlayRoleVictoryPose( inPartyRoles[ i ] ) );
			}
			else
			{
				inPartyRoles[ i ].StartCoroutine( this.PlayRoleVictoryPose( inPartyRoles[ i ] ) );
			}
		}
	}

    IEnumerator PlayRoleVictoryPose( BaseRoleControl inRole )
    {
		// Starts the victory animation, waits each frame until it stops playing, then returns the
		// role to idle.
		inRole.StartCoroutine( inRole.ProcessPlayAndWait( "victory" ) );
		while( inRole.IsPlaying( "victory" ) )
		{
			yield return new WaitForEndOfFrame();
		}
		inRole.Play( "idle" );
    }
}
