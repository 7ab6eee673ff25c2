/*
 * Byte codes for skill use limits by HP or battle state; count (4) follows the last.
 */
namespace Rs2
{
	public enum SkillLimitType : byte
	{
		invalid,

		ownHP,
		partyHP,

		useOnlyInBattle,

		count,
	}
}
