// Stand-in for Unity's UnityEngine.Object (engine, not rebuilt): name, the "destroyed objects compare equal to null"
// rule, Instantiate (deep copy of a hierarchy, references inside it remapped), Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;
        private int instanceId = nextInstanceId++;
        private string m_Name = string.Empty;

        // Set once Destroy ran (or Stubs.Loop.Reset forgot the object): from then on it compares equal to null.
        internal bool destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? string.Empty; }
        }

        internal void ResetIdentity() { instanceId = nextInstanceId++; destroyed = false; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && other != null) return false;
            return this == o;
        }

        public override int GetHashCode() { return instanceId; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original, Transform parent)
        {
            return Stubs.Cloner.Instantiate(original, parent, true, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Stubs.Loop.DestroyObject(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Only one scene is ever loaded: nothing to keep across loads.
        }

        // ---- Find ----

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Stubs.Loop.FindAll(typeof(T), includeInactive)) result.Add((T)o);
            return result.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            List<Object> all = Stubs.Loop.FindAll(typeof(T), false);
            return all.Count > 0 ? (T)all[0] : null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = string.Empty;
            Stubs.Messages.Call(so, "Awake");
            Stubs.Messages.Call(so, "OnEnable");
            return so;
        }
    }
}
