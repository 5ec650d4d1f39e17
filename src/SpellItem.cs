/*
 * Moves a projectile toward a target each frame and reports its arrival through a callback. An
 * Init overload must run first, because Update does nothing until the callback is set. When the
 * item comes within reach, or its target transform is gone, ProcessFinish calls the callback once.
 * It then removes the object from the current stage's spell item lists and destroys it.
 */
using System;
using UnityEngine;
using GameStage;

//技能放出的法術道具: 飛向目標 (角色或格子), 到達後呼叫 callback, 然後消失
public class SpellItem : MonoBehaviour
{
    public float Speed;

    public BaseRoleControl Target;

    public BaseRoleControl TargetRole { get { return Target; } }

    private Transform _targetTransform;
    private Action<SpellItem> _onArrive;
    private bool _isFinished;

    private void Awake()
    {
        // Speed is read from the shared MiscSetting value when the component wakes. It is in units
        // per second, since Update scales it by Time.deltaTime.
        Speed = MiscSetting.Instance.SpellItemSpeed;
    }

    public void Init(BaseRoleControl inTarget, Action<SpellItem> inOnArrive)
    {
        Target = inTarget;
        _targetTransform = inTarget.transform;
        _onArrive = inOnArrive;
    }

    /// <summary>
    /// This overload does not set Target, so TargetRole returns whatever Target already held.
    /// </summary>
    public void Init(Transform inTarget, Action<SpellItem> inOnArrive)
    {
        _targetTransform = inTarget;
        _onArrive = inOnArrive;
    }

    private void Update()
    {
        if (_isFinished || _onArrive == null)
        {
            return;
        }
        if (_targetTransform == null)
        {
            //目標已消失
            ProcessFinish(false);
            return;
        }

        Vector3 targetPosition = _targetTransform.position;
        // The target's z is replaced with the item's own, so movement and the arrival test use
        // only x and y.
        targetPosition.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * Speed);
        // A squared distance under 10 means the item is within about 3.16 units, the square root
        // of 10.
        if ((transform.position - targetPosition).sqrMagnitude < 10f)
        {
            ProcessFinish(true);
        }
    }

    //inIsHit: 打中目標時 callback 收到這個道具, 被擋下或目標消失時收到 null
    public void ProcessFinish(bool inIsHit)
    {
        if (_isFinished)
        {
            return;
        }
        // The flag is set before the callback runs, so a second call returns at once, even one
        // made from inside the callback.
        _isFinished = true;

        if (_onArrive != null)
        {
            _onArrive(inIsHit ? this : null);
        }

        BaseGameStage stage = GameStageManager.Instance.GameStage;
        if (stage != null)
        {
            stage.SpellItmeList.Remove(gameObject);
            stage.EnemySpellItmeList.Remove(gameObject);
        }
        Destroy(gameObject);
    }
}
