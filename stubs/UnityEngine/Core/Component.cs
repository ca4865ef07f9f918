// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (engine, not rebuilt): a component's
// gameObject/transform/GetComponent shortcuts, `enabled` (switching runs OnEnable/OnDisable), coroutines
// (StartCoroutine/StopAllCoroutines) on the simulated clock of Stubs.Loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return (object)m_GameObject != null ? m_GameObject.transform : null; } }

        public override string name
        {
            get { return (object)m_GameObject != null ? m_GameObject.name : base.name; }
            set { if ((object)m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool awoken;        // Awake ran
        internal bool enableCalled;  // OnEnable ran and OnDisable has not since
        internal bool startQueued;   // waiting for, or past, Start
        internal bool started;       // Start ran

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (destroyed || !awoken || (object)m_GameObject == null || !m_GameObject.activeInHierarchy) return;
                if (value) Stubs.Loop.EnableBehaviour(this);
                else Stubs.Loop.DisableBehaviour(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return !destroyed && m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }

    /// <summary>
    /// Unlike Unity's MonoBehaviour, this stub has no StopCoroutine, Invoke or string-named
    /// coroutine overloads. It offers only StartCoroutine with an IEnumerator, and
    /// StopAllCoroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Stubs.Loop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() { Stubs.Loop.StopCoroutines(this, null); }
    }
}
