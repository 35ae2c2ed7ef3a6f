// Stand-in for the engine's physics (UnityEngine): colliders, rigidbodies, ray and sphere queries
// and the enter messages; there is no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct Ray {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit {
        public Vector3 point;
        public float distance;
        public Collider collider;
        /// <summary>
        /// Here always the collider's transform, throwing when nothing was hit; Unity gives the
        /// attached rigidbody's transform when there is one, and null when nothing was hit.
        /// </summary>
        public Transform transform => collider.transform;
    }

    public struct ContactPoint {
        public Vector3 point;
    }

    public class Collision {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public class Rigidbody : Component {
        public bool isKinematic;
        internal Vector3? target;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 position) => target = position;
    }

    public abstract class Collider : Component {
        public bool isTrigger;
        public bool enabled = true;
        public Vector3 center;

        // The collider as a box in the transform's space: its centre, rotation and half extents.
        internal virtual Vector3 HalfExtents => Vector3.Scale(transform.lossyScale, Vector3.one) / 2;
        internal Vector3 Centre => transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, center);

        internal Vector3 Local(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - Centre);

        internal virtual bool Raycast(Ray ray, out float distance) {
            Vector3 lo = Local(ray.origin), ld = Quaternion.Inverse(transform.rotation) * ray.direction, lh = HalfExtents;
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, h = { lh.x, lh.y, lh.z };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            distance = 0;
            for (int i = 0; i < 3; i++) {
                if (Mathf.Abs(d[i]) < 1e-8f) {
                    if (Mathf.Abs(o[i]) > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax && tMin > 0;
        }

        internal virtual bool Overlaps(Vector3 p, float radius) {
            Vector3 o = Local(p), h = HalfExtents;
            Vector3 closest = new Vector3(Mathf.Clamp(o.x, -h.x, h.x), Mathf.Clamp(o.y, -h.y, h.y), Mathf.Clamp(o.z, -h.z, h.z));
            return (o - closest).sqrMagnitude <= radius * radius;
        }

        internal (Vector3 min, Vector3 max) Bounds() {
            Vector3 c = Centre, h = HalfExtents, min = c, max = c;
            Quaternion r = transform.rotation;
            for (int i = 0; i < 8; i++) {
                Vector3 corner = c + r * new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                min = new Vector3(Mathf.Min(min.x, corner.x), Mathf.Min(min.y, corner.y), Mathf.Min(min.z, corner.z));
                max = new Vector3(Mathf.Max(max.x, corner.x), Mathf.Max(max.y, corner.y), Mathf.Max(max.z, corner.z));
            }
            return (min, max);
        }
    }

    public class BoxCollider : Collider {
        public Vector3 size = Vector3.one;
        internal override Vector3 HalfExtents => Vector3.Scale(transform.lossyScale, size) / 2;
    }

    public class SphereCollider : Collider {
        public float radius = 0.5f;
        float WorldRadius {
            get {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
        internal override Vector3 HalfExtents => Vector3.one * WorldRadius;

        internal override bool Raycast(Ray ray, out float distance) {
            Vector3 oc = ray.origin - Centre;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
            distance = -b - Mathf.Sqrt(Mathf.Max(0, b * b - c));
            return c > 0 && b * b - c >= 0 && distance > 0;
        }

        internal override bool Overlaps(Vector3 p, float radius) => (p - Centre).magnitude <= radius + WorldRadius;
    }

    // Taken as a box of the capsule's width and height.
    public class CapsuleCollider : Collider {
        public float radius = 0.5f;
        public float height = 2;
        internal override Vector3 HalfExtents => Vector3.Scale(transform.lossyScale, new Vector3(radius * 2, height, radius * 2)) / 2;
    }

    public static class Physics {
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.objects.ToArray().Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled);

        /// <summary>
        /// Overloads without a mask use ~0 here, so every layer can be hit; Unity's default mask
        /// leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, ~0);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, ~0);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in Colliders(layerMask)) {
                if (c.Raycast(ray, out float d) && d <= maxDistance && d < hitInfo.distance) {
                    hitInfo = new RaycastHit { distance = d, point = ray.origin + ray.direction * d, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => c.Overlaps(position, radius)).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => Colliders(layerMask).Any(c => c.Overlaps(position, radius));

        // One physics step: rigidbodies move, then newly overlapping pairs get their enter messages.
        internal static void Step() {
            foreach (Rigidbody body in Engine.objects.ToArray().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody>())) {
                if (body.target.HasValue) body.transform.position = body.target.Value;
                body.target = null;
            }
            Collider[] all = Colliders(~0).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            // Any object with a Rigidbody starts a pair, kinematic or not, and overlap is judged
            // on world-aligned boxes; Unity tests the real shapes and sends no OnCollisionEnter
            // between two kinematic bodies or a kinematic body and a static collider.
            foreach (Collider a in all.Where(c => c.GetComponent<Rigidbody>() != null)) {
                var (aMin, aMax) = a.Bounds();
                foreach (Collider b in all) {
                    if (b.gameObject == a.gameObject || now.Contains((b, a))) continue;
                    var (bMin, bMax) = b.Bounds();
                    if (aMin.x > bMax.x || bMin.x > aMax.x || aMin.y > bMax.y || bMin.y > aMax.y || aMin.z > bMax.z || bMin.z > aMax.z) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b)) || contacts.Contains((b, a))) continue;
                    Enter(a, b);
                    Enter(b, a);
                }
            }
            contacts = now;
        }

        static void Enter(Collider self, Collider other) {
            bool trigger = self.isTrigger || other.isTrigger;
            // The only contact point here is the midpoint of the two centres, not a point on the
            // touching surfaces as in Unity.
            object arg = trigger ? other : new Collision {
                collider = other,
                contacts = new[] { new ContactPoint { point = (self.Centre + other.Centre) / 2 } }
            };
            foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray()) {
                if (self.gameObject.activeInHierarchy) Engine.Send(mb, trigger ? "OnTriggerEnter" : "OnCollisionEnter", arg);
            }
        }
    }
}
