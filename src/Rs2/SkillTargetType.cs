/**
 * @file	SkillTargetType.cs
 * @brief	스킬 타겟을 정의
 */

namespace Rs2
{
/// <summary>
/// Maps each target type to the groups a skill reaches. Ally is the broadest, covering caster,
/// summoner, party members, supporter and summonee, but not drone.
/// </summary>
public static class SkillTargetType
{
	public enum Value : byte
	{
		Enemy			= 0,	//!< 적
		TargetOnly		= 1,	//!< 타겟 해당하는 사람
		CasterOnly		= 2,	//!< 자신
		Ally			= 3,	//!< 아군 ( 자신, 동료, 서포터, 팻 )
		SupporterOnly	= 4,	//!< 서포터
		Summonee		= 5,	//!< 팻
		Drone			= 6,	//!< 드론
		Boundary		= 7		//!< 타겟 타입 경계
	}

	//---------------------------------------------------------------------------------------------
	#region Methods

	public static bool isValid( SkillTargetType.Value value )
	{
		// Accepts 0 through 6; Boundary itself is rejected.
		return ( ( ( byte )Value.Enemy <= ( byte )value ) && ( ( byte )value < ( byte )Value.Boundary ) );
	}


	public static bool isToEnemy( SkillTargetType.Value value )
	{
		// Relies on Enemy and TargetOnly being 0 and 1, so reordering the enum changes which
		// values count as enemy-directed.
		return ( ( byte )Value.Enemy <= ( byte )value && ( byte )value <= ( byte )Value.TargetOnly );
	}

	public static bool isToAlly( SkillTargetType.Value value )
	{
		return ( value == SkillTargetType.Value.Ally );
	}


	/// <summary>
	/// Both CasterOnly and Ally include the caster.
	/// </summary>
	public static bool shouldIncludeCaster( SkillTargetType.Value value )
	{
		return ( value == SkillTargetType.Value.CasterOnly || value == SkillTargetType.Value.Ally );
	}

	public static bool shouldIncludeSummoner( SkillTargetType.Value value )
	{
		return ( value == SkillTargetType.Value.Ally );
	}

	public static bool shouldIncludePartyMembers( SkillTargetType.Value value )
	{
		return ( value == SkillTargetType.Value.Ally );
	}

	public static bool shouldIncludeSupporter( SkillTargetType.Value value )
	{
		return ( value == SkillTargetType.Value.Ally || value == SkillTargetType.Value.SupporterOnly );
	}

	public static bool shouldIncludeSummonee( SkillTargetType.Value value )
	{
		return ( value == SkillTargetType.Value.Ally || value == SkillTargetType.Value.Summonee );
	}

	/// <summary>
	/// Only Drone includes drones.
	/// </summary>
	public static bool shouldIncludeDrone( SkillTargetType.Value value )
	{
		return ( value == SkillTargetType.Value.Drone );
	}


	#endregion	
	//---------------------------------------------------------------------------------------------
}

}
