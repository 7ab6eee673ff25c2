using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace Rs2
{
    /// <summary>
    /// Positions on the field: points around a character, points snapped to the navigation mesh
    /// or the ground, and shaking of a transform.
    /// </summary>
    public static class Position
    {
        /// <summary>
        /// The point distance ahead of basis after turning angle degrees about the vertical axis
        /// from its facing, at basis height plus height; 0 degrees is straight ahead and 90 is to
        /// the right.
        /// </summary>
        public static Vector3 getDestinationWithoutNavigatablePosition(Transform basis, float angle, float distance, float height)
        {
            Vector3 direction = Quaternion.Euler(0f, angle, 0f) * basis.forward;
            direction.y = 0f;
            direction.Normalize();

            Vector3 destination = basis.position + direction * distance;
            destination.y += height;
            return destination;
        }

        /// <summary>
        /// Same point as getDestinationWithoutNavigatablePosition at basis height, moved onto the
        /// navigation mesh.
        /// </summary>
        public static Vector3 getDestination(Transform basis, float angle, float distance)
        {
            Vector3 destination = getDestinationWithoutNavigatablePosition(basis, angle, distance, 0f);
            return navigatablePosition(destination, distance, -1);
        }

        /// <summary>
        /// A point at exactly maxDistance from center in a random direction on the ground plane.
        /// </summary>
        public static Vector3 getMaxPosition(Vector3 center, float maxDistance)
        {
            float angle = UnityEngine.Random.Range(0f, 360f);
            Vector3 direction = Quaternion.Euler(0f, angle, 0f) * Vector.forward3;
            return center + direction * maxDistance;
        }

        /// <summary>
        /// A random point within radius of center on the ground plane.
        /// </summary>
        public static Vector3 getRandomPosition(Vector3 center, float radius)
        {
            Vector2 offset = UnityEngine.Random.insideUnitCircle * radius;
            return new Vector3(center.x + offset.x, center.y, center.z + offset.y);
        }

        /// <summary>
        /// The nearest point of the navigation mesh within maxDistance in the given areas (-1 for
        /// all), or position itself when none is that close.
        /// </summary>
        public static Vector3 navigatablePosition(Vector3 position, float maxDistance, int areaMask = -1)
        {
            NavMeshHit hit;
            if (NavMesh.SamplePosition(position, out hit, maxDistance, areaMask))
            {
                return hit.position;
            }
            return position;
        }

        public static bool isNavigatablePosition(Vector3 position, float maxDistance, int areaMask)
        {
            NavMeshHit hit;
            return NavMesh.SamplePosition(position, out hit, maxDistance, areaMask);
        }

        /// <summary>
        /// The ground below position: a ray cast down on layerMask from height above it, up to
        /// maxDistance long. Without ground, position itself.
        /// </summary>
        public static Vector3 raycastToGround(Vector3 position, int layerMask, float height, float maxDistance)
        {
            RaycastHit hit;
            Vector3 origin = new Vector3(position.x, position.y + height, position.z);
            if (Physics.Raycast(origin, Vector3.down, out hit, maxDistance, layerMask))
            {
                return hit.point;
            }
            return position;
        }

        /// <summary>
        /// True when ground on layerMask lies at most tolerance below position, looking down at
        /// most maxDistance.
        /// </summary>
        public static bool isGrounded(Vector3 position, int layerMask, float maxDistance, float tolerance)
        {
            RaycastHit hit;
            if (!Physics.Raycast(position, Vector3.down, out hit, maxDistance, layerMask))
            {
                return false;
            }
            return hit.distance <= tolerance;
        }

        /// <summary>
        /// Moves target randomly by up to amount on every axis each frame for duration seconds,
        /// then puts it back and calls finished.
        /// </summary>
        public static IEnumerator shake(Transform target, float amount, float duration, Action finished)
        {
            Vector3 origin = target.localPosition;
            float endTime = Time.time + duration;
            while (Time.time < endTime)
            {
                target.localPosition = origin + UnityEngine.Random.insideUnitSphere * amount;
                yield return null;
            }
            target.localPosition = origin;

            if (finished != null)
            {
                finished();
            }
        }

        /// <summary>
        /// Same as shake, on the screen plane (x and y) only, for GUI objects.
        /// </summary>
        public static IEnumerator shake2D(Transform target, float amount, float duration, Action finished)
        {
            Vector3 origin = target.localPosition;
            float endTime = Time.time + duration;
            while (Time.time < endTime)
            {
                Vector2 offset = UnityEngine.Random.insideUnitCircle * amount;
                target.localPosition = new Vector3(origin.x + offset.x, origin.y + offset.y, origin.z);
                yield return null;
            }
            target.localPosition = origin;

            if (finished != null)
            {
                finished();
            }
        }
    }
}
