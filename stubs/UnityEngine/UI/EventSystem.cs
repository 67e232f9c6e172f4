// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): EventSystem.current (the most recently enabled one),
// the selection with OnSelect/OnDeselect sent to enabled handlers, and a StandaloneInputModule that, on the
// EventSystem's object, moves the selection with Up/Down to the previous/next active Selectable sibling (when
// sendNavigationEvents) and submits the selection on Return. Unlike Unity's, submit is not gated by
// sendNavigationEvents. No raycasts, pointer/mouse/gamepad input, axes, repeat delay, or spatial navigation.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private static bool hooked;

        public bool sendNavigationEvents = true;
        [System.NonSerialized] private GameObject selected;
        [System.NonSerialized] private bool selecting;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == this.selected)
            {
                return;
            }
            selecting = true;
            try
            {
                Execute<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
                this.selected = selected;
                Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally
            {
                selecting = false;
            }
        }

        // Sends to every enabled component of an active object that implements T, as Unity's ExecuteEvents does.
        internal static void Execute<T>(GameObject target, System.Action<T> call) where T : class
        {
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                T handler = component as T;
                Behaviour behaviour = component as Behaviour;
                if (handler == null || (behaviour != null && !behaviour.isActiveAndEnabled))
                {
                    continue;
                }
                try
                {
                    call(handler);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        protected virtual void OnEnable()
        {
            if (!hooked)
            {
                hooked = true;
                Engine.OnReset += ResetStatics;
            }
            systems.Remove(this);
            systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
        }

        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            BaseInputModule module = GetComponent<BaseInputModule>();
            if (module != null && module.isActiveAndEnabled)
            {
                module.Process();
            }
        }

        private static void ResetStatics()
        {
            systems.Clear();
        }
    }

    public abstract class BaseInputModule : MonoBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        public override void Process()
        {
            EventSystem system = eventSystem;
            GameObject selected = system.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }
            int direction = Input.GetKeyDown(KeyCode.DownArrow) ? 1 : Input.GetKeyDown(KeyCode.UpArrow) ? -1 : 0;
            if (system.sendNavigationEvents && direction != 0)
            {
                GameObject next = FindSibling(selected.transform, direction);
                if (next != null)
                {
                    system.SetSelectedGameObject(next);
                }
                return;
            }
            if (Input.GetKeyDown(KeyCode.Return))
            {
                BaseEventData data = new BaseEventData(system);
                EventSystem.Execute<ISubmitHandler>(selected, h => h.OnSubmit(data));
            }
        }

        private static GameObject FindSibling(Transform from, int direction)
        {
            Transform parent = from.parent;
            if (parent == null)
            {
                return null;
            }
            for (int i = from.GetSiblingIndex() + direction; i >= 0 && i < parent.childCount; i += direction)
            {
                Selectable selectable = parent.GetChild(i).GetComponent<Selectable>();
                if (selectable != null && selectable.isActiveAndEnabled && selectable.IsInteractable())
                {
                    return selectable.gameObject;
                }
            }
            return null;
        }
    }
}
