// Stand-in for the Unity engine's physics: colliders with box or sphere bounds, Rigidbody as a plain
// holder, trigger and collision contacts from overlapping bounds each step, and Raycast against them.
// Nothing else is simulated: objects move only when code or the host moves them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size => extents * 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParentAny<Rigidbody>();
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);

        T GetComponentInParentAny<T>() where T : Component
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 s = transform.lossyScale;
                Vector3 e = Vector3.Scale(local.extents, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                Quaternion r = transform.rotation;
                Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
                Vector3 world = new Vector3(
                    Mathf.Abs(ax.x) * e.x + Mathf.Abs(ay.x) * e.y + Mathf.Abs(az.x) * e.z,
                    Mathf.Abs(ax.y) * e.x + Mathf.Abs(ay.y) * e.y + Mathf.Abs(az.y) * e.z,
                    Mathf.Abs(ax.z) * e.x + Mathf.Abs(ay.z) * e.y + Mathf.Abs(az.z) * e.z);
                return new Bounds(transform.TransformPoint(local.center), world * 2);
            }
        }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; } = Vector3.zero;
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; } = Vector3.zero;
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        /// <summary>
        /// The sphere is only ever used as the box around it, so contacts and raycasts can hit that
        /// box's corners; Unity tests the real sphere.
        /// </summary>
        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2);
    }

    /// <summary>
    /// Bounds here are always the base class's unit box scaled by the transform; a Unity
    /// MeshCollider takes its shape from its mesh.
    /// </summary>
    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public bool useGravity { get; set; } = true;
        [field: SerializeField] public bool detectCollisions { get; set; } = true;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Moves the transform at once, while Unity's MovePosition moves the body during the next
        /// physics step; gravity and isKinematic have no effect in this stub.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
    }

    public class Collision
    {
        internal Collision(Collider collider) { this.collider = collider; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct LayerMask
    {
        static readonly string[] _Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Character", "Cookable" };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
        public static int NameToLayer(string layerName) => System.Array.IndexOf(_Names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class Physics
    {

        static List<Collider> LiveColliders() =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g._Components.OfType<Collider>()).Where(c => c.enabled && !c._Destroyed).ToList();

        internal static void Step(HashSet<(Collider, Collider)> previous, out HashSet<(Collider, Collider)> current)
        {
            current = new HashSet<(Collider, Collider)>();
            List<Collider> colliders = LiveColliders();
            Dictionary<Collider, Bounds> bounds = colliders.ToDictionary(c => c, c => c.bounds);
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra != null && ra == rb) continue;
                    if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) continue;
                    // Overlap of the two world boxes counts as a contact even when both bodies are
                    // kinematic, or one is kinematic and the other static, so OnCollision messages
                    // go out where Unity, which needs a non-kinematic body for collision messages,
                    // sends none.
                    if (bounds[a].Intersects(bounds[b])) current.Add((a, b));
                }
            foreach (var pair in current)
                Contact(pair.Item1, pair.Item2, previous.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in previous)
                if (!current.Contains(pair) && pair.Item1 && pair.Item2 && pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy)
                    Contact(pair.Item1, pair.Item2, "Exit");
        }

        static void Contact(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Send(a, b, trigger, phase);
            Send(b, a, trigger, phase);
        }

        static void Send(Collider self, Collider other, bool trigger, string phase)
        {
            if (!self || !other) return;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            object arg = trigger ? other : (object)new Collision(other);
            List<GameObject> receivers = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) receivers.Add(body.gameObject);
            foreach (GameObject go in receivers)
                if (go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            bool hit = false;
            foreach (Collider c in LiveColliders())
            {
                if ((1 << c.gameObject.layer & layerMask) == 0) continue;
                if (RayHitsBounds(ray, c.bounds, out float d) && d <= best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                    hit = true;
                }
            }
            return hit;
        }

        static bool RayHitsBounds(Ray ray, Bounds b, out float distance)
        {
            // tMin starts at 0, so a ray that starts inside a box hits it at distance 0, whereas
            // Unity's Raycast does not report colliders the ray starts inside.
            float tMin = 0, tMax = float.PositiveInfinity;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }
}
