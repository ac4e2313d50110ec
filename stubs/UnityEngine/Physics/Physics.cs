// Stand-in for Unity's Physics (engine): ray queries are real, against the enabled Box and Sphere colliders of active GameObjects.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        // The hit rigidbody's Transform, or the collider's when it has none.
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody body = rigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // Hits come back nearest first here, while Unity gives RaycastAll results in no set
            // order.
            return Cast(origin, direction, maxDistance, layerMask).ToArray();
        }

        // Every collider the ray enters within maxDistance, nearest first.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude <= 0f) return hits;
            direction = direction.normalized;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider || !collider.isQueryable || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                if (!collider.Intersect(origin, direction, out float distance, out Vector3 normal) || distance > maxDistance) continue;
                hits.Add(new RaycastHit { point = origin + direction * distance, normal = normal, distance = distance, collider = collider });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
    }
}
