// Stand-in for the UniExtensions library's Transform extension methods.
using UnityEngine;

namespace UniExtensions
{
    public static class TransformExtensionMethods
    {
        public static float DistanceTo(this Transform transform, Vector3 position)
        {
            return Vector3.Distance(transform.position, position);
        }
    }
}
