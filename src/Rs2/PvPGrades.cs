/*
 * PvP grade tiers from Bronze up to GrandMaster, with None (0) meaning no grade.
 */
namespace Rs2
{
	public enum PvPGrades
	{
		None = 0,
		Bronze,
		Silver,
		Gold,
		Platinum,
		Master,
		GrandMaster,
	}
}
