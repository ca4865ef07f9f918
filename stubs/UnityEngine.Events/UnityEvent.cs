// Stand-in for Unity's UnityEngine.Events (engine, not rebuilt): UnityAction delegates and UnityEvent / UnityEvent<T>
// with AddListener, RemoveListener and Invoke (listeners run in the order added).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added at run time are not part of a copy made by Instantiate, as in the engine.
        [System.NonSerialized]
        private List<System.Delegate> m_Listeners;

        protected List<System.Delegate> listeners
        {
            get { return m_Listeners ?? (m_Listeners = new List<System.Delegate>()); }
        }

        protected void Remove(System.Delegate call)
        {
            if (call != null) listeners.RemoveAll(d => d.Equals(call));
        }

        protected List<System.Delegate> Snapshot()
        {
            return new List<System.Delegate>(listeners);
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            if (call != null) listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            if (call != null) listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
