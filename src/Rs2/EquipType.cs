/*
 * Equipment type codes grouped into numeric bands, with range checks, icon base names and a
 * localized display name. Main weapons span 1–75, sub weapons 81–84, gear 101–104 and accessories
 * 121–123. The checks compare against these bounds, so an undeclared number inside a band is
 * classified with that band.
 */
namespace Rs2 {
	public static class EquipType {
		public enum Value : byte {
			Invalid = 0,

			#region 주무기 종류
			OneHandSword = 1,
			OneBlunt = 11,
			TwoHandSword = 21,
			Staff = 31,
			Knuclke = 41,
			Spear = 51,
			Throw = 61,
			Bow = 71,
			Crossbow = 72,
			String = 75,

			RightHandTypeBegin = OneHandSword,
			RightHandTypeEnd = Throw,
			#endregion

			#region 보조무기 종류
			Shield = 81,
			ArmGuard = 82,
			MagicBook = 83,
			Quiver = 84,

			LeftHandTypeBegin = Bow,
			LeftHandTypeEnd = Quiver,
			#endregion

			#region 방어구 종류
			Helmet = 101,
			Armor = 102,
			Gloves = 103,
			Shoes = 104,
			#endregion

			#region 장신구 종류
			Earring = 121,
			Necklace = 122,
			Ring = 123,
			#endregion

			Boundary = 124,
		}

		/// <summary>
		/// Throw has no case here, so it returns the same empty result as every type that is not a
		/// main weapon.
		/// </summary>
		public static string mainWeaponBaseIcon(EquipType.Value type)
		{
			switch (type)
			{
				case Value.OneHandSword:
					return "Weapon_1hswd";
				case Value.OneBlunt:
					return "Weapon_1hblt";
				case Value.TwoHandSword:
					return "Weapon_2hswd";
				case Value.Staff:
					return "Weapon_stf";
				case Value.Knuclke:
					return "Weapon_nkl";
				case Value.Spear:
					return "Weapon_spr";
				case Value.Bow:
					return "Weapon_bw";
				case Value.Crossbow:
					return "Weapon_bwg";
				case Value.String:
					return "Weapon_str";
			}

			return string.Empty;
		}

		public static string subWeaponBaseIcon(EquipType.Value type)
		{
			switch (type)
			{
				case Value.Shield:
					return "SubWeapon_sld";
				case Value.ArmGuard:
					return "SubWeapon_ag";
				case Value.MagicBook:
					return "SubWeapon_mb";
				case Value.Quiver:
					return "SubWeapon_qvr";
			}

			return string.Empty;
		}

		/// <summary>
		/// This is a range check only: any value from 1 to 123 passes.
		/// </summary>
		public static bool isValid(EquipType.Value value)
		{
			return Value.Invalid < value && value < Value.Boundary;
		}

		/// <summary>
		/// The range ends at String rather than RightHandTypeEnd, so Bow, Crossbow and String count
		/// as main weapons.
		/// </summary>
		public static bool isMainWeapon(EquipType.Value value)
		{
			return Value.RightHandTypeBegin <= value && value <= Value.String;
		}

		public static bool isSubWeapon(EquipType.Value value)
		{
			return Value.Shield <= value && value <= Value.LeftHandTypeEnd;
		}

		public static bool isDoubleWeapon(EquipType.Value value)
		{
			return value == Value.Knuclke;
		}

		/// <summary>
		/// True only for Shield and ArmGuard; MagicBook and Quiver return false.
		/// </summary>
		public static bool isSubWeaponHasDefenseAsMainStat(EquipType.Value value)
		{
			if (EquipType.isSubWeapon(value) == false)
			{
				return false;
			}

			return Value.ArmGuard == value || Value.Shield == value;
		}

		public static bool isArmor(EquipType.Value value)
		{
			return Value.Armor == value;
		}

		public static bool isGear(EquipType.Value value)
		{
			return Value.Helmet <= value && value <= Value.Shoes;
		}

		public static bool isAccessary(EquipType.Value value)
		{
			return Value.Earring <= value && value <= Value.Ring;
		}

		/// <summary>
		/// Spans every main and sub weapon, from 1 through 84.
		/// </summary>
		public static bool isWeapon(EquipType.Value value)
		{
			return Value.RightHandTypeBegin <= value && value <= Value.LeftHandTypeEnd;
		}

		public static bool isRangedWeapon(EquipType.Value value)
		{
			return value == Value.Bow || value == Value.Throw || value == Value.String;
		}

		public static bool isThrowWeapon(EquipType.Value value)
		{
			return value == Value.Throw;
		}

		/// <summary>
		/// Builds the localization key from the numeric value, so Staff gives
		/// "txt_ui_equiptype_31", and looks that key up through L10n.getText.
		/// </summary>
		public static string getString(EquipType.Value equipType)
		{
			return L10n.getText("txt_ui_equiptype_" + (byte)equipType);
		}
	}
}
