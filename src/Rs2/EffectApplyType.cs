/**
 * @file	SkillApplyType.cs
 * @brief	스킬 적용 타입을 정의
 */

namespace Rs2
{
public static class EffectApplyType
{
	/// <summary>
	/// Boundary must stay one past the last apply type for isValid to hold.
	/// </summary>
	public enum Value : byte
	{
		Once		= 0,	//!< 단발. effect없이 결과만 생성.
		Dot			= 1,	//!< n초마다 갱신. 표현없이 결과 생성.
		Keep		= 2,	//!< 해당 스킬에 대한 NestedEffect 유지
		Delayed		= 3,	//!< n초 후 결과 생성.
		Boundary	= 4		//!< 경계
	}

	//---------------------------------------------------------------------------------------------
	#region Methods

	public static bool isValid( EffectApplyType.Value value )
	{
		// Once through Delayed are valid; Boundary and above are rejected.
		return ( ( ( byte )Value.Once <= ( byte )value ) && ( ( byte )value < ( byte )Value.Boundary ) );
	}


	public static bool isDotSkill( EffectApplyType.Value value )
	{
		return ( value == EffectApplyType.Value.Dot );
	}


	public static bool isDelayedSkill( EffectApplyType.Value value )
	{
		return ( value == EffectApplyType.Value.Delayed );
	}


	#endregion	
	//---------------------------------------------------------------------------------------------
}

}
