// Stand-in for the Unity engine: physics (UnityEngine) — colliders as world boxes, rigidbodies, queries and the physics step.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2,
        ContinuousSpeculative = 3
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    /// <summary>A named holder: impacts and footsteps pick effects by which material a collider has.</summary>
    public class PhysicMaterial : Object
    {
        /// <summary>
        /// This material holds only a name: no friction or bounciness values, and the step reads no
        /// collider's material. In Unity those values shape each contact.
        /// </summary>
        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    // ---------------------------------------------------------------- colliders

    public class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        public bool enabled { get; set; } = true;

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get { return Physics.FindBody(this); }
        }

        /// <summary>The world axis-aligned box (rotation ignored).</summary>
        public Bounds bounds
        {
            // In this stub the box is computed the same way for a disabled collider or an inactive
            // object as for an active one, and it encloses the unrotated shape. Unity's bounds are
            // empty for a disabled collider or inactive object, and they enclose the rotated
            // shape.
            get
            {
                Vector3 min, max;
                if (!WorldBox(out min, out max))
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds b = new Bounds();
                b.SetMinMax(min, max);
                return b;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        // The shape's local box: center and full size, before the transform's scale.
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
            return false;
        }

        // World box from the transform's position and lossy scale; rotation is ignored.
        internal virtual bool WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c, s;
            if (!LocalBox(out c, out s))
            {
                min = max = Vector3.zero;
                return false;
            }
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 wc = t.position + Vector3.Scale(c, scale);
            Vector3 half = Vector3.Scale(s, Abs(scale)) * 0.5f;
            min = wc - half;
            max = wc + half;
            return true;
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = size;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        // A sphere scales by the largest scale axis.
        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 a = Abs(scale);
            float r = Math.Abs(radius) * Math.Max(a.x, Math.Max(a.y, a.z));
            Vector3 wc = t.position + Vector3.Scale(center, scale);
            Vector3 half = new Vector3(r, r, r);
            min = wc - half;
            max = wc + half;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 a = Abs(scale);
            int axis = direction < 0 || direction > 2 ? 1 : direction;
            // The radius scales by the larger of the two cross axes; the length by its own axis.
            float cross = axis == 0 ? Math.Max(a.y, a.z) : axis == 1 ? Math.Max(a.x, a.z) : Math.Max(a.x, a.y);
            float r = Math.Abs(radius) * cross;
            float halfLen = Math.Max(Math.Abs(height) * 0.5f * a[axis], r);
            Vector3 half = new Vector3(r, r, r);
            half[axis] = halfLen;
            Vector3 wc = t.position + Vector3.Scale(center, scale);
            min = wc - half;
            max = wc + half;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        /// <summary>
        /// The step and the queries see a mesh collider only as the box of its mesh's bounds,
        /// whether convex or not. Unity collides against the mesh's own triangles or its convex
        /// hull. With no mesh there is no box, so the step and every query skip the collider.
        /// </summary>
        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            if (ReferenceEquals(sharedMesh, null))
            {
                c = s = Vector3.zero;
                return false;
            }
            Bounds b = sharedMesh.bounds;
            c = b.center;
            s = b.size;
            return true;
        }
    }

    // ---------------------------------------------------------------- rigidbody

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// Interpolation, collisionDetectionMode, centerOfMass and inertiaTensorRotation are only
        /// stored in this stub, and the step reads none of them. In Unity they change how the body
        /// is simulated.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;

        // Setting it teleports: the jump is not counted as velocity (MovePosition's move is).
        public Vector3 position
        {
            get { return transform.position; }
            // In this stub the transform moves at once. Unity moves the body and updates the
            // transform after the next physics step.
            set { transform.position = value; Physics.Teleported(this); }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            // Unlike the position setter, this does not reset the step's previous position. The
            // transform turns at once here, while Unity updates it after the next physics step.
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position)
        {
            // The transform moves at once in this stub, so the next Step counts the jump as
            // velocity for contact messages. Unity carries out the move during the next physics
            // step.
            transform.position = position;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            // The velocity changes at once in this stub, so reading velocity right after AddForce
            // already shows the change. Unity gathers forces and applies them in the next physics
            // step.
            velocity += Change(force, mode);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            // Here Force and Impulse torque is divided by mass. Unity divides it by the inertia
            // tensor, and centerOfMass and inertiaTensorRotation play no part here.
            angularVelocity += Change(torque, mode);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        /// <summary>A push away from the explosion point (lowered by upwardsModifier), fading to zero at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = transform.position - from;
            float dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 unit = dist > 1e-5f ? dir / dist : Vector3.up;
            AddForce(unit * (explosionForce * falloff), mode);
        }

        private Vector3 Change(Vector3 f, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Impulse:
                    return f / m;
                case ForceMode.VelocityChange:
                    return f;
                case ForceMode.Acceleration:
                    return f * Time.fixedDeltaTime;
                default:
                    return f * (Time.fixedDeltaTime / m);
            }
        }
    }

    // ---------------------------------------------------------------- joints (plain holders that can break)

    public struct JointDrive
    {
        public float positionSpring;
        public float positionDamper;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public bool enableCollision;
        public bool enablePreprocessing = true;
    }

    public class FixedJoint : Joint
    {
    }

    public class HingeJoint : Joint
    {
    }

    public class CharacterJoint : Joint
    {
    }

    public class SpringJoint : Joint
    {
        public float spring = 10f;
        public float damper = 0.2f;
        public float maxDistance;
    }

    public class ConfigurableJoint : Joint
    {
        public JointDrive angularXDrive;
        public JointDrive angularYZDrive;
    }

    // ---------------------------------------------------------------- contact data

    public struct ContactPoint
    {
        internal Vector3 _point;
        internal Vector3 _normal;
        internal Collider _this;
        internal Collider _other;

        public Vector3 point { get { return _point; } }
        public Vector3 normal { get { return _normal; } }
        public Collider thisCollider { get { return _this; } }
        public Collider otherCollider { get { return _other; } }
    }

    /// <summary>What a receiver learns about the other side of a collision.</summary>
    public class Collision
    {
        internal Collider _collider;
        internal Rigidbody _rigidbody;
        internal Vector3 _relativeVelocity;
        internal ContactPoint[] _contacts;

        public Collider collider { get { return _collider; } }
        public Rigidbody rigidbody { get { return _rigidbody; } }

        /// <summary>The other side's rigidbody transform if it has one, else its collider's.</summary>
        public Transform transform
        {
            get { return !ReferenceEquals(_rigidbody, null) ? _rigidbody.transform : (ReferenceEquals(_collider, null) ? null : _collider.transform); }
        }

        public GameObject gameObject
        {
            get { return !ReferenceEquals(_rigidbody, null) ? _rigidbody.gameObject : (ReferenceEquals(_collider, null) ? null : _collider.gameObject); }
        }

        public Vector3 relativeVelocity { get { return _relativeVelocity; } }
        public ContactPoint[] contacts { get { return _contacts; } }
        /// <summary>
        /// Each Collision built by the step holds exactly one contact, at the middle of the two
        /// boxes' overlap, with a normal along one box axis. Unity reports the real contact points,
        /// often several.
        /// </summary>
        public int contactCount { get { return _contacts.Length; } }

        public ContactPoint GetContact(int index)
        {
            return _contacts[index];
        }
    }

    public struct RaycastHit
    {
        internal Vector3 _point;
        internal Vector3 _normal;
        internal float _distance;
        internal Collider _collider;

        public Vector3 point { get { return _point; } }
        public Vector3 normal { get { return _normal; } }
        public float distance { get { return _distance; } }
        public Collider collider { get { return _collider; } }

        public Rigidbody rigidbody
        {
            get { return ReferenceEquals(_collider, null) ? null : _collider.attachedRigidbody; }
        }

        /// <summary>The hit rigidbody's transform if any, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                if (ReferenceEquals(_collider, null))
                {
                    return null;
                }
                Rigidbody rb = _collider.attachedRigidbody;
                return rb != null ? rb.transform : _collider.transform;
            }
        }
    }

    // ---------------------------------------------------------------- physics

    public static class Physics
    {
        // Default masks: every layer but Ignore Raycast (2) for casts, every layer for overlaps.
        private const int DefaultRaycastLayers = ~(1 << 2);
        private const int AllLayers = -1;

        private static Vector3 _gravity = new Vector3(0f, -9.81f, 0f);
        private static bool _autoSimulation = true;

        public static Vector3 gravity
        {
            get { CheckReset(); return _gravity; }
            set { CheckReset(); _gravity = value; }
        }

        public static bool autoSimulation
        {
            get { CheckReset(); return _autoSimulation; }
            set { CheckReset(); _autoSimulation = value; }
        }

        // Two thousandths of a unit: touching boxes (a body resting on a floor) count as overlapping.
        private const float Skin = 0.002f;
        // Ground friction for a body resting on a support (Unity's default friction 0.6).
        private const float RestFriction = 0.6f;
        // Unity's default Rigidbody.maxAngularVelocity (radians per second).
        private const float MaxAngularVelocity = 7f;

        // One counted collider during a step or query.
        private sealed class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min;
            public Vector3 max;
            public bool trigger;
            public int index;
        }

        private sealed class BodyState
        {
            public Vector3 prevPos;
            public bool hasPrev;
            public Vector3 effectiveVelocity;
            public Vector3 impactVelocity;
            public int seen;
        }

        private sealed class PairState
        {
            public Collider a;
            public Collider b;
            public Rigidbody ra;
            public Rigidbody rb;
            public bool trigger;
            public int seen;
            public Vector3 point;
            public Vector3 normalToA;
        }

        // Key for an unordered pair of references.
        private struct PairKey : IEquatable<PairKey>
        {
            private readonly object _a;
            private readonly object _b;

            public PairKey(object a, object b)
            {
                if (RuntimeHelpers.GetHashCode(a) <= RuntimeHelpers.GetHashCode(b))
                {
                    _a = a;
                    _b = b;
                }
                else
                {
                    _a = b;
                    _b = a;
                }
            }

            public bool Equals(PairKey o)
            {
                return (ReferenceEquals(_a, o._a) && ReferenceEquals(_b, o._b)) || (ReferenceEquals(_a, o._b) && ReferenceEquals(_b, o._a));
            }

            public override bool Equals(object obj)
            {
                return obj is PairKey k && Equals(k);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(_a) ^ RuntimeHelpers.GetHashCode(_b);
            }
        }

        private sealed class RefComparer<T> : IEqualityComparer<T> where T : class
        {
            public bool Equals(T a, T b) { return ReferenceEquals(a, b); }
            public int GetHashCode(T o) { return RuntimeHelpers.GetHashCode(o); }
        }

        private static readonly HashSet<PairKey> _ignored = new HashSet<PairKey>();
        private static readonly Dictionary<PairKey, PairState> _pairs = new Dictionary<PairKey, PairState>();
        private static readonly Dictionary<Rigidbody, BodyState> _bodyStates = new Dictionary<Rigidbody, BodyState>(new RefComparer<Rigidbody>());
        private static int _stepCount;
        private static int _lastFrame;

        // Step working sets.
        private static readonly List<Entry> _entries = new List<Entry>();
        private static int _entryCount;
        private static readonly List<Entry> _static = new List<Entry>();
        private static readonly List<Entry> _dynamic = new List<Entry>();
        private static readonly List<Rigidbody> _bodies = new List<Rigidbody>();
        private static readonly List<Joint> _joints = new List<Joint>();
        private static readonly Dictionary<Rigidbody, List<Entry>> _bodyColliders = new Dictionary<Rigidbody, List<Entry>>(new RefComparer<Rigidbody>());
        private static readonly Grid _staticGrid = new Grid();
        private static readonly Grid _dynamicGrid = new Grid();
        private static readonly List<Entry> _candidates = new List<Entry>();

        internal static void Teleported(Rigidbody rb)
        {
            BodyState st;
            if (_bodyStates.TryGetValue(rb, out st))
            {
                st.hasPrev = false;
            }
        }

        // Forget all pair, ignore and body state (a new engine run).
        internal static void Reset()
        {
            _ignored.Clear();
            _pairs.Clear();
            _bodyStates.Clear();
            _bodyColliders.Clear();
            _entries.Clear();
            _entryCount = 0;
            _static.Clear();
            _dynamic.Clear();
            _bodies.Clear();
            _candidates.Clear();
            _lastFrame = 0;
            _gravity = new Vector3(0f, -9.81f, 0f);
            _autoSimulation = true;
        }

        // Time.frameCount only goes back when the engine was reset: then forget the old run's state.
        private static void CheckReset()
        {
            int f = Time.frameCount;
            if (f < _lastFrame)
            {
                Reset();
            }
            _lastFrame = f;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            CheckReset();
            if (ReferenceEquals(collider1, null) || ReferenceEquals(collider2, null))
            {
                return;
            }
            PairKey k = new PairKey(collider1, collider2);
            if (ignore)
            {
                _ignored.Add(k);
            }
            else
            {
                _ignored.Remove(k);
            }
        }

        // ------------------------------------------------------------ membership

        internal static bool Counts(GameObject go)
        {
            return Object.IsAlive(go) && go._inScene && !go.IsPrefab && go._activeInHierarchy;
        }

        internal static bool Counts(Collider c)
        {
            return Object.IsAlive(c) && c.enabled && Counts(c._gameObject);
        }

        internal static Rigidbody FindBody(Collider c)
        {
            if (!Object.IsAlive(c) || ReferenceEquals(c._gameObject, null))
            {
                return null;
            }
            for (Transform t = c.transform; !ReferenceEquals(t, null); t = t._parent)
            {
                List<Component> comps = t._gameObject._components;
                for (int i = 0; i < comps.Count; i++)
                {
                    if (comps[i] is Rigidbody rb && Object.IsAlive(rb))
                    {
                        return rb;
                    }
                }
            }
            return null;
        }

        // Fills _entries with every counted collider that has a box, and _bodies with counted rigidbodies.
        private static void Gather()
        {
            _entryCount = 0;
            _bodies.Clear();
            _joints.Clear();
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!Counts(go))
                {
                    continue;
                }
                List<Component> comps = go._components;
                for (int i = 0; i < comps.Count; i++)
                {
                    Component comp = comps[i];
                    if (comp is Collider col)
                    {
                        Vector3 min, max;
                        if (!col.enabled || !Object.IsAlive(col) || !col.WorldBox(out min, out max))
                        {
                            continue;
                        }
                        Entry e = NextEntry();
                        e.collider = col;
                        e.body = FindBody(col);
                        e.min = min;
                        e.max = max;
                        e.trigger = col.isTrigger;
                    }
                    else if (comp is Rigidbody rb && Object.IsAlive(rb))
                    {
                        _bodies.Add(rb);
                    }
                    else if (comp is Joint j && Object.IsAlive(j) && j.breakForce < float.PositiveInfinity && j.connectedBody != null)
                    {
                        _joints.Add(j);
                    }
                }
            }
        }

        private static Entry NextEntry()
        {
            if (_entryCount == _entries.Count)
            {
                _entries.Add(new Entry());
            }
            Entry e = _entries[_entryCount];
            e.index = _entryCount;
            _entryCount++;
            return e;
        }

        private static bool Ignored(Collider a, Collider b)
        {
            return _ignored.Count > 0 && _ignored.Contains(new PairKey(a, b));
        }

        private static bool Overlap(Entry a, Entry b)
        {
            return a.min.x <= b.max.x + Skin && a.max.x >= b.min.x - Skin
                && a.min.y <= b.max.y + Skin && a.max.y >= b.min.y - Skin
                && a.min.z <= b.max.z + Skin && a.max.z >= b.min.z - Skin;
        }

        // ------------------------------------------------------------ the step

        /// <summary>One fixed step: move bodies, then send trigger and collision messages for overlapping pairs.</summary>
        public static void Step(float dt)
        {
            CheckReset();
            if (!_autoSimulation || dt <= 0f)
            {
                return;
            }
            _stepCount++;
            Gather();

            // Colliders grouped: static (no rigidbody) and per body.
            _static.Clear();
            _dynamic.Clear();
            foreach (List<Entry> l in _bodyColliders.Values)
            {
                l.Clear();
            }
            for (int i = 0; i < _entryCount; i++)
            {
                Entry e = _entries[i];
                if (ReferenceEquals(e.body, null))
                {
                    _static.Add(e);
                }
                else
                {
                    _dynamic.Add(e);
                    List<Entry> own;
                    if (!_bodyColliders.TryGetValue(e.body, out own))
                    {
                        own = new List<Entry>();
                        _bodyColliders[e.body] = own;
                    }
                    own.Add(e);
                }
            }
            _staticGrid.Build(_static);
            _dynamicGrid.Build(_dynamic);

            // Movement since the last step that the physics did not make (kinematic or transform-moved).
            for (int i = 0; i < _bodies.Count; i++)
            {
                Rigidbody rb = _bodies[i];
                BodyState st;
                if (!_bodyStates.TryGetValue(rb, out st))
                {
                    st = new BodyState();
                    _bodyStates[rb] = st;
                }
                Vector3 pos = rb.transform.position;
                Vector3 moved = st.hasPrev ? (pos - st.prevPos) / dt : Vector3.zero;
                st.effectiveVelocity = moved;
                st.impactVelocity = Vector3.zero;
                st.seen = _stepCount;
            }

            for (int i = 0; i < _bodies.Count; i++)
            {
                Rigidbody rb = _bodies[i];
                if (!Counts(rb._gameObject) || rb.isKinematic)
                {
                    continue;
                }
                _bodyStates[rb].impactVelocity = Integrate(rb, dt);
            }

            // Bodies may have moved: refresh every body collider's box.
            for (int i = 0; i < _dynamic.Count; i++)
            {
                Entry e = _dynamic[i];
                Vector3 min, max;
                if (e.collider.WorldBox(out min, out max))
                {
                    e.min = min;
                    e.max = max;
                }
            }
            _dynamicGrid.Build(_dynamic);

            for (int i = 0; i < _bodies.Count; i++)
            {
                Rigidbody rb = _bodies[i];
                BodyState st = _bodyStates[rb];
                if (!rb.isKinematic)
                {
                    st.effectiveVelocity += st.impactVelocity;
                }
                st.prevPos = rb.transform.position;
                st.hasPrev = true;
            }
            PruneBodyStates();
            BreakJoints(dt);

            FindPairs();
            SendPairMessages();
        }

        /// <summary>
        /// A joint holds nothing here, but breaks as in Unity: when its anchor is pulled away from
        /// the connected body's anchor by more than breakForce allows (mass x distance / dt²), it
        /// is removed and OnJointBreak(breakForce) is sent.
        /// </summary>
        private static void BreakJoints(float dt)
        {
            foreach (Joint j in _joints)
            {
                Rigidbody own = j.GetComponent<Rigidbody>();
                float gap = Vector3.Distance(j.transform.TransformPoint(j.anchor), j.connectedBody.transform.TransformPoint(j.connectedAnchor));
                if ((own != null ? own.mass : 1f) * gap / (dt * dt) > j.breakForce)
                {
                    Engine.SendMessage(j.gameObject, "OnJointBreak", j.breakForce);
                    Object.Destroy(j);
                }
            }
        }

        private static readonly List<Rigidbody> _stale = new List<Rigidbody>();

        private static void PruneBodyStates()
        {
            _stale.Clear();
            foreach (KeyValuePair<Rigidbody, BodyState> kv in _bodyStates)
            {
                if (kv.Value.seen != _stepCount)
                {
                    _stale.Add(kv.Key);
                }
            }
            for (int i = 0; i < _stale.Count; i++)
            {
                _bodyStates.Remove(_stale[i]);
                _bodyColliders.Remove(_stale[i]);
            }
        }

        // Moves one body; returns its velocity before the landing response (what it hit with).
        private static Vector3 Integrate(Rigidbody rb, float dt)
        {
            RigidbodyConstraints cons = rb.constraints;
            Vector3 v = rb.velocity;
            if (rb.useGravity)
            {
                v += _gravity * dt;
            }
            v *= 1f / (1f + Math.Max(0f, rb.drag) * dt);
            if ((cons & RigidbodyConstraints.FreezePositionX) != 0)
            {
                v.x = 0f;
            }
            if ((cons & RigidbodyConstraints.FreezePositionY) != 0)
            {
                v.y = 0f;
            }
            if ((cons & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                v.z = 0f;
            }

            Vector3 delta = v * dt;
            Vector3 impact = v;
            bool resting = false;
            List<Entry> own;
            // Only a downward move is checked, and only for landing on a top. In this stub bodies
            // pass through walls and ceilings, and overlapping bodies are never pushed apart,
            // whereas Unity blocks and separates them.
            if (delta.y < 0f && _bodyColliders.TryGetValue(rb, out own) && own.Count > 0)
            {
                float top;
                float bottom;
                if (FindSupport(rb, own, delta, out top, out bottom))
                {
                    delta.y = top - bottom;
                    if (v.y < 0f)
                    {
                        v.y = 0f;
                    }
                    resting = true;
                }
            }
            if (resting)
            {
                // Ground friction slows what slides along the support; the move this step is kept.
                Vector2 flat = new Vector2(v.x, v.z);
                float speed = flat.magnitude;
                float slow = RestFriction * _gravity.magnitude * dt;
                float keep = speed > slow ? (speed - slow) / speed : 0f;
                v.x *= keep;
                v.z *= keep;
            }
            rb.velocity = v;
            if (delta != Vector3.zero)
            {
                Transform t = rb.transform;
                t.position = t.position + delta;
            }

            Vector3 w = rb.angularVelocity;
            w *= 1f / (1f + Math.Max(0f, rb.angularDrag) * dt);
            if (resting)
            {
                w *= Math.Max(0f, 1f - 10f * dt);
            }
            if ((cons & RigidbodyConstraints.FreezeRotationX) != 0)
            {
                w.x = 0f;
            }
            if ((cons & RigidbodyConstraints.FreezeRotationY) != 0)
            {
                w.y = 0f;
            }
            if ((cons & RigidbodyConstraints.FreezeRotationZ) != 0)
            {
                w.z = 0f;
            }
            float wm = w.magnitude;
            if (wm > MaxAngularVelocity)
            {
                w *= MaxAngularVelocity / wm;
                wm = MaxAngularVelocity;
            }
            rb.angularVelocity = w;
            if (wm > 1e-6f)
            {
                Transform t = rb.transform;
                t.rotation = Quaternion.AngleAxis(wm * dt * Mathf.Rad2Deg, w / wm) * t.rotation;
            }
            return impact;
        }

        // The highest solid top under the body that its move would pass through; bottom is the body's lowest point.
        private static bool FindSupport(Rigidbody rb, List<Entry> own, Vector3 delta, out float bestTop, out float bottom)
        {
            Vector3 bmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 bmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            bool any = false;
            for (int i = 0; i < own.Count; i++)
            {
                Entry e = own[i];
                if (e.trigger)
                {
                    continue;
                }
                bmin = Vector3.Min(bmin, e.min);
                bmax = Vector3.Max(bmax, e.max);
                any = true;
            }
            bestTop = float.MinValue;
            bottom = bmin.y;
            if (!any)
            {
                return false;
            }
            float midY = (bmin.y + bmax.y) * 0.5f;
            float newBottom = bmin.y + delta.y;
            Vector3 qmin = new Vector3(bmin.x + delta.x, newBottom, bmin.z + delta.z);
            Vector3 qmax = new Vector3(bmax.x + delta.x, bmax.y, bmax.z + delta.z);
            _candidates.Clear();
            _staticGrid.Query(qmin, qmax, _candidates);
            _dynamicGrid.Query(qmin, qmax, _candidates);
            bool found = false;
            for (int i = 0; i < _candidates.Count; i++)
            {
                Entry s = _candidates[i];
                if (s.trigger || ReferenceEquals(s.body, rb))
                {
                    continue;
                }
                float top = s.max.y;
                // Above the support's top (center at least) before, below it after; footprints overlap.
                if (midY < top || newBottom >= top || top <= bestTop)
                {
                    continue;
                }
                if (qmin.x >= s.max.x || qmax.x <= s.min.x || qmin.z >= s.max.z || qmax.z <= s.min.z)
                {
                    continue;
                }
                if (AllIgnore(own, s.collider))
                {
                    continue;
                }
                bestTop = top;
                found = true;
            }
            return found;
        }

        private static bool AllIgnore(List<Entry> own, Collider other)
        {
            if (_ignored.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < own.Count; i++)
            {
                if (!own[i].trigger && !Ignored(own[i].collider, other))
                {
                    return false;
                }
            }
            return true;
        }

        private static void FindPairs()
        {
            for (int i = 0; i < _dynamic.Count; i++)
            {
                Entry d = _dynamic[i];
                _candidates.Clear();
                _staticGrid.Query(d.min, d.max, _candidates);
                _dynamicGrid.Query(d.min, d.max, _candidates);
                for (int j = 0; j < _candidates.Count; j++)
                {
                    Entry o = _candidates[j];
                    if (ReferenceEquals(o, d) || ReferenceEquals(o.body, d.body))
                    {
                        continue;
                    }
                    // A pair of two body colliders is met from both sides: keep the one from the lower index.
                    if (!ReferenceEquals(o.body, null) && o.index < d.index)
                    {
                        continue;
                    }
                    if (!Overlap(d, o) || Ignored(d.collider, o.collider))
                    {
                        continue;
                    }
                    PairKey k = new PairKey(d.collider, o.collider);
                    // A pair counts here even when neither side has a non-kinematic rigidbody,
                    // such as two kinematic bodies or a kinematic body against a static collider,
                    // and OnCollision messages go out for it. Unity sends collision messages only
                    // when one side is a non-kinematic rigidbody.
                    bool trigger = d.trigger || o.trigger;
                    PairState ps;
                    if (_pairs.TryGetValue(k, out ps) && ps.trigger == trigger)
                    {
                        ps.seen = _stepCount;
                        ps.ra = ReferenceEquals(ps.a, d.collider) ? d.body : o.body;
                        ps.rb = ReferenceEquals(ps.a, d.collider) ? o.body : d.body;
                        Contact(ps, ReferenceEquals(ps.a, d.collider) ? d : o, ReferenceEquals(ps.a, d.collider) ? o : d);
                        _stay.Add(ps);
                        continue;
                    }
                    if (ps != null)
                    {
                        // Trigger flag changed: the old kind ends, the new one begins.
                        _exit.Add(ps);
                        _pairs.Remove(k);
                    }
                    ps = new PairState { a = d.collider, b = o.collider, ra = d.body, rb = o.body, trigger = trigger, seen = _stepCount };
                    Contact(ps, d, o);
                    _pairs[k] = ps;
                    _enter.Add(ps);
                }
            }
            foreach (KeyValuePair<PairKey, PairState> kv in _pairs)
            {
                if (kv.Value.seen != _stepCount)
                {
                    _exit.Add(kv.Value);
                    _gone.Add(kv.Key);
                }
            }
            for (int i = 0; i < _gone.Count; i++)
            {
                _pairs.Remove(_gone[i]);
            }
            _gone.Clear();
        }

        // Contact point: middle of the boxes' overlap. Normal: along the axis where the shortest push
        // separates them, pointing at a.
        private static void Contact(PairState ps, Entry a, Entry b)
        {
            Vector3 lo = Vector3.Max(a.min, b.min);
            Vector3 hi = Vector3.Min(a.max, b.max);
            ps.point = (lo + hi) * 0.5f;
            Vector3 up = b.max - a.min;   // push a up (+) by this much
            Vector3 down = a.max - b.min; // or down (-) by this much
            float best = float.MaxValue;
            Vector3 n = Vector3.up;
            for (int axis = 0; axis < 3; axis++)
            {
                float pu = Axis(up, axis);
                float pd = Axis(down, axis);
                float p = Math.Min(pu, pd);
                if (p < best)
                {
                    best = p;
                    n = Vector3.zero;
                    float sign = pu <= pd ? 1f : -1f;
                    if (axis == 0)
                    {
                        n.x = sign;
                    }
                    else if (axis == 1)
                    {
                        n.y = sign;
                    }
                    else
                    {
                        n.z = sign;
                    }
                }
            }
            ps.normalToA = n;
        }

        private static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        private static readonly List<PairState> _enter = new List<PairState>();
        private static readonly List<PairState> _stay = new List<PairState>();
        private static readonly List<PairState> _exit = new List<PairState>();
        private static readonly List<PairKey> _gone = new List<PairKey>();

        private static void SendPairMessages()
        {
            for (int i = 0; i < _exit.Count; i++)
            {
                Send(_exit[i], "Exit");
            }
            for (int i = 0; i < _enter.Count; i++)
            {
                Send(_enter[i], "Enter");
            }
            for (int i = 0; i < _stay.Count; i++)
            {
                Send(_stay[i], "Stay");
            }
            _exit.Clear();
            _enter.Clear();
            _stay.Clear();
        }

        private static void Send(PairState ps, string phase)
        {
            string method = (ps.trigger ? "OnTrigger" : "OnCollision") + phase;
            Vector3 va = Velocity(ps.ra);
            Vector3 vb = Velocity(ps.rb);
            SendTo(ps.a, ps.ra, ps.b, ps.rb, method, ps.trigger, ps.point, ps.normalToA, vb - va);
            SendTo(ps.b, ps.rb, ps.a, ps.ra, method, ps.trigger, ps.point, -ps.normalToA, va - vb);
        }

        private static Vector3 Velocity(Rigidbody rb)
        {
            BodyState st;
            if (ReferenceEquals(rb, null) || !_bodyStates.TryGetValue(rb, out st))
            {
                return Vector3.zero;
            }
            return st.effectiveVelocity;
        }

        // Sends to the receiver collider's object and to its rigidbody's object when that is another one.
        private static void SendTo(Collider self, Rigidbody selfBody, Collider other, Rigidbody otherBody, string method, bool trigger, Vector3 point, Vector3 normal, Vector3 relVel)
        {
            if (!Object.IsAlive(self) || !Object.IsAlive(self._gameObject))
            {
                return;
            }
            object arg;
            if (trigger)
            {
                arg = other;
            }
            else
            {
                ContactPoint cp = new ContactPoint { _point = point, _normal = normal, _this = self, _other = other };
                arg = new Collision
                {
                    _collider = other,
                    _rigidbody = Object.IsAlive(otherBody) ? otherBody : null,
                    _relativeVelocity = relVel,
                    _contacts = new[] { cp }
                };
            }
            GameObject go = self._gameObject;
            Engine.SendMessage(go, method, arg);
            if (Object.IsAlive(selfBody) && !ReferenceEquals(selfBody._gameObject, go) && Object.IsAlive(selfBody._gameObject))
            {
                Engine.SendMessage(selfBody._gameObject, method, arg);
            }
        }

        // ------------------------------------------------------------ queries

        // Queries hit triggers unless told to ignore them (UseGlobal: Unity's default, hit them).
        private static bool TriggerOk(bool isTrigger, QueryTriggerInteraction q)
        {
            return !isTrigger || q != QueryTriggerInteraction.Ignore;
        }

        // Every counted collider on the layers in mask with the trigger option; fresh boxes.
        private static void QuerySet(int layerMask, QueryTriggerInteraction q)
        {
            CheckReset();
            _entryCount = 0;
            foreach (GameObject go in Engine.SceneObjects)
            {
                if ((layerMask & (1 << go.layer)) == 0 || !Counts(go))
                {
                    continue;
                }
                List<Component> comps = go._components;
                for (int i = 0; i < comps.Count; i++)
                {
                    Collider col = comps[i] as Collider;
                    Vector3 min, max;
                    if (ReferenceEquals(col, null) || !col.enabled || !Object.IsAlive(col) || !TriggerOk(col.isTrigger, q) || !col.WorldBox(out min, out max))
                    {
                        continue;
                    }
                    Entry e = NextEntry();
                    e.collider = col;
                    e.body = null;
                    e.min = min;
                    e.max = max;
                    e.trigger = col.isTrigger;
                }
            }
        }

        // Slab test; a box that holds the origin is not hit (as Unity).
        private static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, float maxDist, out float dist, out Vector3 normal)
        {
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int nearAxis = -1;
            dist = 0f;
            normal = Vector3.zero;
            for (int a = 0; a < 3; a++)
            {
                float oa = o[a], da = d[a];
                if (Math.Abs(da) < 1e-12f)
                {
                    if (oa < min[a] || oa > max[a])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[a] - oa) / da;
                float t2 = (max[a] - oa) / da;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    nearAxis = a;
                }
                if (t2 < tFar)
                {
                    tFar = t2;
                }
                if (tNear > tFar)
                {
                    return false;
                }
            }
            if (nearAxis < 0 || tNear < 0f || tNear > maxDist)
            {
                return false;
            }
            dist = tNear;
            // The normal points out of the face of the grown box through which the ray enters,
            // along a single axis. Unity gives the surface normal of the real shape, such as the
            // curved normal of a sphere.
            normal[nearAxis] = d[nearAxis] > 0f ? -1f : 1f;
            return true;
        }

        // Sweeps a box (half extents) from origin along dir against the query set; hits sorted by distance.
        private static List<RaycastHit> Sweep(Vector3 origin, Vector3 dir, float maxDistance, Vector3 half, int layerMask, QueryTriggerInteraction q, bool firstOnly)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float len = dir.magnitude;
            if (len < 1e-12f)
            {
                return hits;
            }
            Vector3 d = dir / len;
            QuerySet(layerMask, q);
            RaycastHit best = new RaycastHit();
            bool any = false;
            for (int i = 0; i < _entryCount; i++)
            {
                Entry e = _entries[i];
                float t;
                Vector3 n;
                if (!RayBox(origin, d, e.min - half, e.max + half, maxDistance, out t, out n))
                {
                    continue;
                }
                Vector3 center = origin + d * t;
                RaycastHit h = new RaycastHit
                {
                    _point = Vector3.Max(e.min, Vector3.Min(e.max, center)),
                    _normal = n,
                    _distance = t,
                    _collider = e.collider
                };
                if (firstOnly)
                {
                    if (!any || t < best._distance)
                    {
                        best = h;
                        any = true;
                    }
                }
                else
                {
                    hits.Add(h);
                }
            }
            if (firstOnly)
            {
                if (any)
                {
                    hits.Add(best);
                }
            }
            else
            {
                // Hits are sorted nearest first here. Unity leaves the order of RaycastAll results
                // undefined.
                hits.Sort((x, y) => x._distance.CompareTo(y._distance));
            }
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, true).Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Sweep(origin, direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, true), out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, direction, maxDistance, Vector3.zero, layerMask, queryTriggerInteraction, false).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Raycast(start, d, d.magnitude, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The sphere is swept as a cube whose half size is the radius, so hits near the cube's
            // corners count. Unity sweeps a real sphere against each collider's real shape.
            return First(Sweep(origin, direction, maxDistance, new Vector3(radius, radius, radius), layerMask, queryTriggerInteraction, true), out hitInfo);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default(Quaternion), float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit h;
            return BoxCast(center, halfExtents, direction, out h, orientation, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default(Quaternion), float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The box is swept without turning, as the axis-aligned box that encloses it after
            // orientation. Unity sweeps the oriented box itself. The default orientation has
            // all-zero parts, and OrientedHalf treats that as no rotation, just as Unity's default
            // of identity means none.
            return First(Sweep(center, direction, maxDistance, OrientedHalf(halfExtents, orientation), layerMask, queryTriggerInteraction, true), out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            QuerySet(layerMask, queryTriggerInteraction);
            List<Collider> found = new List<Collider>();
            float r2 = radius * radius;
            for (int i = 0; i < _entryCount; i++)
            {
                Entry e = _entries[i];
                // The sphere is tested against each collider's world box, not its shape. A sphere
                // near the corner of a sphere collider's box can therefore count here, where
                // Unity's test against the real shape would not.
                Vector3 c = Vector3.Max(e.min, Vector3.Min(e.max, position));
                if ((c - position).sqrMagnitude <= r2)
                {
                    found.Add(e.collider);
                }
            }
            return found.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            QuerySet(layerMask, queryTriggerInteraction);
            Vector3 half = OrientedHalf(halfExtents, orientation);
            Vector3 qmin = center - half;
            Vector3 qmax = center + half;
            List<Collider> found = new List<Collider>();
            for (int i = 0; i < _entryCount; i++)
            {
                Entry e = _entries[i];
                // The axis-aligned box around the turned query box is tested against each
                // collider's world box. Unity tests the oriented box against the real shapes, so
                // this test can report more colliders.
                if (e.min.x <= qmax.x && e.max.x >= qmin.x && e.min.y <= qmax.y && e.max.y >= qmin.y && e.min.z <= qmax.z && e.max.z >= qmin.z)
                {
                    found.Add(e.collider);
                }
            }
            return found.ToArray();
        }

        private static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            if (hits.Count == 0)
            {
                hit = new RaycastHit();
                return false;
            }
            hit = hits[0];
            return true;
        }

        // Half extents of the world box around a query box turned by orientation.
        private static Vector3 OrientedHalf(Vector3 half, Quaternion q)
        {
            half = Collider.Abs(half);
            if (q.x == 0f && q.y == 0f && q.z == 0f)
            {
                return half;
            }
            Vector3 ax = Collider.Abs(q * new Vector3(half.x, 0f, 0f));
            Vector3 ay = Collider.Abs(q * new Vector3(0f, half.y, 0f));
            Vector3 az = Collider.Abs(q * new Vector3(0f, 0f, half.z));
            return ax + ay + az;
        }

        // ------------------------------------------------------------ broad phase

        // A uniform hash grid over x and z; very large boxes go to a list checked every time.
        private sealed class Grid
        {
            private const float Cell = 4f;
            private const int MaxCells = 64;
            private readonly Dictionary<long, List<Entry>> _cells = new Dictionary<long, List<Entry>>();
            private readonly List<List<Entry>> _used = new List<List<Entry>>();
            private readonly List<Entry> _big = new List<Entry>();
            private readonly HashSet<Entry> _seen = new HashSet<Entry>();

            private static int C(float v)
            {
                return (int)Math.Floor(v / Cell);
            }

            private static long Key(int x, int z)
            {
                return ((long)x << 32) ^ (uint)z;
            }

            public void Build(List<Entry> entries)
            {
                for (int i = 0; i < _used.Count; i++)
                {
                    _used[i].Clear();
                }
                _used.Clear();
                _big.Clear();
                if (_cells.Count > 20000)
                {
                    _cells.Clear();
                }
                for (int i = 0; i < entries.Count; i++)
                {
                    Entry e = entries[i];
                    int x0 = C(e.min.x), x1 = C(e.max.x), z0 = C(e.min.z), z1 = C(e.max.z);
                    if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > MaxCells)
                    {
                        _big.Add(e);
                        continue;
                    }
                    for (int x = x0; x <= x1; x++)
                    {
                        for (int z = z0; z <= z1; z++)
                        {
                            long k = Key(x, z);
                            List<Entry> l;
                            if (!_cells.TryGetValue(k, out l))
                            {
                                l = new List<Entry>();
                                _cells[k] = l;
                            }
                            if (l.Count == 0)
                            {
                                _used.Add(l);
                            }
                            l.Add(e);
                        }
                    }
                }
            }

            // Adds each entry whose cells meet the box, once.
            public void Query(Vector3 min, Vector3 max, List<Entry> results)
            {
                _seen.Clear();
                for (int i = 0; i < _big.Count; i++)
                {
                    results.Add(_big[i]);
                }
                int x0 = C(min.x - Skin), x1 = C(max.x + Skin), z0 = C(min.z - Skin), z1 = C(max.z + Skin);
                if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 4096)
                {
                    // A huge query: take everything.
                    foreach (List<Entry> l in _used)
                    {
                        for (int j = 0; j < l.Count; j++)
                        {
                            if (_seen.Add(l[j]))
                            {
                                results.Add(l[j]);
                            }
                        }
                    }
                    return;
                }
                for (int x = x0; x <= x1; x++)
                {
                    for (int z = z0; z <= z1; z++)
                    {
                        List<Entry> l;
                        if (!_cells.TryGetValue(Key(x, z), out l))
                        {
                            continue;
                        }
                        for (int j = 0; j < l.Count; j++)
                        {
                            if (_seen.Add(l[j]))
                            {
                                results.Add(l[j]);
                            }
                        }
                    }
                }
            }
        }
    }
}
