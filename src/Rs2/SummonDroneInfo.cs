/*
 * Pairs a drone's data code with a float summon time offset.
 */
namespace Rs2
{
	public struct SummonDroneInfo
	{
		public DataCode.Value droneCode;
		public float summonTimeOffset;
	}
}
