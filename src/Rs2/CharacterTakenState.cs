/*
 * Holds a character while another one grabs it. On entry the owner is made invincible, stopped and
 * its skill is cancelled, the taken animation plays, and the entry time is recorded. sevGrabThrown
 * ends the hold and knocks the owner down from the grabber's position, with a height and speed
 * chosen by getKnockdownHeightAndSpeed.
 */
using UnityEngine;

namespace Rs2
{
	public class CharacterTakenState : CharacterState
	{
		#region public methods
		public CharacterTakenState() : base() {}

		#region CharacterState
	   	public override CharacterState.Code getCode()
		{
			return CharacterState.Code.taken;
		}
		
	   	public override void onEnter()
		{
			// Only a player grabber is cached; with any other grabber, _playerGrabber stays null
			// and the knockdown uses the time-based branch.
			if(owner.grabber.isPlayer)
			{
				_playerGrabber = owner.grabber as Player;

				NpcAnimation npcAnimation = owner.cachedCharacterAnimation as NpcAnimation;
				npcAnimation.setGrabberJob(_playerGrabber.avatar.jobType);
			}

            owner.showGrabAlaram(false);

			owner.setInvincible(true);

			owner.enableCollider(true, false);

			owner.cachedCharacterMovement.stop();

			owner.cachedCharacterMovement.enableNavMeshAgent(true);

			owner.cachedCharacterSkill.cancelSkill();

			owner.cachedCharacterAnimation.beTaken(true);

			_timeToBeTaken = Time.timeSinceLevelLoad;
		}

	   	public override void onExit()
		{
			owner.cachedCharacterAnimation.beTaken(false);

			owner.setInvincible(false);
		}

		#endregion CharacterState

		/// <summary>
		/// Clears the taken animation and invincibility, as onExit does, before the knockdown.
		/// </summary>
		public override void sevGrabThrown()
		{
			owner.cachedCharacterAnimation.beTaken(false);

			owner.setInvincible(false);

			float height = 0;
			float speed = 0;

			getKnockdownHeightAndSpeed(ref height, ref speed);

			owner.knockedDown(owner.grabber.cachedTransform.position, height, speed);
		}

		private void getKnockdownHeightAndSpeed(ref float height, ref float speed)
		{
			// A player archer grabber gives a fixed throw: height 1.5 with a small negative speed.
			if(_playerGrabber != null && _playerGrabber.avatar.jobType == JobType.Value.Archer)
			{
				height = 1.5f;
				speed = -0.2f;
				return;
			}

			height = 0.2f;

			// Otherwise speed grows with the time held. For example, after 1.5 s the speed is 6 +
			// 1.5*2 = 9.
			float delayedTime = Time.timeSinceLevelLoad - _timeToBeTaken;

			speed = 6 + delayedTime*2;
		}
		#endregion public methods

		#region private fields
		/// <summary>
		/// Set from Time.timeSinceLevelLoad in onEnter.
		/// </summary>
		private float _timeToBeTaken;
		private Player _playerGrabber;
		#endregion private fields
	}
}
