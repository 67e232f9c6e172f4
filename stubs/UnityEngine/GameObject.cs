// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour: a hierarchy of objects with
// components, lifecycle messages (run by Engine) and coroutines. Not here: prefab variants, tags manager checks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool isAsset;
        internal bool keepOnLoad;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Register(this);
            transform = (Transform)AddTransform(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
            }
        }

        internal Component AddTransform(Type type)
        {
            Transform old = transform;
            var t = (Transform)Activator.CreateInstance(type);
            t.Attach(this);
            if (old != null)
            {
                t.localPosition = old.localPosition;
                t.localRotation = old.localRotation;
                t.localScale = old.localScale;
                old.parent?.children.Remove(old);
                t.SetParent(old.parent, false);
                foreach (Transform child in old.children.ToList())
                    child.SetParent(t, false);
                components.Remove(old);
                old.destroyed = true;
            }
            components.Remove(t);
            components.Insert(0, t);
            transform = t;
            return t;
        }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => isAsset || (transform.parent != null && transform.parent.gameObject.IsAsset);
        internal bool IsLive => !destroyed && activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (activeFlag == value)
                return;
            activeFlag = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return AddTransform(type);
            var component = (Component)Activator.CreateInstance(type);
            Serialization.InitFields(component, 0);
            component.Attach(this);
            Engine.Sync(component);
            return component;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.Subtree(includeInactive).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();

        /// <summary>
        /// Inactive parents are searched too, unlike Unity, whose GetComponentInParent without
        /// includeInactive skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>
        /// A message that no behaviour answers is skipped silently here, unlike Unity, whose
        /// default RequireReceiver option logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.destroyed)
                    Engine.Call(behaviour, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        [NonSerialized] internal bool awoken;

        internal void Attach(GameObject gameObject)
        {
            owner = gameObject;
            gameObject.components.Add(this);
            Engine.Register(this);
        }

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get { return owner.name; } set { owner.name = value; } }

        internal virtual void OnEngineAwake() { }
        internal virtual void OnEngineDestroy() { }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledFlag = true;
        [NonSerialized] internal bool enableNotified;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                Engine.Sync(this);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.IsLive)
            {
                Debug.LogError("StartCoroutine: " + name + " is not active, so the coroutine does not run");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int readyFrame;
        float resumeTime;
        bool timed, realtime;
        Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool IsReady
        {
            get
            {
                if (Time.frameCount <= readyFrame)
                    return false;
                if (waitingFor != null)
                    return waitingFor.done;
                return !timed || (realtime ? Time.unscaledTime : Time.time) >= resumeTime;
            }
        }

        // runs the routine to its next yield
        internal void Advance()
        {
            waitingFor = null;
            timed = false;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, owner);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        resumeTime = Time.time + wait.seconds;
                        timed = true;
                        realtime = false;
                        break;
                    case WaitForSecondsRealtime wait:
                        resumeTime = Time.unscaledTime + wait.seconds;
                        timed = realtime = true;
                        break;
                    case Coroutine other:
                        waitingFor = other;
                        break;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                }
                // Any other yielded value, null included, resumes on the next frame after Update;
                // Unity resumes WaitForEndOfFrame at the end of the same frame and
                // WaitForFixedUpdate after FixedUpdate, which this stub does not do.
                readyFrame = Time.frameCount;
                return;
            }
        }
    }
}
