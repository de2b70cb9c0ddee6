// Stand-in for the engine's physics module (UnityEngine): colliders whose world box follows their
// transform (box, sphere, mesh = the box of its mesh), ray casts against their boxes turned with
// their transform and sphere casts against the world boxes (enabled colliders on active objects,
// on a layer of the mask, nearest first), trigger messages for overlapping boxes at each physics
// step, and Rigidbody and joints that only keep their settings. Nothing falls, moves or collides
// by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }
    public enum CollisionDetectionMode { Discrete, Continuous }
    public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePositionZ = 4,
        FreezeRotation = 8,
        FreezeAll = FreezePositionX | FreezePositionY | FreezePositionZ | FreezeRotation
    }

    /// <summary>A set of layers, one bit per layer, as an int.</summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Bits;

        public static implicit operator int(LayerMask mask) => mask.m_Bits;
        public static implicit operator LayerMask(int bits) => new LayerMask { m_Bits = bits };
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;
        public PhysicMaterialCombine frictionCombine;
        public PhysicMaterialCombine bounceCombine;
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;
        public bool isTrigger;
        [NonSerialized] private PhysicMaterial _material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>This collider's own physic material, made when first asked for.</summary>
        public PhysicMaterial material
        {
            get => _material ?? (_material = new PhysicMaterial { name = name + " (material)" });
            set => _material = value;
        }

        /// <summary>The shape's box in the object's own space (a unit cube unless the shape says otherwise).</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>The shape's box in world space, around its eight corners moved by the transform.</summary>
        internal virtual Bounds WorldBox => Boxes.ToWorld(transform, LocalBox);

        /// <summary>Whether queries see this collider: enabled, on an active object.</summary>
        internal bool Live => m_Enabled && !_destroyed && gameObject != null && gameObject.activeInHierarchy;

        /// <summary>The world box; an empty box while the collider is off.</summary>
        public Bounds bounds => Live ? WorldBox : new Bounds();

        public Vector3 ClosestPoint(Vector3 position) => WorldBox.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        // A sphere stays round: its radius grows with the largest axis of the world scale.
        internal override Bounds WorldBox
        {
            get
            {
                var s = transform.lossyScale;
                var r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : base.LocalBox;
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public float distance { get; }

        /// <summary>The transform of the Rigidbody the collider belongs to, else the collider's own.</summary>
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                var body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    /// <summary>A point where two colliders touch; the scripts only keep a list of them, and no contacts are computed here.</summary>
    public struct ContactPoint
    {
    }

    /// <summary>What the collision messages carry; nothing here detects collisions, a test may send one.</summary>
    public class Collision
    {
        public Collision(Collider other) { collider = other; }

        public Collider collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    [DisallowMultipleComponent]
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        /// <summary>Changed by AddForce; nothing moves the body with it.</summary>
        public Vector3 velocity;

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) != 0;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        /// <summary>
        /// The velocity change the push gives: a force acts for one physics step, an impulse at
        /// once. Kinematic bodies take none.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            var change = force / Mathf.Max(mass, 1e-7f);
            if (mode == ForceMode.Force) change *= Time.fixedDeltaTime;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) change.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) change.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) change.z = 0f;
            velocity += change;
        }
    }

    [Serializable]
    public struct JointLimits
    {
        public float min;
        public float max;
        public float bounciness;
        public float bounceMinVelocity;
    }

    // Joints keep how they were set up; no constraint is solved.
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
        public bool autoConfigureConnectedAnchor = true;
        public Vector3 connectedAnchor;
    }

    public class HingeJoint : Joint
    {
        public bool useLimits;
        public JointLimits limits;
    }

    public class SpringJoint : Joint
    {
        public float spring = 10f;
        public float damper = 0.2f;
    }

    public class FixedJoint : Joint { }

    public class ConfigurableJoint : Joint { }

    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast" (layer 2).</summary>
        private const int DefaultRaycastLayers = ~(1 << 2);

        // Every hit of the ray, nearest first; a radius sweeps a sphere (each box grown by it).
        private static IEnumerable<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var box = c.WorldBox;
                box.extents += Vector3.one * radius;
                if (radius == 0f && !(c is SphereCollider)
                        ? Boxes.EnterTurned(c.transform, c.LocalBox, ray, maxDistance, out var distance, out var normal)
                        : Boxes.Enter(ray, box, maxDistance, out distance, out normal))
                    hits.Add(new RaycastHit(c, ray.GetPoint(distance) - normal * radius, normal, distance));
            }
            return hits.OrderBy(h => h.distance);
        }

        private static bool Nearest(IEnumerable<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Raycast(ray, out hitInfo, float.PositiveInfinity);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Nearest(Cast(ray, 0f, maxDistance, layerMask), out hitInfo);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask) =>
            Nearest(Cast(new Ray(origin, direction), Mathf.Max(0f, radius), maxDistance, layerMask), out hitInfo);

        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The trigger messages of a physics step, for each two colliders whose boxes overlap where
        /// one is a trigger and one has a Rigidbody (not the same one): OnTriggerEnter when they
        /// begin to, OnTriggerStay at each step they do, OnTriggerExit when they part. Each side's
        /// object and its Rigidbody's object get them, with the other collider (behaviours past
        /// Start: the engine starts an object before its first physics step).
        /// </summary>
        internal static void SendTriggers()
        {
            var live = Object.FindObjectsOfType<Collider>().Where(c => c.Live).OrderBy(c => c.GetInstanceID()).ToList();
            var bodyOf = new Dictionary<Transform, Rigidbody>();
            Rigidbody BodyOf(Transform t) =>
                t == null ? null : bodyOf.TryGetValue(t, out var b) ? b : bodyOf[t] = t.GetComponent<Rigidbody>() ?? BodyOf(t.parent);
            var bodies = live.Select(c => BodyOf(c.transform)).ToList();
            var boxes = new Bounds?[live.Count];
            Bounds Box(int k) => boxes[k] ??= live[k].WorldBox;
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < live.Count; i++)
                if (bodies[i] != null)
                    for (var j = 0; j < live.Count; j++)
                        if ((bodies[j] == null || j > i) && (live[i].isTrigger || live[j].isTrigger) &&
                            !ReferenceEquals(bodies[i], bodies[j]) && Box(i).Intersects(Box(j)))
                            now.Add(i < j ? (live[i], live[j]) : (live[j], live[i]));
            var receivers = new Dictionary<Collider, List<MonoBehaviour>>();
            void Send((Collider, Collider) pair, string message)
            {
                foreach (var (self, other) in new[] { pair, (pair.Item2, pair.Item1) })
                {
                    if (!receivers.TryGetValue(self, out var list))
                    {
                        var body = BodyOf(self.transform);
                        var objects = body != null && body.gameObject != self.gameObject
                            ? new[] { self.gameObject, body.gameObject } : new[] { self.gameObject };
                        receivers[self] = list = objects.SelectMany(go => go.GetComponents<MonoBehaviour>()).Where(mb => mb._started).ToList();
                    }
                    foreach (var mb in list) Engine.CallMessage(mb, message, other);
                }
            }
            foreach (var pair in now.Where(p => !_touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter");
            foreach (var pair in now) Send(pair, "OnTriggerStay");
            foreach (var pair in _touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList()) Send(pair, "OnTriggerExit");
            _touching = now;
        }
    }

    // Axis-aligned boxes in world space, shared by colliders and renderers.
    internal static class Boxes
    {
        /// <summary>The world box around the eight corners of a local box moved by the transform.</summary>
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            if (t == null) return local;
            var box = new Bounds(t.TransformPoint(local.min), Vector3.zero);
            for (var i = 1; i < 8; i++)
                box.Encapsulate(t.TransformPoint(new Vector3(
                    (i & 1) == 0 ? local.min.x : local.max.x,
                    (i & 2) == 0 ? local.min.y : local.max.y,
                    (i & 4) == 0 ? local.min.z : local.max.z)));
            return box;
        }

        /// <summary>
        /// Where the ray enters a box given in the transform's own space, within maxDistance (in
        /// world units), and the world normal of the face it enters by; a ray starting inside misses.
        /// </summary>
        internal static bool EnterTurned(Transform t, Bounds local, Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            var m = t.worldToLocalMatrix;
            Vector3 o = m.MultiplyPoint3x4(ray.origin), d = m.MultiplyVector(ray.direction);
            float near = float.NegativeInfinity, far = float.PositiveInfinity, sign = 0f;
            var axis = -1;
            distance = 0f;
            normal = Vector3.zero;
            if (local.Contains(o)) return false;
            for (var i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < local.min[i] || o[i] > local.max[i]) return false;
                    continue;
                }
                float t1 = (local.min[i] - o[i]) / d[i], t2 = (local.max[i] - o[i]) / d[i], s = -1f;
                if (t1 > t2) (t1, t2, s) = (t2, t1, 1f);
                if (t1 > near) (near, axis, sign) = (t1, i, s);
                far = Mathf.Min(far, t2);
            }
            if (axis < 0 || near > far || near < 0f || near > maxDistance) return false;
            distance = near;
            normal[axis] = sign;
            normal = (t.rotation * normal).normalized;
            return true;
        }

        /// <summary>
        /// Where the ray enters the box, within maxDistance, and the normal of the face it enters by.
        /// A ray that starts inside the box does not hit it, as with the engine's colliders.
        /// </summary>
        internal static bool Enter(Ray ray, Bounds box, float maxDistance, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (box.Contains(ray.origin) || !box.IntersectRay(ray, out distance) || distance > maxDistance)
            {
                distance = 0f;
                return false;
            }
            // The face entered is the one the entry point lies on: the axis with the least room left.
            var offset = ray.GetPoint(distance) - box.center;
            var axis = 0;
            for (var i = 1; i < 3; i++)
                if (box.extents[i] - Mathf.Abs(offset[i]) < box.extents[axis] - Mathf.Abs(offset[axis])) axis = i;
            normal[axis] = offset[axis] < 0f ? -1f : 1f;
            return true;
        }
    }
}
