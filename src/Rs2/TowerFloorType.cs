/*
 * Tower floor bands Bottom 0, Middle 1 and Top 2, with None at -1.
 */
namespace Rs2
{
	public enum TowerFloorType
	{
		None			= -1,
		Bottom			= 0,
		Middle			= 1,
		Top				= 2,
	}
}
