// Stand-in for Unity's physics scene (PhysX), run on Engine.PhysicsStep: integrates rigidbodies, pushes dynamic colliders
// out of static or kinematic solid ones (along the least-penetrated axis, no bounce, no friction) and sends
// OnTriggerEnter/Exit and OnCollisionEnter/Exit with Unity's rules. Not here: dynamic-vs-dynamic response (they may
// overlap), joints, continuous collision detection, Stay messages, sleeping.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal struct ColliderPair : IEquatable<ColliderPair>
    {
        public readonly Collider a, b;

        public ColliderPair(Collider a, Collider b)
        {
            this.a = a;
            this.b = b;
        }

        public bool Equals(ColliderPair o) => (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
        public override bool Equals(object o) => o is ColliderPair p && Equals(p);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
    }

    internal static class PhysicsWorld
    {
        const float Margin = 0.01f;

        sealed class Contact
        {
            public Collider a, b;
            public GameObject aGo, aBodyGo, bGo, bBodyGo;
            public Rigidbody aBody, bBody;
            public bool trigger;
            public Vector3 point, normal, relativeVelocity; // normal points from b to a, velocity is b's minus a's
        }

        static bool hooked;
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly HashSet<ColliderPair> ignoredPairs = new HashSet<ColliderPair>();
        static readonly int[] layerIgnore = new int[32];
        static Dictionary<ColliderPair, Contact> contacts = new Dictionary<ColliderPair, Contact>();
        static Dictionary<ColliderPair, Contact> touching = new Dictionary<ColliderPair, Contact>();
        static readonly List<Collider> live = new List<Collider>();
        static readonly List<ColliderPair> pairs = new List<ColliderPair>();
        static readonly List<ColliderPair> pushes = new List<ColliderPair>();
        static readonly List<(Rigidbody body, int depth, Vector3 position, Quaternion rotation, bool turned)> moves =
            new List<(Rigidbody, int, Vector3, Quaternion, bool)>();

        internal static void Hook()
        {
            if (hooked)
            {
                return;
            }
            hooked = true;
            Engine.PhysicsStep += Step;
            Engine.OnReset += Reset;
            Engine.SceneLoaded += scene => ignoredPairs.RemoveWhere(p => p.a == null || p.b == null);
        }

        static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            ignoredPairs.Clear();
            Array.Clear(layerIgnore, 0, 32);
            contacts.Clear();
            LayerMask.ResetNames();
            Physics.ResetGravity();
        }

        internal static void Add(Collider c)
        {
            Hook();
            colliders.Add(c);
        }

        internal static void Add(Rigidbody rb)
        {
            Hook();
            bodies.Add(rb);
        }

        internal static void Remove(Collider c) => colliders.Remove(c);
        internal static void Remove(Rigidbody rb) => bodies.Remove(rb);

        internal static void SetLayerIgnore(int a, int b, bool ignore)
        {
            layerIgnore[a] = ignore ? layerIgnore[a] | (1 << b) : layerIgnore[a] & ~(1 << b);
        }

        internal static bool LayersIgnored(int a, int b) => (layerIgnore[a & 31] & (1 << (b & 31))) != 0;

        static bool IsLive(Collider c) => c.enabled && !c.destroyed && c.gameObject.IsLive;

        static bool IsDynamic(Collider c) => c.body != null && !c.body.isKinematic;

        // Enabled colliders of active objects on the mask's layers, with their shapes brought up to date.
        internal static IEnumerable<Collider> QueryColliders(int layerMask)
        {
            foreach (Collider c in colliders.ToArray())
            {
                if (IsLive(c) && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    c.UpdateShape();
                    yield return c;
                }
            }
        }

        static void Step(float dt)
        {
            Integrate(dt);

            live.Clear();
            foreach (Rigidbody rb in bodies)
            {
                rb.parts.Clear();
            }
            foreach (Collider c in colliders)
            {
                if (IsLive(c))
                {
                    c.body = c.FindBody();
                    c.body?.parts.Add(c);
                    c.UpdateShape();
                    live.Add(c);
                }
            }
            FindPairs();
            Resolve();
            SendMessages();
        }

        static void Integrate(float dt)
        {
            moves.Clear();
            foreach (Rigidbody rb in bodies)
            {
                if (rb.destroyed || !rb.gameObject.IsLive)
                {
                    continue;
                }
                if (rb.isKinematic)
                {
                    rb.ClearForces();
                    rb.stepVelocity = rb.velocity;
                    continue;
                }
                rb.Integrate(dt, Physics.gravity, out Vector3 p, out Quaternion q);
                int depth = 0;
                for (Transform t = rb.transform.parent; t != null; t = t.parent)
                {
                    depth++;
                }
                moves.Add((rb, depth, p, q, rb.angularVelocity != Vector3.zero));
            }
            // parents first, so that a dynamic child ends where it should in world space
            moves.Sort((x, y) => x.depth.CompareTo(y.depth));
            foreach (var m in moves)
            {
                m.body.transform.position = m.position;
                if (m.turned)
                {
                    m.body.transform.rotation = m.rotation;
                }
            }
        }

        // Sweep along x for pairs whose bounds touch and that may interact by Unity's rules.
        static void FindPairs()
        {
            pairs.Clear();
            live.Sort((x, y) => (x.wc.x - x.wh.x).CompareTo(y.wc.x - y.wh.x));
            for (int i = 0; i < live.Count; i++)
            {
                live[i].stepIndex = i;
            }
            for (int i = 0; i < live.Count; i++)
            {
                Collider a = live[i];
                Vector3 aMin = a.Min, aMax = a.Max;
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider b = live[j];
                    Vector3 bMin = b.Min, bMax = b.Max;
                    if (bMin.x > aMax.x + Margin)
                    {
                        break;
                    }
                    if (bMin.y > aMax.y + Margin || aMin.y > bMax.y + Margin || bMin.z > aMax.z + Margin || aMin.z > bMax.z + Margin)
                    {
                        continue;
                    }
                    if (Interacts(a, b))
                    {
                        pairs.Add(new ColliderPair(a, b));
                    }
                }
            }
        }

        static bool Interacts(Collider a, Collider b)
        {
            if (ReferenceEquals(a.body, b.body))
            {
                return false; // the same rigidbody, or both static
            }
            if (!a.isTrigger && !b.isTrigger && !IsDynamic(a) && !IsDynamic(b))
            {
                return false;
            }
            if (LayersIgnored(a.gameObject.layer, b.gameObject.layer))
            {
                return false;
            }
            return ignoredPairs.Count == 0 || !ignoredPairs.Contains(new ColliderPair(a, b));
        }

        // Each dynamic solid collider leaves the static/kinematic solid ones it overlaps, deepest first
        // (so that a body sliding over level seams is lifted, not stopped).
        static void Resolve()
        {
            pushes.Clear();
            foreach (ColliderPair p in pairs)
            {
                if (!p.a.isTrigger && !p.b.isTrigger && IsDynamic(p.a) != IsDynamic(p.b))
                {
                    pushes.Add(IsDynamic(p.a) ? p : new ColliderPair(p.b, p.a));
                }
            }
            pushes.Sort((x, y) => x.a.stepIndex.CompareTo(y.a.stepIndex));
            for (int start = 0, end; start < pushes.Count; start = end)
            {
                Collider d = pushes[start].a;
                for (end = start + 1; end < pushes.Count && ReferenceEquals(pushes[end].a, d); end++)
                {
                }
                Rigidbody rb = d.body;
                int frozen = ((int)rb.constraints >> 1) & 7;
                for (int pass = 0; pass < 4; pass++)
                {
                    float deepest = 0f;
                    Vector3 normal = Vector3.zero;
                    for (int i = start; i < end; i++)
                    {
                        Penetration(d, pushes[i].b, frozen, out Vector3 n, out float depth);
                        if (depth > deepest)
                        {
                            deepest = depth;
                            normal = n;
                        }
                    }
                    if (deepest <= 0f)
                    {
                        break;
                    }
                    Vector3 delta = Rigidbody.Freeze(normal * deepest, frozen);
                    rb.transform.position += delta;
                    foreach (Collider c in rb.parts)
                    {
                        c.wc += delta;
                    }
                    float into = Vector3.Dot(rb.velocity, normal);
                    if (into < 0f)
                    {
                        rb.velocity = Rigidbody.Freeze(rb.velocity - normal * into, frozen);
                    }
                }
            }
        }

        // How deep a is in b (negative: the gap) and the direction that takes a out of b.
        // Axes set in frozen (x 1, y 2, z 4) are not chosen to push along, unless all are.
        internal static void Penetration(Collider a, Collider b, int frozen, out Vector3 n, out float depth)
        {
            if (a.IsSphere && b.IsSphere)
            {
                Vector3 d = a.wc - b.wc;
                float m = d.magnitude;
                n = m > 1e-6f ? d / m : Vector3.up;
                depth = a.wr + b.wr - m;
                return;
            }
            if (a.IsSphere || b.IsSphere)
            {
                Collider sphere = a.IsSphere ? a : b, box = a.IsSphere ? b : a;
                Vector3 d = sphere.wc - box.ClosestPoint(sphere.wc);
                float m = d.magnitude;
                if (m > 1e-6f)
                {
                    n = d / m;
                    depth = sphere.wr - m;
                }
                else
                {
                    Boxes(sphere.wc, sphere.wh, box.wc, box.wh, frozen, out n, out depth);
                }
                if (b.IsSphere)
                {
                    n = -n;
                }
                return;
            }
            Boxes(a.wc, a.wh, b.wc, b.wh, frozen, out n, out depth);
        }

        static void Boxes(Vector3 ac, Vector3 ah, Vector3 bc, Vector3 bh, int frozen, out Vector3 n, out float depth)
        {
            int axis = 0, free = -1;
            float least = float.MaxValue, leastFree = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = Mathf.Min(ac[i] + ah[i], bc[i] + bh[i]) - Mathf.Max(ac[i] - ah[i], bc[i] - bh[i]);
                if (o < least)
                {
                    least = o;
                    axis = i;
                }
                if ((frozen & (1 << i)) == 0 && o < leastFree)
                {
                    leastFree = o;
                    free = i;
                }
            }
            if (least > 0f && free >= 0)
            {
                axis = free;
                least = leastFree;
            }
            n = Vector3.zero;
            n[axis] = ac[axis] >= bc[axis] ? 1f : -1f;
            depth = least;
        }

        static void SendMessages()
        {
            touching.Clear();
            foreach (ColliderPair p in pairs)
            {
                Penetration(p.a, p.b, 0, out Vector3 n, out float depth);
                if (depth <= -Margin)
                {
                    continue;
                }
                bool trigger = p.a.isTrigger || p.b.isTrigger;
                if (contacts.TryGetValue(p, out Contact old) && old.trigger == trigger)
                {
                    touching[p] = old;
                    continue;
                }
                Rigidbody ab = p.a.body, bb = p.b.body;
                touching[p] = new Contact
                {
                    a = p.a, b = p.b, aBody = ab, bBody = bb, trigger = trigger,
                    aGo = p.a.gameObject, bGo = p.b.gameObject, aBodyGo = ab != null ? ab.gameObject : null, bBodyGo = bb != null ? bb.gameObject : null,
                    normal = n, point = p.b.ClosestPoint(p.a.wc),
                    relativeVelocity = (bb != null ? bb.stepVelocity : Vector3.zero) - (ab != null ? ab.stepVelocity : Vector3.zero)
                };
            }
            var ended = new List<Contact>();
            var started = new List<Contact>();
            foreach (var entry in contacts)
            {
                if (!touching.TryGetValue(entry.Key, out Contact now) || now != entry.Value)
                {
                    ended.Add(entry.Value);
                }
            }
            foreach (var entry in touching)
            {
                if (!contacts.TryGetValue(entry.Key, out Contact before) || before != entry.Value)
                {
                    started.Add(entry.Value);
                }
            }
            var swap = contacts;
            contacts = touching;
            touching = swap;
            foreach (Contact c in ended)
            {
                Send(c, false);
            }
            foreach (Contact c in started)
            {
                Send(c, true);
            }
        }

        static void Send(Contact c, bool enter)
        {
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter" : "Exit");
            Vector3 v = c.relativeVelocity;
            if (!enter)
            {
                v = (c.bBody != null && !c.bBody.destroyed ? c.bBody.velocity : Vector3.zero) - (c.aBody != null && !c.aBody.destroyed ? c.aBody.velocity : Vector3.zero);
            }
            object toA = c.trigger ? c.b : (object)MakeCollision(c.a, c.b, c.bBody, c.bBodyGo ?? c.bGo, v, c.point, c.normal, enter);
            object toB = c.trigger ? c.a : (object)MakeCollision(c.b, c.a, c.aBody, c.aBodyGo ?? c.aGo, -v, c.point, -c.normal, enter);
            Deliver(c.aGo, c.aBodyGo, message, toA);
            Deliver(c.bGo, c.bBodyGo, message, toB);
        }

        static Collision MakeCollision(Collider self, Collider other, Rigidbody otherBody, GameObject otherGo, Vector3 v, Vector3 point, Vector3 normal, bool enter)
        {
            var contact = new ContactPoint(point, normal, self, other);
            return new Collision(other, otherBody, otherGo, v, enter ? new[] { contact } : new ContactPoint[0]);
        }

        static void Deliver(GameObject go, GameObject bodyGo, string message, object arg)
        {
            if (go != null && go.IsLive)
            {
                go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
            if (bodyGo != null && !ReferenceEquals(bodyGo, go) && bodyGo.IsLive)
            {
                bodyGo.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
