/*
 * Each frame this moves and spins a spell item and destroys any DamageObject children that have
 * left the map's SpellItemArea. When no children are left, it destroys itself. On destruction it
 * removes itself from the stage's enemy spell list and sends a message to its attacker.
 */
using UnityEngine;
using GameStage;

//怪物放出的法術道具: 帶著 DamageObject 往 TargetDirection 飛, 打到隊伍或離開畫面就消失
public class BaseSpellItem : MonoBehaviour
{
    public float Speed;
    public float RotateSpeed;
    public Vector3 TargetDirection;

    //放出法術的角色, 道具消失時通知它 (OnSpellItemDestroy)
    private BaseRoleControl _owner;

    private void Start()
    {
        // The owner is read once, from the first DamageObject child found at Start.
        DamageObject damageObject = GetComponentInChildren<DamageObject>();
        if (damageObject != null)
        {
            _owner = damageObject.Attacker;
        }
    }

    private void Update()
    {
        transform.position += TargetDirection * Speed * Time.deltaTime;
        if (RotateSpeed != 0f)
        {
            Vector3 euler = transform.localEulerAngles;
            euler.z += RotateSpeed * Time.deltaTime;
            transform.localEulerAngles = euler;
        }

        DamageObject[] damageObjects = GetComponentsInChildren<DamageObject>();
        foreach (DamageObject damageObject in damageObjects)
        {
            if (!Map.Instance.SpellItemArea.IsInArea(damageObject.transform.position))
            {
                Destroy(damageObject.gameObject);
            }
        }

        // Destroy takes effect after this frame's updates, so children removed just now still
        // count here. The item is therefore destroyed on the frame after its last child is gone.
        if (damageObjects.Length == 0)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        BaseGameStage stage = GameStageManager.Instance.GameStage;
        if (stage != null)
        {
            stage.EnemySpellItmeList.Remove(gameObject);
        }
        if (_owner != null)
        {
            _owner.gameObject.SendMessage("OnSpellItemDestroy", SendMessageOptions.DontRequireReceiver);
        }
    }
}
