/*
 * Holds a localization text id for reflected damage as a const string.
 */
namespace Rs2
{
	public static class L10nDef
	{
		public const string reflectDamage = "txt_effect_reflect_damage_1";
	}
}
