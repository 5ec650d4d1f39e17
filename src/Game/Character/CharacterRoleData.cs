/*
 * Keeps a combat character's live HP and SP on top of its role info and derives the values around
 * them. Attributes come from the role info's current attribute set. ResetRoleAttrib rebuilds that
 * set, passing the team list, then scales it by the HP and stamina rates. HP is clamped against
 * the resulting max, and SP plays a ready sound when it first fills.
 */
namespace Game.Character
{
    using System;
    using System.Collections.Generic;
    using Attrib;
    using Role;
    using UnityEngine;
    public class CharacterRoleData
    {
        public System.Action AttribChangeCallback;
        private Attrib.AttribTableData _buffAttribWeighted;
        private int _hp;
        private float _moveAnimationSpeed;
        private Role.RoleInfo _roleInfo;
        private float _sp;
        private List<Role.RoleInfo> _teamRoleInfos;
        public CharacterRoleData(Role.RoleInfo inRoleInfo, List<Role.RoleInfo> inTeamRoleInfos)
        {
            this._roleInfo = inRoleInfo;
            this._teamRoleInfos = inTeamRoleInfos;
            this.ResetRoleAttrib();
            // Set after ResetRoleAttrib, so a new character starts at full HP and empty SP.
            this._hp = this.MaxHp;
            this._sp = 0f;
        }

        /// <summary>
        /// Leaves the team list null, and ResetAttrib then receives that null.
        /// </summary>
        public CharacterRoleData(Role.RoleInfo inRoleInfo)
        {
            this._roleInfo = inRoleInfo;
            this.ResetRoleAttrib();
            this._hp = this.MaxHp;
            this._sp = 0f;
        }

        public Attrib.AttribTableData CurrentAttrib
        {
            get
            {
                return this.RoleAttrib;
            }
        }

        public Role.EElementType ElementType
        {
            get
            {
                return this.RoleTableData.ElementType;
            }
        }

        public Role.EHeroType HeroType
        {
            get
            {
                return this.RoleTableData.HeroType;
            }
        }

        public int Hp
        {
            get
            {
                return this._hp;
            }
            set
            {
                // Clamped to 0..MaxHp, so overkill damage reads as 0 and overhealing stops at the
                // max.
                this._hp = Mathf.Clamp(value, 0, this.MaxHp);
            }
        }

        public int MaxHp
        {
            get
            {
                return Mathf.FloorToInt(this.CurrentAttrib.MaxHp);
            }
        }

        public int MaxSp
        {
            get
            {
                return MiscSetting.Instance.MaxSP;
            }
        }

        public float MoveAnimationSpeed
        {
            get
            {
                if (Map.Instance.LeaderRole == null)
                {
                    return 0f;
                }
                // A stopped leader gives a fixed 2. Otherwise the value is BaseMoveDuration
                // divided by the leader's speed, for example 1 / 0.5 = 2. It is recomputed on
                // every read.
                if (Map.Instance.LeaderRole.MoveSpeed == 0f)
                {
                    this._moveAnimationSpeed = 2f;
                }
                else
                {
                    this._moveAnimationSpeed = MiscSetting.Instance.BaseMoveDuration / Map.Instance.LeaderRole.MoveSpeed;
                }
                return this._moveAnimationSpeed;
            }
        }

        public Role.RoleLevelTableData RoleLevelTableData
        {
            get
            {
                return this._roleInfo.RoleLevelTableData;
            }
        }

        public Attrib.AttribTableData RoleAttrib
        {
            get
            {
                // Without role info or attributes, an empty set is returned, so scaling in
                // ResetRoleAttrib then changes only that throwaway object.
                if (this._roleInfo == null || this._roleInfo.CurrentAttrib == null)
                {
                    return new Attrib.AttribTableData();
                }
                return this._roleInfo.CurrentAttrib;
            }
        }

        public Role.RoleInfo RoleInfo
        {
            get
            {
                return this._roleInfo;
            }
        }

        public Role.RoleTableData RoleTableData
        {
            get
            {
                return this.RoleLevelTableData.RoleTableData;
            }
        }

        public List<Role.RoleInfo> TeamRoleInfos
        {
            get
            {
                return this._teamRoleInfos;
            }
        }

        public float Sp
        {
            get
            {
                return this._sp;
            }
            set
            {
                // The sound plays only when SP crosses from below MaxSp to full. With MaxSp 100,
                // setting 90 to 120 clamps to 100 and plays it, while setting 100 again stays
                // silent.
                bool flag = this._sp < this.MaxSp;
                this._sp = Mathf.Clamp(value, 0f, (float) this.MaxSp);
                if ((this._sp >= this.MaxSp) && flag)
                {
                    UISound.Play(UISound.Type.SystemMsg, "skill_ready");
                }
            }
        }
        public void ResetRoleAttrib()
        {
            this._roleInfo.ResetAttrib(true, this._teamRoleInfos, true);
            // Rates are percentages, so MaxHp 1000 with MaxHpRate 20 becomes 1200. HP is reclamped
            // because the max may have dropped.
            this.CurrentAttrib.MaxHp *= 1f + (this.CurrentAttrib.MaxHpRate / 100f);
            this.CurrentAttrib.Stamina *= 1f + (this.CurrentAttrib.StaminaRate / 100f);
            this._hp = Mathf.Clamp(this._hp, 0, this.MaxHp);
        }
    }
}
