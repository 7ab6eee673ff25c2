/**
 * @file	SkillHitType.cs
 * @brief	스킬 히트 타입을 정의
 */

namespace Rs2
{
public static class SkillHitType
{
	/// <summary>
	/// The values skip 7 to 10, yet isValid accepts them because it checks only the range.
	/// </summary>
	public enum Value : byte
	{
		Common						= 0,	//!< 일반적 스킬
		Piercing					= 1,	//!< 관통스킬
		AreaOfDamageAtAttackPoint	= 2,	//!< 공격포인트중심 범위
		AreaOfDamageAtTarget		= 3,	//!< 적 중심 범위
		AreaOfDamageAtCaster		= 4,	//!< 캐릭터 중심 범위
		AreaOfDamageFromCaster		= 5,	//!< 캐릭터에서 시작 목표로 범위
		AreaOfDamageFromTarget		= 6,	//!< 적에서 시전자 방향 범위

		ProjectileDot				= 11,	//!< 장판

		Boundary					= 12	//!< 스킬 타입 경계
	}


	//---------------------------------------------------------------------------------------------
	#region Methods

	public static bool isValid( SkillHitType.Value value )
	{
		return ( ( ( byte )Value.Common <= ( byte )value ) && ( ( byte )value < ( byte )Value.Boundary ) );
	}


	public static bool isAoe( SkillHitType.Value value )
	{
		// Every AreaOfDamage value counts; Common, Piercing and ProjectileDot do not.
		return ( value == SkillHitType.Value.AreaOfDamageAtCaster ||
				 value == SkillHitType.Value.AreaOfDamageAtAttackPoint ||
				 value == SkillHitType.Value.AreaOfDamageAtTarget ||
				 value == SkillHitType.Value.AreaOfDamageFromCaster ||
				 value == SkillHitType.Value.AreaOfDamageFromTarget );
	}

	public static bool isPiercing( SkillHitType.Value value )
	{
		// ProjectileDot counts as piercing as well as Piercing itself.
		return ( value == SkillHitType.Value.Piercing || value == SkillHitType.Value.ProjectileDot) ;
	}

	/// <summary>
	/// Shows the target effect exactly for area-of-damage hit types.
	/// </summary>
	public static bool shouldShowTargetEffect( SkillHitType.Value value )
	{
		return isAoe(value);
	}


	#endregion	
	//---------------------------------------------------------------------------------------------
}

}
