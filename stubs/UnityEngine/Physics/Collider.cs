// Stand-in for UnityEngine.Collider, BoxCollider and SphereCollider: world shapes for PhysicsWorld and the queries.
// A box is the axis-aligned box enclosing it in world space (exact for rotations by multiples of 90 degrees); a
// sphere's radius is scaled by the largest axis of lossyScale. No capsule or mesh colliders, no physic materials.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // the world shape (UpdateShape): centre, half extents of the bounds, sphere radius (0 for a box); step data
        [NonSerialized] internal Vector3 wc, wh;
        [NonSerialized] internal float wr;
        [NonSerialized] internal int shapeStep = -1;
        [NonSerialized] internal Rigidbody body;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                        return rb;
                }
                return null;
            }
        }

        internal bool IsSphere => wr > 0f;
        internal Vector3 Min => wc - wh;
        internal Vector3 Max => wc + wh;

        internal virtual void UpdateShape()
        {
            wc = transform.position;
            wh = Vector3.zero;
            wr = 0f;
        }

        internal Vector3 ClosestPoint(Vector3 p)
        {
            if (!IsSphere)
                return Vector3.Max(Min, Vector3.Min(Max, p));
            float m = (p - wc).magnitude;
            return m <= wr ? p : wc + (p - wc) * (wr / m);
        }

        // distance along the (unit) ray where it enters the shape, or -1; a ray starting inside does not hit, as in Unity
        internal float Raycast(Vector3 o, Vector3 dir, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (IsSphere)
            {
                Vector3 oc = o - wc;
                float b = Vector3.Dot(oc, dir), c = oc.sqrMagnitude - wr * wr, disc = b * b - c;
                if (c <= 0f || b > 0f || disc < 0f)
                    return -1f;
                float t = -b - Mathf.Sqrt(disc);
                normal = (o + dir * t - wc).normalized;
                return t;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float lo = wc[i] - wh[i], hi = wc[i] + wh[i];
                if (Mathf.Abs(dir[i]) < 1e-8f)
                {
                    if (o[i] < lo || o[i] > hi)
                        return -1f;
                    continue;
                }
                float t1 = (lo - o[i]) / dir[i], t2 = (hi - o[i]) / dir[i];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    axis = i;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (axis < 0 || near < 0f || near > far)
                return -1f;
            normal[axis] = dir[axis] > 0f ? -1f : 1f;
            return near;
        }

        internal override void OnEngineAwake() => PhysicsWorld.Add(PhysicsWorld.colliders, this);
        internal override void OnEngineDestroy() => PhysicsWorld.colliders.Remove(this);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void UpdateShape()
        {
            Vector3 h = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            Quaternion q = transform.rotation;
            Vector3 x = q * new Vector3(h.x, 0f, 0f), y = q * new Vector3(0f, h.y, 0f), z = q * new Vector3(0f, 0f, h.z);
            wc = transform.TransformPoint(center);
            wh = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            wr = 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void UpdateShape()
        {
            Vector3 s = transform.lossyScale;
            wc = transform.TransformPoint(center);
            wr = Mathf.Max(1e-6f, Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))));
            wh = new Vector3(wr, wr, wr);
        }
    }
}
