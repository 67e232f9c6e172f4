// Stand-in for Unity's UnityEvent (UnityEngine.Events): runtime listeners added and invoked in order.
// It has no persistent (inspector) listeners and no generic UnityEvent<T> variants.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [System.Serializable]
    public class UnityEvent
    {
        [System.NonSerialized]
        private List<UnityAction> calls;

        public void AddListener(UnityAction call)
        {
            if (calls == null)
            {
                calls = new List<UnityAction>();
            }
            calls.Add(call);
        }

        public void Invoke()
        {
            if (calls == null)
            {
                return;
            }
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }
}
