using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// 캐릭터가 사용하는 애니메이션 프로파일.
	/// </summary>
	public class PlayerAnimation : CharacterAnimation
	{
		#region 상수 변수

		/// <summary>
		/// 직업 파라미터 해시.
		/// </summary>
		private static readonly int vJob = Animator.StringToHash("Job");

		/// <summary>
		/// 직업 단계 파라미터 해시.
		/// </summary>
		private static readonly int vJobStep = Animator.StringToHash("JobStep");

		#endregion

		#region 인스턴스 변수

		/// <summary>
		/// 대상이 되는 캐릭터.
		/// </summary>
		private Player _player;

		#endregion

		#region 인스턴스 함수

		/// <summary>
		/// 생성자.
		/// </summary>
		public PlayerAnimation()
		{
		}

		/// <summary>
		/// 아웨크 호출.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// Set in Awake so it is ready before Start calls restoreParameters.
			_player = _character as Player;
		}

		protected override void Start()
		{
			base.Start();

			// Job and job step are pushed on Start so the animator shows the avatar's class from
			// the first frame.
			restoreParameters();
		}

		public override void restoreParameters()
		{
			// Job and job step are written as their integer enum values, so animator transitions
			// must use the same numbers.
			setJob(_player.avatar.jobType);

			setJobStep(_player.avatar.jobStep);
		}

		/// <summary>
		/// 직업을 설정한다.
		/// </summary>
		private void setJob(JobType.Value job)
		{
			_animator.SetInteger(vJob, (int)job);
		}

		/// <summary>
		/// 직업 단계를 설정한다.
		/// </summary>
		private void setJobStep(JobStepType.Value jobStep)
		{
			_animator.SetInteger(vJobStep, (int)jobStep);
		}

		#endregion
	}
}
