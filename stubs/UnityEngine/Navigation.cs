// Stand-in for Unity's navigation (NavMesh, NavMeshAgent, NavMeshObstacle and their query types), plain: the host
// registers the walkable triangles a bake would produce; queries find the nearest point on them; a path is the straight
// line between two points of one connected walkable region; an agent walks that line at its speed on the mesh's ground.
// The types live in namespace UnityEngine because the scripts use them without `using UnityEngine.AI`.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position;
        /// <summary>Not computed (always zero), as in Unity.</summary>
        public Vector3 normal;
        public float distance;
        public bool hit;
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
        public int[] areas;
    }

    public class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners { get { return m_Corners; } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>How far off the mesh a path end or an agent may be and still count as on it (about an agent's height).</summary>
        internal const float kQueryRadius = 2f;

        static readonly List<Vector3> s_Vertices = new List<Vector3>();
        static readonly List<int> s_Indices = new List<int>();
        static readonly Dictionary<(long, long, long), int> s_Weld = new Dictionary<(long, long, long), int>();
        static int[] s_Region;

        /// <summary>
        /// The bake's side (host, scene authoring): adds walkable triangles (three indices into vertices each).
        /// Vertices at the same place are one vertex, so triangles that touch form one connected region.
        /// </summary>
        public static void AddWalkable(Vector3[] vertices, int[] indices)
        {
            var map = new int[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                var v = vertices[i];
                var key = ((long)Math.Round(v.x * 1000), (long)Math.Round(v.y * 1000), (long)Math.Round(v.z * 1000));
                if (!s_Weld.TryGetValue(key, out map[i]))
                {
                    map[i] = s_Weld[key] = s_Vertices.Count;
                    s_Vertices.Add(v);
                }
            }
            foreach (int i in indices) s_Indices.Add(map[i]);
            s_Region = null;
        }

        /// <summary>The bake's side (host): removes every walkable triangle. StandIn.Reset leaves the navmesh alone.</summary>
        public static void ClearWalkable()
        {
            s_Vertices.Clear();
            s_Indices.Clear();
            s_Weld.Clear();
            s_Region = null;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
            if ((areaMask & 1) == 0 || !Nearest(sourcePosition, -1, maxDistance, out var point, out _)) return false;
            hit = new NavMeshHit { position = point, distance = Vector3.Distance(sourcePosition, point), hit = true };
            return true;
        }

        /// <summary>
        /// Complete: both ends lie on the mesh in one region, corners are the two points. Partial: the target lies in
        /// another region, the path ends at the source region's point nearest the target. Invalid: an end is off the mesh.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new Vector3[0];
            path.status = NavMeshPathStatus.PathInvalid;
            if ((areaMask & 1) == 0 || !Nearest(sourcePosition, -1, kQueryRadius, out var from, out int fromTri)
                || !Nearest(targetPosition, -1, kQueryRadius, out var to, out int toTri))
                return false;
            var region = Regions();
            path.status = NavMeshPathStatus.PathComplete;
            if (region[fromTri] != region[toTri])
            {
                Nearest(targetPosition, region[fromTri], float.PositiveInfinity, out to, out _);
                path.status = NavMeshPathStatus.PathPartial;
            }
            path.m_Corners = new[] { from, to };
            return true;
        }

        public static NavMeshTriangulation CalculateTriangulation()
        {
            return new NavMeshTriangulation { vertices = s_Vertices.ToArray(), indices = s_Indices.ToArray(), areas = new int[s_Indices.Count / 3] };
        }

        /// <summary>Nearest point within maxDistance on the triangles (of one region, or all when region is -1).</summary>
        internal static bool Nearest(Vector3 p, int region, float maxDistance, out Vector3 point, out int triangle)
        {
            point = Vector3.zero;
            triangle = -1;
            float best = maxDistance * maxDistance;
            int[] regions = region < 0 ? null : Regions();
            for (int t = 0; t * 3 + 2 < s_Indices.Count; t++)
            {
                if (regions != null && regions[t] != region) continue;
                var q = ClosestOnTriangle(p, s_Vertices[s_Indices[t * 3]], s_Vertices[s_Indices[t * 3 + 1]], s_Vertices[s_Indices[t * 3 + 2]]);
                float d = (q - p).sqrMagnitude;
                if (d <= best) { best = d; point = q; triangle = t; }
            }
            return triangle >= 0;
        }

        /// <summary>The connected region of each triangle: triangles sharing a vertex are connected.</summary>
        static int[] Regions()
        {
            if (s_Region != null) return s_Region;
            var parent = new int[s_Vertices.Count];
            for (int i = 0; i < parent.Length; i++) parent[i] = i;
            int Find(int v) { while (parent[v] != v) v = parent[v] = parent[parent[v]]; return v; }
            for (int i = 0; i + 2 < s_Indices.Count; i += 3)
            {
                parent[Find(s_Indices[i + 1])] = Find(s_Indices[i]);
                parent[Find(s_Indices[i + 2])] = Find(s_Indices[i]);
            }
            var region = new int[s_Indices.Count / 3];
            for (int t = 0; t < region.Length; t++) region[t] = Find(s_Indices[t * 3]);
            return s_Region = region;
        }

        static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0 && d2 <= 0) return a;
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0 && d4 <= d3) return b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0 && d5 <= d6) return c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            float denom = 1f / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        /// <summary>Degrees per second the agent turns towards its direction of travel.</summary>
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;

        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] bool m_HasPath;
        [NonSerialized] bool m_IsStopped;
        [NonSerialized] Vector3 m_Velocity;

        public Vector3 destination { get { return m_Destination; } set { SetDestination(value); } }
        public bool isStopped { get { return m_IsStopped; } set { m_IsStopped = value; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        /// <summary>Distance left along the (straight) path; 0 without a path.</summary>
        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }
        public bool isOnNavMesh { get { return isActiveAndEnabled && NavMesh.Nearest(transform.position, -1, NavMesh.kQueryRadius, out _, out _); } }

        /// <summary>Paths from the agent to target (to the nearest reachable point when the target's region differs).</summary>
        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            var path = new NavMeshPath();
            if (!NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, path)) return false;
            m_Destination = path.corners[path.corners.Length - 1];
            m_HasPath = true;
            return true;
        }

        void OnDisable()
        {
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        /// <summary>Called by the frame loop after Update: every enabled agent on an active object walks its path.</summary>
        internal static void InternalStep(float dt)
        {
            if (dt <= 0) return;
            foreach (var o in FindAll(typeof(NavMeshAgent), false))
            {
                var agent = (NavMeshAgent)o;
                if (agent.enabled) agent.Move(dt);
            }
        }

        void Move(float dt)
        {
            m_Velocity = Vector3.zero;
            if (!m_HasPath || m_IsStopped) return;
            Vector3 pos = transform.position, to = m_Destination - pos;
            float dist = to.magnitude;
            if (dist <= stoppingDistance) return;
            Vector3 next = speed * dt >= dist ? m_Destination : pos + to * (speed * dt / dist);
            if (NavMesh.Nearest(next, -1, NavMesh.kQueryRadius, out var ground, out _)) next = ground;
            if (next == m_Destination) m_HasPath = false;
            m_Velocity = (next - pos) / dt;
            transform.position = next;
            var flat = new Vector3(to.x, 0, to.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        /// <summary>State only: the plain navmesh is not carved.</summary>
        public bool carving { get; set; }
    }
}

namespace UnityEngine.AI
{
    // Only makes the namespace exist for `using UnityEngine.AI;` (an empty namespace is not emitted into the assembly).
    // The NavMesh types stay in UnityEngine, so nothing here can make them ambiguous.
    static class NamespaceMarker { }
}
