/*
 * Constant rates and offsets for battle power; two are int and the rest float, and callers inline
 * all of them.
 */
namespace Rs2
{
	public static class BattlePowerRateInfo
	{
		public const int attackScoreRate = 1;

		public const float attackCPOffset = 0.1f;

		public const float hpOffset = 0.025f;

		public const float defenceOffset = 0.5f;

		public const int survivalScoreRate = 1;

		public const float survivalResistOffset = 30f;

		public const float equipmentScoreRate = 1f;
	}
}
