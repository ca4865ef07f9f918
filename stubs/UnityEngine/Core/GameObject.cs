// Stand-in for Unity's UnityEngine.GameObject (engine, not rebuilt): components, active state (activation runs
// Awake/OnEnable, deactivation OnDisable and stops coroutines), tag, GetComponent* of a class or an interface,
// SendMessage by name (private methods too), FindGameObjectWithTag.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_ActiveSelf = true;
        private Transform m_Transform;

        /// <summary>
        /// Any string is accepted as the tag here, and FindGameObjectWithTag just compares strings,
        /// whereas Unity throws when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here, whereas Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            components.Add(m_Transform);
            Stubs.Loop.Register(this);
        }

        // Made by the copy in Instantiate: no components yet, not active until the copy is complete.
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            components.Add(m_Transform);
            Stubs.Loop.Register(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                if (now) Stubs.Loop.ActivateTree(this);
                else Stubs.Loop.DeactivateTree(this);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + componentType + " is not a component type that can be added.");
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) == null && t != componentType) AddComponent(t);
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                    return m_Transform;
                }
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            Component c = AddComponentInternal(componentType);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy) Stubs.Loop.ActivateBehaviour(b);
            return c;
        }

        internal Component AddComponentInternal(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            components.Add(c);
            return c;
        }

        private void ReplaceTransform(Transform nt)
        {
            Transform old = m_Transform;
            nt.m_GameObject = this;
            nt.localPosition = old.localPosition;
            nt.localRotation = old.localRotation;
            nt.localScale = old.localScale;
            nt.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null)
            {
                int i = Stubs.Loop.IndexOfRef(old.m_Parent.m_Children, old);
                old.m_Parent.m_Children[i] = nt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = nt;
                nt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.destroyed = true;
            components[0] = nt;
            m_Transform = nt;
        }

        private static bool Live(Component c) { return !c.destroyed; }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (Live(c) && c is T) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (Live(c) && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (Live(c) && c is T) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(this, typeof(T), includeInactive, list, false);
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
            return result;
        }

        private static bool CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (go.destroyed) return false;
            if (!includeInactive && !go.activeInHierarchy) return false;
            foreach (Component c in go.components)
            {
                if (Live(c) && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly) return true;
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (CollectInChildren(child.m_GameObject, type, includeInactive, list, firstOnly) && firstOnly) return true;
            }
            return false;
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, true, false); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true, true); }

        private void SendMessage(string methodName, object value, bool requireReceiver, bool hasValue)
        {
            // The engine sends no message to an object that is not active.
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!Live(c) || !(c is MonoBehaviour)) continue;
                if (Stubs.Messages.Send(c, methodName, value, hasValue)) received = true;
            }
            if (!received && requireReceiver)
            {
                Stubs.Loop.LogError("SendMessage " + methodName + " has no receiver! (on '" + name + "')");
            }
        }

        // ---- find ----

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Stubs.Loop.AllGameObjects())
            {
                if (go.tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
