/*
 * Flies a projectile across the Map one block at a time in a fixed grid direction. Init sets the
 * start block and calls GetNextBlock, which moves the target one step on. Update then moves toward
 * NextBlock and, once close, either explodes against a blocked node or steps on again. Explosion
 * picks a variant by the role's type string: cross, nine-cell, single hit, run-through, or a plain
 * removal. ProcessExplosionDisplay ends every path except a run-through that clears its block and
 * keeps flying.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameStage;

public class RocketControl : MonoBehaviour{
	/// <summary>
	/// Grid step added to the current Locate on each advance.
	/// </summary>
	private Vector2 _direction;
	public float Speed;
	public Block NextBlock;
	public BaseRoleControl RoleControl;
	/// <summary>
	/// Steps left. Init's GetNextBlock uses one step, so with 6 the explosion fires as soon as the
	/// sixth block past the start is chosen, before the rocket reaches it.
	/// </summary>
	public int Length = 6;
	/// <summary>
	/// Number of single digs a run-through may make before it stops.
	/// </summary>
	public int Life = 3;
	// Use this for initialization
	public void Init(BaseRoleControl inRoleControl,Block inBlock,Vector2 inDirection){
		Speed = MiscSetting.Instance.SpellItemSpeed;
		this.NextBlock = inBlock;
		this._direction = inDirection;
		RoleControl = inRoleControl;
		GetNextBlock ();
	}

	void GetNextBlock(){
		// The next target is the current block's Locate plus the direction.
		Vector2 target_locate = NextBlock.Locate + _direction;
		NextBlock = Map.Instance.GetBlock (target_locate);
	// Leaving the map explodes with NextBlock null, so every variant skips straight to removal.
	if (NextBlock == null) {
			Explosion ();
			return;
		}
    // Decremented only after a real block is found.
    Length = Length-1;
    if(Length <= 0)
      Explosion();
	}
	void Explosion(){
    // Compared as strings: "3" gives a cross, "11" nine cells, "12" a single hit, "13" a
    // run-through, and anything else only removes the rocket.
    if(RoleControl.RoleData.RoleInfo.Type == "3"){
      CrossExplosion();
    }
    else if(RoleControl.RoleData.RoleInfo.Type == "11"){
      NineExplosion();
    }
    else if(RoleControl.RoleData.RoleInfo.Type == "12"){
      HitExplosion();
    }
    else if(RoleControl.RoleData.RoleInfo.Type == "13"){
      RunThroughExplosion();
    }else{
      StartCoroutine (ProcessExplosionDisplay ());
    }
	}
  /// <summary>
  /// Acts on NextBlock alone. An undiggable block takes no effect. Otherwise a holder on the block
  /// is hit with the role's active skill, or the block is dug out completely when nothing holds it.
  /// </summary>
  private void HitExplosion() {
     if (NextBlock == null) {
            StartCoroutine(ProcessExplosionDisplay());
        return;
    }
    if (NextBlock.CantDig) {
    StartCoroutine(ProcessExplosionDisplay());
            return;
    }
     if (NextBlock.HoldControl != null) {
         NextBlock.HoldControl.ProcessOnHit(new AttackData(RoleControl,NextBlock.HoldControl,RoleControl.RoleData.RoleInfo.ActiveSkill));
       
    } else {
         DigToEnd(NextBlock); 
      }
            GameObject fx = Instantiate(Resources.Load("Prefabs/fx/fx_Scatter")) as GameObject;
            fx.transform.SetParent (NextBlock.transform,false);
            fx.transform.localPosition = new Vector3 (0f, 0f, -1f);
            // The scatter effect is turned -90 degrees about z when the rocket travels toward
            // negative x.
            if (_direction.x<0) {
            fx.transform.rotation *=  Quaternion.Euler(new Vector3(0,0,-90));
      }
     StartCoroutine (ProcessExplosionDisplay ());
  }
    private void NineExplosion() {
    if (NextBlock == null) {
            StartCoroutine(ProcessExplosionDisplay());
        return;
    }
    if (NextBlock.CantDig) {
    StartCoroutine(ProcessExplosionDisplay());
            return;
    }
    // Gathers those of the eight surrounding blocks that exist on the map; the centre is handled
    // separately below.
    List<Block> digTargets = new List<Block>();
    Block t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(1, 0));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(-1, 0));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(0, 1));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(0, -1));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(1, 1));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(-1, 1));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(1,-1));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(-1,-1));
    if (t != null) digTargets.Add(t);
    GameObject fx1 = Instantiate(Resources.Load("Prefabs/fx/fx_bomb")) as GameObject;
            fx1.transform.SetParent (NextBlock.transform,false);
            fx1.transform.localPosition = new Vector3 (0f, 0f, -1f);
     // Same rule as for each neighbour: hit the holder if there is one, otherwise dig the block
     // out fully.
     if (NextBlock.HoldControl != null) {
         NextBlock.HoldControl.ProcessOnHit(new AttackData(RoleControl,NextBlock.HoldControl,RoleControl.RoleData.RoleInfo.ActiveSkill));
       
    } else {
         DigToEnd(NextBlock); 
      }
    // Neighbours are not checked for CantDig, unlike the centre.
    foreach (Block b in digTargets){
      GameObject fx = Instantiate(Resources.Load("Prefabs/fx/fx_bomb")) as GameObject;
            fx.transform.SetParent (b.transform,false);
            fx.transform.localPosition = new Vector3 (0f, 0f, -1f);
       if (b.HoldControl != null) {
         b.HoldControl.ProcessOnHit(new AttackData(RoleControl,b.HoldControl,RoleControl.RoleData.RoleInfo.ActiveSkill));
       
     }
      else {
         DigToEnd(b); 
      }
    }
        // Shake strength and period come from MiscSetting.
        GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake,MiscSetting.Instance.BombShakePeriod);
	  StartCoroutine (ProcessExplosionDisplay ());
  }
    /// <summary>
    /// Like NineExplosion but limited to the four orthogonal neighbours.
    /// </summary>
    private void CrossExplosion(){
    if (NextBlock == null) {
            StartCoroutine(ProcessExplosionDisplay());
        return;
    }
    if (NextBlock.CantDig) {
    StartCoroutine(ProcessExplosionDisplay());
            return;
    }
    List<Block> digTargets = new List<Block>();
    Block t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(1, 0));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(-1, 0));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(0, 1));
    if (t != null) digTargets.Add(t);
    t = Map.Instance.GetBlock(NextBlock.Locate + new Vector2(0, -1));
    if (t != null) digTargets.Add(t);
    GameObject fx1 = Instantiate(Resources.Load("Prefabs/fx/fx_bomb")) as GameObject;
            fx1.transform.SetParent (NextBlock.transform,false);
            fx1.transform.localPosition = new Vector3 (0f, 0f, -1f);
     if (NextBlock.HoldControl != null) {
         NextBlock.HoldControl.ProcessOnHit(new AttackData(RoleControl,NextBlock.HoldControl,RoleControl.RoleData.RoleInfo.ActiveSkill));
       
    } else {
         DigToEnd(NextBlock); 
      }
    foreach (Block b in digTargets){
      GameObject fx = Instantiate(Resources.Load("Prefabs/fx/fx_bomb")) as GameObject;
            fx.transform.SetParent (b.transform,false);
            fx.transform.localPosition = new Vector3 (0f, 0f, -1f);
       if (b.HoldControl != null) {
         b.HoldControl.ProcessOnHit(new AttackData(RoleControl,b.HoldControl,RoleControl.RoleData.RoleInfo.ActiveSkill));
       
     }
      else {
         DigToEnd(b); 
      }
    }
          GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake,MiscSetting.Instance.BombShakePeriod);
	  StartCoroutine (ProcessExplosionDisplay ());
  }
  /// <summary>
  /// Calls BeDug(1) until Life reaches 0, so each call must lower Life for the loop to end.
  /// </summary>
  void DigToEnd(Block inBlock){
     while (inBlock.Life > 0) {
	  inBlock.BeDug(1); 
      }
  }
  /// <summary>
  /// A holder is hit once and the rocket stops. An undiggable block just stops it. Otherwise each
  /// point of rocket Life digs one point off the block. Example: rocket Life 3 against block Life 2
  /// takes two digs, the block clears, and the rocket flies on with Life 1; a later block with Life
  /// 5 then takes one dig and the rocket is removed.
  /// </summary>
  private void RunThroughExplosion(){
          if (NextBlock != null) {
     if (NextBlock.HoldControl != null) {
            GameObject fx = Instantiate(Resources.Load("Prefabs/fx/fx_release")) as GameObject;
            fx.transform.SetParent (NextBlock.transform,false);
            fx.transform.localPosition = new Vector3 (0f, 0f, -1f);
         NextBlock.HoldControl.ProcessOnHit(new AttackData(RoleControl,NextBlock.HoldControl,RoleControl.RoleData.RoleInfo.ActiveSkill));
       
    } else {
      if (!NextBlock.CantDig) {
      while (NextBlock.Life > 0) {
            GameObject fx = Instantiate(Resources.Load("Prefabs/fx/fx_release")) as GameObject;
            fx.transform.SetParent (NextBlock.transform,false);
            fx.transform.localPosition = new Vector3 (0f, 0f, -1f);
	  NextBlock.BeDug(1); 
          this.Life -= 1;
          if(this.Life <= 0)
                    break;
      }
      if (NextBlock.Life <= 0) {
        // Clearing the block sends the rocket on to the next block instead of removing it, and
        // Length is spent as usual.
        GetNextBlock();
              return;
      }
      }
      
         }
     }
            StartCoroutine (ProcessExplosionDisplay ());
  }
  System.Collections.IEnumerator ProcessExplosionDisplay(){
	// Clearing NextBlock first makes Update stop moving and stop exploding. The object is
	// destroyed after the frame's end.
	NextBlock = null;
	yield return new WaitForEndOfFrame ();
	Destroy (this.gameObject);
  }
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Nothing to move toward once the rocket is exploding or has left the map.
		if (NextBlock == null)
			return;
		transform.position = Vector3.MoveTowards (transform.position, NextBlock.transform.position, Time.deltaTime * Speed);
		// Counts as arrived within a distance of about 3.16 units, since the squared distance must
		// be under 10.
		if ((transform.position - NextBlock.transform.position).sqrMagnitude < 10) {
		// A blocked node makes the rocket explode while NextBlock still refers to that block, so
		// the variants act on it.
		if (NextBlock.GridNode.IsBlocked) {
				Explosion ();
				return;
			}
			GetNextBlock ();
			
		}
	}
}
