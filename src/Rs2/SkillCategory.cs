/** 
 * @file	SkillCategory.cs
 * @brief	스킬 종류를 정의
 */

namespace Rs2
{
public static class SkillCategory
{
	/// <summary>
	/// Boundary must stay one past the last real category, since the range checks below use it.
	/// </summary>
	public enum Value : byte
	{
		Invalid			= 0,	
		Active			= 1,
		Passive			= 2,
		Transform		= 3,
		TransformActive	= 4,
		Combo			= 5,
		Grab			= 6,
		Boundary		= 7,

		// Kinds of the job-change preview's skill list that have no skill slots on an avatar. They
		// lie past Boundary, so isValid rejects them and the avatar leaves them out.
		RaceSkill		= 8,
		CreatureCard	= 9,
		CommandSkill	= 10
	}


	//---------------------------------------------------------------------------------------------
	#region Methods

	public static bool isValid( SkillCategory.Value value )
	{
		// Invalid and Boundary are both excluded.
		return ( ( ( byte )Value.Invalid < ( byte )value ) && ( ( byte )value < ( byte )Value.Boundary ) );
	}

	public static bool canUpgrade(SkillCategory.Value value)
	{
		// Active, Passive, Transform and TransformActive can upgrade; the check relies on their
		// numeric order.
		return ((byte)SkillCategory.Value.Active <= (byte)value && (byte)value <= (byte)SkillCategory.Value.TransformActive);
	}

	public static bool shouldApplyCooldownTimeRate(SkillCategory.Value value)
	{
		return (value != SkillCategory.Value.Combo && value != SkillCategory.Value.Grab && value != SkillCategory.Value.Transform);
	}



	#endregion	
	//---------------------------------------------------------------------------------------------
}

}
