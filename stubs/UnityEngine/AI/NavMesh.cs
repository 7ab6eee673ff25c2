// Stand-in for the Unity engine's navigation (UnityEngine.AI): there is no baked mesh, so every point
// is on it and paths are straight lines; an agent walks its path each frame at its speed, up to its
// stopping distance; obstacles hold what is set on them.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2,
    }

    public enum NavMeshObstacleShape
    {
        Capsule = 0,
        Box = 1,
    }

    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        LowQualityObstacleAvoidance = 1,
        MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3,
        HighQualityObstacleAvoidance = 4,
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners
        {
            get { return (Vector3[])m_Corners.Clone(); }
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        /// <summary>With no baked mesh every point is on it: the nearest point is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always a hit at the source point itself, whatever maxDistance or areaMask; Unity
            // returns false when no mesh lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        private static readonly List<NavMeshAgent> s_Agents = new List<NavMeshAgent>();

        private Vector3 m_Destination;

        public NavMeshAgent()
        {
            lock (s_Agents) s_Agents.Add(this);
        }

        public Vector3 velocity { get; private set; }

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool autoBraking { get; set; } = true;
        public int areaMask { get; set; } = -1;
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public bool hasPath { get; private set; }
        public bool pathPending { get { return false; } }

        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
        }

        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; }
        }

        public NavMeshPathStatus pathStatus
        {
            get { return NavMeshPathStatus.PathComplete; }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);
        }

        public void ResetPath()
        {
            hasPath = false;
        }

        public void Move(Vector3 offset)
        {
            // Moves freely here; Unity keeps the agent on the mesh.
            transform.position += offset;
        }

        /// <summary>Halts the agent on its path (a new destination sets it walking again).</summary>
        public void Stop()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        public void Resume()
        {
        }

        /// <summary>Each frame: every active agent with a path walks it.</summary>
        internal static void UpdateAll()
        {
            foreach (NavMeshAgent a in Engine.Undestroyed(s_Agents))
            {
                if (a.isActiveAndEnabled && !a.m_Destroyed) a.Walk(Time.deltaTime);
            }
        }

        /// <summary>Straight to the destination at speed, stopping at the stopping distance; it turns
        /// to the way it walks.</summary>
        private void Walk(float deltaTime)
        {
            Vector3 way = m_Destination - transform.position;
            float distance = way.magnitude;
            if (!hasPath || !updatePosition || speed <= 0f || distance <= stoppingDistance || distance < 1e-4f)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 direction = way / distance;
            transform.position += direction * System.Math.Min(speed * deltaTime, distance - stoppingDistance);
            velocity = direction * speed;
            Vector3 flat = new Vector3(direction.x, 0f, direction.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public NavMeshObstacleShape shape { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }
}
