/*
 * Sort keys Grade, Level or Evolve; Grade is the 0 default.
 */
namespace Rs2
{
	public enum SortType
	{
		Grade,
		Level,
		Evolve
	}
}
