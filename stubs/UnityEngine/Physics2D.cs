// Stand-in for Unity's 2D physics (Unity is not available here): circle and box colliders, overlap queries,
// IgnoreCollision, Rigidbody2D moved by its velocity (and gravity) each fixed step, and OnCollisionEnter2D/Exit2D
// when two solid colliders start or stop touching. No solver: nothing is pushed apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness { get; set; }

        public float friction { get; set; } = 0.4f;
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private float m_GravityScale = 1f;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_LinearDrag;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private bool m_Simulated = true;
        [SerializeField] private RigidbodyConstraints2D m_Constraints;

        public Vector2 velocity { get; set; }

        private Vector2 _pendingVelocity;

        public float angularVelocity { get; set; }

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set => m_BodyType = value;
        }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public float gravityScale
        {
            get => m_GravityScale;
            set => m_GravityScale = value;
        }

        public float mass
        {
            get => m_Mass;
            set => m_Mass = value;
        }

        public float drag
        {
            get => m_LinearDrag;
            set => m_LinearDrag = value;
        }

        public float angularDrag
        {
            get => m_AngularDrag;
            set => m_AngularDrag = value;
        }

        public bool simulated
        {
            get => m_Simulated;
            set => m_Simulated = value;
        }

        public RigidbodyConstraints2D constraints
        {
            get => m_Constraints;
            set => m_Constraints = value;
        }

        public bool freezeRotation
        {
            get => (m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => m_Constraints = value ? m_Constraints | RigidbodyConstraints2D.FreezeRotation : m_Constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        /// <summary>
        /// MovePosition and MoveRotation set the transform at once. Unity moves the body to the
        /// target during its next physics step.
        /// </summary>
        public void MovePosition(Vector2 target) => position = target;

        public void MoveRotation(float angle) => rotation = angle;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
                return;
            // As in Unity, a force waits for the body's next physics step.
            _pendingVelocity += mode == ForceMode2D.Impulse ? force / m_Mass : force / m_Mass * Time.fixedDeltaTime;
        }

        /// <summary>
        /// Torque is divided by mass and added to angularVelocity at once, for every body type.
        /// Unity divides by the body's rotational inertia, applies it at the next step and ignores
        /// it on kinematic and static bodies.
        /// </summary>
        public void AddTorque(float torque) => angularVelocity += torque / m_Mass * Time.fixedDeltaTime;

        /// <summary>
        /// Sleep and WakeUp do nothing, and the body always reports itself awake. Unity lets
        /// resting bodies fall asleep and skips them until they are woken.
        /// </summary>
        public void Sleep()
        {
        }

        public void WakeUp()
        {
        }

        public bool IsSleeping() => false;

        public bool IsAwake() => true;

        internal void Integrate(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Static || !m_Simulated)
                return;
            var v = velocity + _pendingVelocity;
            _pendingVelocity = Vector2.zero;
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                v += Physics2D.gravity * m_GravityScale * dt;
                v *= 1f / (1f + m_LinearDrag * dt);
                angularVelocity *= 1f / (1f + m_AngularDrag * dt);
            }
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
                v.x = 0f;
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
                v.y = 0f;
            velocity = v;
            if (v != Vector2.zero)
                position += v * dt;
            if (angularVelocity != 0f && !freezeRotation)
                rotation += angularVelocity * dt;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private PhysicsMaterial2D m_Material;

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        public Vector2 offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }

        public PhysicsMaterial2D sharedMaterial
        {
            get => m_Material;
            set => m_Material = value;
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                var b = new Bounds();
                var r = Box;
                b.SetMinMax(new Vector3(r.xMin, r.yMin, transform.position.z), new Vector3(r.xMax, r.yMax, transform.position.z));
                return b;
            }
        }

        internal Vector2 Center => transform.TransformPoint(m_Offset);

        // The world-space axis-aligned box around the shape.
        internal abstract Rect Box { get; }

        // Distance from the point to the shape (0 inside).
        internal abstract float DistanceTo(Vector2 point);

        internal abstract Vector2 ClosestPoint(Vector2 point);

        public bool OverlapPoint(Vector2 point) => DistanceTo(point) <= 0f;

        public Vector2 ClosestPoint(Vector3 position) => ClosestPoint((Vector2)position);

        public bool IsTouching(Collider2D other) => Physics2D.Overlaps(this, other);

        internal bool Live => enabled && gameObject.activeInHierarchy && !_destroyed;
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        internal float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        internal override Rect Box
        {
            get
            {
                var c = Center;
                var r = WorldRadius;
                return new Rect(c.x - r, c.y - r, 2f * r, 2f * r);
            }
        }

        internal override float DistanceTo(Vector2 point) => Mathf.Max(0f, Vector2.Distance(point, Center) - WorldRadius);

        internal override Vector2 ClosestPoint(Vector2 point)
        {
            var c = Center;
            var d = point - c;
            return d.magnitude <= WorldRadius ? point : c + d.normalized * WorldRadius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        /// <summary>
        /// edgeRadius is stored but not used by Box, DistanceTo or ClosestPoint. In Unity it rounds
        /// the box's corners and enlarges the shape by that radius.
        /// </summary>
        public float edgeRadius { get; set; }

        /// <summary>
        /// The box stays axis-aligned and ignores the transform's rotation, so a rotated
        /// BoxCollider2D is queried and tested as if unrotated. Unity rotates the box with its
        /// transform.
        /// </summary>
        internal override Rect Box
        {
            get
            {
                var c = Center;
                var s = transform.lossyScale;
                var w = Mathf.Abs(m_Size.x * s.x);
                var h = Mathf.Abs(m_Size.y * s.y);
                return new Rect(c.x - w / 2f, c.y - h / 2f, w, h);
            }
        }

        internal override float DistanceTo(Vector2 point) => Vector2.Distance(point, ClosestPoint(point));

        internal override Vector2 ClosestPoint(Vector2 point)
        {
            var r = Box;
            return new Vector2(Mathf.Clamp(point.x, r.xMin, r.xMax), Mathf.Clamp(point.y, r.yMin, r.yMax));
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }

        public Vector2 normal { get; internal set; }

        public Collider2D collider { get; internal set; }

        public Collider2D otherCollider { get; internal set; }

        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;

        public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;

        public float separation { get; internal set; }
    }

    public class Collision2D
    {
        internal ContactPoint2D[] _contacts;

        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; internal set; }

        /// <summary>This object's collider.</summary>
        public Collider2D otherCollider { get; internal set; }

        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;

        public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;

        public GameObject gameObject => collider != null ? collider.gameObject : null;

        public Transform transform => collider != null ? collider.transform : null;

        public Vector2 relativeVelocity { get; internal set; }

        public bool enabled => true;

        public ContactPoint2D[] contacts => _contacts;

        public int contactCount => _contacts.Length;

        public ContactPoint2D GetContact(int index) => _contacts[index];

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int n = Mathf.Min(contacts.Length, _contacts.Length);
            Array.Copy(_contacts, contacts, n);
            return n;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;

        private static readonly List<Collider2D> _colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
        private static readonly HashSet<(Collider2D, Collider2D)> _ignored = new HashSet<(Collider2D, Collider2D)>();
        private static readonly HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        static Physics2D()
        {
            EngineLoop.Resetting += () =>
            {
                _colliders.Clear();
                _bodies.Clear();
                _ignored.Clear();
                _touching.Clear();
                gravity = new Vector2(0f, -9.81f);
            };
        }

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static bool queriesHitTriggers { get; set; } = true;

        internal static void Track(Component c)
        {
            if (c is Collider2D col && !_colliders.Contains(col))
                _colliders.Add(col);
            if (c is Rigidbody2D body && !_bodies.Contains(body))
                _bodies.Add(body);
        }

        internal static void Untrack(Component c)
        {
            if (c is Collider2D col)
            {
                _colliders.Remove(col);
                _touching.RemoveWhere(p => p.Item1 == col || p.Item2 == col);
            }
            if (c is Rigidbody2D body)
                _bodies.Remove(body);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => IgnoreCollision(collider1, collider2, true);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (ignore)
            {
                _ignored.Add((collider1, collider2));
                _ignored.Add((collider2, collider1));
            }
            else
            {
                _ignored.Remove((collider1, collider2));
                _ignored.Remove((collider2, collider1));
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => _ignored.Contains((collider1, collider2));

        private static IEnumerable<Collider2D> Candidates(int layerMask)
            => _colliders.Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));

        private static int Fill(IEnumerable<Collider2D> hits, Collider2D[] results)
        {
            int n = 0;
            foreach (var c in hits)
            {
                if (n >= results.Length)
                    break;
                results[n++] = c;
            }
            return n;
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
            => Fill(OverlapCircleAll(point, radius, layerMask), results);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
            => Candidates(layerMask).Where(c => c.DistanceTo(point) <= radius).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
            => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers)
            => Fill(OverlapAreaAll(pointA, pointB, layerMask), results);

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            var area = Rect.MinMaxRect(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y), Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
            return Candidates(layerMask).Where(c => c is CircleCollider2D circle
                ? Vector2.Distance(ClosestInRect(area, circle.Center), circle.Center) <= circle.WorldRadius
                : Touch(area, c.Box)).ToArray();
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
            => OverlapAreaAll(pointA, pointB, layerMask).FirstOrDefault();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
            => Candidates(layerMask).FirstOrDefault(c => c.OverlapPoint(point));

        private static Vector2 ClosestInRect(Rect r, Vector2 p) => new Vector2(Mathf.Clamp(p.x, r.xMin, r.xMax), Mathf.Clamp(p.y, r.yMin, r.yMax));

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca)
                return b.DistanceTo(ca.Center) <= ca.WorldRadius;
            if (b is CircleCollider2D)
                return Overlaps(b, a);
            return a.Box.Overlaps(b.Box) || Touch(a.Box, b.Box);
        }

        private static bool Touch(Rect a, Rect b) => a.xMin <= b.xMax && b.xMin <= a.xMax && a.yMin <= b.yMax && b.yMin <= a.yMax;

        internal static void Step(float dt)
        {
            foreach (var body in _bodies.ToArray())
            {
                if (!body._destroyed && body.gameObject.activeInHierarchy)
                    body.Integrate(dt);
            }
            DetectContacts();
        }

        private static void DetectContacts()
        {
            // Triggers take no part in contact detection, and no OnTriggerEnter2D, OnTriggerStay2D
            // or OnTriggerExit2D is ever sent. Unity sends those messages when a trigger overlaps
            // another collider.
            var solid = _colliders.Where(c => c.Live && !c.isTrigger).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < solid.Count; i++)
            {
                for (int j = i + 1; j < solid.Count; j++)
                {
                    var a = solid[i];
                    var b = solid[j];
                    var ra = a.attachedRigidbody;
                    var rb = b.attachedRigidbody;
                    // A pair counts once either collider has a Rigidbody2D, whatever its body
                    // type. Unity reports no contacts between two kinematic bodies, or a kinematic
                    // and a static one, unless full kinematic contacts are turned on.
                    if ((ra == null && rb == null) || ra == rb || _ignored.Contains((a, b)) || !Overlaps(a, b))
                        continue;
                    now.Add((a, b));
                    // Only Enter and Exit are sent. OnCollisionStay2D, which Unity sends on each
                    // step that a pair stays in contact, is never sent here.
                    if (!_touching.Contains((a, b)))
                    {
                        Send(a, b, "OnCollisionEnter2D");
                        Send(b, a, "OnCollisionEnter2D");
                    }
                }
            }
            foreach (var (a, b) in _touching.Where(p => !now.Contains(p)).ToList())
            {
                if (a.Live && b.Live)
                {
                    Send(a, b, "OnCollisionExit2D");
                    Send(b, a, "OnCollisionExit2D");
                }
            }
            _touching.Clear();
            _touching.UnionWith(now);
        }

        // Delivers the message to the object of 'self' (and to its body's object), describing 'other' as the collider.
        private static void Send(Collider2D self, Collider2D other, string message)
        {
            var normal = (self.Center - other.Center).normalized;
            var contact = new ContactPoint2D { point = other.ClosestPoint(self.Center), normal = normal, collider = other, otherCollider = self };
            var va = self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector2.zero;
            var vb = other.attachedRigidbody != null ? other.attachedRigidbody.velocity : Vector2.zero;
            var collision = new Collision2D { collider = other, otherCollider = self, _contacts = new[] { contact }, relativeVelocity = vb - va };
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
                targets.Add(body.gameObject);
            foreach (var go in targets)
            {
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    Messages.Invoke(mb, message, collision);
            }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }
    }

    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }

        public Vector3 velocity { get; private set; }

        public float height { get; set; } = 2f;

        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// Move shifts the transform by the whole motion with no collision test and always returns
        /// None. It never sets isGrounded, so that stays false. Unity's Move stops at and slides
        /// along colliders and updates isGrounded.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }

        /// <summary>
        /// Unlike Unity, SimpleMove keeps speed's y component and adds no gravity. It always
        /// returns false, because isGrounded is never set.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            Move(speed * Time.deltaTime);
            return isGrounded;
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }
}
