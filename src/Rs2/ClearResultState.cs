/*
 * Eight states numbered 0 to 7; Default, at zero, is the unset value.
 */
namespace Rs2
{
	public enum ClearResultState
	{
		Default = 0,
		UseRessurection = 1,
		SupporterDied = 2,
		ClearLowRank = 3,
		ClearHighRank = 4,
		UseNoSkill = 5,
		Transformed = 6,
		DidNotTransform = 7
	}
}
