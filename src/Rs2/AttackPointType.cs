/*
 * Byte-sized kinds; none is zero, and common at 3 follows physical and magic.
 */
namespace Rs2
{
	public enum AttackPointType : byte
	{
		none = 0,
		physicalAp = 1,
		magicAp = 2,
		common = 3
	}
}
