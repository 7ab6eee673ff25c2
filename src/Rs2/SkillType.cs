/**
 * @file	SkillType.cs
 * @brief	스킬 타입을 정의
 */

namespace Rs2
{
/// <summary>
/// Values 4–9 have no member, but isValid still accepts them because it checks only the range.
/// </summary>
public static class SkillType
{
	public enum Value : byte
	{
		Normal		= 0,
	// Active skills
		Melee		= 1,
		Projectile	= 2,
		Buff		= 3,
		Grab		= 10,
	// Passive skills
		Transform	= 11,
		Boundary	= 12
	}


	//---------------------------------------------------------------------------------------------
	#region Methods

	public static bool isValid( SkillType.Value value )
	{
		return ( ( ( byte )Value.Normal <= ( byte )value ) && ( ( byte )value < ( byte )Value.Boundary ) );
	}


	public static bool isMeleeSkill( SkillType.Value value )
	{
		return ( value == SkillType.Value.Melee );
	}

	public static bool isRangedSkill( SkillType.Value value )
	{
		return ( value == SkillType.Value.Projectile );
	}

	public static bool isBuffSkill( SkillType.Value value )
	{
		return ( value == SkillType.Value.Buff );
	}


	/// <summary>
	/// Takes a LimitedSkill object rather than the enum; any non-null one counts as limited.
	/// </summary>
	public static bool isLimitedSkill( LimitedSkill limitedSkill )
	{
		return ( null != limitedSkill );
	}

	public static bool shouldCheckEffectiveDistance( SkillType.Value value )
	{
		// Buff, Grab and Transform skip the distance check; Normal, Melee, Projectile and unnamed
		// in-range values check it.
		return ( value != SkillType.Value.Buff && value != SkillType.Value.Grab && value != SkillType.Value.Transform );
	}



	#endregion	
	//---------------------------------------------------------------------------------------------
}

}
