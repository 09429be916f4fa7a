// Stand-in for UnityEngine's physics (engine replaced, no physics engine): bodies move by their velocity each fixed
// step, forces change velocity, gravity pulls a body with useGravity unless a static non-trigger collider holds it
// up (no other collision response); trigger/collision messages come from overlapping world bounds of the colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        /// <summary>
        /// Friction values are stored but never affect motion in this stub.
        /// </summary>
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }

    public class Rigidbody : Component
    {
        internal Vector3 m_DvScaled, m_DvNow, m_DwScaled, m_DwNow;
        internal Vector3? m_MoveTarget;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 position) => m_MoveTarget = position;
        /// <summary>
        /// WakeUp does nothing here, since no body ever sleeps in this stub; Unity's wakes a
        /// sleeping rigidbody so that forces and contacts act on it again.
        /// </summary>
        public void WakeUp() { }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_DvScaled += force / mass; break;
                case ForceMode.Acceleration: m_DvScaled += force; break;
                case ForceMode.Impulse: m_DvNow += force / mass; break;
                default: m_DvNow += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddTorque(Vector3 torque) => AddTorque(torque, ForceMode.Force);
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_DwScaled += torque / mass; break;
                case ForceMode.Acceleration: m_DwScaled += torque; break;
                case ForceMode.Impulse: m_DwNow += torque / mass; break;
                default: m_DwNow += torque; break;
            }
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) => AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode = ForceMode.Force)
        {
            explosionPosition.y -= upwardsModifier;
            var d = position - explosionPosition; float dist = d.magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float falloff = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 1e-6f ? d / dist : Vector3.up) * (explosionForce * falloff), mode);
        }

        internal void Step(float dt)
        {
            bool moved = m_MoveTarget.HasValue;
            if (moved) { transform.position = m_MoveTarget.Value; m_MoveTarget = null; }
            if (!isKinematic)
            {
                var v = velocity;
                if (useGravity)
                {
                    if (!Physics.HeldUp(this)) v += Physics.gravity * dt;
                    else if (v.y < 0) v.y = 0;
                }
                velocity = (v + m_DvScaled * dt + m_DvNow) * Math.Max(0f, 1f - drag * dt);
                angularVelocity = (angularVelocity + m_DwScaled * dt + m_DwNow) * Math.Max(0f, 1f - angularDrag * dt);
                // A dynamic body moved with MovePosition is placed there, then still carried by its velocity.
                transform.position += velocity * dt;
                float w = angularVelocity.magnitude;
                if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
            }
            m_DvScaled = m_DvNow = m_DwScaled = m_DwNow = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        /// <summary>
        /// Unity's material getter gives this collider its own copy of the shared material and
        /// keeps it; here it returns sharedMaterial itself, creating one only when it is null, so
        /// edits reach every collider that shares it.
        /// </summary>
        public PhysicMaterial material { get => sharedMaterial ??= new PhysicMaterial(); set => sharedMaterial = value; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.m_Parent)
                    foreach (var c in t.gameObject.m_Components) if (c is Rigidbody rb && !rb.m_Destroyed) return rb;
                return null;
            }
        }
        // As in Unity, a disabled collider, or one on an inactive object, has empty bounds at the origin.
        public Bounds bounds => enabled && gameObject.activeInHierarchy ? shape : default;
        protected virtual Bounds shape => new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override Bounds shape
        {
            get
            {
                var t = transform; var h = size * 0.5f;
                Vector3 a = t.TransformVector(new Vector3(h.x, 0, 0)), b = t.TransformVector(new Vector3(0, h.y, 0)), c = t.TransformVector(new Vector3(0, 0, h.z));
                var e = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
                return new Bounds(t.TransformPoint(center), e * 2f);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        protected override Bounds shape
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class Collision
    {
        /// <summary>
        /// A Collision here carries only the other collider and the relative velocity; Unity's also
        /// gives contact points, contact count and impulse.
        /// </summary>
        internal Collision(Collider other, Vector3 relativeVelocity) { collider = other; this.relativeVelocity = relativeVelocity; }
        public Collider collider { get; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public Vector3 relativeVelocity { get; }
    }

    public class Collider2D : Behaviour { public bool isTrigger { get; set; } }
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    public struct LayerMask
    {
        static readonly string[] s_Default = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "PlayerBlock", "Level" };
        static readonly string[] s_Names = new string[32];
        static LayerMask() => ResetNames();
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        public static int NameToLayer(string layerName) { int i = Array.IndexOf(s_Names, layerName); return string.IsNullOrEmpty(layerName) ? -1 : i; }
        // Stand-in API: the project's layer table (Unity's builtin 0-7 plus the names the game uses: PlayerBlock 8, Level 9).
        internal static void ResetNames() { Array.Clear(s_Names); Array.Copy(s_Default, s_Names, s_Default.Length); }
    }

    public static class Physics
    {
        internal static readonly List<Collider> s_Colliders = new();
        internal static readonly List<Rigidbody> s_Bodies = new();
        static Dictionary<(Collider, Collider), bool> s_Contacts = new();
        /// <summary>
        /// Gravity is a fixed internal value in this stub, so game code cannot read or change it;
        /// Unity's Physics.gravity is public and settable.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>A non-trigger collider of the body overlaps a static (no body, or kinematic) non-trigger collider.</summary>
        internal static bool HeldUp(Rigidbody rb)
        {
            foreach (var own in s_Colliders)
            {
                if (!Valid(own) || own.isTrigger || own.attachedRigidbody != rb) continue;
                var b = own.bounds;
                foreach (var c in s_Colliders)
                {
                    if (!Valid(c) || c.isTrigger) continue;
                    var other = c.attachedRigidbody;
                    if ((other == null || (other != rb && other.isKinematic)) && b.Intersects(c.bounds)) return true;
                }
            }
            return false;
        }

        internal static void ResetState()
        {
            s_Colliders.Clear(); s_Bodies.Clear(); s_Contacts.Clear();
            LayerMask.ResetNames();
        }

        struct Entry { public Collider col; public Rigidbody rb; public Bounds b; }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var rb in s_Bodies.ToArray())
                if (!rb.m_Destroyed && rb.gameObject.IsLive) rb.Step(dt);

            var live = new List<Entry>();
            foreach (var c in s_Colliders)
                if (!c.m_Destroyed && c.enabled && c.gameObject.IsLive)
                    live.Add(new Entry { col = c, rb = c.attachedRigidbody, b = c.bounds });
            live.Sort((p, q) => p.b.min.x.CompareTo(q.b.min.x));

            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < live.Count; i++)
            {
                var a = live[i]; var amax = a.b.max;
                for (int j = i + 1; j < live.Count && live[j].b.min.x <= amax.x; j++)
                {
                    var b = live[j];
                    if ((a.rb == null && b.rb == null) || ReferenceEquals(a.rb, b.rb)) continue;
                    if (!a.b.Intersects(b.b)) continue;
                    bool trigger = a.col.isTrigger || b.col.isTrigger;
                    if (!trigger && (a.rb == null || a.rb.isKinematic) && (b.rb == null || b.rb.isKinematic)) continue;
                    var key = a.col.GetInstanceID() < b.col.GetInstanceID() ? (a.col, b.col) : (b.col, a.col);
                    now[key] = trigger;
                }
            }
            var before = s_Contacts;
            s_Contacts = now;
            foreach (var (k, trig) in now)
                Dispatch(k.Item1, k.Item2, trig, before.ContainsKey(k) ? "Stay" : "Enter");
            foreach (var (k, trig) in before)
                if (!now.ContainsKey(k) && Valid(k.Item1) && Valid(k.Item2)) Dispatch(k.Item1, k.Item2, trig, "Exit");
        }

        static bool Valid(Collider c) => !c.m_Destroyed && c.enabled && c.gameObject.IsLive;

        static void Dispatch(Collider a, Collider b, bool trigger, string phase)
        {
            if (trigger) { SendTo(a, "OnTrigger" + phase, b); SendTo(b, "OnTrigger" + phase, a); return; }
            Vector3 va = a.attachedRigidbody?.velocity ?? Vector3.zero, vb = b.attachedRigidbody?.velocity ?? Vector3.zero;
            SendTo(a, "OnCollision" + phase, new Collision(b, vb - va));
            SendTo(b, "OnCollision" + phase, new Collision(a, va - vb));
        }

        static void SendTo(Collider self, string message, object arg)
        {
            var go = self.gameObject; var rb = self.attachedRigidbody;
            Send(go, message, arg);
            if (rb != null && rb.gameObject != go) Send(rb.gameObject, message, arg);
        }

        static void Send(GameObject go, string message, object arg)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken && go.IsLive) mb.Send(message, arg);
        }
    }
}
