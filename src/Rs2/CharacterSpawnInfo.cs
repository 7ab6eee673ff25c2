/*
 * Holds what is needed to spawn one character (its kind, avatar id, team, position, rotation and
 * supporter slot), with read-only flags that each compare the kind against one enum value.
 */
using UnityEngine;

namespace Rs2
{
	public struct CharacterSpawnInfo
	{
		/// <summary>
		/// none is the default value, so a zero-initialised struct reports false for isPlayer,
		/// isSupporter and isSummon.
		/// </summary>
		public enum Type
		{
			none,
			player,
			supporter,
			summon
		}

		public Type type;

		public ulong avatarId;

		public TeamType teamType;

		public Vector3 spawnPosition;

		public Quaternion spawnRotation;

		public byte supporterIndex;

		public bool isPlayer
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return type == Type.player;
			}
		}

		public bool isSupporter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return type == Type.supporter;
			}
		}

		public bool isSummon
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return type == Type.summon;
			}
		}
	}
}
