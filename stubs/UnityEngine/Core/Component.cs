// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (engine, not rebuilt): a component's
// gameObject/transform/GetComponent shortcuts, `enabled` (switching runs OnEnable/OnDisable), coroutines
// (StartCoroutine/StopCoroutine/StopAllCoroutines) and Invoke on the simulated clock of Stubs.Loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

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

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return m_GameObject.tag == tag; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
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

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Stubs.Loop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Stubs.Messages.Find(GetType(), methodName, value != null ? 1 : 0);
            if (m == null)
            {
                Stubs.Loop.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = m.Invoke(this, value != null ? new[] { value } : null) as IEnumerator;
            if (routine == null) return null;
            return Stubs.Loop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Stubs.Loop.StopCoroutines(this, c => c.Routine == routine); }

        public void StopCoroutine(Coroutine routine) { Stubs.Loop.StopCoroutines(this, c => c == routine); }

        public void StopCoroutine(string methodName) { Stubs.Loop.StopCoroutines(this, c => c.MethodName == methodName); }

        public void StopAllCoroutines() { Stubs.Loop.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Stubs.Loop.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Stubs.Loop.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Stubs.Loop.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { Stubs.Loop.CancelInvoke(this, methodName); }

        public bool IsInvoking() { return Stubs.Loop.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return Stubs.Loop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
