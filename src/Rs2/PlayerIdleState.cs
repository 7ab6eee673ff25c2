/*
 * Idle behavior for a player. In a play stage, the local player resets its camera and processes
 * queued abilities. A controlled player runs a per-frame coroutine that selects attackable targets
 * within the first combo skill's range or moves toward one, and in a MultiPlayRaid it switches to
 * full auto after 10 seconds. In the square, a 0.1-second ticker fires sit near a bonfire or sell
 * after a long idle. Pending respawn or equipment-refresh flags are also applied there, and onExit
 * stops the ticker.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
	public class PlayerIdleState : CharacterIdleState
	{
		private Player _player;

		private float _idlingTime;

		private Coroutine _countIdlingTimeCoroutine;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void onEnter()
		{
			base.onEnter();
			_player = owner as Player;
			if (MonoSingleton<PlayManager>.hasInstance())
			{
				if (_player.isLocalPlayer())
				{
					_player.setCameraDistanceToDefault();
					_player.abilityQueue.process();
				}
				if (_player.shouldControl())
				{
					_player.StartCoroutine(doUpdatePlayer());
				}
			}
			if (!MonoSingleton<SquareManager>.hasInstance())
			{
				return;
			}
			_idlingTime = 0f;
			// The handle is kept so onExit can stop this coroutine, which otherwise loops forever.
			_countIdlingTimeCoroutine = _player.StartCoroutine(doCountIdlingTime());
			SquareManager squareManager = MonoSingleton<SquareManager>.instance;
			// Respawn wins over the refresh, and it clears both flags, so a pending equipment
			// refresh is not run separately.
			if (_player.respawnWhenExitFishing)
			{
				if (_player.isLocalPlayer())
				{
					squareManager.respawnLocalPlayer(true);
				}
				else
				{
					squareManager.respawnOtherPlayer(_player.avatar.id);
				}
				_player.setRespawnWhenExitFishing(false);
				_player.setRefreshEquipmentWhenExitFishing(false);
			}
			else if (_player.refreshEquipmentWhenExitFishing)
			{
				_player.refreshEquipModel();
				_player.setRefreshEquipmentWhenExitFishing(false);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void onExit()
		{
			base.onExit();
			if (MonoSingleton<SquareManager>.hasInstance())
			{
				stopCountIdlingTime();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void stopCountIdlingTime()
		{
			// The null check makes repeated calls harmless.
			if (_countIdlingTimeCoroutine != null)
			{
				_idlingTime = 0f;
				_player.StopCoroutine(_countIdlingTimeCoroutine);
				_countIdlingTimeCoroutine = null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void setAutoModeIfIdleLongTime(float startTime)
		{
			PlayManager playManager = MonoSingleton<PlayManager>.instance;
			if (playManager.currentGameMode.getType() != StageType.Value.MultiPlayRaid)
			{
				return;
			}
			if (playManager.isAutoMoving)
			{
				return;
			}
			// startTime is fixed when doUpdatePlayer starts. For example, a startTime of 5.0 and a
			// gameTime of 15.2 give 10.2, which switches to full auto. After that, isAutoMoving
			// makes later calls return early.
			float idleTime = TimeManager.gameTime - startTime;
			if (idleTime >= 10f)
			{
				playManager.setAutoMode(AutoMode.Fully);
				playManager.changeAutoMoving(true, true, true);
				MonoSingleton<HudController>.instance.setSkillNumber(_player.isTransformActivated());
				AlertMessage.showMultiPlayRaidAudoModeTransition();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IEnumerator doUpdatePlayer()
		{
			PlayManager playManager = MonoSingleton<PlayManager>.instance;
			SkillTemplate skill = _player.cachedCharacterSkill.comboSkills[0];
			float effectiveDistance = skill.entry.effective_distance;
			float startTime = TimeManager.gameTime;
			// The loop ends by itself once the play finishes or the state is no longer idling, so
			// onExit does not stop this coroutine.
			while (!playManager.isFinished && _player.currentState.isIdling())
			{
				bool shouldMove = true;
				if (_player.isLocalPlayer())
				{
					// Only the local player depends on auto moving; other controlled players
					// always try to move.
					shouldMove = playManager.isAutoMoving;
					if (!shouldMove)
					{
						setAutoModeIfIdleLongTime(startTime);
					}
				}
				BaseEntity target = _player.radar.queryAttackableTarget(effectiveDistance);
				if (target != null)
				{
					shouldMove = false;
					// With a fixed target, the player moves only when that target is out of attack
					// range. Otherwise the found target is selected, unless a cinema is playing.
					if (_player.radar.isTargetFixed)
					{
						shouldMove = !_player.radar.isCurrentTargetAttackable(effectiveDistance);
					}
					else if (!MonoSingleton<GameManager>.instance.isCinemaPlaying)
					{
						_player.radar.selectTarget(target, false);
					}
				}
				if (shouldMove)
				{
					if (target == null)
					{
						// When nothing is attackable in range, a target to walk toward is queried
						// instead.
						target = _player.radar.queryTargetToMove(shouldMove);
					}
					_player.cachedPlayerMovement.setAutoTarget(target);
					_player.cachedPlayerMovement.moveAgentToDestination();
				}
				yield return null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IEnumerator doCountIdlingTime()
		{
			float interval = 0.1f;
			WaitForSeconds wait = new WaitForSeconds(interval);
			while (true)
			{
				yield return wait;
				// The time grows after each wait, so the bonfire sit fires at about the fifth
				// tick. A trigger is then called again on each later tick until onExit stops the
				// coroutine.
				_idlingTime += interval;
				if (_player.isFrontOfBonfire)
				{
					if (_idlingTime >= 0.5f)
					{
						_player.trigger(CharacterTriggerId.sit);
					}
				}
				else if (_idlingTime >= 10f)
				{
					_player.trigger(CharacterTriggerId.sell);
				}
			}
		}
	}
}
