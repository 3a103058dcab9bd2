// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and UnityEngine.EventSystems (UIBehaviour).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners run in the order added; one added or removed during Invoke counts from the next Invoke.
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        private readonly List<TAction> _listeners = new List<TAction>();

        public void AddListener(TAction call) => _listeners.Add(call);
        public void RemoveListener(TAction call) => _listeners.Remove(call);
        protected TAction[] Listeners => _listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in Listeners)
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in Listeners)
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
