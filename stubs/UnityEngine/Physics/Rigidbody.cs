// Stand-in for Unity's Rigidbody (engine): keeps its state; each frame a non-kinematic body takes its forces and gravity and moves by its velocity (no collisions).
namespace UnityEngine
{
    /// <summary>
    /// VelocityChange (2 in Unity) is not defined here. Any other value cast to ForceMode reaches
    /// the default branch of Add, which changes velocity without dividing by mass.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        // Forces waiting for the next step: per second (continuous) and at once (impulses), both already divided by mass.
        private Vector3 pendingAcceleration, pendingVelocity, pendingAngularAcceleration, pendingAngularVelocity;

        static Rigidbody()
        {
            global::Host.FrameStarted += Simulate;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Add(force, mode, ref pendingAcceleration, ref pendingVelocity);
        }

        // Pushes away from the explosion (moved down by upwardsModifier), fading linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 centre = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 offset = transform.position - centre;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float strength = explosionRadius > 0f ? explosionForce * (1f - distance / explosionRadius) : explosionForce;
            Vector3 direction = distance > 0f ? offset / distance : Vector3.up;
            AddForce(direction * strength, mode);
        }

        private void Add(Vector3 value, ForceMode mode, ref Vector3 continuous, ref Vector3 instant)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: continuous += value / m; break;
                case ForceMode.Acceleration: continuous += value; break;
                case ForceMode.Impulse: instant += value / m; break;
                default: instant += value; break;
            }
        }

        private static void Simulate()
        {
            // Bodies step once per frame with Time.deltaTime. Unity steps physics in fixed steps
            // of Time.fixedDeltaTime, which can mean several steps or none in one frame.
            float dt = Time.deltaTime;
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body && body.gameObject.activeInHierarchy) body.Step(dt);
            }
        }

        private void Step(float dt)
        {
            if (!isKinematic)
            {
                Vector3 acceleration = pendingAcceleration + (useGravity ? Physics.gravity : Vector3.zero);
                velocity += pendingVelocity + acceleration * dt;
                angularVelocity += pendingAngularVelocity + pendingAngularAcceleration * dt;
                transform.position += velocity * dt;
                float degrees = angularVelocity.magnitude * Mathf.Rad2Deg * dt;
                if (degrees > 0f) transform.rotation = Quaternion.AngleAxis(degrees, angularVelocity.normalized) * transform.rotation;
            }
            pendingAcceleration = pendingVelocity = pendingAngularAcceleration = pendingAngularVelocity = Vector3.zero;
        }
    }
}
