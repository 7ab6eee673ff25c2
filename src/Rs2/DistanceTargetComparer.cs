/*
 * Sorts entities by their distance from the source entity passed to the constructor, using the
 * inherited compareDistance for every comparison.
 */
using System.Runtime.CompilerServices;
namespace Rs2
{
	internal class DistanceTargetComparer : DauntingTargetComparer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DistanceTargetComparer(BaseEntity source) : base(source)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int Compare(BaseEntity left, BaseEntity right)
		{
			return base.compareDistance(left, right);
		}
	}
}
