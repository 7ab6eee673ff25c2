/*
 * Pet skill kinds: Normal 0, Projectile 1.
 */
namespace Rs2
{
	public enum PetSkillType
	{
		Normal,
		Projectile
	}
}
