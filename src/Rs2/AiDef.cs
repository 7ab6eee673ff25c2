/*
 * Compile-time AI constants; callers inline const values, so changing one needs those callers
 * rebuilt.
 */
namespace Rs2
{
	public static class AiDef
	{
		public const int baseThreat = 1;

		public const float thinkInterval = 0.2f;

		public const float stareDuration = 0.1f;

		public const float specialActionCooldownTime = 1f;

		public const float maxSightDistanceOfPlayer = 30f;
	}
}
