// Stand-in for the Unity engine's player loop (engine, not rebuilt): frames over a simulated clock. Each Step:
// advance Time, run pending Starts, Update, coroutines, the Tick event (tweens), LateUpdate, end-of-frame
// coroutines, due Later actions, then removal of destroyed objects. Also the lifecycle (Awake/OnEnable/OnDisable/
// OnDestroy), the back key, application pause/quit and Reset between scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs
{
    /// <summary>
    /// Time advances by a fixed step each frame: one over Application.targetFrameRate, or a
    /// sixtieth of a second when no rate is set. Unity instead advances by the real time that has
    /// passed. No frame here calls FixedUpdate or OnGUI, or runs physics or rendering, which
    /// Unity's frames do.
    /// </summary>
    public static class Loop
    {
        private sealed class LaterEntry
        {
            public double due;
            public int frame;
            public Action action;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<LaterEntry> later = new List<LaterEntry>();
        private static readonly List<Object> pendingRemoval = new List<Object>();
        private static bool pendingBack;
        private static int backFrame = -1;
        private static bool stepping;

        // Exceptions thrown by game code the loop called (logged to stderr and kept here, as the engine goes on).
        public static readonly List<Exception> Errors = new List<Exception>();

        public static event Action<float> Tick;
        public static event Action OnReset;

        // Live root objects (no parent, not destroyed), in order.
        public static List<GameObject> Roots
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (GameObject go in objects)
                {
                    if (!go.destroyed && (object)go.transform.m_Parent == null) list.Add(go);
                }
                return list;
            }
        }

        // ---- frames ----

        public static void Step()
        {
            if (stepping) throw new InvalidOperationException("Stubs.Loop.Step called during a frame.");
            stepping = true;
            try
            {
                int rate = Application.targetFrameRate;
                float dt = rate > 0 ? 1f / rate : 1f / 60f;
                Time.s_Frame++;
                Time.s_Unscaled += dt;
                Time.s_Delta = dt * Time.timeScale;
                Time.s_Time += Time.s_Delta;
                if (pendingBack)
                {
                    pendingBack = false;
                    backFrame = Time.s_Frame;
                }

                RunStarts();
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (b.started && b.isActiveAndEnabled) CallCached(b, "Update");
                }
                RunCoroutines(false);
                RaiseTick(Time.s_Delta);
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (b.started && b.isActiveAndEnabled) CallCached(b, "LateUpdate");
                }
                RunCoroutines(true);
                RunLater();
                FlushRemovals();
            }
            finally
            {
                stepping = false;
            }
        }

        // Frames until simulated time has advanced by `seconds` (at least one frame when seconds > 0).
        public static void Run(float seconds)
        {
            if (seconds <= 0f) return;
            double end = Time.s_Unscaled + seconds - 1e-6;
            do Step(); while (Time.s_Unscaled < end);
        }

        // Runs action on a later frame (never inside this call), once `seconds` of simulated time have passed.
        public static void Later(float seconds, Action action)
        {
            if (action == null) return;
            lock (later)
            {
                later.Add(new LaterEntry { due = Time.s_Time + seconds, frame = Time.s_Frame, action = action });
            }
        }

        private static void RunLater()
        {
            List<LaterEntry> due = new List<LaterEntry>();
            lock (later)
            {
                for (int i = 0; i < later.Count; i++)
                {
                    LaterEntry e = later[i];
                    if (e.frame < Time.s_Frame && e.due <= Time.s_Time + 1e-6)
                    {
                        due.Add(e);
                        later.RemoveAt(i--);
                    }
                }
            }
            foreach (LaterEntry e in due) Guard(e.action);
        }

        private static void RaiseTick(float dt)
        {
            Action<float> tick = Tick;
            if (tick == null) return;
            foreach (Delegate d in tick.GetInvocationList())
            {
                Action<float> a = (Action<float>)d;
                Guard(() => a(dt));
            }
        }

        public static void SetApplicationPause(bool paused)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is MonoBehaviour && !b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>
        /// Only OnApplicationQuit is sent and PlayerPrefs saved; when Unity quits it also tears
        /// down the scene, calling OnDisable and OnDestroy on its objects, which this stub does not
        /// do here.
        /// </summary>
        public static void Quit()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is MonoBehaviour && !b.destroyed) Messages.Call(b, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
        }

        // Input.GetKeyDown(KeyCode.Escape) is true during the next frame only, GetKeyUp during the frame after.
        public static void PressBack() { pendingBack = true; }

        internal static bool KeyPressedThisFrame(KeyCode key, int framesLater = 0)
        {
            return key == KeyCode.Escape && backFrame > 0 && backFrame + framesLater == Time.s_Frame;
        }

        // Forgets every object (no messages), coroutine and Later action; the clock goes back to 0.
        public static void Reset()
        {
            // When Unity unloads a scene it calls OnDisable and OnDestroy on the objects it
            // removes; this stub marks them destroyed without calling either.
            if (stepping) throw new InvalidOperationException("Stubs.Loop.Reset called during a frame.");
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            foreach (Coroutine c in coroutines) c.done = true;
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            lock (later) later.Clear();
            pendingRemoval.Clear();
            pendingBack = false;
            backFrame = -1;
            Errors.Clear();
            Time.ResetClock();
            Action reset = OnReset;
            if (reset != null) reset();
        }

        // ---- registry ----

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed) yield return go;
            }
        }

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
                }
            }
            return list;
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            List<GameObject> roots = Roots;
            RemoveRef(roots, go);
            RemoveRef(objects, go);
            if (index < 0) index = 0;
            if (index >= roots.Count) { objects.Add(go); return; }
            objects.Insert(IndexOfRef(objects, roots[index]), go);
        }

        // ---- lifecycle ----

        // go has just become active in the hierarchy: Awake/OnEnable on it and its active children.
        internal static void ActivateTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Behaviour b = c as Behaviour;
                if (b != null && !b.destroyed) ActivateBehaviour(b);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) ActivateTree(child.m_GameObject);
            }
        }

        internal static void ActivateBehaviour(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                CallCached(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.m_Enabled) EnableBehaviour(b);
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (b.enableCalled || b.destroyed) return;
            b.enableCalled = true;
            CallCached(b, "OnEnable");
            if (!b.startQueued)
            {
                b.startQueued = true;
                pendingStart.Add(b);
            }
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            CallCached(b, "OnDisable");
        }

        // OnDisable for go's live behaviours, and their coroutines stop.
        private static void DisableComponents(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed) continue;
                DisableBehaviour(b);
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null) StopCoroutines(mb, null);
            }
        }

        // go has just become inactive in the hierarchy: OnDisable, and its coroutines stop.
        internal static void DeactivateTree(GameObject go)
        {
            DisableComponents(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && !child.m_GameObject.destroyed) DeactivateTree(child.m_GameObject);
            }
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 100 && pendingStart.Count > 0; pass++)
            {
                bool any = false;
                foreach (Behaviour b in pendingStart.ToArray())
                {
                    if (b.destroyed) { Loop.RemoveRef(pendingStart, b); continue; }
                    if (!b.isActiveAndEnabled) continue;
                    Loop.RemoveRef(pendingStart, b);
                    b.started = true;
                    any = true;
                    IEnumerator routine = CallCached(b, "Start") as IEnumerator;
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (routine != null && mb != null && !mb.destroyed) StartCoroutine(mb, routine);
                }
                if (!any) break;
            }
        }

        private static object CallCached(Behaviour b, string message)
        {
            System.Reflection.MethodInfo m = Messages.Find(b.GetType(), message, 0);
            return m == null ? null : Messages.Invoke(m, b, null);
        }

        /// <summary>
        /// The stub calls OnDisable and OnDestroy and marks the object destroyed at once, so it
        /// compares equal to null straight away; Unity's Destroy delays the destruction, and these
        /// messages, until after the current Update loop.
        /// </summary>
        internal static void DestroyObject(Object obj)
        {
            if (Object.IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            if (obj is Transform)
            {
                LogError("Destroying the Transform of '" + obj.name + "' is not allowed: destroy its GameObject.");
                return;
            }
            Component c = obj as Component;
            if (c == null) { obj.destroyed = true; return; }
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                DisableBehaviour(b);
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null) StopCoroutines(mb, null);
                if (b.awoken) CallCached(b, "OnDestroy");
            }
            c.destroyed = true;
            pendingRemoval.Add(c);
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree) DisableComponents(g);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.awoken && !b.destroyed) CallCached(b, "OnDestroy");
                }
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            pendingRemoval.Add(go);
        }

        private static void Collect(GameObject go, List<GameObject> tree)
        {
            if (go.destroyed) return;
            tree.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray()) Collect(child.m_GameObject, tree);
        }

        private static void FlushRemovals()
        {
            if (pendingRemoval.Count == 0) return;
            foreach (Object o in pendingRemoval.ToArray())
            {
                GameObject go = o as GameObject;
                if ((object)go != null)
                {
                    Transform p = go.transform.m_Parent;
                    if ((object)p != null) RemoveRef(p.m_Children, go.transform);
                    continue;
                }
                Component c = o as Component;
                if ((object)c != null && (object)c.m_GameObject != null) RemoveRef(c.m_GameObject.components, c);
            }
            pendingRemoval.Clear();
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            pendingStart.RemoveAll(b => b.destroyed);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines)
            {
                if (!c.done && ReferenceEquals(c.owner, owner) && (which == null || which(c))) c.done = true;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (Coroutine w in coroutines.ToArray())
            {
                if (!w.done && w.waitKind == 3 && ReferenceEquals(w.waitFor, c)) Advance(w);
            }
        }

        // Runs the coroutine until its next yield, and records what it waits for.
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack[c.stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    ReportException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.RemoveAt(c.stack.Count - 1);
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.yieldFrame = Time.s_Frame;
                c.waitFor = null;
                c.custom = null;
                if (y == null) { c.waitKind = 0; return; }
                WaitForSeconds w = y as WaitForSeconds;
                if (w != null) { c.waitKind = 1; c.until = Time.s_Time + w.m_Seconds; return; }
                if (y is WaitForEndOfFrame) { c.waitKind = 2; return; }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.done) continue;
                    c.waitKind = 3;
                    c.waitFor = other;
                    return;
                }
                CustomYieldInstruction custom = y as CustomYieldInstruction;
                if (custom != null)
                {
                    if (!KeepWaiting(custom, c)) continue;
                    c.waitKind = 4;
                    c.custom = custom;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { c.stack.Add(nested); continue; }
                // Any other yielded value, such as an AsyncOperation or WaitForFixedUpdate, waits
                // only one frame here; Unity waits until the operation completes or until the next
                // FixedUpdate.
                c.waitKind = 0;
                return;
            }
        }

        private static bool KeepWaiting(CustomYieldInstruction custom, Coroutine c)
        {
            try
            {
                return custom.keepWaiting;
            }
            catch (Exception e)
            {
                ReportException(e);
                c.done = true;
                return true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                bool ready;
                if (endOfFrame) ready = c.waitKind == 2;
                else
                {
                    switch (c.waitKind)
                    {
                        case 0: ready = c.yieldFrame < Time.s_Frame; break;
                        case 1: ready = c.yieldFrame < Time.s_Frame && Time.s_Time + 1e-6 >= c.until; break;
                        case 3: ready = c.waitFor.done; break;
                        case 4: ready = c.yieldFrame < Time.s_Frame && !KeepWaiting(c.custom, c); break;
                        default: ready = false; break;
                    }
                }
                if (ready && !c.done) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // List search by reference (a destroyed Object equals every other destroyed one, as in the engine).
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item)) return i;
            }
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0) list.RemoveAt(i);
        }

        // ---- errors ----

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        internal static void ReportException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            lock (Errors) Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
