// Stand-in for Unity's physics scene (PhysX), run on Engine.PhysicsStep: integrates the rigidbodies, pushes dynamic
// colliders out of static or kinematic solid ones (least-penetrated axis, no bounce, simple friction) and sends
// OnTriggerEnter/Exit and OnCollisionEnter/Exit by Unity's rules. Not here: dynamic-vs-dynamic response (such
// bodies may overlap), joints, continuous collision detection, Stay messages, sleeping.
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
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
    }

    internal static class PhysicsWorld
    {
        const float Margin = 0.01f; // colliders this close count as touching, so a resting body keeps its contact
        const float Friction = 0.6f;

        sealed class Contact
        {
            public ColliderPair pair; // each collider's body stays as the last step saw it
            public bool trigger;
            public Vector3 point, velocity; // velocity is b's minus a's
        }

        static bool hooked;
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly HashSet<ColliderPair> ignoredPairs = new HashSet<ColliderPair>();
        static Dictionary<ColliderPair, Contact> contacts = new Dictionary<ColliderPair, Contact>(), touching = new Dictionary<ColliderPair, Contact>();
        static readonly List<Collider> live = new List<Collider>();
        static readonly List<ColliderPair> pairs = new List<ColliderPair>();
        static readonly List<(float depth, ColliderPair pair)> pushes = new List<(float, ColliderPair)>();
        static readonly List<(int depth, Rigidbody body, Vector3 position, Quaternion rotation)> moves = new List<(int, Rigidbody, Vector3, Quaternion)>();

        internal static void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            Engine.PhysicsStep += Step;
            Engine.SceneLoaded += scene => ignoredPairs.RemoveWhere(p => p.a == null || p.b == null);
            Engine.OnReset += () =>
            {
                colliders.Clear();
                bodies.Clear();
                ignoredPairs.Clear();
                contacts.Clear();
                LayerMask.ResetNames();
                Physics.gravity = Physics.DefaultGravity;
            };
        }

        internal static void Add<T>(List<T> list, T item)
        {
            Hook();
            list.Add(item);
        }

        static bool IsLive(Collider c) => c.enabled && !c.destroyed && c.gameObject.IsLive;
        static bool IsDynamic(Collider c) => c.body != null && !c.body.isKinematic;

        // enabled colliders of active objects on the mask's layers, their shapes brought up to date
        internal static IEnumerable<Collider> Query(int layerMask)
        {
            foreach (Collider c in colliders.ToArray())
            {
                if (IsLive(c) && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    // as Unity's physics scene: shapes from the last step (new colliders get theirs now)
                    if (c.shapeStep != stepCount)
                    {
                        c.UpdateShape();
                        c.shapeStep = stepCount;
                    }
                    yield return c;
                }
            }
        }

        static int stepCount;

        static void Step(float dt)
        {
            stepCount++;
            moves.Clear();
            foreach (Rigidbody rb in bodies)
            {
                rb.parts.Clear();
                rb.stepVelocity = rb.velocity;
                if (rb.isKinematic || !rb.gameObject.IsLive)
                {
                    rb.ClearForces();
                    continue;
                }
                rb.Integrate(dt, out Vector3 p, out Quaternion q);
                int depth = 0;
                for (Transform t = rb.transform.parent; t != null; t = t.parent)
                    depth++;
                moves.Add((depth, rb, p, q));
            }
            moves.Sort((x, y) => x.depth.CompareTo(y.depth)); // parents first: a dynamic child ends where it should
            foreach (var m in moves)
            {
                m.body.transform.position = m.position;
                if (m.body.angularVelocity != Vector3.zero)
                    m.body.transform.rotation = m.rotation;
            }

            live.Clear();
            foreach (Collider c in colliders)
            {
                if (!IsLive(c))
                    continue;
                c.body = c.attachedRigidbody;
                c.body?.parts.Add(c);
                c.UpdateShape();
                c.shapeStep = stepCount;
                live.Add(c);
            }
            FindPairs();
            Resolve();
            SendMessages();
        }

        // sweep along x for pairs whose bounds touch and that may interact by Unity's rules
        static void FindPairs()
        {
            pairs.Clear();
            live.Sort((x, y) => x.Min.x.CompareTo(y.Min.x));
            for (int i = 0; i < live.Count; i++)
            {
                Collider a = live[i];
                Vector3 aMin = a.Min, aMax = a.Max;
                for (int j = i + 1; j < live.Count && live[j].Min.x <= aMax.x + Margin; j++)
                {
                    Collider b = live[j];
                    Vector3 bMin = b.Min, bMax = b.Max;
                    if (bMin.y > aMax.y + Margin || aMin.y > bMax.y + Margin || bMin.z > aMax.z + Margin || aMin.z > bMax.z + Margin)
                        continue;
                    if (ReferenceEquals(a.body, b.body))
                        continue; // one rigidbody's own colliders, or two static ones
                    if (!a.isTrigger && !b.isTrigger && !IsDynamic(a) && !IsDynamic(b))
                        continue;
                    if (ignoredPairs.Count == 0 || !ignoredPairs.Contains(new ColliderPair(a, b)))
                        pairs.Add(new ColliderPair(a, b));
                }
            }
        }

        // a dynamic solid collider leaves the immovable solid ones it is in, deepest first (a body sliding over
        // level seams is then lifted by the floor it is on before the next floor could stop it)
        static void Resolve()
        {
            pushes.Clear();
            foreach (ColliderPair p in pairs)
            {
                if (p.a.isTrigger || p.b.isTrigger || IsDynamic(p.a) == IsDynamic(p.b))
                    continue;
                ColliderPair q = IsDynamic(p.a) ? p : new ColliderPair(p.b, p.a);
                Penetration(q.a, q.b, Frozen(q.a.body), out Vector3 n, out float depth);
                if (depth > 0f)
                    pushes.Add((depth, q));
            }
            pushes.Sort((x, y) => y.depth.CompareTo(x.depth));
            foreach (var (_, p) in pushes)
            {
                Rigidbody rb = p.a.body;
                int frozen = Frozen(rb);
                Penetration(p.a, p.b, frozen, out Vector3 n, out float depth);
                if (depth <= 0f)
                    continue;
                Vector3 delta = Rigidbody.Freeze(n * depth, frozen);
                rb.transform.position += delta;
                foreach (Collider c in rb.parts)
                    c.wc += delta;
                float into = Vector3.Dot(rb.velocity, n);
                if (into < 0f)
                {
                    // the velocity into the surface goes; friction (Unity's default 0.6) takes from the sliding and spin
                    Vector3 slide = rb.velocity - n * into;
                    float keep = slide.magnitude > 1e-6f ? Mathf.Max(0f, 1f + Friction * into / slide.magnitude) : 0f;
                    rb.velocity = Rigidbody.Freeze(slide * keep, frozen);
                    rb.angularVelocity *= keep;
                }
            }
        }

        static int Frozen(Rigidbody rb) => ((int)rb.constraints >> 1) & 7;

        // how deep a is in b (negative: the gap) and the way out of b for a; frozen axes (x 1, y 2, z 4) are not
        // chosen to push along unless all are
        static void Penetration(Collider a, Collider b, int frozen, out Vector3 n, out float depth)
        {
            if (a.IsSphere && b.IsSphere)
            {
                float m = (a.wc - b.wc).magnitude;
                n = m > 1e-6f ? (a.wc - b.wc) / m : Vector3.up;
                depth = a.wr + b.wr - m;
                return;
            }
            if (a.IsSphere || b.IsSphere)
            {
                Collider sphere = a.IsSphere ? a : b;
                Vector3 d = sphere.wc - (a.IsSphere ? b : a).ClosestPoint(sphere.wc);
                float m = d.magnitude;
                if (m > 1e-6f)
                {
                    n = a.IsSphere ? d / m : -d / m;
                    depth = sphere.wr - m;
                    return;
                }
            } // else as boxes (a sphere whose centre is inside a box: its bounds)
            int axis = 0, free = -1;
            float least = float.MaxValue, leastFree = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = Mathf.Min(a.wc[i] + a.wh[i], b.wc[i] + b.wh[i]) - Mathf.Max(a.wc[i] - a.wh[i], b.wc[i] - b.wh[i]);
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
            n[axis] = a.wc[axis] >= b.wc[axis] ? 1f : -1f;
            depth = least;
        }

        static void SendMessages()
        {
            touching.Clear();
            foreach (ColliderPair p in pairs)
            {
                Penetration(p.a, p.b, 0, out _, out float depth);
                bool trigger = p.a.isTrigger || p.b.isTrigger;
                if (depth <= -Margin)
                    continue;
                if (contacts.TryGetValue(p, out Contact old) && old.trigger == trigger)
                    touching[p] = old;
                else
                    touching[p] = new Contact { pair = p, trigger = trigger, point = p.b.ClosestPoint(p.a.wc),
                        velocity = (p.b.body != null ? p.b.body.stepVelocity : Vector3.zero) - (p.a.body != null ? p.a.body.stepVelocity : Vector3.zero) };
            }
            var before = contacts;
            (contacts, touching) = (touching, contacts);
            foreach (Contact c in before.Values)
            {
                if (!contacts.TryGetValue(c.pair, out Contact now) || now != c)
                    Send(c, false);
            }
            foreach (Contact c in contacts.Values)
            {
                if (!before.TryGetValue(c.pair, out Contact was) || was != c)
                    Send(c, true);
            }
        }

        // to each side's object and, if another, its rigidbody's object
        static void Send(Contact c, bool enter)
        {
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter" : "Exit");
            Collider a = c.pair.a, b = c.pair.b;
            Deliver(a, message, c.trigger ? b : MakeCollision(b, c.velocity, c.point, enter));
            Deliver(b, message, c.trigger ? a : MakeCollision(a, -c.velocity, c.point, enter));
        }

        static object MakeCollision(Collider other, Vector3 velocity, Vector3 point, bool enter)
        {
            return new Collision
            {
                collider = other, gameObject = (other.body ?? (Component)other).gameObject, relativeVelocity = velocity,
                contacts = enter ? new[] { new ContactPoint { point = point } } : new ContactPoint[0]
            };
        }

        static void Deliver(Collider c, string message, object arg)
        {
            if (c.gameObject.IsLive)
                c.gameObject.SendMessage(message, arg);
            if (c.body != null && !ReferenceEquals(c.body.gameObject, c.gameObject) && c.body.gameObject.IsLive)
                c.body.gameObject.SendMessage(message, arg);
        }
    }
}
