/*
 * Relays animation events and root motion from the Animator on the same GameObject to subscribers
 * as C# events. Unity calls the public methods by name when animation clips fire their events, and
 * calls OnAnimatorMove for root motion. Each method raises its matching event only when that event
 * has subscribers. Shoot, attack begin and end, and spell begin and end are dropped unless
 * enableSkillEvent(true) has been called first. The gate does not cover attack-end's costume-shop
 * event or the combo end.
 */
using UnityEngine;

namespace Rs2
{
	[Beebyte.Obfuscator.Skip]
	public class MecanimEventCallback : MonoBehaviour
	{
		public delegate void AnimatorMoveDelegate(Vector3 deltaPosition, Quaternion rotation);
		public delegate void AnimatorDownDelegate();
		public delegate void AnimatorShowWeaponDelegate(EntityPart.Value entityPart);
		public delegate void AnimatorHideWeaponDelegate(EntityPart.Value entityPart);
		public delegate void AnimatorSwapWeaponDelegate(EntityPart.Value entityPart);
		public delegate void AnimatorShootDelegate(EntityPart.Value entityPart);
		public delegate void AnimatorAttackBeginDelegate(EntityPart.Value entityPart);
		public delegate void AnimatorAttackEndDelegate(EntityPart.Value entityPart);
		public delegate void AnimatorSpellBeginDelegate();
		public delegate void AnimatorSpellEndDelegate();
		public delegate void AnimatorCostumeShopAttackEndDelegate();
		public delegate void AnimatorSkillByGrabDelegate();
		public delegate void AnimatorSelectTargetDelegate();
		public delegate void ThreatMarkerDelegate(string args);

		public delegate void PlayEffectDelegate(string args);
		public delegate void PlaySoundDelegate(string groupName);
		public delegate void PlayVictoryVoicecDelegate();

		public delegate void CameraZoomBeginDelegate(string args);
		public delegate void CameraZoomEndDelegate(string args);
		public delegate void CameraShakeDelegate(string args);

		public delegate void CreateMotionEndDelegate();

		/// <summary>
		/// Set once in Awake. An Animator must be on the same GameObject, or OnAnimatorMove fails
		/// as soon as anything subscribes to eventAnimationMoved.
		/// </summary>
		private Animator _animator = null;

		/// <summary>
		/// Starts false, so skill-related events stay silent until enableSkillEvent(true) is
		/// called.
		/// </summary>
		private bool _isSkillEventEnabled = false;

		public event AnimatorMoveDelegate eventAnimationMoved;
		public event AnimatorDownDelegate eventAnimationFootDown;
		public event AnimatorShowWeaponDelegate eventAnimationShowWeapon;
		public event AnimatorHideWeaponDelegate eventAnimationHideWeapon;
		public event AnimatorSwapWeaponDelegate eventAnimationSwapWeapon;
		public event AnimatorShootDelegate eventAnimationShot;
		public event AnimatorAttackBeginDelegate eventAnimationAttackBegin;

		public event AnimatorAttackEndDelegate eventAnimationAttackEnd;

		public event AnimatorSpellBeginDelegate eventAnimationSpellBegin;

		public event AnimatorSpellEndDelegate eventAnimationSpellEnd;

		public event AnimatorCostumeShopAttackEndDelegate eventAnimationCostumeShopAttackEnd;

		public event AnimatorSkillByGrabDelegate eventAnimationSkillByGrab;

		public event AnimatorSelectTargetDelegate eventAnimationSelectTarget;

		public event ThreatMarkerDelegate eventThreatMarker;

		// Effect
		public event PlayEffectDelegate eventPlayEffect;

		// Sound
		public event PlaySoundDelegate eventPlaySound;

		public event PlayVictoryVoicecDelegate eventPlayVictoryVoice;

		// Camera
		public event CameraZoomBeginDelegate eventCameraZoomBegin;

		public event CameraZoomEndDelegate eventCameraZoomEnd;

		public event CameraShakeDelegate eventCameraShake;

		public event CreateMotionEndDelegate eventCreateMotionEnd;

		private void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		/// <summary>
		/// Because this Unity callback is defined, the Animator no longer applies root motion
		/// itself, so subscribers must move the object. It passes the per-frame position delta
		/// together with the absolute root rotation, not a rotation delta.
		/// </summary>
		private void OnAnimatorMove()
		{
			if (eventAnimationMoved != null)
				eventAnimationMoved(_animator.deltaPosition, _animator.rootRotation);
		}

		public void mevFootDown()
		{
			if (eventAnimationFootDown != null)
				eventAnimationFootDown();
		}

		/// <summary>
		/// The animation event's int parameter is cast straight to EntityPart.Value with no range
		/// check. For example, 2 becomes whichever member has the value 2, or an unnamed value if
		/// none does. The hide and swap handlers below work the same way.
		/// </summary>
		public void mevShowWeapon(int param1)
		{
			if (eventAnimationShowWeapon != null)
				eventAnimationShowWeapon((EntityPart.Value)param1);
		}

