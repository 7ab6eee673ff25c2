/*
 * Particle that attaches to a character's equipment, targeting the transform and offset of one
 * part, then starts playing.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class AttachableParticle : Particle
	{
		/// <summary>
		/// Chooses which equipment part supplies both the transform and the offset used in
		/// attachTo.
		/// </summary>
		public EntityPart.Value entityPart;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AttachableParticle()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void attachTo(CharacterEquipment equipment, bool shouldFollowRotation = true)
		{
			Transform transform = equipment.getEffectTransform(this.entityPart);
			Vector3 targetOffset = equipment.getEffectOffset(this.entityPart);
			base.setTarget(transform, targetOffset, shouldFollowRotation);
			base.play();
		}
	}
}
