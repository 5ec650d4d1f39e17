/*
 * Sends two chains of hits out from the partner's block, one climbing and one descending, each
 * advancing one block every 0.1 s. At each step the path function tries straight up or down first,
 * then the facing direction, then the opposite vertical. It skips blocks already on that chain and
 * blocks CheckValid rejects. Each chosen block gets the attack effect at offsets matching the turn
 * taken, and then DoBlockDamage, which hits eligible roles but does not dig mines, obstacles,
 * normal or PvP blocks. Both chains stop when their own path holds _blockCount blocks or no move
 * is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SyreVik.Util;
using SkillInfo = Skill.SkillInfo;

//抗魔鮮血（使一列貫通）
public class PartnerSkillAgiDark : BasePartnerSkill
{
    private const float FireInterval = 0.1f;

    //火焰貫穿掃過的次數
    private int _blockCount;
    /// <summary>
    /// Blocks visited by each chain, starting block included. They stop a chain from revisiting its
    /// own blocks but do not exclude blocks on the other chain.
    /// </summary>
    private List<Block> _upwardPath = new List<Block>();
    private List<Block> _downwardPath = new List<Block>();

    /// <summary>
    /// How the next block lies relative to the current one; it decides which block takes the hit
    /// and where the effects are placed.
    /// </summary>
    private enum EBlockDir
    {
        MoveDirect,
        MoveForward,
        MoveReverse,
        Stop
    }

    private enum EPathDir
    {
        Upper,
        Lower
    }

    private delegate Block DirectionDelegate(Vector2 inCurrentLoc, List<Block> inPath, out EPathDir outPathDir, out EBlockDir outBlockDir);

    private static Vector2 Upward = new Vector2(0f, 1f);
    private static Vector2 Downward = new Vector2(0f, -1f);

    private string _fxSoundName = string.Empty;


    public PartnerSkillAgiDark()
    {
    }

    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);

        // Truncated to int; Value 4 gives four hits per chain, as traced in Move.
        _blockCount = (int)inSkillInfo.Value;

        //推進器音效
        _fxSoundName = inSkillInfo.SkillTableData.Sound + "01";

        _upwardPath.Clear();
        // Both chains start from the same block and run concurrently; this routine returns without
        // waiting for either.
        StartCoroutine(Move(inRole, GetOwnerBlock(), GoUpperPath, _upwardPath, inSkillInfo));

        _downwardPath.Clear();
        StartCoroutine(Move(inRole, GetOwnerBlock(), GoLowerPath, _downwardPath, inSkillInfo));
    }

    /// <summary>
    /// Recursive step: adds the current block, picks the next one, hits it, then recurses after
    /// FireInterval. With _blockCount 4 the path grows to 1, 2, 3 and then 4 entries, and four
    /// blocks are hit before the count check ends the chain. A null next block ends the chain
    /// without a hit.
    /// </summary>
    private IEnumerator Move(BaseRoleControl inRole, Block inCurrentBlock, DirectionDelegate inDirDelegate, List<Block> inPath, SkillInfo inSkillInfo)
    {   
        inPath.Add(inCurrentBlock);

        EPathDir nextPathDir = EPathDir.Lower;
        EBlockDir nextBlockDir = EBlockDir.Stop;
        Block nextBlock = inDirDelegate(inCurrentBlock.GridNode.Coordinate, inPath, out nextPathDir, out nextBlockDir);
        if (nextBlock != null)
        {
            // On a reverse turn the current block is hit again instead of the next one, while the
            // chain still moves on to the next block.
            if(nextBlockDir == EBlockDir.MoveReverse)
            {
                DoDamage(inRole, inCurrentBlock, inSkillInfo, inPath, nextPathDir, nextBlockDir);
            }
            else
            {
                DoDamage(inRole, nextBlock, inSkillInfo, inPath, nextPathDir, nextBlockDir);
            }
            
            if (inPath.Count >= _blockCount)
            {
                yield break;
            }
            yield return new WaitForSeconds(FireInterval);
            yield return Move(inRole, nextBlock, inDirDelegate, inPath, inSkillInfo);
        }
    }

    private void DoDamage(BaseRoleControl inRole, Block inBlock, SkillInfo inSkillInfo, List<Block> inPath, EPathDir inPathDir, EBlockDir inBlockDir)
    {

        List<Vector3> fxLoc = GetOffsetByDir(inRole, inPathDir, inBlockDir);
        if (fxLoc != null)
        {
            // The sound plays only on every second hit, when the path length is even.
            if ((inPath.Count % 2) == 0)
            {
                UISound.Play(GetSoundChannel(_fxSoundName), _fxSoundName);
            }

            for (int i = 0; i < fxLoc.Count; i++)
            {
                AddFx(inSkillInfo.SkillTableData.AttackFX, inBlock.transform, fxLoc[i]);
            }
            
        }

        DoBlockDamage(inBlock, inSkillInfo);
    }

    /// <summary>
    /// Effect offsets in half-block units. yOffset is -1 for the climbing chain and 1 for the
    /// descending one, and the facing x flips the horizontal part. With BlockSize 100 and facing x
    /// 1, a forward step on the climbing chain gives (-50, 50, -1) and (0, 50, -1).
    /// </summary>
    private List<Vector3> GetOffsetByDir(BaseRoleControl inRole, EPathDir inPathDir, EBlockDir inDir)
    {
        if (inDir == EBlockDir.Stop)
        {
            return null;
        }

        int yOffset = 1;
        if (inPathDir == EPathDir.Upper)
        {
            yOffset = -1;
        }

        float blockOffset = Map.Instance.Generator.BlockSize / 2f;

        List<Vector3> fxPos = new List<Vector3>();
        switch (inDir)
        {
            case EBlockDir.MoveDirect:
                fxPos.Add(new Vector3(0, 0, -1f));
                break;
            case EBlockDir.MoveForward:
                fxPos.Add(new Vector3(-blockOffset * inRole.FaceDirection.x, -blockOffset * yOffset, -1f));
                fxPos.Add(new Vector3(0, -blockOffset * yOffset, -1f));
                break;
            case EBlockDir.MoveReverse:
                fxPos.Add(new Vector3(blockOffset * inRole.FaceDirection.x, -blockOffset * yOffset, -1f));
                fxPos.Add(new Vector3(blockOffset * inRole.FaceDirection.x, 0, -1f));
                break;
        }

        return fxPos;
    }

    /// <summary>
    /// Tries up, then forward, then down, and the direction of the last attempt is kept. When all
    /// three fail it returns null with Stop.
    /// </summary>
    private Block GoUpperPath(Vector2 inCurrentLoc, List<Block> inPath, out EPathDir outPathDir, out EBlockDir outBlockDir)
    {
        outPathDir = EPathDir.Upper;

        Block block = GetValidBlock(inCurrentLoc + Upward, inPath);
        outBlockDir = EBlockDir.MoveDirect;
        if (block == null)
        {
            block = GetValidBlock(inCurrentLoc + RoleControl.FaceDirection, inPath);
            outBlockDir = EBlockDir.MoveForward;
        }
        if (block == null)
        {
            block = GetValidBlock(inCurrentLoc + Downward, inPath);
            outBlockDir = EBlockDir.MoveReverse;
        }
        if (block == null)
        {
            outBlockDir = EBlockDir.Stop;
        }
        return block;
    }

    /// <summary>
    /// Mirror of GoUpperPath that starts downward and turns back upward last.
    /// </summary>
    private Block GoLowerPath(Vector2 inCurrentLoc, List<Block> inPath, out EPathDir outPathDir, out EBlockDir outDir)
    {
        outPathDir = EPathDir.Lower;

        Block block = GetValidBlock(inCurrentLoc + Downward, inPath);
        outDir = EBlockDir.MoveDirect;
        if (block == null)
        {
            block = GetValidBlock(inCurrentLoc + RoleControl.FaceDirection, inPath);
            outDir = EBlockDir.MoveForward;
        }
        if (block == null)
        {
            block = GetValidBlock(inCurrentLoc + Upward, inPath);
            outDir = EBlockDir.MoveReverse;
        }
        if (block == null)
        {
            outDir = EBlockDir.Stop;
        }

        return block;
    }

    private Block GetValidBlock(Vector2 inLoc, List<Block> inPath)
    {
        Block block = CheckValid(Map.Instance.GetBlock(inLoc));
        if (block == null)
        {
            return null;
        }

        if (inPath.Contains(block))
        {
            return null;
        }

        return block;
    }

    /// <summary>
    /// Looser than IsBlockValid: live normal and PvP blocks are accepted, so chains pass through
    /// them. Live mines and obstacles, mist-covered blocks and undiggable blocks are refused.
    /// </summary>
    private Block CheckValid(Block inBlock)
    {
        if (inBlock == null)
        {
            return null;
        }

        if (inBlock.Life > 0)
        {
            if (inBlock.BlockCategory == EBlockCategory.MINE || inBlock.BlockCategory == EBlockCategory.OBSTACLE)
            {
                return null;
            }
        }

        if (inBlock.Mist)
        {
            return null;
        }

        if (inBlock.CantDig)
        {
            return null;
        }

        return inBlock;
    }

}
