/*
 * Makes its GameObject a trigger projectile: Awake sets the SpellItem layer and adds a trigger
 * sphere of radius 10 and a rigidbody without gravity. Touching a role in TargetRoles applies an
 * AttackData hit, shows the named hit effect and destroys the object; other contacts do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SyreVik.Util;

public class DamageObject : MonoBehaviour 
{
	public BaseRoleControl Attacker;
	public Skill.EAttackType AttackType;
	public float DamageRate;
	public float DamageConstant;

	public List<BaseRoleControl> TargetRoles = new List<BaseRoleControl>();

	public SphereCollider Collider;
	public Rigidbody TheRigidBody;

	public string HitFxName;


	// Use this for initialization
	private void Awake () 
	{
		gameObject.layer = LayerMask.NameToLayer("SpellItem");
		Collider = gameObject.AddComponent<SphereCollider>();
		Collider.radius = 10.0f;
		Collider.isTrigger = true;
		// The rigidbody lets trigger events fire even when the other collider has no rigidbody of
		// its own.
		TheRigidBody = gameObject.AddComponent<Rigidbody>();
		TheRigidBody.useGravity = false;
	}

	private void OnTriggerEnter (Collider inCollider) 
	{
		ProtectShield theProtectShield = inCollider.gameObject.GetComponent<ProtectShield>();
		BaseRoleControl theRoleObject = inCollider.gameObject.GetComponent<BaseRoleControl>();
		if(theRoleObject != null && TargetRoles.Contains(theRoleObject) == true)
		{
			// A shield blocks the hit only while IsWork is true; the hit effect and
			// self-destruction happen either way.
			if(theProtectShield == null || (theProtectShield != null && theProtectShield.IsWork == false))
			{
				theRoleObject.ProcessOnHit(new AttackData(Attacker, theRoleObject, AttackType, DamageRate, DamageConstant));
			}

			if(string.IsNullOrEmpty(HitFxName) == false)
			{
				var theFxGameObject = ResourceHelper.LoadPrefab<GameObject>(HitFxName);
				if(theFxGameObject != null)
				{
					theFxGameObject.transform.position = transform.position;
				}
				else
				{
					Debug.Log("HitFx:" + HitFxName + " not found");
				}
			}

			Destroy(gameObject);
		}
	}
}
