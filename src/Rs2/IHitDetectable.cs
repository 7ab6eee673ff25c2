/*
 * Hit calls from a WeaponItem or from an area skill's templates, each with the GameObject
 * involved.
 */
using UnityEngine;

namespace Rs2
{
	public interface IHitDetectable
	{
		void hitByWeapon(GameObject go, WeaponItem weapon);

		void hitByAoe(GameObject go, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate);
	}
}
