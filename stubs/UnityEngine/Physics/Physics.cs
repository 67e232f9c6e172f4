// Stand-in for UnityEngine.Physics, Ray, RaycastHit and LayerMask: gravity, the layer table, collision ignoring and
// the queries OverlapSphere, RaycastAll and Linecast over enabled colliders of active objects (triggers included).
// Host API: LayerMask.SetLayerName(layer, name) names a project layer as Unity's Tags and Layers settings do, and
// Physics.IgnoreLayerCollision stands for the project's layer collision matrix. Not here: other queries, QueryTriggerInteraction.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static readonly string[] names = new string[32];

        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int value) => new LayerMask { m_Mask = value };

        // Host: names a project layer (8..31), as Unity's project settings do.
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException(nameof(layer));
            }
            names[layer] = name;
        }

        internal static void ResetNames()
        {
            Array.Clear(names, 0, names.Length);
            Array.Copy(builtIn, names, builtIn.Length);
        }

        static LayerMask()
        {
            ResetNames();
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (names[i] != null && names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames ?? Array.Empty<string>())
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static Vector3 g = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity
        {
            get { return g; }
            set { PhysicsWorld.Hook(); g = value; }
        }

        internal static void ResetGravity()
        {
            g = new Vector3(0f, -9.81f, 0f);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            PhysicsWorld.Hook();
            var key = new ColliderPair(collider1, collider2);
            if (ignore)
            {
                PhysicsWorld.ignoredPairs.Add(key);
            }
            else
            {
                PhysicsWorld.ignoredPairs.Remove(key);
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return PhysicsWorld.ignoredPairs.Contains(new ColliderPair(collider1, collider2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            PhysicsWorld.Hook();
            PhysicsWorld.SetLayerIgnore(layer1, layer2, ignore);
            PhysicsWorld.SetLayerIgnore(layer2, layer1, ignore);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => PhysicsWorld.LayersIgnored(layer1, layer2);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var result = new List<Collider>();
            foreach (Collider c in PhysicsWorld.QueryColliders(layerMask))
            {
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var result = new List<RaycastHit>();
            Vector3 dir = ray.direction.normalized;
            if (dir == Vector3.zero)
            {
                return result.ToArray();
            }
            foreach (Collider c in PhysicsWorld.QueryColliders(layerMask))
            {
                float t = c.Raycast(ray.origin, dir, out Vector3 normal);
                if (t >= 0f && t <= maxDistance)
                {
                    result.Add(new RaycastHit { collider = c, point = ray.origin + dir * t, normal = normal, distance = t });
                }
            }
            return result.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = end - start;
            float length = d.magnitude;
            return length > 0f && RaycastAll(new Ray(start, d), length, layerMask).Length > 0;
        }
    }
}
