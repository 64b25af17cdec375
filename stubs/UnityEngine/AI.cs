// Stand-in for Unity's UnityEngine.AI (NavMeshAgent walking straight lines, NavMesh, NavMeshPath, NavMeshObstacle); not the real engine.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }


    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // The path is always the straight two-corner line from source to target, marked
            // complete, with areaMask ignored; Unity searches the baked NavMesh and can return a
            // partial path or false.
            path.m_Corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f, baseOffset;
        public int avoidancePriority = 50, areaMask = NavMesh.AllAreas;
        public bool updatePosition = true, updateRotation = true, isStopped;
        [NonSerialized] bool m_HasPath;
        [NonSerialized] Vector3 m_Destination;
        public Vector3 velocity { get; set; }
        /// <summary>
        /// This only mirrors active and enabled, whereas Unity checks that the agent is actually
        /// placed on a NavMesh.
        /// </summary>
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool hasPath => m_HasPath;
        public Vector3 destination { get => m_HasPath ? m_Destination : transform.position; set => SetDestination(value); }
        public NavMeshPath path { get { var p = new NavMeshPath(); if (m_HasPath) NavMesh.CalculatePath(transform.position, m_Destination, areaMask, p); return p; } }
        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            m_Destination = target; m_HasPath = true;
            return true;
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath p) => NavMesh.CalculatePath(transform.position, targetPosition, areaMask, p);
        public void ResetPath() { m_HasPath = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); return true; }
        public void Move(Vector3 offset) => transform.position += offset;
        public void Stop() => isStopped = true;
        void OnDisable() => ResetPath();
        void Update()
        {
            if (!m_HasPath || isStopped) { velocity = Vector3.zero; return; }
            var pos = transform.position; var to = m_Destination - pos; float dist = to.magnitude;
            if (dist <= stoppingDistance || dist < 1e-4f) { velocity = Vector3.zero; return; }
            float dt = Time.deltaTime;
            float step = Math.Min(speed * dt, dist);
            var dir = to / dist;
            velocity = dt > 0f ? dir * (step / dt) : Vector3.zero;
            if (updatePosition) transform.position = pos + dir * step;
            var flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        public Vector3 center, size = Vector3.one, velocity;
        public float radius = 0.5f, height = 1f, carvingMoveThreshold = 0.1f, carvingTimeToStationary = 0.5f;
    }
}
