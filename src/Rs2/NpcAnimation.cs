/*
 * Sets two NPC-specific animator parameters on the inherited animator; the parameter names are
 * hashed once into static IDs.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class NpcAnimation : CharacterAnimation
    {
        private static readonly int vGrabberJob = Animator.StringToHash("GrabberJob");
        private static readonly int vSmoothCombo = Animator.StringToHash("SmoothCombo");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NpcAnimation()
        {
        }

        /// <summary>
        /// The job value is cast to byte and stored as the animator's integer parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setGrabberJob(JobType.Value job)
        {
            _animator.SetInteger(vGrabberJob, (byte) job);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSmoothCombo(bool on)
        {
            _animator.SetBool(vSmoothCombo, on);
        }
    }
}
