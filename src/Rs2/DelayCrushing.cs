/*
 * While attached, this widens the sphere collider of the equipment's weapon item for entityPart to
 * colliderRadius, and puts the saved radius back when the particle is disabled.
 */
using UnityEngine;

namespace Rs2
{
	public class DelayCrushing : AttachableParticle {

		public float colliderRadius;

		WeaponItem _weaponItem;
		float _oldRadius;

		protected override void OnDisable() {

			base.OnDisable();

			// No weapon item was found at attach time, so no radius was changed.
			if(_weaponItem == null) return;

			var radiusCollider = _weaponItem.weaponCcollider as SphereCollider;
			radiusCollider.radius = _oldRadius;

		}

		public override void attachTo(CharacterEquipment equipment, bool shouldFollowRotation) {

			base.attachTo(equipment, shouldFollowRotation);

			_weaponItem = equipment.getWeaponItem(entityPart);
			if(_weaponItem == null) return;

			var radiusCollider = _weaponItem.weaponCcollider as SphereCollider;

			// The original radius is kept so OnDisable can restore it.
			_oldRadius = radiusCollider.radius;
			radiusCollider.radius = colliderRadius;

		}

	} // end of DelayCrushing
} // end of namespace
