// Stand-in for UnityEngine.Physics, Ray, RaycastHit and LayerMask: gravity, the layer table, ignored collisions and the
// queries OverlapSphere, RaycastAll and Linecast over enabled colliders of active objects (triggers included).
// Host API: LayerMask.SetLayerName(layer, name) names a project layer, as Unity's Tags and Layers settings do
// (Engine.Reset forgets them). Not here: the layer collision matrix (all layers collide), other queries,
// QueryTriggerInteraction, hits sorted by distance.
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
    }

    /// <summary>
    /// Only collider, point and normal are kept, while Unity's RaycastHit also gives distance,
    /// transform and rigidbody.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    /// <summary>
    /// This is a static class here, so no LayerMask field or variable can be declared, while
    /// Unity's LayerMask is a struct that converts to and from int.
    /// </summary>
    public static class LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            ResetNames();
            PhysicsWorld.Hook();
        }

        internal static void ResetNames()
        {
            Array.Clear(names, 0, 32);
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        // Host: names a project layer (Unity's user layers are 8 to 31).
        public static void SetLayerName(int layer, string name) => names[layer] = name;

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                    result |= 1 << layer;
            }
            return result;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity = DefaultGravity;

        static Physics() => PhysicsWorld.Hook();

        public static void IgnoreCollision(Collider collider1, Collider collider2) => PhysicsWorld.ignoredPairs.Add(new ColliderPair(collider1, collider2));

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var found = new List<Collider>();
            foreach (Collider c in PhysicsWorld.Query(layerMask))
            {
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                    found.Add(c);
            }
            return found.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = ray.direction.normalized;
            foreach (Collider c in dir == Vector3.zero ? new Collider[0] : PhysicsWorld.Query(layerMask))
            {
                float t = c.Raycast(ray.origin, dir, out Vector3 normal);
                if (t >= 0f && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, point = ray.origin + dir * t, normal = normal });
            }
            return hits.ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            return end != start && RaycastAll(new Ray(start, end - start), (end - start).magnitude, layerMask).Length > 0;
        }
    }
}
