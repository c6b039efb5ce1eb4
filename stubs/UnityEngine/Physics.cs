// Stand-in for Unity's physics (not Unity itself): colliders are axis-aligned boxes; there is no
// solver and no push-out: a moving body falls with gravity and only stops at a static collider's
// face. Queries and contact messages work over those boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null)
                    {
                        return r;
                    }
                }
                return null;
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        public override Bounds bounds
        {
            get
            {
                Vector3 c = transform.position + transform.rotation * center;
                // Unlike Unity, this capsule always stands along the y axis, and neither the
                // rotation of that axis nor transform scale changes its box.
                return new Bounds(c, new Vector3(radius, Math.Max(height * 0.5f, radius), radius) * 2f);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Quaternion q = transform.rotation;
                Vector3 a = q * new Vector3(size.x, 0, 0), b = q * new Vector3(0, size.y, 0), c = q * new Vector3(0, 0, size.z);
                Vector3 s = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
                // Transform scale is ignored here, unlike Unity, whose collider bounds grow with
                // the object's scale.
                return new Bounds(transform.position + q * center, s);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 centerOfMass;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        internal Vector3? moveTo;

        // Mass 1: a force changes the velocity by force * deltaTime.
        public void AddForce(Vector3 force) { velocity += force * Time.deltaTime; }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

        // The body moves there in the next physics step.
        public void MovePosition(Vector3 p) { moveTo = p; }
        /// <summary>
        /// This stub never lets a body sleep and WakeUp does nothing, while Unity puts resting
        /// bodies to sleep.
        /// </summary>
        public bool IsSleeping() { return false; }
        public void WakeUp() { }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        internal static IEnumerable<Collider> Colliders()
        {
            return Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
        }

        static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Colliders().Where(c => InMask(c, layerMask) && (c.bounds.ClosestPoint(position) - position).magnitude <= radius).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }

        /// <summary>
        /// The default mask here is every layer, whereas Unity's Raycast defaults to
        /// DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            return Nearest(Sweep(ray.origin, Vector3.zero, ray.direction, maxDistance, layerMask), out hit);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            return Nearest(CapsuleCastAll(point1, point2, radius, direction, maxDistance, layerMask), out hit);
        }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            Vector3 min = new Vector3(Math.Min(point1.x, point2.x), Math.Min(point1.y, point2.y), Math.Min(point1.z, point2.z)) - Vector3.one * radius;
            Vector3 max = new Vector3(Math.Max(point1.x, point2.x), Math.Max(point1.y, point2.y), Math.Max(point1.z, point2.z)) + Vector3.one * radius;
            // Unlike Unity, the capsule is swept as the box around it, so its corners can report
            // hits that a real capsule would miss.
            return Sweep((min + max) * 0.5f, (max - min) * 0.5f, direction.normalized, maxDistance, layerMask);
        }

        static bool Nearest(RaycastHit[] hits, out RaycastHit hit)
        {
            hit = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        // Moves a box of the given half size from origin along dir; colliders it starts inside are
        // skipped, as Unity does.
        static RaycastHit[] Sweep(Vector3 origin, Vector3 half, Vector3 dir, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if (!InMask(c, layerMask))
                {
                    continue;
                }
                Bounds b = c.bounds;
                b.extents += half;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = 0;
                bool inside = true;
                for (int i = 0; i < 3; i++)
                {
                    float o = Get(origin, i), d = Get(dir, i), lo = Get(b.min, i), hi = Get(b.max, i);
                    inside &= o > lo && o < hi;
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi)
                        {
                            exit = -1f;
                        }
                        continue;
                    }
                    float t0 = (lo - o) / d, t1 = (hi - o) / d;
                    if (t0 > t1)
                    {
                        float t = t0;
                        t0 = t1;
                        t1 = t;
                    }
                    if (t0 > enter)
                    {
                        enter = t0;
                        axis = i;
                    }
                    exit = Math.Min(exit, t1);
                }
                if (inside || enter > exit || enter < -1e-4f || enter > maxDistance)
                {
                    continue;
                }
                enter = Math.Max(enter, 0f);
                Vector3 normal = Vector3.zero;
                Set(ref normal, axis, -Math.Sign(Get(dir, axis)));
                hits.Add(new RaycastHit { collider = c, distance = enter, normal = normal, point = c.bounds.ClosestPoint(origin + dir * enter) });
            }
            return hits.ToArray();
        }

        internal static float Get(Vector3 v, int i) { return i == 0 ? v.x : (i == 1 ? v.y : v.z); }

        static void Set(ref Vector3 v, int i, float f)
        {
            if (i == 0) v.x = f;
            else if (i == 1) v.y = f;
            else v.z = f;
        }

        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        internal static void Reset()
        {
            touching.Clear();
        }

        // One physics step: bodies fall and move, then overlapping pairs get their messages.
        internal static void Step()
        {
            List<Collider> all = Colliders().ToList();
            List<Collider> statics = all.Where(s => !s.isTrigger && s.attachedRigidbody == null).ToList();
            foreach (Rigidbody r in Host.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.rigidbody).Where(r => r != null).ToList())
            {
                if (!r.isKinematic && r.useGravity)
                {
                    r.velocity += gravity * Time.deltaTime;
                }
                Vector3 move = (r.moveTo.HasValue ? r.moveTo.Value - r.position : Vector3.zero) + (r.isKinematic ? Vector3.zero : r.velocity * Time.deltaTime);
                r.moveTo = null;
                List<Collider> own = all.Where(c => !c.isTrigger && c.gameObject == r.gameObject).ToList();
                for (int i = 0; i < 3 && !r.isKinematic; i++)
                {
                    float d = Get(move, i);
                    foreach (Collider c in own)
                    {
                        foreach (Collider s in statics)
                        {
                            d = Stop(c.bounds, s.bounds, i, d, r);
                        }
                    }
                    Set(ref move, i, d);
                    r.transform.position += Axis(i) * d;
                }
                if (r.isKinematic)
                {
                    r.transform.position += move;
                }
            }
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            List<Tuple<bool, Action>> messages = new List<Tuple<bool, Action>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || !a.bounds.Intersects(b.bounds))
                    {
                        continue;
                    }
                    Tuple<Collider, Collider> key = Tuple.Create(a, b);
                    now.Add(key);
                    bool enter = !touching.Contains(key);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (enter)
                        {
                            // Triggers only get enter and exit here: unlike Unity, no
                            // OnTriggerStay is sent while a pair keeps overlapping.
                            messages.Add(Tuple.Create(false, (Action)(() => Send(a, b, "OnTriggerEnter"))));
                        }
                    }
                    else
                    {
                        // Here a kinematic body still gets collision messages against a static
                        // collider or another kinematic body, while Unity sends them only when one
                        // side has a non-kinematic rigidbody.
                        messages.Add(Tuple.Create(true, (Action)(() => Send(a, b, enter ? "OnCollisionEnter" : "OnCollisionStay"))));
                    }
                }
            }
            foreach (Tuple<Collider, Collider> key in touching.Where(k => !now.Contains(k)))
            {
                Collider a = key.Item1, b = key.Item2;
                // As in Unity, a collider that was disabled, deactivated or destroyed sends no exit.
                if (all.Contains(a) && all.Contains(b))
                {
                    bool trigger = a.isTrigger || b.isTrigger;
                    messages.Add(Tuple.Create(!trigger, (Action)(() => Send(a, b, trigger ? "OnTriggerExit" : "OnCollisionExit"))));
                }
            }
            touching = now;
            // As in Unity, trigger messages go before collision messages.
            foreach (Tuple<bool, Action> m in messages.OrderBy(m => m.Item1))
            {
                m.Item2();
            }
        }

        static Vector3 Axis(int i) { return i == 0 ? Vector3.right : (i == 1 ? Vector3.up : Vector3.forward); }

        // No push-out, but a body's move stops at the face of a collider without a rigidbody that it
        // would otherwise enter; the body's velocity along that axis stops too.
        static float Stop(Bounds a, Bounds b, int axis, float d, Rigidbody r)
        {
            for (int j = 0; j < 3; j++)
            {
                if (Get(a.max, j) <= Get(b.min, j) + 1e-4f || Get(b.max, j) <= Get(a.min, j) + 1e-4f)
                {
                    if (j != axis)
                    {
                        return d;
                    }
                }
                else if (j == axis)
                {
                    return d;
                }
            }
            float limit = d > 0 ? Math.Max(0f, Get(b.min, axis) - Get(a.max, axis)) : Math.Min(0f, Get(b.max, axis) - Get(a.min, axis));
            if (Math.Abs(limit) < Math.Abs(d) && (d > 0) == (Get(b.center, axis) > Get(a.center, axis)))
            {
                Vector3 v = r.velocity;
                Set(ref v, axis, 0f);
                r.velocity = v;
                return limit;
            }
            return d;
        }

        static void Send(Collider a, Collider b, string message)
        {
            bool trigger = message.StartsWith("OnTrigger");
            a.gameObject.SendMessage(message, trigger ? (object)b : Contact(a, b), SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage(message, trigger ? (object)a : Contact(b, a), SendMessageOptions.DontRequireReceiver);
        }

        // The contact seen by self: the point of the other's box nearest self's centre, and the
        // normal of the other's face nearest that point (x and y faces: the game is 2.5D).
        static Collision Contact(Collider self, Collider other)
        {
            Bounds b = other.bounds;
            Vector3 p = b.ClosestPoint(self.bounds.center);
            Vector3[] normals = { Vector3.up, Vector3.down, Vector3.right, Vector3.left };
            float[] gaps = { b.max.y - p.y, p.y - b.min.y, b.max.x - p.x, p.x - b.min.x };
            int best = Array.IndexOf(gaps, gaps.Min());
            return new Collision { collider = other, contacts = new[] { new ContactPoint { point = p, normal = normals[best] } } };
        }
    }
}
