/*
 * Crowd-control reactions an entity takes: parry, knockback, knockdown, pause, skill disable,
 * recoil, push back, drag, and both sides of a grab.
 */
using UnityEngine;

namespace Rs2
{
	public interface IUncontrollable
	{
		void parried(BaseEntity attacker);

		/// <summary>
		/// knockedBack, knockedDown, pause, skillDisabled and beDragged return a bool to the
		/// caller; the other methods return nothing.
		/// </summary>
		bool knockedBack(Transform source, float force);

		bool knockedDown(Vector3 source, float height, float force);

		bool pause(float duration, PauseType pauseType);

		bool skillDisabled(float duration);

		void recoil();

		void takenEnabled();

		void takenDisabled();

		/// <summary>
		/// startGrab and stopGrab take the grabber's role, with the grabbee passed in; startTaken
		/// and stopTaken take the grabbed side's role, with the grabber or the grab skill templates
		/// passed in.
		/// </summary>
		void startGrab(BaseCharacter grabbee);

		void stopGrab();

		void activateGrabWeapon();

		void startTaken(BaseCharacter grabber);

		void stopTaken(SkillTemplate grabSkillTemplate, SkillStepTemplate grabStepTemplate);

		void pushBack(Transform source, int damage);

		bool beDragged(BaseEntity puller, float speed, float space);
	}
}
