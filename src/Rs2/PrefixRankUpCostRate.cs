/*
 * Gives the fixed cost of ranking up a prefix as baseCost times the grade's rate times 5: Normal
 * 12500, Masterpiece 50000, Artifact 200000 and Legend 500000 before Stats.toInteger, and 0 for
 * any other grade.
 */
#define UNITY_ENGINE

namespace Rs2
{
	public static class PrefixRankUpCostRate
	{
		public const int baseCost = 5000;

		public const float normalCostRate = 0.5f;
		public const float masterpieceCostRate = 2f;
		public const float artifactCostRate = 8f;
		public const float legendCostRate = 20f;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int getCost(PrefixData.Grade grade)
		{
			switch (grade)
			{
				case PrefixData.Grade.Normal:		return Stats.toInteger(baseCost * normalCostRate * 5);
				case PrefixData.Grade.Masterpiece:	return Stats.toInteger(baseCost * masterpieceCostRate * 5);
				case PrefixData.Grade.Artifact:		return Stats.toInteger(baseCost * artifactCostRate * 5);
				case PrefixData.Grade.Legend:		return Stats.toInteger(baseCost * legendCostRate * 5);
			}
			return 0;
		}
	}
}
