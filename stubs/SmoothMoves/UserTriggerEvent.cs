// Stand-in for the SmoothMoves bone animation asset (SmoothMoves.UserTriggerEvent and UserTriggerDelegate): a tagged event keyed in a clip.
using UnityEngine;

namespace SmoothMoves
{
    public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

    public class UserTriggerEvent
    {
        public string tag;
        public Transform boneTransform;
        public Transform spriteTransform;
    }
}
