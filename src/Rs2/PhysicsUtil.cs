/*
 * Physics queries that reuse two static 16-slot buffers instead of allocating on every call. Each
 * query clears its buffer, fills it through Unity's NonAlloc API and hands the same array back
 * through the out parameter. Results therefore stay valid only until the next call of the same
 * method.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public static class PhysicsUtil
    {
        #region Field

        /// <summary>
        /// This shared result buffer's length of 16 caps how many colliders one query can report.
        /// </summary>
        static Collider[] _colliders;
        static RaycastHit[] _raycastHits;
        #endregion

        #region Func

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int overlapSphere(out Collider[] colliders, Vector3 position, float radius, int layerMask)
        {
            // Clearing leaves the slots past the returned count null, so stale colliders from an
            // earlier query never show up.
            for (int i = 0, num = _colliders.Length; i < num; ++i)
            {
                _colliders[i] = null;
            }
        
            colliders = _colliders;
            // Only the first returned-count entries are filled, and hits beyond 16 are not
            // reported.
            return Physics.OverlapSphereNonAlloc(position, radius, _colliders, layerMask);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int sphereCastAll(out RaycastHit[] results, Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            for (int i = 0, num = _raycastHits.Length; i < num; ++i) {
                // A ref local resets each struct in place. Assigning to a plain copy would leave
                // the array untouched.
                ref RaycastHit hitInfo = ref _raycastHits[i];
                hitInfo = default;
            }
            
            results = _raycastHits;
            return Physics.SphereCastNonAlloc(origin, radius, direction, _raycastHits, maxDistance,
                layerMask);
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static PhysicsUtil()
        {
            _colliders = new Collider[16];
            _raycastHits = new RaycastHit[16];
        }
    }
}
