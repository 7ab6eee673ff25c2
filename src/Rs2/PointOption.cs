/*
 * Caches the transform and, on Awake, zeroes the pitch and roll of its rotation while keeping the
 * yaw, so getForward returns a horizontal direction.
 */
using UnityEngine;

namespace Rs2
{
    public class PointOption : MonoBehaviour
    {
        public Transform cachedTransform { get; private set; }
        //---------- Awake ----------
        private void Awake()
        {
            cachedTransform = transform;

            var qt = cachedTransform.rotation;
            var vectorXZ = qt.eulerAngles;
            vectorXZ.x = vectorXZ.z = 0f;

            qt.eulerAngles = vectorXZ;
            cachedTransform.rotation = qt;
        }
        //---------- GetMethod ----------
        public Vector3 getForward()
        {
            return cachedTransform.forward;
        }
    }
}
