/*
 * Keeps a per-owner threat table of entities that threaten the owner, ordered so the highest
 * threat sits first. Threat comes in through the addThreat overloads, which merge with any
 * existing entry and then re-sort, and getMostHated reads the head of the list. Each entry added
 * or removed is reported to its target through aggroGotFrom and aggroLost. The flag set by
 * ignoreAggro turns every threat addition into a no-op, while removeThreat and clear still work.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace Rs2
{
	public class AggroList
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AggroList(BaseEntity owner)
		{
			this._owner = owner;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void clear()
		{
			// Notifies each target that it was dropped before the list is emptied, since after
			// Clear those targets can no longer be reached.
			for (int i = 0; i < this._aggros.Count; i++)
			{
				AggroList.AggroInfo aggroInfo = this._aggros[i];
				aggroInfo.target.aggroLost(this._owner);
			}
			this._aggros.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ignoreAggro(bool on)
		{
			this._shouldIgnoreThreat = on;
		}

		/// <summary>
		/// The amount is the skill's threat_point; when the step template is null, no threat is
		/// added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addThreat(BaseEntity target, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
		{
			if (!target.hasAggro())
			{
				return;
			}
			if (this._shouldIgnoreThreat)
			{
				return;
			}
			if (skillStepTemplate == null)
			{
				return;
			}
			this.addThreat(target, skillTemplate.entry.threat_point);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addThreat(BaseEntity target, int threat)
		{
			if (!target.hasAggro())
			{
				return;
			}
			if (this._shouldIgnoreThreat)
			{
				return;
			}
			if (threat <= 0)
			{
				return;
			}
			// getAggro returns the default struct when the target is absent, and isValid rejects
			// it.
			AggroList.AggroInfo aggroInfo = this.getAggro(target);
			// AggroInfo is a struct, so addThreat changes only this local copy; the entry is
			// removed and added again with the summed threat. For example, 30 already held plus 20
			// gives a new entry of 50.
			if (aggroInfo.isValid())
			{
				aggroInfo.addThreat(threat);
				threat = aggroInfo.threat;
				this.removeAggro(target);
			}
			this.addAggro(target, threat);
			// Re-sorting after every insert keeps index 0 as the highest threat, which
			// getMostHated depends on.
			this.sortAggroList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addThreatIfNotExit(BaseEntity target, int threat)
		{
			if (!target.hasAggro())
			{
				return;
			}
			if (this._shouldIgnoreThreat)
			{
				return;
			}
			// An existing entry keeps its threat unchanged; only a new target gets the given
			// starting value.
			AggroList.AggroInfo aggroInfo = this.getAggro(target);
			if (aggroInfo.isValid())
			{
				return;
			}
			this.addAggro(target, threat);
			this.sortAggroList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void removeThreat(BaseEntity target)
		{
			AggroList.AggroInfo aggroInfo = this.getAggro(target);
			if (!aggroInfo.isValid())
			{
				return;
			}
			aggroInfo.target.aggroLost(this._owner);
			this.removeAggro(target);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseEntity getMostHated()
		{
			// Returns null when the list is empty; otherwise returns the head, which the sorts
			// keep at the highest threat.
			if (this._aggros.Count <= 0)
			{
				return null;
			}
			return this._aggros[0].target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void addAggro(BaseEntity target, int threat)
		{
			this._aggros.Add(new AggroList.AggroInfo(target, threat));
			target.aggroGotFrom(this._owner);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AggroList()
		{
			AggroList.invalidAggro = new AggroList.AggroInfo(null, 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void sortAggroList()
		{
			this._aggros.Sort(AggroList.compareAggro);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void removeAggro(BaseEntity target)
		{
			// RemoveAll drops every entry for the target, not just the first one.
			this._aggros.RemoveAll((AggroList.AggroInfo a) => a.target == target);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private AggroList.AggroInfo getHighestAggro()
		{
			if (this._aggros.Count <= 0)
			{
				return AggroList.invalidAggro;
			}
			return this._aggros[0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private AggroList.AggroInfo getAggro(BaseEntity target)
		{
			// List.Find yields default(AggroInfo), whose target is null, when nothing matches.
			return this._aggros.Find((AggroList.AggroInfo aggro) => aggro.target == target);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int compareAggro(AggroList.AggroInfo a, AggroList.AggroInfo b)
		{
			// Sorts in descending order: with a=10 and b=40 the result is 30, so b is placed
			// before a.
			return b.threat - a.threat;
		}

		private static readonly AggroList.AggroInfo invalidAggro;

		private BaseEntity _owner;

		private List<AggroList.AggroInfo> _aggros = new List<AggroList.AggroInfo>();

		private bool _shouldIgnoreThreat;

		private struct AggroInfo
		{
			public BaseEntity target { get; private set; }

			public int threat { get; private set; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public AggroInfo(BaseEntity target, int threat) : this()
			{
				this.target = target;
				this.threat = threat;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void addThreat(int value)
			{
				// Saturates instead of wrapping. With threat 2147483600 and value 100, 100 exceeds
				// the remaining 47, so threat becomes int.MaxValue.
				if (value > int.MaxValue - this.threat)
				{
					this.threat = int.MaxValue;
					return;
				}
				this.threat += value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void setThreat(int value)
			{
				this.threat = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool isSame(AggroList.AggroInfo other)
			{
				return other.target == this.target;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool isValid()
			{
				// A target counts as present only when the reference is non-null and the entity's
				// own != comparison also reports non-null.
				return !object.ReferenceEquals(this.target, null) && this.target != null;
			}
		}
	}
}
