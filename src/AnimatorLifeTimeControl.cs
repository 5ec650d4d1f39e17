/*
 * Start plays StartState and starts a coroutine that waits LifeTime seconds and fires TriggerName.
 * It then waits for layer 0 to enter EndState and finish it, and sets _destroyFlag for LateUpdate
 * to act on.
 */
using UnityEngine;
using System.Collections;
using SyreVik.Util;
public class AnimatorLifeTimeControl : MonoBehaviour 
{
	public Animator Animator;
	public string StartState;
	public string LoopState;
	public string EndState;
	public string TriggerName;

	public bool AutoDestroy = false;
	public float LifeTime = 3.0f;
	private bool _destroyFlag;

	private void Start()
	{
		_destroyFlag = false;
		Animator.Play(StartState);
		StartCoroutine(ProcessLifeTimeCheck());
	}

	private void LateUpdate()
	{
		// With AutoDestroy false the flag is still set, but the object stays.
		if(AutoDestroy && _destroyFlag)
		{
			Destroy(gameObject);
		}
	}

	private System.Collections.IEnumerator ProcessLifeTimeCheck()
	{
		yield return new WaitForSeconds(LifeTime);
		Animator.SetTrigger(TriggerName);
		while(Animator.GetCurrentAnimatorStateInfo(0).IsName(EndState) == false)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(Animator));
		_destroyFlag = true;
	}
}
