/*
 * Seven asset kinds numbered 0 to 6; Projectile, at zero, is the default.
 */
namespace Rs2
{
	public enum AssetType
	{
		Projectile = 0,
		Particle = 1,
		EquipParticle = 2,
		CinemaParticle = 3,
		Npc = 4,
		Fish = 5,
		EmptyObject = 6
	}
}
