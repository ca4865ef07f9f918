// Part of the stand-in for the Unity engine core (engine, not rebuilt): how the engine finds message methods
// (Awake, Update, OnApplicationPause(bool), SendMessage targets...) by name on a script, private or not, walking
// base classes (an override is called once, as the override), and the deep copy behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs
{
    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        private static readonly object gate = new object();

        // Methods of that name, most derived first; a virtual method appears once (its most derived override).
        internal static MethodInfo[] Candidates(Type type, string name)
        {
            lock (gate)
            {
                MethodInfo[] found;
                if (cache.TryGetValue((type, name), out found)) return found;
                List<MethodInfo> list = new List<MethodInfo>();
                HashSet<(Module, int)> seen = new HashSet<(Module, int)>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Declared))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
                        MethodInfo b = m.GetBaseDefinition();
                        if (!seen.Add((b.Module, b.MetadataToken))) continue;
                        list.Add(m);
                    }
                }
                found = list.ToArray();
                cache[(type, name)] = found;
                return found;
            }
        }

        private static readonly Dictionary<(Type, string, int), MethodInfo> byArity = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name taking paramCount parameters, or null (cached per type).
        internal static MethodInfo Find(Type type, string name, int paramCount)
        {
            MethodInfo found;
            lock (gate)
            {
                if (byArity.TryGetValue((type, name, paramCount), out found)) return found;
            }
            foreach (MethodInfo m in Candidates(type, name))
            {
                if (m.GetParameters().Length == paramCount) { found = m; break; }
            }
            lock (gate) byArity[(type, name, paramCount)] = found;
            return found;
        }

        // Calls the message if the object has it (with exactly these arguments); exceptions are logged, as the engine does.
        internal static object Call(object target, string name, params object[] args)
        {
            int n = args == null ? 0 : args.Length;
            MethodInfo m = Find(target.GetType(), name, n);
            if (m == null) return null;
            return Invoke(m, target, n == 0 ? null : args);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Loop.ReportException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Loop.ReportException(e);
            }
            return null;
        }

        // SendMessage: the method taking the value (when one is given and fits), else the one taking nothing.
        internal static bool Send(object target, string name, object value, bool hasValue)
        {
            MethodInfo[] candidates = Candidates(target.GetType(), name);
            if (candidates.Length == 0) return false;
            if (hasValue)
            {
                foreach (MethodInfo m in candidates)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != 1) continue;
                    Type pt = ps[0].ParameterType;
                    if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))
                    {
                        Invoke(m, target, new[] { value });
                        return true;
                    }
                }
            }
            foreach (MethodInfo m in candidates)
            {
                if (m.GetParameters().Length == 0)
                {
                    Invoke(m, target, null);
                    return true;
                }
            }
            Loop.LogError("Failed to call function " + name + " of class " + target.GetType().Name
                + ": no overload takes " + (hasValue ? "that value." : "no parameters."));
            return true;
        }
    }

    // Object.Instantiate: copies a GameObject hierarchy (or any Object), fields included; references to objects
    // and components inside the copied hierarchy point into the copy, others are shared; lists, arrays,
    // dictionaries and plain class instances are copied; delegates are shared.
    internal sealed class Cloner
    {
        private static readonly HashSet<Type> CoreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject)
        };
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, bool> structNeedsCopy = new Dictionary<Type, bool>();
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        private readonly List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();

        internal static Object Instantiate(Object original, Transform parent, bool hasParent, bool worldStays,
            Vector3 position, Quaternion rotation, bool hasPosition = false)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Cloner cloner = new Cloner();
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component) srcRoot = ((Component)original).gameObject;
            if (srcRoot == null) return cloner.CloneAsset(original);

            GameObject dst = cloner.Shell(srcRoot);
            dst.name = srcRoot.name + "(Clone)";
            bool active = srcRoot.m_ActiveSelf;
            dst.m_ActiveSelf = false;
            foreach (KeyValuePair<Component, Component> p in cloner.pairs) cloner.CopyComponent(p.Key, p.Value);

            Transform st = srcRoot.transform, dt = dst.transform;
            if (hasParent && parent != null) dt.LinkParent(parent);
            if (hasPosition)
            {
                dt.position = position;
                dt.rotation = rotation;
            }
            else if (!hasParent || parent == null)
            {
                dt.localPosition = st.position;
                dt.localRotation = st.rotation;
            }
            else if (worldStays)
            {
                dt.position = st.position;
                dt.rotation = st.rotation;
                Vector3 s = st.lossyScale, ps = parent.lossyScale;
                dt.localScale = new Vector3(ps.x == 0 ? 0 : s.x / ps.x, ps.y == 0 ? 0 : s.y / ps.y, ps.z == 0 ? 0 : s.z / ps.z);
            }
            if (active) dst.SetActive(true);
            return original is GameObject ? dst : (Object)cloner.map[original];
        }

        private Object CloneAsset(Object original)
        {
            Object copy = (Object)memberwiseClone.Invoke(original, null);
            copy.ResetIdentity();
            copy.name = original.name + "(Clone)";
            map[original] = copy;
            CopyFields(original, copy, original.GetType(), true);
            return copy;
        }

        private GameObject Shell(GameObject src)
        {
            GameObject dst = new GameObject(src.name, src.transform is RectTransform);
            map[src] = dst;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            if (st is RectTransform) pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            for (int i = 1; i < src.components.Count; i++)
            {
                Component c = src.components[i];
                if (c.destroyed) continue;
                Component n = dst.AddComponentInternal(c.GetType());
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                if (child.destroyed || child.gameObject.destroyed) continue;
                GameObject d = Shell(child.gameObject);
                d.transform.LinkParent(dt);
            }
            return dst;
        }

        private void CopyComponent(Component src, Component dst)
        {
            Behaviour sb = src as Behaviour;
            if (sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            CopyFields(src, dst, src.GetType(), false);
        }

        // Copies the fields declared from `type` up to (not including) the engine's core classes.
        private void CopyFields(object src, object dst, Type type, bool honourNonSerialized)
        {
            for (Type t = type; t != null && t != typeof(object) && !CoreTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral) continue;
                    // For components, only [NonSerialized] fields are skipped, so private fields
                    // without [SerializeField] are copied too. Unity's Instantiate copies only
                    // serialized fields; the other fields of its clone keep the values the new
                    // instance's own initializers give them.
                    if (!honourNonSerialized && f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src)));
                }
            }
        }

        private object Copy(object value)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if (!ReferenceEquals(uo, null))
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || t.IsPointer) return value;
            if (t.IsValueType) return CopyStruct(value, t);
            // The clone shares the original's delegates here. Unity does not serialize a plain
            // delegate, so in Unity the clone's delegate field keeps the new instance's initial
            // value.
            if (value is Delegate || value is YieldInstruction || value is Type || value is MemberInfo) return value;

            object done;
            if (map.TryGetValue(value, out done)) return done;

            Array array = value as Array;
            if (array != null)
            {
                int[] lengths = new int[array.Rank];
                for (int i = 0; i < lengths.Length; i++) lengths[i] = array.GetLength(i);
                Array copy = Array.CreateInstance(t.GetElementType(), lengths);
                map[value] = copy;
                if (array.Rank == 1)
                {
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i)), i);
                }
                else
                {
                    // Multi-dimensional arrays are copied shallowly here, so the clone shares any
                    // references in them. Unity does not serialize such arrays, so its clone keeps
                    // its own initial value for the field.
                    Array.Copy(array, copy, array.Length);
                }
                return copy;
            }

            if (t.IsGenericType)
            {
                Type def = t.GetGenericTypeDefinition();
                // Unity serializes List but not HashSet or Dictionary. Here all three are copied,
                // while a Unity clone keeps only what its own initializers create for the latter
                // two.
                if (def == typeof(List<>) || def == typeof(HashSet<>))
                {
                    object copy = Activator.CreateInstance(t);
                    map[value] = copy;
                    MethodInfo add = t.GetMethod("Add");
                    object[] arg = new object[1];
                    foreach (object item in (IEnumerable)value)
                    {
                        arg[0] = Copy(item);
                        add.Invoke(copy, arg);
                    }
                    return copy;
                }
                if (def == typeof(Dictionary<,>))
                {
                    IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                    map[value] = copy;
                    foreach (DictionaryEntry e in (IDictionary)value) copy[Copy(e.Key)] = Copy(e.Value);
                    return copy;
                }
            }

            string ns = t.Namespace ?? string.Empty;
            if (ns.StartsWith("System") || ns.StartsWith("Microsoft") || t.IsDefined(typeof(CompilerGeneratedAttribute), false)
                || t.IsCOMObject)
            {
                return value;
            }

            // A plain class of the game or a stand-in (UnityEvent, [Serializable] data...): copied field by field.
            object plain = RuntimeHelpers.GetUninitializedObject(t);
            // The map makes every field that held the same plain object share one copy. Unity's
            // default serialization, without [SerializeReference], gives each field its own copy.
            // This also copies classes without [Serializable], which Unity skips.
            map[value] = plain;
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
            {
                foreach (FieldInfo f in b.GetFields(Declared))
                {
                    if (f.IsLiteral) continue;
                    f.SetValue(plain, Copy(f.GetValue(value)));
                }
            }
            return plain;
        }

        private object CopyStruct(object boxed, Type t)
        {
            bool needs;
            lock (structNeedsCopy)
            {
                if (!structNeedsCopy.TryGetValue(t, out needs))
                {
                    needs = false;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        Type ft = f.FieldType;
                        if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft == typeof(decimal)) continue;
                        needs = true;
                        break;
                    }
                    structNeedsCopy[t] = needs;
                }
            }
            if (!needs) return boxed;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                f.SetValue(boxed, Copy(f.GetValue(boxed)));
            }
            return boxed;
        }
    }
}
