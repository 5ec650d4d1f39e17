/*
 * Destroys its own GameObject in the first LateUpdate in which no active child particle system is
 * alive and no child animator is playing. An effect with neither is removed at once.
 */
using UnityEngine;
using SyreVik.Util;

//特效: 粒子或動畫還在播時存活, 播完後自己刪除
public class FXControl : MonoBehaviour
{
    public bool IsAlive
    {
        get
        {
            // A destroyed Unity object compares equal to null, so IsAlive reports false instead of
            // querying components.
            if (this == null)
            {
                return false;
            }
            foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
            {
                if (particle.IsAlive())
                {
                    return true;
                }
            }
            foreach (Animator animator in GetComponentsInChildren<Animator>())
            {
                if (AnimatorHelper.IsAnimationPlaying(animator))
                {
                    return true;
                }
            }
            return false;
        }
    }

    private void LateUpdate()
    {
        if (!IsAlive)
        {
            Destroy(gameObject);
        }
    }
}
