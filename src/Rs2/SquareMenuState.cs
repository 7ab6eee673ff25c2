/*
 * Square menu states: carrot farm, roulette machine, fishing area; CarrotFarm is 0.
 */
namespace Rs2
{
	public enum SquareMenuState
	{
		CarrotFarm,
		RouletteMachine,
		FishingArea,
	}
}
