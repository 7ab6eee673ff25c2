/*
 * Five categories numbered 0 to 4; Boundary at 5 equals their count.
 */
namespace Rs2
{
	public enum CategoryType
	{
		Total = 0,
		Weaponry = 1,
		Defence = 2,
		Accessories = 3,
		Cosummerable = 4,
		Boundary = 5
	}
}
