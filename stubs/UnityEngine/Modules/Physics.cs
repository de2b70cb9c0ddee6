// Stand-in for the engine's physics module (UnityEngine): colliders with world bounds from their
// transform (box, sphere, capsule, mesh = its mesh's bounds or a unit box), ray and sphere casts
// against those bounds (enabled colliders on active objects whose layer is in the mask, nearest
// hit first), Rigidbody and joints that keep their settings, collision data types and layer
// masks. There are no dynamics: nothing falls, moves or collides by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // World-space boxes of local shapes, shared by colliders and renderers.
    internal static class PhysicsGeometry
    {
        /// <summary>The axis-aligned world box around the eight corners of a local box.</summary>
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            if (t == null) return local;
            var min = local.min;
            var max = local.max;
            var first = true;
            var result = new Bounds();
            for (var i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                var w = t.TransformPoint(corner);
                if (first) { result = new Bounds(w, Vector3.zero); first = false; }
                else result.Encapsulate(w);
            }
            return result;
        }

        /// <summary>
        /// Ray against a box: the entry distance along the (normalized) direction and the normal of
        /// the face entered. A ray that starts inside the box does not hit it, as with the engine's
        /// convex colliders.
        /// </summary>
        internal static bool RayBox(Vector3 origin, Vector3 direction, Bounds box, float maxDistance, out float distance,
            out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            var enterAxis = -1;
            var min = box.min;
            var max = box.max;
            for (var i = 0; i < 3; i++)
            {
                var o = origin[i];
                var d = direction[i];
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < min[i] || o > max[i]) return false;
                    continue;
                }
                var t1 = (min[i] - o) / d;
                var t2 = (max[i] - o) / d;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) { tEnter = t1; enterAxis = i; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            if (enterAxis < 0 || tEnter < 0f || tEnter > maxDistance) return false;
            distance = tEnter;
            var n = Vector3.zero;
            n[enterAxis] = direction[enterAxis] > 0f ? -1f : 1f;
            normal = n;
            return true;
        }

        internal static Bounds Expand(Bounds b, float amount)
        {
            b.extents = b.extents + new Vector3(amount, amount, amount);
            return b;
        }
    }

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    [Serializable]
    public struct LayerMask
    {
        // The layer names of the project: the engine's built-in ones; the host may name others.
        private static readonly string[] Names = new string[32];

        static LayerMask()
        {
            Names[0] = "Default";
            Names[1] = "TransparentFX";
            Names[2] = "Ignore Raycast";
            Names[4] = "Water";
            Names[5] = "UI";
        }

        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>The host: gives a user layer (6..31) its name, as the project settings do.</summary>
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 0 || layer > 31) throw new ArgumentOutOfRangeException(nameof(layer));
            Names[layer] = layerName;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";

        public static int NameToLayer(string layerName)
        {
            for (var i = 0; i < 32; i++)
                if (Names[i] != null && Names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var n in layerNames ?? new string[0])
            {
                var layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;
        public PhysicMaterialCombine frictionCombine;
        public PhysicMaterialCombine bounceCombine;

        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;
        public bool isTrigger;
        public float contactOffset = 0.01f;
        private PhysicMaterial m_Material;
        [NonSerialized] private bool _materialInstanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public PhysicMaterial sharedMaterial
        {
            get => m_Material;
            set { m_Material = value; _materialInstanced = false; }
        }

        /// <summary>This collider's own physic material, made on first read as the engine does.</summary>
        public PhysicMaterial material
        {
            get
            {
                if (!_materialInstanced)
                {
                    var source = m_Material;
                    m_Material = source != null
                        ? new PhysicMaterial(source.name + " (Instance)")
                        {
                            dynamicFriction = source.dynamicFriction, staticFriction = source.staticFriction,
                            bounciness = source.bounciness, frictionCombine = source.frictionCombine,
                            bounceCombine = source.bounceCombine
                        }
                        : new PhysicMaterial("Default (Instance)");
                    _materialInstanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; _materialInstanced = true; }
        }

        /// <summary>The shape's box in the collider's local space.</summary>
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>The world axis-aligned box; empty when the collider is disabled or inactive.</summary>
        public Bounds bounds => IsLive ? WorldBounds : new Bounds();

        internal virtual Bounds WorldBounds => PhysicsGeometry.WorldBounds(transform, LocalBounds);

        internal bool IsLive => m_Enabled && !_destroyed && gameObject != null && gameObject.activeInHierarchy;

        public Vector3 ClosestPoint(Vector3 position) => WorldBounds.ClosestPoint(position);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!IsLive) return false;
            if (!PhysicsGeometry.RayBox(ray.origin, ray.direction, WorldBounds, maxDistance, out var d, out var n)) return false;
            hitInfo = new RaycastHit(this, ray.origin + ray.direction * d, n, d);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2f);

        // A sphere stays round: its radius scales with the largest axis of the world scale.
        internal override Bounds WorldBounds
        {
            get
            {
                var s = transform.lossyScale;
                var scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds(transform.TransformPoint(center), Vector3.one * radius * scale * 2f);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis of the capsule's length: 0 x, 1 y, 2 z.</summary>
        public int direction = 1;

        internal override Bounds LocalBounds
        {
            get
            {
                var size = Vector3.one * radius * 2f;
                size[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }

    [Flags]
    public enum MeshColliderCookingOptions { None = 0, CookForFasterSimulation = 2, EnableMeshCleaning = 4, WeldColocatedVertices = 8, UseFastMidphase = 16 }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        public MeshColliderCookingOptions cookingOptions = MeshColliderCookingOptions.CookForFasterSimulation |
            MeshColliderCookingOptions.EnableMeshCleaning | MeshColliderCookingOptions.WeldColocatedVertices |
            MeshColliderCookingOptions.UseFastMidphase;

        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
    }

    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            barycentricCoordinate = Vector3.zero;
            triangleIndex = -1;
            textureCoord = Vector2.zero;
        }

        public Collider collider => m_Collider;
        public Vector3 point { get => m_Point; set => m_Point = value; }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        /// <summary>The attached Rigidbody's transform if there is one, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                var rb = rigidbody;
                if (rb != null) return rb.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
        public Vector3 barycentricCoordinate { get; set; }
        public int triangleIndex { get; private set; }
        public Vector2 textureCoord { get; private set; }
        public Vector2 textureCoord2 => textureCoord;
        public Vector2 lightmapCoord => textureCoord;
    }

    public struct ContactPoint
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private Collider m_ThisCollider;
        private Collider m_OtherCollider;
        private float m_Separation;

        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
        {
            m_Point = point;
            m_Normal = normal;
            m_ThisCollider = thisCollider;
            m_OtherCollider = otherCollider;
            m_Separation = separation;
        }

        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public Collider thisCollider => m_ThisCollider;
        public Collider otherCollider => m_OtherCollider;
        public float separation => m_Separation;
    }

    // What a collision message carries. The stand-in computes no collisions; the host or a test
    // may make one to send OnCollisionEnter by hand.
    public class Collision
    {
        private readonly ContactPoint[] m_Contacts;

        public Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity, Vector3 impulse)
        {
            collider = other;
            m_Contacts = contacts ?? new ContactPoint[0];
            this.relativeVelocity = relativeVelocity;
            this.impulse = impulse;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Rigidbody body => rigidbody;
        public GameObject gameObject => transform != null ? transform.gameObject : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public Vector3 relativeVelocity { get; }
        public Vector3 impulse { get; }
        public ContactPoint[] contacts => m_Contacts.ToArray();
        public int contactCount => m_Contacts.Length;
        public ContactPoint GetContact(int index) => m_Contacts[index];

        public int GetContacts(ContactPoint[] contacts)
        {
            var n = Math.Min(contacts.Length, m_Contacts.Length);
            Array.Copy(m_Contacts, contacts, n);
            return n;
        }

        public int GetContacts(List<ContactPoint> contacts)
        {
            contacts.Clear();
            contacts.AddRange(m_Contacts);
            return m_Contacts.Length;
        }
    }

    [DisallowMultipleComponent]
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public bool detectCollisions = true;
        private float m_Mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        public float maxAngularVelocity = 7f;
        public float maxDepenetrationVelocity = 1e32f;
        public float sleepThreshold = 0.005f;
        public int solverIterations = 6;
        public int solverVelocityIterations = 1;
        private Vector3 m_CenterOfMass;
        private bool m_CenterOfMassSet;
        public Vector3 inertiaTensor = Vector3.one;
        [NonSerialized] private bool _sleeping;

        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(1e-7f, value); }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value
                ? constraints | RigidbodyConstraints.FreezeRotation
                : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>The centre of mass in local space: set, else the middle of the attached colliders.</summary>
        public Vector3 centerOfMass
        {
            get
            {
                if (m_CenterOfMassSet) return m_CenterOfMass;
                var cols = GetComponentsInChildren<Collider>().Where(c => c.IsLive && c.attachedRigidbody == this).ToList();
                if (cols.Count == 0) return Vector3.zero;
                var b = cols[0].WorldBounds;
                foreach (var c in cols.Skip(1)) b.Encapsulate(c.WorldBounds);
                return transform.InverseTransformPoint(b.center);
            }
            set { m_CenterOfMass = value; m_CenterOfMassSet = true; }
        }

        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public void ResetCenterOfMass() => m_CenterOfMassSet = false;

        // Forces change the stored velocity as one physics step of the engine would; nothing
        // integrates the position (no dynamics here). Kinematic bodies ignore forces.
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z), ForceMode.Force);
        public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += Mask(VelocityChange(force, mode), 0);
            _sleeping = false;
        }

        public void AddRelativeForce(Vector3 force) => AddForce(transform.TransformDirection(force), ForceMode.Force);
        public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.TransformDirection(force), mode);

        public void AddTorque(Vector3 torque) => AddTorque(torque, ForceMode.Force);

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            var change = VelocityChange(torque, mode);
            // Inertia per axis scales the angular change.
            change = new Vector3(change.x * m_Mass / Mathf.Max(1e-7f, inertiaTensor.x), change.y * m_Mass / Mathf.Max(1e-7f, inertiaTensor.y),
                change.z * m_Mass / Mathf.Max(1e-7f, inertiaTensor.z));
            angularVelocity += Mask(change, 3);
            _sleeping = false;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForceAtPosition(force, position, ForceMode.Force);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var dir = worldCenterOfMass - explosionPosition;
            var dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            var falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce(dir.normalized * explosionForce * falloff, ForceMode.Force);
        }

        private Vector3 VelocityChange(Vector3 v, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return v * (Time.fixedDeltaTime / m_Mass);
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / m_Mass;
                default: return v;
            }
        }

        // Frozen axes take no change: shift 0 for position axes, 3 for rotation axes.
        private Vector3 Mask(Vector3 v, int shift)
        {
            if (((int)constraints & (2 << shift)) != 0) v.x = 0;
            if (((int)constraints & (4 << shift)) != 0) v.y = 0;
            if (((int)constraints & (8 << shift)) != 0) v.z = 0;
            return v;
        }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) => GetPointVelocity(transform.TransformPoint(relativePoint));
        public bool IsSleeping() => _sleeping || isKinematic;
        public void Sleep() { _sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() => _sleeping = false;
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            var cols = GetComponentsInChildren<Collider>().Where(c => c.IsLive && c.attachedRigidbody == this).ToList();
            if (cols.Count == 0) return position;
            var b = cols[0].WorldBounds;
            foreach (var c in cols.Skip(1)) b.Encapsulate(c.WorldBounds);
            return b.ClosestPoint(position);
        }

        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var own = GetComponentsInChildren<Collider>().Where(c => c.IsLive && c.attachedRigidbody == this).ToList();
            if (own.Count == 0) return false;
            var box = own[0].WorldBounds;
            foreach (var c in own.Skip(1)) box.Encapsulate(c.WorldBounds);
            var dir = direction.normalized;
            RaycastHit? best = null;
            foreach (var c in Physics.Candidates(Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                if (own.Contains(c)) continue;
                var target = c.WorldBounds;
                target.extents = target.extents + box.extents;
                if (!PhysicsGeometry.RayBox(box.center, dir, target, maxDistance, out var d, out var n)) continue;
                if (best == null || d < best.Value.distance)
                    best = new RaycastHit(c, box.center + dir * d - Vector3.Scale(n, box.extents), n, d);
            }
            if (best == null) return false;
            hitInfo = best.Value;
            return true;
        }
    }

    [Serializable]
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    [Serializable]
    public struct JointMotor
    {
        public float targetVelocity;
        public float force;
        public bool freeSpin;
    }

    [Serializable]
    public struct JointLimits
    {
        public float min;
        public float max;
        public float bounciness;
        public float bounceMinVelocity;
        public float contactDistance;
    }

    [Serializable]
    public struct SoftJointLimit
    {
        public float limit;
        public float bounciness;
        public float contactDistance;
    }

    [Serializable]
    public struct SoftJointLimitSpring
    {
        public float spring;
        public float damper;
    }

    [Serializable]
    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
        public float maximumForce;
    }

    public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
        public bool autoConfigureConnectedAnchor = true;
        private Vector3 m_ConnectedAnchor;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;
        public bool enableCollision;
        public bool enablePreprocessing = true;
        public float massScale = 1f;
        public float connectedMassScale = 1f;

        /// <summary>
        /// The anchor in the connected body's space (world space without one). While
        /// autoConfigureConnectedAnchor is on it follows the anchor, as the engine keeps the two
        /// together.
        /// </summary>
        public Vector3 connectedAnchor
        {
            get
            {
                if (!autoConfigureConnectedAnchor) return m_ConnectedAnchor;
                var world = transform.TransformPoint(anchor);
                return connectedBody != null ? connectedBody.transform.InverseTransformPoint(world) : world;
            }
            set => m_ConnectedAnchor = value;
        }

        /// <summary>No constraint is solved here, so the joint carries no force.</summary>
        public Vector3 currentForce => Vector3.zero;
        public Vector3 currentTorque => Vector3.zero;
    }

    public class HingeJoint : Joint
    {
        public bool useSpring;
        public JointSpring spring;
        public bool useMotor;
        public JointMotor motor;
        public bool useLimits;
        public JointLimits limits;

        /// <summary>The angle about the axis between this body and the connected one (degrees).</summary>
        public float angle
        {
            get
            {
                var other = connectedBody != null ? connectedBody.transform.rotation : Quaternion.identity;
                var relative = Quaternion.Inverse(other) * transform.rotation;
                relative.ToAngleAxis(out var a, out var ax);
                if (a > 180f) a -= 360f;
                return Vector3.Dot(ax, axis.normalized) < 0f ? -a : a;
            }
        }

        public float velocity
        {
            get
            {
                var rb = GetComponent<Rigidbody>();
                return rb != null ? Vector3.Dot(rb.angularVelocity, transform.TransformDirection(axis).normalized) * Mathf.Rad2Deg : 0f;
            }
        }
    }

    public class SpringJoint : Joint
    {
        public float spring = 10f;
        public float damper = 0.2f;
        public float minDistance;
        public float maxDistance;
        public float tolerance = 0.025f;
    }

    public class FixedJoint : Joint { }

    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis = Vector3.up;
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
        public SoftJointLimit linearLimit;
        public SoftJointLimitSpring linearLimitSpring;
        public SoftJointLimit lowAngularXLimit;
        public SoftJointLimit highAngularXLimit;
        public SoftJointLimit angularYLimit;
        public SoftJointLimit angularZLimit;
        public JointDrive xDrive;
        public JointDrive yDrive;
        public JointDrive zDrive;
        public Vector3 targetPosition;
        public Vector3 targetVelocity;
        public Quaternion targetRotation = Quaternion.identity;
        public bool configuredInWorldSpace;
        public bool swapBodies;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        public static float defaultContactOffset { get; set; } = 0.01f;
        public static float bounceThreshold { get; set; } = 2f;
        public static int defaultSolverIterations { get; set; } = 6;

        private static readonly bool[,] IgnoredLayers = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            IgnoredLayers[layer1, layer2] = ignore;
            IgnoredLayers[layer2, layer1] = ignore;
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => IgnoredLayers[layer1, layer2];
        public static void IgnoreCollision(Collider collider1, Collider collider2) { }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
        public static void SyncTransforms() { }
        public static void Simulate(float step) { }

        /// <summary>The colliders a query sees: enabled, on active objects, on a layer of the mask.</summary>
        internal static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            var hitTriggers = triggers == QueryTriggerInteraction.Collide ||
                              triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            return Object.FindObjectsOfType<Collider>()
                .Where(c => c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0 && (hitTriggers || !c.isTrigger));
        }

        // Every hit along the ray, nearest first; radius > 0 sweeps a sphere instead of a line.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction triggers)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            if (float.IsNaN(maxDistance) || maxDistance < 0f) return hits;
            foreach (var c in Candidates(layerMask, triggers))
            {
                var box = c.WorldBounds;
                if (radius > 0f) box = PhysicsGeometry.Expand(box, radius);
                if (!PhysicsGeometry.RayBox(origin, dir, box, maxDistance, out var d, out var n)) continue;
                var point = origin + dir * d - n * radius;
                hits.Add(new RaycastHit(c, point, n, d));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        // --- Raycast -------------------------------------------------------------------------

        public static bool Raycast(Vector3 origin, Vector3 direction) =>
            Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
            Raycast(origin, direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction) =>
            Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).Count > 0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction) =>
            First(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        public static bool Raycast(Ray ray) => Raycast(ray.origin, ray.direction);
        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray.origin, ray.direction, maxDistance);
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end) => Linecast(start, end, DefaultRaycastLayers);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) =>
            Raycast(start, end - start, (end - start).magnitude, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) =>
            Linecast(start, end, out hitInfo, DefaultRaycastLayers);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        // --- RaycastAll ----------------------------------------------------------------------

        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray.origin, ray.direction);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => RaycastAll(ray.origin, ray.direction, maxDistance);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) =>
            RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) =>
            RaycastAll(origin, direction, float.PositiveInfinity);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) =>
            RaycastAll(origin, direction, maxDistance, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            RaycastAll(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction) =>
            Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
            var n = Math.Min(hits.Count, results.Length);
            for (var i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // --- SphereCast ----------------------------------------------------------------------

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo) =>
            SphereCast(origin, radius, direction, out hitInfo, float.PositiveInfinity);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            SphereCast(origin, radius, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask) =>
            SphereCast(origin, radius, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            First(Cast(origin, direction, Mathf.Max(0f, radius), maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        public static bool SphereCast(Ray ray, float radius) => SphereCast(ray, radius, out _);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo) =>
            SphereCast(ray.origin, radius, ray.direction, out hitInfo);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance) =>
            SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask);

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, Mathf.Max(0f, radius), maxDistance, layerMask, QueryTriggerInteraction.UseGlobal).ToArray();

        // --- overlaps ------------------------------------------------------------------------

        public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers);
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            OverlapSphere(position, radius, layerMask, QueryTriggerInteraction.UseGlobal);
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Candidates(layerMask, queryTriggerInteraction)
                .Where(c => (c.WorldBounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
            OverlapSphere(position, radius, layerMask).Length > 0;

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) =>
            OverlapBox(center, halfExtents, Quaternion.identity, AllLayers);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            var box = new Bounds();
            var first = true;
            for (var i = 0; i < 8; i++)
            {
                var corner = center + orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x,
                    (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
                if (first) { box = new Bounds(corner, Vector3.zero); first = false; }
                else box.Encapsulate(corner);
            }
            return Candidates(layerMask, QueryTriggerInteraction.UseGlobal).Where(c => c.WorldBounds.Intersects(box)).ToArray();
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents).Length > 0;
    }
}
