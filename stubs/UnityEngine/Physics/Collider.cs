// Stand-in for UnityEngine.Collider, BoxCollider and SphereCollider: shapes for PhysicsWorld and the Physics queries.
// A box is taken as the axis-aligned box enclosing it in world space (exact when rotated by multiples of 90 degrees);
// a sphere's radius is scaled by the largest axis of lossyScale. No capsule/mesh colliders, materials or friction.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // world shape, refreshed by UpdateShape: centre, half extents of the bounds, sphere radius (0 for a box)
        [NonSerialized] internal Vector3 wc, wh;
        [NonSerialized] internal float wr;
        [NonSerialized] internal Rigidbody body;
        [NonSerialized] internal int stepIndex;

        public Rigidbody attachedRigidbody => FindBody();

        internal Rigidbody FindBody()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody rb = t.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    return rb;
                }
            }
            return null;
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
            if (IsSphere)
            {
                Vector3 d = p - wc;
                float m = d.magnitude;
                return m <= wr ? p : wc + d * (wr / m);
            }
            return Vector3.Max(Min, Vector3.Min(Max, p));
        }

        // Distance along the ray where it enters this shape, or -1 (a ray starting inside does not hit, as in Unity).
        internal float Raycast(Vector3 o, Vector3 dir, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (IsSphere)
            {
                Vector3 oc = o - wc;
                float c = oc.sqrMagnitude - wr * wr;
                float b = Vector3.Dot(oc, dir);
                float disc = b * b - c;
                if (c <= 0f || b > 0f || disc < 0f)
                {
                    return -1f;
                }
                float t = -b - Mathf.Sqrt(disc);
                normal = (o + dir * t - wc).normalized;
                return t;
            }
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1;
            Vector3 min = Min, max = Max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
                if (t1 > t2)
                {
                    float s = t1; t1 = t2; t2 = s;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    axis = i;
                }
                tFar = Mathf.Min(tFar, t2);
            }
            if (axis < 0 || tNear < 0f || tNear > tFar)
            {
                return -1f;
            }
            normal[axis] = dir[axis] > 0f ? -1f : 1f;
            return tNear;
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

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void UpdateShape()
        {
            Transform t = transform;
            Vector3 h = Vector3.Scale(size, t.lossyScale) * 0.5f;
            Quaternion q = t.rotation;
            Vector3 ax = q * new Vector3(h.x, 0f, 0f), ay = q * new Vector3(0f, h.y, 0f), az = q * new Vector3(0f, 0f, h.z);
            wc = t.TransformPoint(center);
            wh = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            wr = 0f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void UpdateShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            wc = t.TransformPoint(center);
            wr = Mathf.Max(1e-6f, Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))));
            wh = new Vector3(wr, wr, wr);
        }
    }
}
