/*
 * Monster skill component that inherits all behaviour from BaseRoleSkill unchanged.
 */
using UnityEngine;

namespace RoleSkill
{
	public class MonsterRoleSkill : BaseRoleSkill
	{
	}
}
