/*
 * How a spawn point is chosen, Random or RandomSequence; Random is 0.
 */
namespace Rs2
{
	public enum SpawnPointSelectType
	{
		Random,
		RandomSequence
	}
}
