/*
 * Reads the equipment part held in bits 16–23 of an Equipment data code, and returns Invalid for
 * any other code type.
 */
namespace Rs2 {
	public static class EquipCode {
		public static EquipPart.Value getEquipPart(DataCode.Value value)
		{
			if (DataCode.getCodeType(value) != CodeType.Value.Equipment)
			{
				return EquipPart.Value.Invalid;
			}
			return (EquipPart.Value)((((int)value & 0xFF0000) >> 16) & 0xFF);
		}
	}
}
