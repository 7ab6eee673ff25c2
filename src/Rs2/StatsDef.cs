/*
 * Stat constants; minDamage holds 1 as the smallest damage value.
 */
namespace Rs2
{
	public static class StatsDef
	{
		public const int minDamage = 1;
	}
}
