/*
 * Controls a pickup in the scene from the moment it appears until it is collected. Each instance
 * registers in a static set on Start. A coroutine waits until a LeaderRoleControl has entered its
 * trigger and no tutorial flag blocks it. The nugget is then reparented and tweened onto that
 * leader. The tween's OnMoveDone callback reports the pickup to the game stage and starts
 * ProcessGetItem. That coroutine can first show the item near the camera, then flies the nugget to
 * a HUD or leader target, refreshes the HUD and destroys itself. ClearAllNugget tears down every
 * registered nugget at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SyreVik.Util.Animation;
using Item;
using GameStage;

public class Nugget : MonoBehaviour 
{
    public SpriteRenderer   NuggetSprite;
    public ItemData         ItemData;
    public ItemTableData    ItemTableData;
    public int              ItemCount;

    private GameObject      ItemSprite;

    /// <summary>
    /// Holds the most recent leader that touched the trigger. Both the wait loop and the HP/SP
    /// flight target depend on it.
    /// </summary>
    public LeaderRoleControl TriggerEnter;

    private Vector3 TempVelocity = Vector3.zero;

    /// <summary>
    /// The set is shared by all nuggets so that ClearAllNugget can reach every live one. Entries
    /// leave the set at the end of ProcessGetItem or when the set is cleared.
    /// </summary>
    private static HashSet<Nugget> NuggetSet = new HashSet<Nugget>();
    public static void ClearAllNugget()
    {
        foreach (Nugget theNugget in NuggetSet)
        {
            // Uses Unity's overloaded null check, so objects that were already destroyed are
            // skipped. Coroutines are stopped before destruction so no flight loop keeps running
            // on this nugget.
            if (theNugget != null)
            {
                if (theNugget.ItemSprite != null)
                    GameObject.Destroy(theNugget.ItemSprite);
                theNugget.StopAllCoroutines();
                GameObject.Destroy(theNugget.gameObject);
            }
        }

        NuggetSet.Clear();
    }

	void Start () 
	{
        NuggetSet.Add(this);

        // When IsEnforceGetItem is set, the nugget only registers itself and this method does not
        // start the pickup.
        if(!BaseGameResultProcessor.IsEnforceGetItem)
	        StartCoroutine(ProcessGetNugget());
	}

    void OnTriggerEnter(Collider other)
    {
        LeaderRoleControl roleControl = other.gameObject.GetComponent<LeaderRoleControl>();
        if (roleControl == null)
            return;

        TriggerEnter = roleControl;
    }

    IEnumerator ProcessGetNugget()
    {
        // Polls once per frame until a leader has touched the nugget and TutorialNuggetDeny is
        // off. If the manager or stage is missing, the tutorial flag is treated as off.
        while (TriggerEnter == null || (GameStageManager.Instance != null && GameStageManager.Instance.GameStage != null && GameStageManager.Instance.GameStage.TutorialNuggetDeny))
            yield return new WaitForEndOfFrame();
       
		yield return new WaitForSeconds(0.2f);

		// World position is kept when reparenting, which puts the nugget in the same space as the
		// leader's localPosition used below. Making the rigidbody kinematic stops physics from
		// fighting the tween.
		transform.SetParent(TriggerEnter.transform.parent, true);
		GetComponent<Rigidbody>().isKinematic = true;
		
		Vector3 pos = new Vector3(TriggerEnter.transform.localPosition.x, TriggerEnter.transform.localPosition.y,-11.0f);
		// The near-zero duration makes the tween a jump onto the leader. Unity then calls
		// OnMoveDone by name on this object.
		TweenPosition tweener = TweenPosition.Begin(gameObject, 0.000001f, pos);
		tweener.eventReceiver = gameObject;
		tweener.callWhenFinished = "OnMoveDone";
    }

    void OnMoveDone()
	{
		GameStageManager.Instance.GameStage.CollectNugget(this);
		StartCoroutine(ProcessGetItem());
    }

	public IEnumerator ProcessGetItem()
	{
        Rigidbody theRigidbody = GetComponent<Rigidbody>();
        if (theRigidbody != null)
        {
            theRigidbody.isKinematic        = true;
            theRigidbody.detectCollisions   = false;
        }

        // HP and SP items fly to the leader, keys fly to the key counter, and every other type
        // flies to the chest counter.
        Transform theTarget = UIControl.s_UIControl.GameHUD.ChestCountText.transform;
        if (ItemTableData.Type == EItemType.HP || ItemTableData.Type == EItemType.SP)
            theTarget = TriggerEnter.transform;
        else if (ItemTableData.Type == EItemType.Key)
            theTarget = UIControl.s_UIControl.GameHUD.KeyCountText.transform;

        if (ItemTableData.Type == EItemType.HP)
            AddFX("Prefabs/fx/fx_STApotion");
        if (ItemTableData.Type == EItemType.SP)
            AddFX("Prefabs/fx/fx_SPpotion");
        if (ItemTableData.Type == EItemType.Coin)
            AddFX("Prefabs/fx/fx_money01");

        // Only items flagged IsItemGetShow get a HUD item sprite. The sprite follows the nugget
        // and enables the camera show step below.
        if (ItemTableData.IsItemGetShow)
        {
            ItemSprite = GameObject.Instantiate(UIControl.s_UIControl.GameHUD.ItemSpritePrefab) as GameObject;
            ItemSprite.transform.SetParent(UIControl.s_UIControl.GameHUD.transform, false);
            ItemSprite.transform.position = this.transform.position;
        }
            
        Vector3 theNewPosition = Vector3.zero;
        
        //移動到畫面中間進行秀出
        if (ItemSprite != null)
        {
            // SmoothDamp moves the nugget toward the camera with a 0.2 second smoothing time. It
            // stops once the squared distance is 1000 or less, which is about 31.6 units. After
            // that the nugget's own sprite is hidden and the item UI shows for two seconds.
            while(true)
            {
			    theNewPosition = Map.Instance.GameCamera.transform.position;
                this.transform.position = Vector3.SmoothDamp(this.transform.position, theNewPosition, ref TempVelocity, 0.2f);

                if ((this.transform.position - theNewPosition).sqrMagnitude <= 1000)
                    break;

                ItemSprite.transform.position = this.transform.position;
               	yield return new WaitForEndOfFrame();
            }
            
			GetComponent<SpriteRenderer>().enabled = false;
			
			ItemSprite.gameObject.SetActive(true);
            ItemSprite.GetComponentInChildren<ItemUI>().Refresh(ItemTableData.Id, 0);
            yield return new WaitForSeconds(2.0f);
        }

        //移動到目標位置
        theNewPosition  = theTarget.position;
        // Copying z means only the x/y gap counts toward arrival.
        theNewPosition.z = this.transform.position.z;

        while(true)
        {
            // Arrival is checked before the first move, so a nugget already within √3000, about
            // 54.8 units, finishes at once. The sprite is moved together with the nugget on each
            // frame.
            if((this.transform.position - theNewPosition).sqrMagnitude <= 3000)
                break;

           	yield return new WaitForEndOfFrame();

            this.transform.position = Vector3.SmoothDamp(this.transform.position, theNewPosition, ref TempVelocity, 0.2f);
            if (ItemSprite != null)
                ItemSprite.transform.position = this.transform.position;
         }

        // The HUD is refreshed only after arrival. The nugget is removed from NuggetSet before
        // Destroy, so ClearAllNugget will not touch it again.
        UIControl.s_UIControl.GameHUD.OnItemUpdate();
		
		if (ItemSprite != null)
			Destroy(ItemSprite);
		
        NuggetSet.Remove(this);
		Destroy(gameObject);
	}

    private void AddFX( string inFXName )
    {
        // The FX prefab is loaded from Resources and parented to the nugget, so it travels with
        // the nugget and is destroyed along with it.
        GameObject obj = Instantiate(Resources.Load(inFXName)) as GameObject;
        obj.transform.SetParent(transform, false);
		obj.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
    }
}
