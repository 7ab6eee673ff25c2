/*
 * Const resource names of particle effects for level up, ground smoke, stun, point of interest,
 * dashes, back steps, freezing, lapidification, elite and boss marks, ally mark, player spawn and
 * priest grab. As consts, the strings are baked into the calling code at compile time.
 */
using UnityEngine;

namespace Rs2
{
	public static class Particles
	{
		public const string levelUp = "FX_levelup";

		public const string groundSmoke = "fx_ground_smoke";

		public const string stun = "FX_stun";

		public const string poi = "fx_point_of_interest";

		public const string dash = "FX_SM@dash";

		public const string transformRelease = "FX_transform_release";

		public const string freezing = "fx_freezing";

		public const string lapidification = "fx_lapidification";

		/// <summary>
		/// The quick dash and back step effects each come in two numbered names, 1 and 2.
		/// </summary>
		public const string quickDash1 = "FX_quickdash_1";

		public const string quickDash2 = "FX_quickdash_2";

		public const string backStep1 = "FX_backstep_1";

		public const string backStep2 = "FX_backstep_2";

		public const string eliteGradeMark = "FX_monster_targeting_elite";

		public const string bossGradeMark = "FX_monster_targeting_boss";

		public const string allyMark = "fx_id_user";

		/// <summary>
		/// playerSpawn holds the string FX_monster_regen, the same effect name used for monster
		/// regen.
		/// </summary>
		public const string playerSpawn = "FX_monster_regen";

		/// <summary>
		/// The three priest grab names share the fx_pt@grab_ stem.
		/// </summary>
		public const string priestGrabWing = "fx_pt@grab_wing";

		public const string priestGrabJumpWing = "fx_pt@grab_jump";

		public const string priestGrabHit = "fx_pt@grab_hit";
	}
}
