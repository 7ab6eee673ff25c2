/*
 * Drives a character through a knockback. Entering stops movement, turns the knockback animation
 * on and cancels any skill. Each update then lowers the knockback speed until the movement
 * component reports it done. At that point the animation is turned off, and a coroutine waits for
 * it to finish before calling stopAction, provided the character is alive and still knocked back.
 */
using System.Collections;

namespace Rs2
{
	public class CharacterKnockBackState : CharacterState
	{
		private bool _isMoving;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override CharacterState.Code getCode()
		{
			return CharacterState.Code.knockBack;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void onEnter()
		{
			_isMoving = true;
			knockBack(true);
			owner.cachedCharacterSkill.cancelSkill();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void onExit()
		{
			// The knockback is undone here only if onUpdate has not already done it, so leaving
			// the state early still stops the animation.
			if (_isMoving)
			{
				knockBack(false);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void onUpdate()
		{
			if (!_isMoving)
			{
				return;
			}
			if (owner.cachedCharacterMovement.decreaseKnockBackSpeed())
			{
				_isMoving = false;
				knockBack(false);
				owner.StartCoroutine(doWaitRestore());
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void knockBack(bool on)
		{
			owner.cachedCharacterMovement.stop();
			owner.cachedCharacterAnimation.knockBack(on);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IEnumerator doWaitRestore()
		{
			yield return null;
			while (owner.cachedCharacterAnimation.isKnockingBack())
			{
				yield return null;
			}
			// The coroutine runs on the owner and outlives this state, so the state check keeps it
			// from ending a newer state entered while waiting.
			if (!owner.isDead() && owner.currentState.isKnockingBack())
			{
				owner.stopAction();
			}
		}
	}
}