		public void mevHideWeapon(int param1)
		{
			if (eventAnimationHideWeapon != null)
				eventAnimationHideWeapon((EntityPart.Value)param1);
		}

		public void mevSwapWeapon(int param1)
		{
			if (eventAnimationSwapWeapon != null)
				eventAnimationSwapWeapon((EntityPart.Value)param1);
		}

		#region Shot & Attack
		// Shot
		public void mevShoot(int param1)
		{
			// When the gate is off, the event is dropped rather than queued, so turning the gate
			// on later does not replay missed shots.
			if (_isSkillEventEnabled == false)
				return;

			if (eventAnimationShot != null)
				eventAnimationShot((EntityPart.Value)param1);
		}

		// Attack
		public void mevAttackBegin(int param1)
		{
			if (_isSkillEventEnabled == false)
				return;

			if (eventAnimationAttackBegin != null)
				eventAnimationAttackBegin((EntityPart.Value)param1);
		}

		public void mevAttackEnd(int param1)
		{
			// Runs before the gate, so costume-shop listeners hear every attack end even while
			// skill events are disabled. The order matters: moving this below the gate check would
			// silence them.
			if (eventAnimationCostumeShopAttackEnd != null)
				eventAnimationCostumeShopAttackEnd();

			if (_isSkillEventEnabled == false)
				return;

			if (eventAnimationAttackEnd != null)
				eventAnimationAttackEnd((EntityPart.Value)param1);
		}

		/// <summary>
		/// Raises only the costume-shop event and never eventAnimationAttackEnd, whatever the gate
		/// state.
		/// </summary>
		public void mevComboAttackEnd()
		{
			if (eventAnimationCostumeShopAttackEnd != null)
				eventAnimationCostumeShopAttackEnd();
		}
		#endregion Shot & Attack

		#region Spell
		public void mevSpellBegin()
		{
			// Spell begin and end share the same gate, so a spell started while enabled can lose
			// its end event if the gate is turned off mid-clip.
			if (_isSkillEventEnabled == false)
				return;

			if (eventAnimationSpellBegin != null)
				eventAnimationSpellBegin();
		}

		public void mevSpellEnd()
		{
			if (_isSkillEventEnabled == false)
				return;

			if (eventAnimationSpellEnd != null)
				eventAnimationSpellEnd();
		}
		#endregion Spell

		#region Skill By Grab
		/// <summary>
		/// Not gated by _isSkillEventEnabled, unlike the other skill events.
		/// </summary>
		public void mevSkillByGrab()
		{
			if (eventAnimationSkillByGrab != null)
				eventAnimationSkillByGrab();
		}
		#endregion Skill By Grab

		#region Target
		public void mevSelectTarget()
		{
			if (eventAnimationSelectTarget != null)
				eventAnimationSelectTarget();
		}
		#endregion Target

		/// <summary>
		/// The string from the animation event is forwarded unchanged. Parsing it is left to
		/// subscribers, and this applies to the effect and camera handlers too.
		/// </summary>
		public void mevThreatMarker(string args)
		{
			if (eventThreatMarker != null)
				eventThreatMarker(args);
		}

		// Effect
		public void mevPlayEffect(string args)
		{
			if (eventPlayEffect != null)
				eventPlayEffect(args);
		}

		// Sound
		public void mevPlaySound(string groupName)
		{
			// The string parameter is passed on as a group name. No lookup is done here.
			if (eventPlaySound != null)
				eventPlaySound(groupName);
		}

		public void mevPlayVictoryVoice()
		{
			if (eventPlayVictoryVoice != null)
				eventPlayVictoryVoice();
		}

		// Camera
		public void mevCameraZoomBegin(string args)
		{
			if (eventCameraZoomBegin != null)
				eventCameraZoomBegin(args);
		}

		public void mevCameraZoomEnd(string args)
		{
			if (eventCameraZoomEnd != null)
				eventCameraZoomEnd(args);
		}

		public void mevCameraShake(string args)
		{
			if (eventCameraShake != null)
				eventCameraShake(args);
		}

		/// <summary>
		/// Ungated, like the other effect, sound and camera relays.
		/// </summary>
		public void mevCreateMotionEnd()
		{
			if (eventCreateMotionEnd != null)
				eventCreateMotionEnd();
		}

		// 별도로 스킬 이펙트 켜지는 거 방지해서 평키 정리될 수 있게
		public void enableSkillEvent(bool on)
		{
			// This only flips the flag read by mevShoot, mevAttackBegin, mevAttackEnd,
			// mevSpellBegin and mevSpellEnd. It has no effect on events already raised.
			_isSkillEventEnabled = on;
		}
	}
}
