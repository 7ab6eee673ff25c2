/*
 * Numbers the ten equipment slots from 0 and maps equipment types onto them. Each type check here
 * first sends the type through getEquipSlot and then compares slot numbers, so a type that maps to
 * Invalid (-1) fails every range check.
 */
namespace Rs2 {
	public static class EquipSlot {
		public enum Value : int {
			Invalid = -1,

			MainWeapon = 0,
			SubWeapon,
			Helmet,
			Armor,
			Gloves,
			Shoes,
			Earring,
			Necklace,
			LeftRing,
			RightRing,

			Boundary,
		}

		/// <summary>
		/// Every real slot from MainWeapon to RightRing, in index order.
		/// </summary>
		public static System.Collections.Generic.List<EquipSlot.Value> getEquipSlotListNotIncludingInvalid()
		{
			var list = new System.Collections.Generic.List<EquipSlot.Value>();
			for (Value slot = Value.MainWeapon; slot < Value.Boundary; ++slot)
			{
				list.Add(slot);
			}
			return list;
		}

		public static bool isValid(EquipSlot.Value index)
		{
			return Value.Invalid < index && index < Value.Boundary;
		}

		public static bool isSlotRing(EquipSlot.Value index)
		{
			return Value.LeftRing == index || Value.RightRing == index;
		}

		public static bool isWeapon(EquipType.Value value)
		{
			return getEquipSlot(value) == Value.MainWeapon || getEquipSlot(value) == Value.SubWeapon;
		}

		public static bool isGear(EquipType.Value value)
		{
			return Value.Helmet <= getEquipSlot(value) &&
				getEquipSlot(value) <= Value.Shoes;
		}

		public static bool isAccessory(EquipType.Value value)
		{
			return Value.Earring <= getEquipSlot(value) &&
				getEquipSlot(value) <= Value.RightRing;
		}

		/// <summary>
		/// Covers gear and accessories together, from Helmet through RightRing, and leaves weapons
		/// out.
		/// </summary>
		public static bool isDefense(EquipType.Value value)
		{
			return Value.Helmet <= getEquipSlot(value) &&
				getEquipSlot(value) <= Value.RightRing;
		}

		public static bool isRing(EquipType.Value value)
		{
			return Value.LeftRing == getEquipSlot(value) || Value.RightRing == getEquipSlot(value);
		}

		/// <summary>
		/// True for main weapons, for the sub weapons other than Shield and ArmGuard (that is,
		/// MagicBook and Quiver), and for rings.
		/// </summary>
		public static bool isWeaponHasAttackPointAsMainStat(EquipType.Value value)
		{
			return (isWeapon(value) && !EquipType.isSubWeaponHasDefenseAsMainStat(value)) ||
				isRing(value);
		}

		/// <summary>
		/// The main-weapon and sub-weapon bands are tested before the switch, so any number from 1
		/// to 75 maps to MainWeapon and any from 81 to 84 maps to SubWeapon, declared or not. Ring
		/// always maps to LeftRing, so RightRing is never returned. Other unmatched values, such as
		/// 76–80, return Invalid.
		/// </summary>
		public static EquipSlot.Value getEquipSlot(EquipType.Value value)
		{
			if (!EquipType.isValid(value))
			{
				return Value.Invalid;
			}
			if (EquipType.isMainWeapon(value))
			{
				return Value.MainWeapon;
			}
			if (EquipType.isSubWeapon(value))
			{
				return Value.SubWeapon;
			}
			switch (value)
			{
				case EquipType.Value.Helmet:
					return Value.Helmet;
				case EquipType.Value.Armor:
					return Value.Armor;
				case EquipType.Value.Gloves:
					return Value.Gloves;
				case EquipType.Value.Shoes:
					return Value.Shoes;
				case EquipType.Value.Earring:
					return Value.Earring;
				case EquipType.Value.Necklace:
					return Value.Necklace;
				case EquipType.Value.Ring:
					return Value.LeftRing;
			}
			return Value.Invalid;
		}
	}
}
