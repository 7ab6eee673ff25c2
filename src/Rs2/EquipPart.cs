/*
 * Equipment part numbers with range checks; weapons, gear and accessories each sit in a contiguous
 * band, so each check takes two comparisons.
 */
namespace Rs2 {
	public static class EquipPart {
		public enum Value : byte {
			Invalid = 0,

			#region 무기
			BothHand = 1,
			RightHand = 2,
			LeftHand = 3,
			#endregion

			#region 방어구
			Helmet = 4,
			Armor = 5,
			Gloves = 6,
			Shoes = 7,
			#endregion

			#region 장신구
			Earring = 8,
			Necklace = 9,
			LeftRing = 10,
			RightRing = 11,
			#endregion

			Boundary = 12,

			/// <summary>
			/// The slot range starts at RightHand and leaves out BothHand, so EquipSlotCount is 11
			/// - 2 + 1 = 10.
			/// </summary>
			EquipSlotBegin = RightHand,
			EquipSlotEnd = RightRing,
			EquipSlotCount = EquipSlotEnd - EquipSlotBegin + 1,

			WeaponBegin = BothHand,
			WeaponEnd = LeftHand,
			GearBegin = Helmet,
			GearEnd = Shoes,
			AccessoriesBegin = Earring,
			AccessoriesEnd = RightRing,
		}

		public static bool isValid(EquipPart.Value value)
		{
			return Value.Invalid < value && value < Value.Boundary;
		}

		public static bool isValidSlot(EquipPart.Value value)
		{
			return Value.EquipSlotBegin <= value && value <= Value.EquipSlotEnd;
		}

		public static bool isWeapon(EquipPart.Value value)
		{
			return Value.WeaponBegin <= value && value <= Value.WeaponEnd;
		}

		/// <summary>
		/// BothHand counts as right-handed, as RightHand does.
		/// </summary>
		public static bool isRightHanded(EquipPart.Value value)
		{
			return value == Value.RightHand || value == Value.BothHand;
		}

		public static bool isLeftHanded(EquipPart.Value value)
		{
			return value == Value.LeftHand;
		}

		public static bool isGear(EquipPart.Value value)
		{
			return Value.GearBegin <= value && value <= Value.GearEnd;
		}

		public static bool isAccessories(EquipPart.Value value)
		{
			return Value.AccessoriesBegin <= value && value <= Value.AccessoriesEnd;
		}

		/// <summary>
		/// Maps a slot part to a zero-based index: RightHand gives 0, Helmet gives 4 - 2 = 2 and
		/// RightRing gives 9, which lines up with the EquipSlot.Value numbering; BothHand, Invalid
		/// and Boundary give -1.
		/// </summary>
		public static int getPart(EquipPart.Value value)
        {
            if (!isValidSlot(value))
            {
                return -1;
            }
            return (byte)value - (byte)Value.EquipSlotBegin;
        }
	}
}
