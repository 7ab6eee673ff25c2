/*
 * Shortcut destinations; None is the 0 default and the seven targets follow in declared order.
 */
namespace Rs2
{
	public enum ShortCutType
	{
        None,                // 0

        WorldMap,            // 1
        Raid,                // 2
		DailyDungeon,        // 3
        Dual,                // 4
        Tower,               // 5
        Supporter,           // 6
        Expedition,          // 7
	}
}
