// Stand-in for Unity's colliders (engine): keep their shape; bounds and ray hits are computed from it for Physics queries.
namespace UnityEngine
{
    /// <summary>
    /// Unity's isTrigger, ClosestPoint, Raycast and sharedMaterial members are absent from this
    /// Collider.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // World-space box; empty while the collider is disabled or its GameObject inactive.
        public Bounds bounds
        {
            get { return enabled && gameObject.activeInHierarchy ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
        }

        internal bool isQueryable { get { return enabled && gameObject.activeInHierarchy; } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // Distance along a normalized ray to where it enters the shape; false when missed or when the origin lies inside.
        internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Vector3 half = size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(center - half), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                b.Encapsulate(transform.TransformPoint(center + corner));
            }
            return b;
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            // The box's local space is an affine image of world space, so the ray parameter carries over unchanged.
            Vector3 o = transform.InverseTransformPoint(origin);
            Vector3 d = transform.InverseTransformPoint(origin + direction) - o;
            Vector3 half = size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity, side = 0f;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float min = center[i] - Mathf.Abs(half[i]), max = center[i] + Mathf.Abs(half[i]);
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min || o[i] > max) return false;
                    continue;
                }
                float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i], s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > near) { near = t1; axis = i; side = s; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (axis < 0 || near < 0f) return false;
            Vector3 local = Vector3.zero;
            local[axis] = side * Mathf.Sign(transform.lossyScale[axis]);
            distance = near;
            normal = transform.TransformDirection(local).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        private float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        internal override Bounds WorldBounds()
        {
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * worldRadius));
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = transform.TransformPoint(center);
            float r = worldRadius;
            Vector3 l = origin - c;
            float b = Vector3.Dot(l, direction), k = Vector3.Dot(l, l) - r * r;
            if (k <= 0f) return false;
            float disc = b * b - k;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f) return false;
            distance = t;
            normal = (origin + direction * t - c).normalized;
            return true;
        }
    }
}
