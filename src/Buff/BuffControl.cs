/*
 * Tracks one active buff's remaining time. For damage-over-time buffs, Tick also deals damage once
 * per accumulated second and runs the role's death process if a hit leaves the role dead.
 */
using Skill;
using UnityEngine;

namespace Buff
{
    // 角色身上一個生效中的 buff
    public class BuffControl
    {
        const float DotInterval = 1f;

        public BuffLevelTableData BuffData;
        public BuffTableData MainData;
        public BaseRoleControl Role;
        // 來源(顯示名稱用)
        public SkillInfo SkillInfo;
        public Game.Monster.MonsterTableData MonsterTableData;
        public float LeftTime;

        private float _dotTime;

        public BuffControl(BuffTableData inMainData, BuffLevelTableData inBuffData, BaseRoleControl inRole)
        {
            MainData = inMainData;
            BuffData = inBuffData;
            Role = inRole;
            // Starts with the level row's duration; IsFinished becomes true once LeftTime reaches
            // 0.
            LeftTime = inBuffData.Time;
        }

        public bool IsFinished
        {
            get { return LeftTime <= 0f; }
        }

        // 提前解除
        public void StopBuff()
        {
            LeftTime = 0f;
        }

        // 結束(持續時間到或被淨化)
        public void EndBuff()
        {
            LeftTime = 0f;
        }

        // 每幀由 BuffManager 呼叫
        public void Tick(float inDeltaTime)
        {
            LeftTime -= inDeltaTime;
            // Buffs that are not DOT, or whose role is missing or dead, only count down.
            if (!MainData.IsDot || Role == null || Role.IsDead)
            {
                return;
            }

            _dotTime += inDeltaTime;
            // Leftover time carries over, so a 2.5 s frame deals two hits and keeps 0.5 s.
            while (_dotTime >= DotInterval)
            {
                _dotTime -= DotInterval;
                // DamageRatePerSecond treats Value as a percent of MaxHp, so MaxHp 2000 with Value
                // 5 deals 100. Other types deal Value itself, rounded.
                var damage = MainData.DotType == DotType.DamageRatePerSecond
                    ? Mathf.RoundToInt(Role.MaxHp * BuffData.Value / 100f)
                    : Mathf.RoundToInt(BuffData.Value);
                // HP never drops below 0.
                Role.Hp = Mathf.Max(Role.Hp - damage, 0);
                GameStage.GameStageManager.Instance.ShowTipNumber(-damage, Color.red, Role.transform);
                if (Role.IsDead)
                {
                    Role.DeathProcess();
                    return;
                }
            }
        }
    }
}
