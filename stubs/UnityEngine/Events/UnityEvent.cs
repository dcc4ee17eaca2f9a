// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityEvent<T0>.
namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's UnityEvent, this one has no RemoveListener; only RemoveAllListeners drops
        /// listeners.
        /// </summary>
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Calls) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls) call(arg0);
        }
    }
}
