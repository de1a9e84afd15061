// Stand-in for the Unity engine's physics, box colliders only: rigidbodies that move by their
// velocities and MovePosition, ray, sphere and box casts, and contact messages. No gravity and no
// collision response.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineStandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public enum ForceMode { Impulse }

    public enum QueryTriggerInteraction { UseGlobal, Collide }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 linearVelocity;
        /// <summary>Radians per second.</summary>
        public Vector3 angularVelocity;
        private Vector3? _movePosition;
        private Quaternion? _moveRotation;

        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;

        /// <summary>Applied at the next physics step.</summary>
        public void MovePosition(Vector3 target) => _movePosition = target;
        public void MoveRotation(Quaternion target) => _moveRotation = target;

        /// <summary>An impulse on a body of mass 1.</summary>
        public void AddForce(Vector3 force, ForceMode mode) => linearVelocity += force;
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque;

        internal void Step(float dt)
        {
            if (_movePosition is Vector3 p) transform.position = p;
            if (_moveRotation is Quaternion r) transform.rotation = r;
            _movePosition = null;
            _moveRotation = null;
            if (isKinematic) return;
            transform.position += linearVelocity * dt;
            float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; }

        internal Collision(GameObject other) { gameObject = other; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        private static readonly HashSet<(int, int)> _ignored = new HashSet<(int, int)>();
        private static Dictionary<(int, int), (Collider, Collider)> _contacts = new Dictionary<(int, int), (Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b) => _ignored.Add(Key(a, b));

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Cast(origin, direction, maxDistance, layerMask, 0f, Vector3.zero, Quaternion.identity).Count > 0;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            First(Cast(ray.origin, ray.direction, maxDistance, layerMask, 0f, Vector3.zero, Quaternion.identity), out hitInfo);

        /// <summary>
        /// The sweep is a ray against each box grown by the radius on every side, so its corners
        /// are square where Unity's swept sphere is rounded. Hits come sorted nearest first, and
        /// boxes the sphere already overlaps at the start are left out, whereas Unity's
        /// SphereCastAll returns them at distance 0 and in no set order.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask = -1) =>
            Cast(ray.origin, ray.direction, maxDistance, layerMask, radius, Vector3.zero, Quaternion.identity).ToArray();

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo,
            Quaternion orientation, float maxDistance, int layerMask) =>
            First(Cast(center, direction, maxDistance, layerMask, 0f, halfExtents, orientation), out hitInfo);

        private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        private static (int, int) Key(Collider a, Collider b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);

        private static IEnumerable<BoxCollider> LiveColliders() => Host.Objects
            .Where(go => go.activeInHierarchy)
            .SelectMany(go => go.GetComponents<BoxCollider>())
            .Where(c => c.enabled);

        /// <summary>The collider's box in world space: centre, unit axes and half extents.</summary>
        private static (Vector3 center, Vector3[] axes, Vector3 half) WorldBox(BoxCollider c)
        {
            Transform t = c.transform;
            Quaternion r = t.rotation;
            Vector3 half = Vector3.Scale(c.size, t.lossyScale) * 0.5f;
            return (t.TransformPoint(c.center), new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                new Vector3(MathF.Abs(half.x), MathF.Abs(half.y), MathF.Abs(half.z)));
        }

        /// <summary>
        /// A ray against each box, grown by the cast's radius or by the cast box's extent along the
        /// box's axes. A ray that starts inside a box does not hit it. Nearest hit first.
        /// </summary>
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            float radius, Vector3 halfExtents, Quaternion orientation)
        {
            Vector3 dir = direction.normalized;
            Vector3[] castAxes = { orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward };
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider c in LiveColliders())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                var box = WorldBox(c);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                Vector3 normal = Vector3.zero;
                bool missed = false;
                for (int i = 0; i < 3 && !missed; i++)
                {
                    Vector3 axis = box.axes[i];
                    float extent = box.half[i] + radius;
                    for (int j = 0; j < 3; j++) extent += MathF.Abs(Vector3.Dot(axis, castAxes[j])) * halfExtents[j];
                    float o = Vector3.Dot(origin - box.center, axis), d = Vector3.Dot(dir, axis);
                    if (MathF.Abs(d) < 1e-8f)
                    {
                        missed = MathF.Abs(o) > extent;
                        continue;
                    }
                    float near = (-MathF.Sign(d) * extent - o) / d, far = (MathF.Sign(d) * extent - o) / d;
                    if (near > enter)
                    {
                        enter = near;
                        normal = axis * -MathF.Sign(d);
                    }
                    exit = MathF.Min(exit, far);
                }
                if (missed || enter < 0f || enter > exit || enter > maxDistance) continue;
                hits.Add(new RaycastHit { point = origin + dir * enter, normal = normal, distance = enter, collider = c });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        /// <summary>Separating-axis test of two boxes; touching faces do not overlap.</summary>
        private static bool Overlap(BoxCollider a, BoxCollider b)
        {
            var p = WorldBox(a);
            var q = WorldBox(b);
            List<Vector3> axes = new List<Vector3>(p.axes.Concat(q.axes));
            foreach (Vector3 u in p.axes)
            {
                foreach (Vector3 v in q.axes) axes.Add(Vector3.Cross(u, v));
            }
            Vector3 between = q.center - p.center;
            foreach (Vector3 axis in axes)
            {
                if (axis.sqrMagnitude < 1e-8f) continue;
                float reach = 0f;
                for (int i = 0; i < 3; i++)
                {
                    reach += MathF.Abs(Vector3.Dot(p.axes[i], axis)) * p.half[i] + MathF.Abs(Vector3.Dot(q.axes[i], axis)) * q.half[i];
                }
                if (MathF.Abs(Vector3.Dot(between, axis)) >= reach - 1e-4f * axis.magnitude) return false;
            }
            return true;
        }

        internal static void Clear()
        {
            _ignored.Clear();
            _contacts.Clear();
        }

        /// <summary>Moves the bodies, then sends the contacts that began and the trigger overlaps that ended.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Host.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Rigidbody>()).ToArray())
            {
                body.Step(dt);
            }

            BoxCollider[] colliders = LiveColliders().ToArray();
            // Only a Rigidbody on the collider's own object counts here, unlike Unity, where a
            // collider on a child of a Rigidbody also belongs to that body.
            bool[] withBody = colliders.Select(c => c.GetComponent<Rigidbody>() != null).ToArray();
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    if (!withBody[i] && !withBody[j]) continue;
                    BoxCollider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || _ignored.Contains(Key(a, b))) continue;
                    if (Overlap(a, b)) now[Key(a, b)] = (a, b);
                }
            }
            // Only OnCollisionEnter, OnTriggerEnter and OnTriggerExit are ever sent; Unity also
            // sends the Stay messages and OnCollisionExit.
            foreach (var pair in now)
            {
                if (_contacts.ContainsKey(pair.Key)) continue;
                var (a, b) = pair.Value;
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, "OnTriggerEnter", b);
                    Notify(b, "OnTriggerEnter", a);
                }
                else
                {
                    Notify(a, "OnCollisionEnter", new Collision(b.gameObject));
                    Notify(b, "OnCollisionEnter", new Collision(a.gameObject));
                }
            }
            foreach (var pair in _contacts)
            {
                var (a, b) = pair.Value;
                if (now.ContainsKey(pair.Key) || !(a.isTrigger || b.isTrigger)) continue;
                Notify(a, "OnTriggerExit", b);
                Notify(b, "OnTriggerExit", a);
            }
            _contacts = now;
        }

        private static void Notify(Collider target, string message, object argument)
        {
            if (target.destroyed || !target.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>()) Host.Send(script, message, argument);
        }
    }
}
