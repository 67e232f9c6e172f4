// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints: a body that PhysicsWorld integrates each
// physics step (gravity, accumulated forces, drag, angular velocity, constraints). Does not: sleep, interpolate, use an
// inertia tensor (torque / mass is the angular acceleration), or have a centre of mass other than its position.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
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

        // since the last step: rates to integrate over dt and instant changes; the velocity the step's contacts saw
        [NonSerialized] Vector3 accel, deltaV, angAccel, deltaW;
        [NonSerialized] internal Vector3 stepVelocity;
        [NonSerialized] internal readonly List<Collider> parts = new List<Collider>();

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void WakeUp() { }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => Accumulate(ref accel, ref deltaV, force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => Accumulate(ref angAccel, ref deltaW, torque, mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - this.position, force), mode);
        }

        void Accumulate(ref Vector3 rate, ref Vector3 change, Vector3 v, ForceMode mode)
        {
            if (isKinematic)
                return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
                v = v / (mass > 0f ? mass : 1f);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
                rate += v;
            else
                change += v;
        }

        internal void ClearForces() => accel = deltaV = angAccel = deltaW = Vector3.zero;

        // Integrates the velocities and returns the new world pose (PhysicsWorld applies it, parents first).
        internal void Integrate(float dt, out Vector3 newPosition, out Quaternion newRotation)
        {
            Vector3 a = accel + (useGravity ? Physics.gravity : Vector3.zero);
            velocity = Freeze((velocity + a * dt + deltaV) / (1f + Mathf.Max(0f, drag) * dt), (int)constraints >> 1);
            angularVelocity = Freeze((angularVelocity + angAccel * dt + deltaW) / (1f + Mathf.Max(0f, angularDrag) * dt), (int)constraints >> 4);
            ClearForces();
            stepVelocity = velocity;
            newPosition = transform.position + velocity * dt;
            newRotation = transform.rotation;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f)
            {
                Quaternion q = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * newRotation;
                float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                newRotation = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
            }
        }

        // zeroes the components whose bit is set (x 1, y 2, z 4)
        internal static Vector3 Freeze(Vector3 v, int axes) => new Vector3((axes & 1) != 0 ? 0f : v.x, (axes & 2) != 0 ? 0f : v.y, (axes & 4) != 0 ? 0f : v.z);

        internal override void OnEngineAwake() => PhysicsWorld.Add(this);
        internal override void OnEngineDestroy() => PhysicsWorld.bodies.Remove(this);
    }
}
