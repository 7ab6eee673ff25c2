/*
 * Compose steps Registeration, Release and Result, valued 0 to 2; Boundary is 3.
 */
namespace Rs2
{
	public enum ItemComposeOption
	{
		Registeration,
		Release,
		Result,
		Boundary
	}
}
