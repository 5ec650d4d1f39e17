/*
 * Keeps the list of buffs on one role. AddBuff appends a BuffControl, and Update ticks each one
 * and then drops the finished ones. The properties combine the unfinished buffs into permissions,
 * speed changes and an attribute bonus, and every query ignores finished buffs even before Update
 * removes them.
 */
using System.Collections.Generic;
using Attrib;
using UnityEngine;

namespace Buff
{
    // 角色身上的 buff：限制行為、速度與屬性加成、持續傷害
    public class BuffManager : MonoBehaviour
    {
        public BaseRoleControl Role { get; set; }
        public List<BuffControl> BuffControls = new List<BuffControl>();

        public bool CanMove
        {
            // A single unfinished buff with the flag blocks the action; an empty list allows
            // everything.
            get { return !BuffControls.Exists(x => !x.IsFinished && x.MainData.RestrictMove); }
        }

        public bool CanAttack
        {
            get { return !BuffControls.Exists(x => !x.IsFinished && x.MainData.RestrictAttack); }
        }

        public bool CanUseSkill
        {
            get { return !BuffControls.Exists(x => !x.IsFinished && x.MainData.RestrictUseSkill); }
        }

        public bool CanAnimation
        {
            get { return !BuffControls.Exists(x => !x.IsFinished && x.MainData.RestrictAnimation); }
        }

        // 移動速度增減(%)
        public float MoveSpeedRate
        {
            get
            {
                // Percentages add up: +20 and -10 give +10.
                float rate = 0f;
                foreach (var buff in BuffControls)
                {
                    if (!buff.IsFinished)
                    {
                        rate += buff.BuffData.MoveSpeedRate;
                    }
                }
                return rate;
            }
        }

        // 冷卻時間倍率：攻擊速度加快時變小
        public float AttackSpeedScale
        {
            get
            {
                float rate = 0f;
                foreach (var buff in BuffControls)
                {
                    if (!buff.IsFinished)
                    {
                        rate += buff.BuffData.AttackSpeedRate;
                    }
                }
                // Summed percentages become a scale: +20 and +30 give 0.5, and -50 gives 1.5.
                return 1f - rate / 100f;
            }
        }

        // buff 的屬性加成(依角色英雄類型加權)
        public AttribTableData BuffAttribWeighted
        {
            get
            {
                var attrib = new AttribTableData();
                foreach (var buff in BuffControls)
                {
                    if (!buff.IsFinished)
                    {
                        attrib += buff.BuffData.AttribTableData;
                    }
                }
                // Sums the level rows' bonuses and then weights them by the role's hero type, so
                // Role and its RoleData must be set.
                return AttribWeightedTableData.GetWeightedAttrib(attrib, Role.RoleData.RoleInfo.HeroType);
            }
        }

        // 加上 buff，回傳生效的 buff(沒有該 buff 資料時為 null)
        public BuffControl AddBuff(string inBuffId, int inLevel)
        {
            // Each call adds a separate entry, so adding the same buff twice stacks two copies
            // that expire independently. A missing level falls back inside
            // BuffLevelTableData.GetTableData, so null comes only from an empty id or an id
            // missing from a table.
            if (string.IsNullOrEmpty(inBuffId))
            {
                return null;
            }

            var mainData = BuffTableData.GetTableData(inBuffId);
            var buffData = BuffLevelTableData.GetTableData(inBuffId, inLevel);
            if (mainData == null || buffData == null)
            {
                Debug.LogWarning("Buff[" + inBuffId + "] level " + inLevel + " not found.");
                return null;
            }

            var buff = new BuffControl(mainData, buffData, Role);
            BuffControls.Add(buff);
            return buff;
        }

        // 解除所有減益
        public void RemoveDeBuff()
        {
            foreach (var buff in BuffControls)
            {
                if (buff.MainData.IsDeBuff)
                {
                    // Ending a buff only zeroes LeftTime. Its flags stop applying at once, and the
                    // next Update removes the entry.
                    buff.EndBuff();
                }
            }
        }

        void Update()
        {
            for (int i = 0; i < BuffControls.Count; i++)
            {
                // Ticks every buff first, then removes all finished ones, including those ended by
                // RemoveDeBuff or StopBuff.
                BuffControls[i].Tick(Time.deltaTime);
            }
            BuffControls.RemoveAll(x => x.IsFinished);
        }
    }
}
