/**
 * @file	SkillMoveType.cs
 * @brief	스킬 이동 타입을 정의
 */

namespace Rs2
{
public static class SkillMoveType
{
	/// <summary>
	/// Boundary must stay one past the last move type for isValid to hold.
	/// </summary>
	public enum Value : byte
	{
		InPlace			= 0,	//!<	이동안함 
		ByAnimator		= 1,	//!<	animator기능으로 이동 (DotweenAnimation, MecanimParam)
		ByAnimatorCurve	= 2,	//!<	animator curve에 의해 이동 ( MecanimCurveMove)
		ByScript		= 3,	//!<	생성한 스크립트로 이동 (BatCollider, CallCollider, FakeCloneMove, FireCollider)
		// Boss preemptive
		ByAnimatorNoCollision = 4,	//!<	animator 기능, 단 장애물 피해
		ByAnimatorNoCollisionAndFront = 5,
		Boundary		= 6
	}

	//---------------------------------------------------------------------------------------------
	#region Methods

	public static bool isValid( SkillMoveType.Value value )
	{
		// The byte cast makes the lower check always true, so only the upper bound filters.
		return ( ( ( byte )Value.InPlace <= ( byte )value ) && ( ( byte )value < ( byte )Value.Boundary ) );
	}


	public static bool isInPlace( SkillMoveType.Value value )
	{
		return ( value == SkillMoveType.Value.InPlace );
	}



	#endregion	
	//---------------------------------------------------------------------------------------------
}

}
