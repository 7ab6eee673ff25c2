using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Shared vector constants and distances measured on the ground (XZ) plane, where height is
    /// ignored.
    /// </summary>
    public static class Vector
    {
        public static readonly Vector2 zero2 = new Vector2(0f, 0f);
        public static readonly Vector3 zero3 = new Vector3(0f, 0f, 0f);
        public static readonly Vector3 one3 = new Vector3(1f, 1f, 1f);
        public static readonly Vector3 up3 = new Vector3(0f, 1f, 0f);
        public static readonly Vector3 right3 = new Vector3(1f, 0f, 0f);
        public static readonly Vector3 forward3 = new Vector3(0f, 0f, 1f);

        /// <summary>
        /// The vector from "from" to "to" with its height dropped, e.g. (1, 5, 2) to (4, 0, 6)
        /// gives (3, 0, 4).
        /// </summary>
        public static Vector3 getHeadingXZ(Vector3 to, Vector3 from)
        {
            return new Vector3(to.x - from.x, 0f, to.z - from.z);
        }

        public static Vector3 getHeadingXZ(Transform to, Transform from)
        {
            return getHeadingXZ(to.position, from.position);
        }

        public static Vector3 getHeadingXZ(Vector3 to, Transform from)
        {
            return getHeadingXZ(to, from.position);
        }

        public static Vector3 getHeadingXZ(Transform to, Vector3 from)
        {
            return getHeadingXZ(to.position, from);
        }

        /// <summary>
        /// Squared distance on the XZ plane; (1, 5, 2) and (4, 0, 6) give 25.
        /// </summary>
        public static float getSqrDistanceXZ(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dz = a.z - b.z;
            return dx * dx + dz * dz;
        }

        public static float getSqrDistanceXZ(Transform a, Transform b)
        {
            return getSqrDistanceXZ(a.position, b.position);
        }

        public static float getSqrDistanceXZ(Vector3 a, Transform b)
        {
            return getSqrDistanceXZ(a, b.position);
        }

        public static float getSqrDistanceXZ(Transform a, Vector3 b)
        {
            return getSqrDistanceXZ(a.position, b);
        }

        /// <summary>
        /// Distance on the XZ plane; (1, 5, 2) and (4, 0, 6) give 5.
        /// </summary>
        public static float getDistanceXZ(Vector3 a, Vector3 b)
        {
            return Mathf.Sqrt(getSqrDistanceXZ(a, b));
        }

        /// <summary>
        /// The angle in degrees (-180 to 180) that turns "from" onto "to", positive when the turn
        /// goes clockwise looking down the axis, e.g. forward to right about up gives 90.
        /// </summary>
        public static float getSignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            float angle = Vector3.Angle(from, to);
            if (Vector3.Dot(axis, Vector3.Cross(from, to)) < 0f)
            {
                angle = -angle;
            }
            return angle;
        }
    }
}
