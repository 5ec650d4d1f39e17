/*
 * On Start, waits for the first Animator on this object or its children to finish its animation,
 * then destroys the whole GameObject.
 */
using System.Collections;
using UnityEngine;
using SyreVik.Util;

//動畫播完後刪除自己 (一次性的特效)
public class AnimatorAutoDestroy : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(ProcessAutoDestroy());
    }

    private IEnumerator ProcessAutoDestroy()
    {
        yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(GetComponentInChildren<Animator>()));
        Destroy(gameObject);
    }
}
