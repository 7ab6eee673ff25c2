/*
 * Team sides blue and red, with none as the 0 default.
 */
namespace Rs2
{
	public enum TeamType
	{
		none,
		blue,
		red
	}
}
