/*
 * walkableLayer and defaultLayer are both area 0; defaultMask 1 is the bit 1 << 0 that selects
 * that area.
 */
namespace Rs2
{
	public static class NavMeshLayers
	{
		public const int walkableLayer = 0;

		public const int defaultLayer = 0;

		public const int defaultMask = 1;
	}
}
