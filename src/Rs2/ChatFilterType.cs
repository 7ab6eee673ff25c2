/*
 * Four filters numbered 0 to 3; Boundary at 4 equals their count.
 */
namespace Rs2
{
	public enum ChatFilterType
	{
		All = 0,
		Whisper = 1,
		Guild = 2,
		Party = 3,
		Boundary = 4
	}
}
