/*
 * Character state that plays the current skill's casting effect and activates TransformController
 * with that skill. When the owner is locally controlled, it fires the stop trigger once the
 * effect's lifetime elapses. onExit releases the effect and cancels any pending wait.
 */
namespace Rs2
{
	using System.Collections;
	using UnityEngine;
	using System.Runtime.CompilerServices;

	public class PlayerTransformState : CharacterTransformState {
		private Coroutine _coroutine;
		private Particle _transformParticle;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onEnter() {
			SkillTemplate currentSkillTemplate;
			float time;
			TransformController transformController;
			base.onEnter();
			// Default wait used when no casting effect is returned; a returned particle's lifeTime
			// replaces it, e.g. 1.5f.
			time = 3f;
			currentSkillTemplate = this.owner.cachedCharacterSkill.currentSkillTemplate;
			this._transformParticle = this.owner.cachedCharacterFx.playCastingEffect(currentSkillTemplate, string.Empty);
			if (this._transformParticle != null) {
				time = this._transformParticle.lifeTime;
			}
			transformController = this.owner.GetComponent<TransformController>();
			transformController.activate(currentSkillTemplate);
			// The stop is scheduled only when shouldControl is true; otherwise _coroutine stays
			// null.
			if (this.owner.shouldControl()) {
				this._coroutine = this.owner.StartCoroutine(this.doWaitTransform(time));
			}
			this.owner.cachedCharacterSkill.transformSkillCasted();
			return;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onExit() {
			base.onExit();
			// The isReleased check keeps an effect from being released twice.
			if (this._transformParticle != null && !this._transformParticle.isReleased()) {
				this._transformParticle.release();
			}
			if (this._coroutine != null) {
				this.owner.StopCoroutine(this._coroutine);
				this._coroutine = null;
			}
			return;
		}

		private IEnumerator doWaitTransform(float transformDuration) {
			yield return new WaitForSeconds(transformDuration);
			this.owner.trigger(CharacterTriggerId.stop);
			// Cleared so a later onExit skips StopCoroutine on a finished routine.
			this._coroutine = null;
		}
	}
}
