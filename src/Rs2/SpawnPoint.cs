/*
 * Marks a spawn location with a radius. It returns a random position around the location, adjusted
 * by Position.navigatablePosition, and a rotation that either comes from the marker or faces a
 * given point.
 */
using UnityEngine;

namespace Rs2
{
    public class SpawnPoint : MonoBehaviour
    {
        
        public EntityType.Value entityType;


        public float spawnRadius;


        private Transform _transform;

        
        private void Awake()
        {
            this._transform = base.transform;
            Quaternion rotation = this._transform.rotation;
            Vector3 eulerAngles = rotation.eulerAngles;
            // Clears pitch and roll and keeps only yaw, so getSpawnRotation yields an upright
            // heading.
            float x = eulerAngles.z = 0f;
            eulerAngles.x = x;
            rotation.eulerAngles = eulerAngles;
            this._transform.rotation = rotation;
        }


        public Vector3 getSpawnPosition()
        {
            Vector3 position = Position.getRandomPosition(this._transform.position, this.spawnRadius);
            return Position.navigatablePosition(position, 5f, -1);
        }


        public Quaternion getSpawnRotation()
        {
            return this._transform.rotation;
        }


        public Quaternion getSpawnRotationTo(Vector3 position)
        {
            // Includes any height difference, so a target above or below the spawn point gives a
            // tilted rotation.
            return Quaternion.LookRotation(position - this._transform.position);
        }
    }
}
