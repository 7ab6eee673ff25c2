using UnityEngine;




namespace Rs2
{
	/// <summary>
	/// 펫 캐릭터가 사용하는 애니메이션 프로파일.
	/// </summary>
	public class PetAnimation : NpcAnimation
	{
		#region インスタンス関数

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public PetAnimation()
		{
		}

		/// <summary>
		/// アイドル状態にします。
		/// </summary>
		public void setPetIdleAnimation()
		{
			// Idle is a move speed of zero with a multiplier of one, so the same blend parameter
			// drives idle and run.
			setMoveSpeed(0f, 1f);
		}

		/// <summary>
		/// ランニング状態にします。
		/// </summary>
		public void setPetRunAnimation()
		{
			// Full move speed of one selects the run end of the movement blend.
			setMoveSpeed(1f, 1f);
		}

		#endregion
	}
}
