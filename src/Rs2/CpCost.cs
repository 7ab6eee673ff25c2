/*
 * Compile-time constants; toEvade is an int and the two rates are floats.
 */
namespace Rs2
{
	public static class CpCost
	{
		public const int toEvade = 0;

		public const float rateByBlockFail = 0.2f;

		public const float rateByCounterattack = 0.1f;
	}
}
