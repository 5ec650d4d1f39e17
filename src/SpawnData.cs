/*
 * Inspector settings for one spawned prefab: the prefab itself, how it is attached or placed
 * relative to a bone or sprite, whether its transform is reset, and an offset added to its local
 * position afterwards.
 */
using UnityEngine;

[System.Serializable]
public class SpawnData
{
    public enum EAttachType
    {
        /// <summary>
        /// None leaves the instance where Instantiate put it, and only Offset is applied.
        /// </summary>
        None = 0,
        AttachBoneTransform,
        AttachSpriteTransform,
        SetToBonePosition,
        SetToSpritePosition,
    }

    public GameObject InstanceTarget;
    public EAttachType Attach = EAttachType.None;
    public bool ResetTransform = true;
    public Vector3 Offset = Vector3.zero;
}
