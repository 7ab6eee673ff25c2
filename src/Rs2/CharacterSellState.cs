/*
 * Puts a player into selling: the animation is closed up, weapons move to the emote position and
 * the stall is shown, while a self-restarting coroutine plays random emotes until onExit stops it
 * and undoes those changes.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
	/// <summary>
	/// 판매자 캐릭터 상태 FSM
	/// </summary>
	public class CharacterSellState : CharacterState
	{
		private Player _player;
		/// <summary>
		/// Handle of the most recently started emote coroutine; each run overwrites it with the
		/// next run, so onExit stops the pending one.
		/// </summary>
		private Coroutine _waitAndEmotionCoroutine;

		/// <summary>
		/// 생성자
		/// </summary>
		public CharacterSellState() : base() { }
		public static CharacterSellState create(BaseCharacter owner) { return new CharacterSellState(); }

		/// <summary>
		/// 코드 반환
		/// </summary>
		public override CharacterState.Code getCode()
		{
			return CharacterState.Code.sell;
		}

		/// <summary>
		/// 상태 진입
		/// </summary>
		public override void onEnter()
		{
			base.onEnter();
			_player = owner as Player;

			_player.cachedCharacterAnimation.interrupt(false);
			_player.cachedCharacterAnimation.closeUp();
			_player.changeWeaponPositionForEmotion();

			_waitAndEmotionCoroutine = _player.StartCoroutine(waitAndEmotion());

			_player.showStall();
		}

		/// <summary>
		/// 상태 갱신
		/// </summary>
		public override void onUpdate()
		{
			base.onUpdate();

			// Checked every frame, so a selling player who is in front of a bonfire is sent to
			// sitting.
			if(_player.isFrontOfBonfire)
			{
				_player.trigger(CharacterTriggerId.sit);
			}
		}

		/// <summary>
		/// 상태 이탈
		/// </summary>
		public override void onExit()
		{
			base.onExit();

			if(_waitAndEmotionCoroutine != null)
			{
				_player.StopCoroutine(_waitAndEmotionCoroutine);
				_waitAndEmotionCoroutine = null;
			}
			_player.revertWeaponPositionFromEmotion();

			_player.hideStall();
		}

		/// <summary>
		/// 일정 시간 후 감정표현
		/// </summary>
		private IEnumerator waitAndEmotion()
		{
			// The int overload of Random.Range excludes the maximum, so the wait is a whole number
			// of seconds from 10 to 29.
			yield return new WaitForSeconds(Random.Range(10, 30));

			// Likewise gives an emote id from 1 to 4.
			var motionId = Random.Range(1, 5);
			_player.cachedCharacterAnimation.emote(motionId);

			// Chains a new run and stores its handle, so StopCoroutine in onExit still reaches the
			// next wait.
			_waitAndEmotionCoroutine = _player.StartCoroutine(waitAndEmotion());
		}
	}
}
