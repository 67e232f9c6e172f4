// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints: a body that integrates gravity, forces,
// drag and angular velocity each physics step (see PhysicsWorld). Does not: sleep, interpolate, use an inertia tensor
// (torque / mass is the angular acceleration), take a centre of mass other than its transform's position.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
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

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public float sleepThreshold = 0.005f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;

        // per step: accelerations to integrate over dt, instant velocity changes, velocity before contacts
        [NonSerialized] Vector3 accel, deltaV, angAccel, deltaW;
        [NonSerialized] internal Vector3 stepVelocity;
        [NonSerialized] internal readonly System.Collections.Generic.List<Collider> parts = new System.Collections.Generic.List<Collider>();

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void WakeUp()
        {
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: accel += force / m; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / m; break;
                default: deltaV += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: angAccel += torque / m; break;
                case ForceMode.Acceleration: angAccel += torque; break;
                case ForceMode.Impulse: deltaW += torque / m; break;
                default: deltaW += torque; break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - this.position, force), mode);
        }

        internal void ClearForces()
        {
            accel = deltaV = angAccel = deltaW = Vector3.zero;
        }

        // Integrates velocities; returns the new world position and rotation (applied by the world, parents first).
        internal void Integrate(float dt, Vector3 gravity, out Vector3 newPosition, out Quaternion newRotation)
        {
            Vector3 a = accel + (useGravity ? gravity : Vector3.zero);
            velocity = (velocity + a * dt + deltaV) * (1f / (1f + Mathf.Max(0f, drag) * dt));
            angularVelocity = (angularVelocity + angAccel * dt + deltaW) * (1f / (1f + Mathf.Max(0f, angularDrag) * dt));
            ClearForces();
            velocity = Freeze(velocity, (int)constraints >> 1);
            angularVelocity = Freeze(angularVelocity, (int)constraints >> 4);
            stepVelocity = velocity;

            Transform t = transform;
            newPosition = t.position + velocity * dt;
            newRotation = t.rotation;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f)
            {
                Quaternion q = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * newRotation;
                float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                newRotation = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
            }
        }

        // Zeroes the components whose bit (x 1, y 2, z 4) is set.
        internal static Vector3 Freeze(Vector3 v, int axes)
        {
            return new Vector3((axes & 1) != 0 ? 0f : v.x, (axes & 2) != 0 ? 0f : v.y, (axes & 4) != 0 ? 0f : v.z);
        }

        internal override void OnEngineAwake()
        {
            PhysicsWorld.Add(this);
        }

        internal override void OnEngineDestroy()
        {
            PhysicsWorld.Remove(this);
        }
    }
}
