/*
 * Loops forever from Start: idles for one to four seconds, picks a random local x within
 * ±WalkRange, turns to face it and runs there. The bone animation is optional; without it the role
 * still moves.
 */
using System.Collections;
using UnityEngine;

namespace Main
{
    //主畫面上閒逛的角色: 在 ±WalkRange 之間走來走去, 走到後休息一下
    public class WalkingRole : MonoBehaviour
    {
        public string ID;

        public float WalkSpeed = 0.5f;

        private SmoothMoves.BoneAnimation _animation;

        private void Start()
        {
            _animation = GetComponent<SmoothMoves.BoneAnimation>();
            StartCoroutine(ProcessWalk());
        }

        private IEnumerator ProcessWalk()
        {
            while (true)
            {
                PlayAnimation("idle");
                yield return new WaitForSeconds(Random.Range(1f, 4f));

                // WalkRange is read on every loop, so a changed setting applies from the next
                // walk.
                float range = MiscSetting.Instance.WalkRange;
                Vector3 target = transform.localPosition;
                target.x = Random.Range(-range, range);
                transform.localEulerAngles = target.x >= transform.localPosition.x ? Vector3.zero : new Vector3(0f, 180f, 0f);

                PlayAnimation("run");
                // MoveTowards lands exactly on the target once a step covers the remaining
                // distance, so the exact comparison ends the walk. WalkSpeed must be positive,
                // e.g. 0.5 covers 1 unit in 2 seconds.
                while (transform.localPosition != target)
                {
                    transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, WalkSpeed * Time.deltaTime);
                    yield return null;
                }
            }
        }

        private void PlayAnimation(string inAnimationName)
        {
            if (_animation != null)
            {
                _animation.Play(inAnimationName);
            }
        }
    }
}
