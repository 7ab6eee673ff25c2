using UnityEngine;

namespace Rs2
{
    public static class Rotation
    {
        public static readonly Quaternion identity = new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Turns point about pivot by the Euler angles in degrees, e.g. (1, 0, 0) about the origin
        /// by (0, 90, 0) gives (0, 0, -1).
        /// </summary>
        public static Vector3 rotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            Vector3 direction = point - pivot;
            direction = Quaternion.Euler(angles) * direction;
            return direction + pivot;
        }
    }
}
