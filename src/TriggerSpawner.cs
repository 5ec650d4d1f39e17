/*
 * Spawns prefabs in response to user trigger events from a SmoothMoves BoneAnimation on the same
 * object. Start registers OnEventTriggered with the animation, and OnDestroy removes it. Each
 * event is matched against every listener's tag, and each matching listener instantiates all of
 * its SpawnData entries. The DoSpawn overloads instantiate and name the object, attach or move it
 * to the event's bone or sprite transform or to a given transform, and then add the configured
 * offset.
 */
using SyreVik.Framework;
using SyreVik.Util;
using SmoothMoves;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoneAnimation))]
public class TriggerSpawner : MonoBehaviour
{
    public List<TagListener> Listeners;

    private BoneAnimation _boneAnimation;

    /// <summary>
    /// Shared by every TriggerSpawner and incremented on each spawn, so spawned object names do not
    /// repeat within a run.
    /// </summary>
    private static int _stSerialId = 0;

    // Use this for initialization
    void Start()
    {
        // Register event
        _boneAnimation = GetComponent<BoneAnimation>();
        _boneAnimation.RegisterUserTriggerDelegate(OnEventTriggered);
    }

    void OnDestroy()
    {
        // Unregister event
        _boneAnimation.UnregisterUserTriggerDelegate(OnEventTriggered);
    }

    void OnEventTriggered(UserTriggerEvent inEvent)
    {
        // Listeners need not have unique tags. Every listener whose tag matches spawns, so two
        // listeners on one tag both fire.
        for (int iC = 0; iC < Listeners.Count; ++iC)
        {
            TagListener listener = Listeners[iC];

            if (inEvent.tag != listener.TagName)
                continue;

            Debug.Log(name + " On Event Triggered " + inEvent.tag);

            DoListenerSpawn(listener, inEvent);
        }


    }

    static void DoListenerSpawn(TagListener inListener, UserTriggerEvent inEvent)
    {
        // Listeners without a spawn list are skipped.
        if (inListener == null || inListener.Spawners == null)
            return;

        for (int i = 0; i < inListener.Spawners.Count; ++i)
        {
            DoSpawn(inListener.TagName, inListener.Spawners[i], inEvent);
        }
    }

    public static void DoSpawn(string inTagName, SpawnData inSpawnData, Transform inParent)
    {
        GameObject newObject = DoSpawn(inTagName, inSpawnData);
        if (newObject == null)
            return;

        // A plain transform has no separate bone or sprite, so both attach modes parent to
        // inParent and both position modes copy from it. None does neither.
        switch (inSpawnData.Attach)
        {
            case SpawnData.EAttachType.AttachBoneTransform:
            case SpawnData.EAttachType.AttachSpriteTransform:
                Attach(newObject.transform, inParent, inSpawnData.ResetTransform);
                break;
            case SpawnData.EAttachType.SetToBonePosition:
            case SpawnData.EAttachType.SetToSpritePosition:
                Relocate(newObject.transform, inParent.transform, inSpawnData.ResetTransform);
                break;
        }
        // Added after placement, so in the attach modes the offset is relative to the new parent.
        newObject.transform.localPosition += inSpawnData.Offset;
    }

    public static void DoSpawn(string inTagName, SpawnData inSpawnData, UserTriggerEvent inEvent)
    {
        GameObject newObject = DoSpawn(inTagName, inSpawnData);
        if (newObject == null)
            return;

        // The event supplies both a bone and a sprite transform, and the mode picks which one to
        // use.
        switch (inSpawnData.Attach)
        {
            case SpawnData.EAttachType.AttachBoneTransform:
                Attach(newObject.transform, inEvent.boneTransform, inSpawnData.ResetTransform);
                break;
            case SpawnData.EAttachType.AttachSpriteTransform:
                Attach(newObject.transform, inEvent.spriteTransform, inSpawnData.ResetTransform);
                break;
            case SpawnData.EAttachType.SetToBonePosition:
                Relocate(newObject.transform, inEvent.boneTransform, inSpawnData.ResetTransform);
                break;
            case SpawnData.EAttachType.SetToSpritePosition:
                Relocate(newObject.transform, inEvent.spriteTransform, inSpawnData.ResetTransform);
                break;
        }
        newObject.transform.localPosition += inSpawnData.Offset;
    }

    static GameObject DoSpawn(string inTagName, SpawnData inSpawnData)
    {
        if (inSpawnData == null || inSpawnData.InstanceTarget == null)
            return null;

        GameObject newObject = GameObject.Instantiate(inSpawnData.InstanceTarget) as GameObject;
        if (newObject != null)
        {
            // For example, tag "Hit" on a prefab named "Spark" gives "Hit_Spark(Clone)_7" when the
            // counter is at 7, since Instantiate appends "(Clone)".
            newObject.name = inTagName + "_" + newObject.name + "_" + (_stSerialId++);
        }
        return newObject;
    }

    static void Relocate(Transform inChildren, Transform inParent, bool inResetTransform)
    {
        // With reset, the instance takes the target's world position and rotation but is not
        // parented to it.
        if (inResetTransform == true)
        {
            inChildren.transform.position = inParent.transform.position;
            inChildren.transform.eulerAngles = inParent.eulerAngles;
        }
        else
        {
            // Without reset, the target's world position and rotation angles are added to the
            // instance's current values instead of replacing them.
            inChildren.transform.position += inParent.transform.position;
            inChildren.transform.localEulerAngles += inParent.eulerAngles;
        }
    }

    static void Attach(Transform inChildren, Transform inParent, bool inResetTransform)
    {
        // Local values are saved before reparenting so they can be restored when ResetTransform is
        // false.
        Vector3 localPosition = inChildren.localPosition;
        Vector3 localEulerAngles = inChildren.localEulerAngles;
        Vector3 localScale = inChildren.localScale;

        // With worldPositionStays false, the local values are kept and read in the new parent's
        // space.
        inChildren.transform.SetParent(inParent, false); 

        if (inResetTransform == true)
        {
            // Reset puts the instance exactly on the parent, with zero offset, zero rotation and
            // unit scale.
            inChildren.transform.localPosition = Vector3.zero;
            inChildren.transform.localEulerAngles = Vector3.zero;
            inChildren.transform.localScale = Vector3.one;
        }
        else
        {
            inChildren.transform.localPosition = localPosition;
            inChildren.transform.localEulerAngles = localEulerAngles;
            inChildren.transform.localScale = localScale;
        }
    }
}
