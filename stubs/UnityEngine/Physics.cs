// Stand-in for Unity's physics (the PhysX module). Colliders are world-space shapes taken from their transforms:
// a BoxCollider is an oriented box; a SphereCollider, CapsuleCollider and CharacterController are capsules (a sphere
// is a capsule of zero length). Ray, line and sphere casts and sphere overlaps honour layer masks and triggers; each
// fixed step moves non-kinematic Rigidbodies (gravity, forces, sliding contacts with friction) and sends
// OnCollisionEnter and OnTriggerEnter/Stay/Exit found from the overlaps; CharacterController.Move slides the capsule
// along what it touches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { m_Name = name; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    /// <summary>What OnCollisionEnter is told about the other collider of a contact.</summary>
    public class Collision
    {
        internal Collision(Collider other, Rigidbody body) { collider = other; rigidbody = body; }
        public Collider collider { get; private set; }
        public Rigidbody rigidbody { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> s_All = new List<Collider>();
        bool m_Enabled = true;

        public Collider() { s_All.Add(this); }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public Bounds bounds { get { return WorldShape().Bounds; } }

        /// <summary>Takes part in physics: enabled, on an active object of a loaded scene.</summary>
        internal bool isLive { get { return m_Enabled && !m_Destroyed && m_GameObject != null && !m_GameObject.isAsset && m_GameObject.activeInHierarchy; } }
        internal virtual ColliderShape WorldShape() { return ColliderShape.Box(transform.position, transform.rotation, Vector3.zero); }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override ColliderShape WorldShape()
        {
            return ColliderShape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(Abs(transform.lossyScale), Abs(size)) * 0.5f);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override ColliderShape WorldShape()
        {
            Vector3 c = transform.TransformPoint(center), s = Abs(transform.lossyScale);
            return ColliderShape.Capsule(c, c, radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;
        internal override ColliderShape WorldShape()
        {
            Vector3 c = transform.TransformPoint(center), s = Abs(transform.lossyScale), axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * Mathf.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]), half = Mathf.Max(height * s[direction] * 0.5f - r, 0f);
            axis = transform.rotation * axis * half;
            return ColliderShape.Capsule(c - axis, c + axis, r);
        }
    }

    /// <summary>An upright capsule moved by Move/SimpleMove, sliding along non-trigger colliders.</summary>
    public class CharacterController : Collider
    {
        const float GroundTolerance = 0.02f;
        [NonSerialized] float m_FallSpeed;

        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public bool isGrounded { get; private set; }

        internal override ColliderShape WorldShape()
        {
            Vector3 c = transform.TransformPoint(center), s = Abs(transform.lossyScale);
            float r = radius * Mathf.Max(s.x, s.z), half = Mathf.Max(height * s.y * 0.5f - r, 0f);
            return ColliderShape.Capsule(c - Vector3.up * half, c + Vector3.up * half, r);
        }

        /// <summary>Moves by motion, sliding along what it meets (not itself or its children); says where it was touched.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            var flags = CollisionFlags.None;
            if (!isLive) return flags;
            var obstacles = Physics.Live().Where(e => !e.Trigger && !e.C.transform.IsChildOf(transform)).ToList();
            var start = WorldShape();
            Vector3 moved = Physics.Depenetrate(new[] { start }, obstacles, null);
            moved += Physics.Slide(new[] { start.Moved(moved) }, obstacles, motion,
                (i, o, n) => flags |= n.y > 0.5f ? CollisionFlags.Below : n.y < -0.5f ? CollisionFlags.Above : CollisionFlags.Sides);
            // Standing counts while something lies within a small distance below.
            if ((flags & CollisionFlags.Below) == 0 && motion.y <= 0f)
                Physics.Slide(new[] { start.Moved(moved) }, obstacles, Vector3.down * GroundTolerance, (i, o, n) => { if (n.y > 0.5f) flags |= CollisionFlags.Below; });
            transform.position += moved;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            return flags;
        }

        /// <summary>Moves at speed (units per second, y ignored) plus the gravity gathered while airborne; true when grounded.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            if (isGrounded) m_FallSpeed = 0f;
            m_FallSpeed += Physics.gravity.y * Time.deltaTime;
            Move(new Vector3(speed.x, m_FallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();
        const float MaxAngularVelocity = 7f, Friction = 0.6f;
        Vector3 m_Velocity, m_AngularVelocity, m_Accel, m_AngularAccel;
        bool m_Kinematic, m_Sleeping;

        public Rigidbody() { s_All.Add(this); }

        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get { return m_Kinematic; } set { m_Kinematic = value; m_Sleeping = false; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_Sleeping = false; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; m_Sleeping = false; } }

        /// <summary>Force and Acceleration act over the next fixed step; Impulse and VelocityChange at once. Ignored while kinematic.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_Kinematic) return;
            m_Sleeping = false;
            Vector3 perMass = mode == ForceMode.Force || mode == ForceMode.Impulse ? force / mass : force;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_Accel += perMass;
            else m_Velocity += perMass;
        }

        /// <summary>Like AddForce, for spin; the body's inertia is taken as its mass.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_Kinematic) return;
            m_Sleeping = false;
            Vector3 perMass = mode == ForceMode.Force || mode == ForceMode.Impulse ? torque / mass : torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_AngularAccel += perMass;
            else m_AngularVelocity += perMass;
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

        /// <summary>A push away from the explosion (lowered by upwardsModifier), falling off linearly to nothing at explosionRadius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 p = transform.position;
            float dist = Vector3.Distance(p, explosionPosition);
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float f = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
            AddForce((p - (explosionPosition - Vector3.up * upwardsModifier)).normalized * f, mode);
        }

        /// <summary>Stops the body until a force or a velocity wakes it.</summary>
        public void Sleep() { m_Sleeping = true; m_Velocity = m_AngularVelocity = m_Accel = m_AngularAccel = Vector3.zero; }

        internal void Step(float dt, List<Physics.Entry> live, Dictionary<(int, int), KeyValuePair<Collider, Collider>> before, Dictionary<(int, int), KeyValuePair<Collider, Collider>> touching)
        {
            var own = new List<Physics.Entry>();
            var obstacles = new List<Physics.Entry>();
            foreach (var e in live)
            {
                if (e.Trigger) continue;
                if (!ReferenceEquals(e.Body, this)) obstacles.Add(e);
                else if (!(e.C is CharacterController)) own.Add(e);
            }
            if (m_Sleeping)
            {
                foreach (var p in before) if (own.Any(e => e.C == p.Value.Key)) touching[p.Key] = p.Value;
                return;
            }
            if (useGravity) m_Velocity += Physics.gravity * dt;
            m_Velocity += m_Accel * dt;
            m_AngularVelocity = Vector3.ClampMagnitude(m_AngularVelocity + m_AngularAccel * dt, MaxAngularVelocity);
            m_Accel = m_AngularAccel = Vector3.zero;
            var t = transform;
            if (m_AngularVelocity.sqrMagnitude > 1e-12f)
            {
                t.rotation = Quaternion.AngleAxis(m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg, m_AngularVelocity.normalized) * t.rotation;
                foreach (var e in own) { e.S = e.C.WorldShape(); e.B = e.S.Bounds; }
            }
            var shapes = own.Select(e => e.S).ToArray();
            Action<int, Physics.Entry, Vector3> touch = (i, o, n) => Touch(own[i].C, o.C, n, touching);
            Vector3 moved = Physics.Depenetrate(shapes, obstacles, touch);
            for (int i = 0; i < shapes.Length; i++) shapes[i] = shapes[i].Moved(moved);
            moved += Physics.Slide(shapes, obstacles, m_Velocity * dt, touch);
            t.position += moved;
            foreach (var e in own) { e.S = e.S.Moved(moved); e.B = e.S.Bounds; }
        }

        // A contact takes the velocity into the surface away and slows the sliding by Coulomb friction.
        void Touch(Collider self, Collider other, Vector3 n, Dictionary<(int, int), KeyValuePair<Collider, Collider>> touching)
        {
            var key = Physics.Key(self, other);
            if (!touching.ContainsKey(key)) touching[key] = new KeyValuePair<Collider, Collider>(self, other);
            float vn = Vector3.Dot(m_Velocity, n);
            if (vn >= 0f) return;
            Vector3 vt = m_Velocity - n * vn;
            float f = Friction * -vn;
            m_Velocity = vt.magnitude > f ? vt - vt.normalized * f : Vector3.zero;
            if (m_Velocity.sqrMagnitude == 0f) m_AngularVelocity = Vector3.zero;
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class CharacterJoint : Joint { }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        /// <summary>Distance kept between a moving shape and what it stops against.</summary>
        internal const float Skin = 0.005f;
        static Dictionary<(int, int), KeyValuePair<Collider, Collider>> s_Triggers = new Dictionary<(int, int), KeyValuePair<Collider, Collider>>();
        static Dictionary<(int, int), KeyValuePair<Collider, Collider>> s_Contacts = new Dictionary<(int, int), KeyValuePair<Collider, Collider>>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>Every hit along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
        }

        /// <summary>Sweeps a sphere along the ray; like Unity, colliders the sphere starts in are not hit.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>Colliders touching or inside the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var probe = ColliderShape.Capsule(position, position, radius);
            var reach = probe.Bounds;
            return Live().Where(e => Accepts(e, layerMask, queryTriggerInteraction) && reach.Intersects(e.B) && ColliderShape.Distance(probe, e.S, out _) <= 0f)
                .Select(e => e.C).ToArray();
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        static bool Accepts(Entry e, int mask, QueryTriggerInteraction q)
        {
            return (mask & (1 << e.C.gameObject.layer)) != 0 && !(e.Trigger && q == QueryTriggerInteraction.Ignore);
        }

        // Hits of a ray (radius 0) or a swept sphere, nearest first; shapes the cast starts inside are skipped, as in Unity.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0f) return hits;
            var probe = ColliderShape.Capsule(origin, origin, radius);
            foreach (var e in Live())
            {
                if (!Accepts(e, mask, q)) continue;
                if (radius > 0f ? ColliderShape.Distance(probe, e.S, out _) <= 0f : e.S.Depth(origin) > 1e-5f) continue;
                if (!e.S.Ray(origin, d, radius, out float t, out Vector3 n) || t > maxDistance) continue;
                // The grown box has sharp edges where the swept sphere is round: advance from its entry to the true contact.
                if (radius > 0f && e.S.IsBox)
                {
                    if (!ColliderShape.Sweep(probe.Moved(d * t), e.S, d, maxDistance - t, 0f, out float more, out n)) continue;
                    t += more;
                }
                Vector3 at = origin + d * t;
                hits.Add(new RaycastHit { collider = e.C, point = radius > 0f ? e.S.Closest(at) : at, normal = n, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        /// <summary>A collider taking part this moment, with its world shape and the Rigidbody it belongs to.</summary>
        internal sealed class Entry
        {
            public Collider C;
            public ColliderShape S;
            public Bounds B;
            public Rigidbody Body;
            public bool Trigger, Mover;
        }

        internal static List<Entry> Live()
        {
            Collider.s_All.RemoveAll(c => c.m_Destroyed);
            var list = new List<Entry>();
            foreach (var c in Collider.s_All)
            {
                if (!c.isLive) continue;
                var s = c.WorldShape();
                var body = c.attachedRigidbody;
                list.Add(new Entry { C = c, S = s, B = s.Bounds, Body = body, Trigger = c.isTrigger, Mover = body != null || c is CharacterController });
            }
            return list;
        }

        internal static (int, int) Key(Collider a, Collider b)
        {
            int x = a.m_InstanceID, y = b.m_InstanceID;
            return x < y ? (x, y) : (y, x);
        }

        /// <summary>Pushes the shapes (moving together) out of the obstacles they overlap; returns the push.</summary>
        internal static Vector3 Depenetrate(ColliderShape[] shapes, List<Entry> obstacles, Action<int, Entry, Vector3> onHit)
        {
            Vector3 total = Vector3.zero;
            for (int pass = 0; pass < 4; pass++)
            {
                bool pushed = false;
                for (int i = 0; i < shapes.Length; i++)
                {
                    var s = shapes[i].Moved(total);
                    foreach (var o in obstacles)
                    {
                        if (!s.Bounds.Intersects(o.B)) continue;
                        float d = ColliderShape.Distance(s, o.S, out Vector3 n);
                        if (d >= -1e-4f) continue;
                        total -= n * d;
                        s = s.Moved(-n * d);
                        pushed = true;
                        onHit?.Invoke(i, o, n);
                    }
                }
                if (!pushed) break;
            }
            return total;
        }

        /// <summary>Moves the shapes (together) by motion, stopping at obstacles and sliding along them; returns the displacement.</summary>
        internal static Vector3 Slide(ColliderShape[] shapes, List<Entry> obstacles, Vector3 motion, Action<int, Entry, Vector3> onHit)
        {
            Vector3 moved = Vector3.zero;
            for (int pass = 0; pass < 4 && motion.sqrMagnitude > 1e-12f; pass++)
            {
                float len = motion.magnitude, best = len;
                Vector3 dir = motion / len, bestN = Vector3.zero;
                Entry hit = null;
                int hitShape = -1;
                for (int i = 0; i < shapes.Length; i++)
                {
                    var s = shapes[i].Moved(moved);
                    var reach = s.Bounds;
                    reach.Encapsulate(s.Moved(motion).Bounds);
                    reach.extents += Vector3.one * (2f * Skin);
                    foreach (var o in obstacles)
                        if (reach.Intersects(o.B) && ColliderShape.Sweep(s, o.S, dir, best, Skin, out float t, out Vector3 n) && (hit == null || t < best))
                        {
                            best = t; bestN = n; hit = o; hitShape = i;
                        }
                }
                moved += dir * best;
                if (hit == null) break;
                onHit?.Invoke(hitShape, hit, bestN);
                motion = dir * (len - best);
                motion -= bestN * Vector3.Dot(motion, bestN);
            }
            return moved;
        }

        /// <summary>One fixed step: Rigidbodies move and report new contacts, then trigger pairs are updated.</summary>
        internal static void InternalFixedStep(float dt)
        {
            var live = Live();
            var touching = new Dictionary<(int, int), KeyValuePair<Collider, Collider>>();
            Rigidbody.s_All.RemoveAll(b => b.m_Destroyed);
            foreach (var body in Rigidbody.s_All.ToArray())
            {
                var go = body.gameObject;
                if (!body.isKinematic && go != null && !go.isAsset && go.activeInHierarchy) body.Step(dt, live, s_Contacts, touching);
            }
            var entered = touching.Where(p => !s_Contacts.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            s_Contacts = touching;
            foreach (var p in entered)
            {
                Rigidbody a = p.Key.attachedRigidbody, b = p.Value.attachedRigidbody;
                if (p.Key.isLive) Messages.Send(a != null ? a.gameObject : p.Key.gameObject, "OnCollisionEnter", new Collision(p.Value, b));
                if (p.Value.isLive) Messages.Send(b != null ? b.gameObject : p.Value.gameObject, "OnCollisionEnter", new Collision(p.Key, a));
            }
            UpdateTriggers(Live());
        }

        // Unity's rule: a trigger and another collider report while they overlap and one of them has a Rigidbody (its own
        // or a parent's) or is a CharacterController. A pair whose collider stopped taking part is forgotten without Exit.
        static void UpdateTriggers(List<Entry> live)
        {
            var now = new Dictionary<(int, int), KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < live.Count; i++)
            {
                var a = live[i];
                for (int j = i + 1; j < live.Count; j++)
                {
                    var b = live[j];
                    if (!a.Trigger && !b.Trigger || !a.Mover && !b.Mover) continue;
                    if (a.Body != null && ReferenceEquals(a.Body, b.Body)) continue;
                    if (!a.B.Intersects(b.B) || ColliderShape.Distance(a.S, b.S, out _) > 0f) continue;
                    now[Key(a.C, b.C)] = new KeyValuePair<Collider, Collider>(a.C, b.C);
                }
            }
            var before = s_Triggers;
            s_Triggers = now;
            foreach (var p in now) Notify(p.Value, before.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var p in before)
                if (!now.ContainsKey(p.Key) && p.Value.Key.isLive && p.Value.Value.isLive) Notify(p.Value, "OnTriggerExit");
        }

        static void Notify(KeyValuePair<Collider, Collider> pair, string message)
        {
            Tell(pair.Key, message, pair.Value);
            Tell(pair.Value, message, pair.Key);
        }

        // To the collider's object, and to its Rigidbody's object when that is a parent.
        static void Tell(Collider self, string message, Collider other)
        {
            if (!self.isLive) return;
            var go = self.gameObject;
            var body = self.attachedRigidbody;
            Messages.Send(go, message, other);
            if (body != null && body.gameObject != go) Messages.Send(body.gameObject, message, other);
        }
    }

    /// <summary>
    /// A collider's world shape: an oriented box (centre C, rotation R, half extents E) or a capsule (segment A-B
    /// swept by Radius). Distances come from the closest points of the two cores, found by alternating projection.
    /// </summary>
    internal struct ColliderShape
    {
        public bool IsBox;
        public Vector3 C, E, A, B;
        public Quaternion R, Ri;
        public float Radius;

        public static ColliderShape Box(Vector3 c, Quaternion r, Vector3 e) { return new ColliderShape { IsBox = true, C = c, R = r, Ri = Quaternion.Inverse(r), E = e }; }
        public static ColliderShape Capsule(Vector3 a, Vector3 b, float r) { return new ColliderShape { A = a, B = b, C = (a + b) * 0.5f, R = Quaternion.identity, Ri = Quaternion.identity, Radius = r }; }

        public ColliderShape Moved(Vector3 d) { var s = this; s.C += d; s.A += d; s.B += d; return s; }

        Vector3 Seg(Vector3 p)
        {
            Vector3 ab = B - A;
            float l = Vector3.Dot(ab, ab);
            return l < 1e-12f ? A : A + ab * Mathf.Clamp01(Vector3.Dot(p - A, ab) / l);
        }

        /// <summary>The point of the core (the solid box, or the segment) nearest to p.</summary>
        public Vector3 Core(Vector3 p)
        {
            if (!IsBox) return Seg(p);
            Vector3 l = Ri * (p - C);
            return C + R * new Vector3(Mathf.Clamp(l.x, -E.x, E.x), Mathf.Clamp(l.y, -E.y, E.y), Mathf.Clamp(l.z, -E.z, E.z));
        }

        /// <summary>The point of the shape nearest to p (p itself when inside).</summary>
        public Vector3 Closest(Vector3 p)
        {
            Vector3 q = Core(p), d = p - q;
            float m = d.magnitude;
            return m <= Radius ? p : q + d * (Radius / m);
        }

        /// <summary>How far inside the shape p lies (negative outside).</summary>
        public float Depth(Vector3 p)
        {
            if (!IsBox) return Radius - (p - Seg(p)).magnitude;
            Vector3 l = Ri * (p - C);
            return Mathf.Min(E.x - Mathf.Abs(l.x), Mathf.Min(E.y - Mathf.Abs(l.y), E.z - Mathf.Abs(l.z)));
        }

        /// <summary>Half the length of the shape's shadow on the unit axis w.</summary>
        public float Half(Vector3 w)
        {
            if (!IsBox) return Mathf.Abs(Vector3.Dot(B - A, w)) * 0.5f + Radius;
            return Mathf.Abs(Vector3.Dot(R * Vector3.right, w)) * E.x + Mathf.Abs(Vector3.Dot(R * Vector3.up, w)) * E.y + Mathf.Abs(Vector3.Dot(R * Vector3.forward, w)) * E.z;
        }

        public Bounds Bounds { get { return new Bounds(C, new Vector3(Half(Vector3.right), Half(Vector3.up), Half(Vector3.forward)) * 2f); } }

        /// <summary>First entry of the ray (unit d) into the shape grown by r: distance and outward normal.</summary>
        public bool Ray(Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            if (IsBox)
            {
                // Slabs in the box's own frame; a swept sphere meets the box grown by r on every side.
                Vector3 lo = Ri * (o - C), ld = Ri * d;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float e = E[i] + r;
                    if (Mathf.Abs(ld[i]) < 1e-8f) { if (Mathf.Abs(lo[i]) > e) return false; continue; }
                    float t1 = (-e - lo[i]) / ld[i], t2 = (e - lo[i]) / ld[i];
                    if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    tmax = Mathf.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                if (axis < 0 || tmin < 0f) return false;
                Vector3 ln = Vector3.zero;
                ln[axis] = ld[axis] > 0f ? -1f : 1f;
                t = tmin; n = R * ln;
                return true;
            }
            float rr = Radius + r, best = float.PositiveInfinity;
            SphereRay(o, d, A, rr, ref best);
            SphereRay(o, d, B, rr, ref best);
            Vector3 ab = B - A;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = ab / len, ao = o - A, dp = d - u * Vector3.Dot(d, u), op = ao - u * Vector3.Dot(ao, u);
                float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(op, dp), disc = qb * qb - qa * (Vector3.Dot(op, op) - rr * rr);
                if (qa > 1e-12f && disc >= 0f)
                {
                    float tt = (-qb - Mathf.Sqrt(disc)) / qa, y = Vector3.Dot(ao + d * tt, u);
                    if (tt >= 0f && y >= 0f && y <= len && tt < best) best = tt;
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            t = best;
            Vector3 p = o + d * t;
            n = (p - Seg(p)).normalized;
            return true;
        }

        static void SphereRay(Vector3 o, Vector3 d, Vector3 c, float r, ref float best)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), disc = b * b - (Vector3.Dot(oc, oc) - r * r);
            if (disc < 0f) return;
            float t = -b - Mathf.Sqrt(disc);
            if (t >= 0f && t < best) best = t;
        }

        /// <summary>Gap between two shapes (negative when they overlap) and the unit normal pointing from b to a.</summary>
        public static float Distance(ColliderShape a, ColliderShape b, out Vector3 n)
        {
            Vector3 pa = a.C, pb = b.Core(pa);
            for (int i = 0; i < 24; i++)
            {
                pa = a.Core(pb);
                Vector3 q = b.Core(pa);
                bool done = (q - pb).sqrMagnitude < 1e-12f;
                pb = q;
                if (done) break;
            }
            Vector3 d = pa - pb;
            float m = d.magnitude;
            if (m > 1e-4f) { n = d / m; return m - a.Radius - b.Radius; }
            // The cores overlap: separate along the box axis (world axes for two capsules) where the shadows overlap least.
            float least = float.MaxValue;
            n = Vector3.up;
            for (int i = 0; i < 6; i++)
            {
                var box = i < 3 ? a : b;
                if (!a.IsBox && !b.IsBox ? i >= 3 : !box.IsBox) continue;
                Vector3 w = box.R * (i % 3 == 0 ? Vector3.right : i % 3 == 1 ? Vector3.up : Vector3.forward);
                float s = Vector3.Dot(a.C - b.C, w), o = a.Half(w) + b.Half(w) - Mathf.Abs(s);
                if (o < least) { least = o; n = s < 0f ? -w : w; }
            }
            return -least;
        }

        /// <summary>
        /// How far (up to len) shape a can travel along unit dir before coming within skin of b, by conservative
        /// advancement: the gap is convex along the path, so stepping by gap / closing speed never passes the contact.
        /// False when b is not in the way.
        /// </summary>
        public static bool Sweep(ColliderShape a, ColliderShape b, Vector3 dir, float len, float skin, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.zero;
            for (int i = 0; i < 32; i++)
            {
                float gap = Distance(a.Moved(dir * t), b, out n) - skin, closing = -Vector3.Dot(dir, n);
                if (closing < 1e-4f) return false;
                if (gap <= 1e-4f) return true;
                t += gap / closing;
                if (t > len) return false;
            }
            return true;
        }
    }
}
