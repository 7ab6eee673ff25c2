/*
 * Sell price multipliers by item grade, rising from 1 for normal to 6 for mythic.
 */
namespace Rs2
{
	public static class SellPriceGradeRate
	{
		public const float normalPriceRate = 1f;

		public const float masterpiecePriceRate = 1.2f;

		public const float artifactPriceRate = 1.5f;

		public const float legendPriceRate = 3f;

        public const float MythicPriceRate = 6f;
	}
}
