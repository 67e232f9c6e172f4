// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): EventSystem.current (the most recently enabled one),
// the selection (OnDeselect sent to the old object's handlers, OnSelect to the new one's), and a
// StandaloneInputModule that, on the EventSystem's object, moves the selection with Up/Down to the previous/next
// active Selectable sibling (when sendNavigationEvents) and submits the selection on Return. Unlike Unity's, submit
// is not gated by sendNavigationEvents. No raycasts, pointer/mouse/gamepad input, axes, repeat delay, or spatial
// navigation.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public class BaseEventData
    {
    }

    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private static bool hooked;

        public bool sendNavigationEvents = true;
        [System.NonSerialized] private GameObject selected;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        /// <summary>
        /// Deselect and select are sent even when the object passed is the one already selected,
        /// unlike Unity, which returns early without sending either.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            BaseEventData data = new BaseEventData();
            foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(this.selected))
            {
                handler.OnDeselect(data);
            }
            this.selected = selected;
            foreach (ISelectHandler handler in Handlers<ISelectHandler>(selected))
            {
                handler.OnSelect(data);
            }
        }

        // the components of the object that handle T (none without an object)
        internal static T[] Handlers<T>(GameObject target)
        {
            // Every component implementing T is returned, disabled ones included, unlike Unity's
            // event dispatch, which skips behaviours that are not active and enabled.
            return target != null ? target.GetComponents<T>() : new T[0];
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
                BaseEventData data = new BaseEventData();
                foreach (ISubmitHandler handler in EventSystem.Handlers<ISubmitHandler>(selected))
                {
                    handler.OnSubmit(data);
                }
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
