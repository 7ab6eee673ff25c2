/*
 * Per-grade prefix values: exp is 10, 20, 50 and 100; price is ten times exp and enchant cost a
 * hundred times exp. Promote costs are defined for normal, masterpiece and artifact only.
 */
namespace Rs2
{
	public static class PrefixGradeRate
	{
		public const int normalPrefixExp = 10;

		public const int masterpiecePrefixExp = 20;

		public const int artifactPrefixExp = 50;

		public const int legendPrefixExp = 100;

		public const int normalPrefixPrice = 100;

		public const int masterpiecePrefixPrice = 200;

		public const int artifactPrefixPrice = 500;

		public const int legendPrefixPrice = 1000;

		public const int normalPrefixEnchantCost = 1000;

		public const int masterpiecePrefixEnchantCost = 2000;

		public const int artifactPrefixEnchantCost = 5000;

		public const int legendPrefixEnchantCost = 10000;

		/// <summary>
		/// Promote costs rise from 10000 to 30000 to 100000, so they do not follow the exp ratios.
		/// </summary>
		public const int normalPromoteCost = 10000;

		public const int masterpiecePromoteCost = 30000;

		public const int artifactPromoteCost = 100000;
	}
}
