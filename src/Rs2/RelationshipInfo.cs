/*
 * Extends a relationship template row with runtime flags: whether it is activated (set in the
 * constructor) and whether it is activatable, plus a five-slot hasNpc array. It also exposes the
 * template's five numbered NPC group and index fields as arrays.
 */
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Rs2
{
	public class RelationshipInfo : RelationshipTemplate
	{
		public RelationshipInfo(Schemas.relationship_t entry, bool activated) : base(entry)
		{
			_isActivated = activated;
			// Five slots, matching the five npc groups and indices; every slot starts false.
			hasNpc = new bool[5];
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private bool _isActivatable;

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		private bool _isActivated;

		public bool[] hasNpc;

		public bool isActivatable
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			get
			{
				return _isActivatable;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			set
			{
				_isActivatable = value;
			}
		}

		public bool isActivated
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			get
			{
				return _isActivated;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			set
			{
				_isActivated = value;
			}
		}

		public int[] npcGroups
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			get
			{
				// A new array is built on each read, so writing into it does not change the
				// template fields.
				int[] array = new int[5];
				array[0] = npcGroup1;
				array[1] = npcGroup2;
				array[2] = npcGroup3;
				array[3] = npcGroup4;
				array[4] = npcGroup5;
				return array;
			}
		}

		public int[] npcIndices
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			get
			{
				int[] array = new int[5];
				array[0] = npcIndex1;
				array[1] = npcIndex2;
				array[2] = npcIndex3;
				array[3] = npcIndex4;
				array[4] = npcIndex5;
				return array;
			}
		}
	}
}
