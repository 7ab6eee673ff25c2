/*
 * Invalid is zero, Basic 1, Upgraded 2, and Boundary 3 ends the list.
 */
namespace Rs2
{
	public enum CostumeGrade
	{
		Invalid = 0,
		Basic = 1,
		Upgraded = 2,
		Boundary = 3
	}
}
