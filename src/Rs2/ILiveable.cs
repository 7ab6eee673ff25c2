/*
 * Entity life events: damage with its attacker and skill templates, death with an Action callback,
 * and revival at an hp rate.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public interface ILiveable
	{
		void damaged(BaseEntity attacker, EffectResult effectResult, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate);

		void died(BaseEntity attacker, Action callback);

		void revived(float hpRate);
	}
}
