/*
 * Holds a list of SkillInfo entries, empty but non-null by default.
 */
using System.Collections.Generic;
namespace Skill
{
	public class SkillContainer
	{
		public List<SkillInfo> Skills = new List<SkillInfo>();
	}
}
