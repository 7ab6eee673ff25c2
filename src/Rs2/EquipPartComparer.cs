/*
 * Compares EquipPart values by plain equality and hashes them through the enum's own hash code,
 * for use in keyed collections.
 */
using System.Collections.Generic;

namespace Rs2 {
	public class EquipPartComparer : IEqualityComparer<EquipPart.Value> {
		public bool Equals(EquipPart.Value x, EquipPart.Value y)
		{
			return x == y;
		}

		public int GetHashCode(EquipPart.Value obj)
		{
			return obj.GetHashCode();
		}
	}
}
