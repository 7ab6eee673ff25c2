/*
 * Wraps each supporter skill row in a template holding its level, success probability and value.
 * SupporterSkillTable keys the templates by the level written as a decimal string. The static
 * helpers look up a level's value and add up the values across a range of levels.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

using Schemas;

namespace Rs2
{
	public class SupporterSkillTemplate : BaseDataTemplate<supporter_skill_t>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SupporterSkillTemplate(supporter_skill_t entry) : base(entry) {}

		public int level
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (int)entry.skill_level; }
		}

		public int successProbability
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (int)entry.success_prob; }
		}

		public int value
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (int)entry.value; }
		}
	}

	[Beebyte.Obfuscator.Skip]
	public class SupporterSkillTable : DataTableByString<SupporterSkillTable, SupporterSkillTemplate>
	{
		public SupporterSkillTable(Schemas.supporter_skill_table table)
			: base(table.supporter_skill_template?.Length ?? 0)
		{
			if (table.supporter_skill_template == null)
				return;

			foreach (var entry in table.supporter_skill_template)
			{
				// The key is the level's decimal text; getValue formats the level the same way, so
				// lookups match.
				add(entry.skill_level.ToString(), new SupporterSkillTemplate(entry));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int getValue(int level)
		{
			return instance.getTemplate(level.ToString()).value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int getRequestEssence(int currLevel, int targetLevel)
		{
			// A target at or below the current level needs nothing, so this returns 0.
			if(targetLevel <= currLevel)
				return 0;

			int required = 0;
			// The sum covers levels after the current one up to and including the target; for
			// example, current 2 and target 4 gives getValue(3) + getValue(4).
			for(int level = currLevel + 1;
				level <= targetLevel; level++)
			{
				required += getValue(level);
			}

			return required;
		}
	}
}
