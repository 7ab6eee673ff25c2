/*
 * String constants naming sprites and atlases for item grades, prefix beads, empty icons, skill
 * lock, costume grades and mileage rewards. As const fields their values are compiled into the
 * code that uses them, so a change needs that code rebuilt.
 */
namespace Rs2
{
	public static class IconSprite
	{
		public const string defaultItemGrade = "C_ItemGrade01";

		/// <summary>
		/// Appending 1 to this value gives defaultItemGrade.
		/// </summary>
		public const string equipmnetItemGrade = "C_ItemGrade0";

		public const string prefixBead = "Icon_Prifix";

		public const string iconEmpty = "empty";

		public const string skillLock = "SKL_Lock";

		public const string costumeGradeN = "Cos_Grade_N";

		public const string costumeGradeR = "Cos_Grade_R";

		public const string emptyIconAtlas = "etcitem";

		public const string prefixEmptyIcon = "PrefixScrollEmpty";

		public const string mileageRewardNormal = "Shop_5StarSummonCard";

		public const string mileageRewardPremium = "Shop_RegendSummonCard";

		public const string cardGradeAtlasName = "CardGrade";
	}
}
