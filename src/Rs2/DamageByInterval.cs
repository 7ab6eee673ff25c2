/*
 * Limits how often a skill can damage each entity. When the skill template asks for an interval
 * check, a hit on the same entity within 0.15 seconds of its last accepted hit is rejected.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class DamageByInterval
	{
		private Dictionary<BaseEntity, float> _damageTimeMap = new Dictionary<BaseEntity, float>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reset()
		{
			this._damageTimeMap.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool check(SkillTemplate skillTemplate, BaseEntity entity)
		{
			if (!skillTemplate.shouldCheckDamageInterval())
			{
				return true;
			}
			float now = Time.timeSinceLevelLoad;
			float lastTime;
			if (!this._damageTimeMap.TryGetValue(entity, out lastTime))
			{
				this._damageTimeMap.Add(entity, now);
				return true;
			}
			// A rejected hit leaves the stored time as it was. For example, hits at 0.0, 0.1 and
			// 0.2 seconds pass, fail and pass.
			if (now - lastTime < 0.15f)
			{
				return false;
			}
			this._damageTimeMap[entity] = now;
			return true;
		}
	}
}
