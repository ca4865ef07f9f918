// Stand-in for Unity's UnityEngine.Animator, StateMachineBehaviour and AnimatorStateInfo (engine, not rebuilt):
// no clips are played. The animator is in one named state; Play(state) (and SetTrigger(name), which goes to the
// state of that name) leaves the current state and enters the new one, calling OnStateExit / OnStateEnter of the
// StateMachineBehaviours listed in `behaviours`. When it becomes enabled it enters `defaultState` (if set).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // The state machine behaviours of the controller (the builder of the object adds them).
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public string defaultState;
        public float speed = 1f;

        private string currentState;
        private float stateEnterTime;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public string currentStateName { get { return currentState; } }

        private void OnEnable()
        {
            if (currentState == null && !string.IsNullOrEmpty(defaultState)) ChangeState(defaultState);
        }

        private void OnDisable()
        {
            // The engine rewinds an animator that is switched off; it starts again from its default state.
            currentState = null;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stateName == null) return;
            if (stateName == currentState && float.IsNegativeInfinity(normalizedTime)) return;
            ChangeState(stateName);
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            ChangeState(name);
            parameters.Remove(name);
        }

        public void ResetTrigger(string name) { parameters.Remove(name); }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return Info(currentState);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (StateMachineBehaviour b in behaviours)
            {
                if (b is T) return (T)b;
            }
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> list = new List<T>();
            foreach (StateMachineBehaviour b in behaviours)
            {
                if (b is T) list.Add((T)b);
            }
            return list.ToArray();
        }

        public static int StringToHash(string name) { return AnimatorStateInfo.Hash(name); }

        private AnimatorStateInfo Info(string state)
        {
            float elapsed = Time.time - stateEnterTime;
            return new AnimatorStateInfo(state, elapsed * speed);
        }

        private void ChangeState(string state)
        {
            string old = currentState;
            bool running = isActiveAndEnabled;
            if (old != null && running)
            {
                AnimatorStateInfo oldInfo = Info(old);
                foreach (StateMachineBehaviour b in behaviours.ToArray())
                {
                    if (b != null) Stubs.Loop.Guard(() => b.OnStateExit(this, oldInfo, 0));
                }
            }
            currentState = state;
            stateEnterTime = Time.time;
            if (!running) return;
            AnimatorStateInfo info = Info(state);
            foreach (StateMachineBehaviour b in behaviours.ToArray())
            {
                if (b != null) Stubs.Loop.Guard(() => b.OnStateEnter(this, info, 0));
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            m_NormalizedTime = normalizedTime;
        }

        public bool IsName(string name)
        {
            if (m_Name == null || name == null) return false;
            return name == m_Name || name == "Base Layer." + m_Name;
        }

        public bool IsTag(string tag) { return false; }

        public int shortNameHash { get { return Hash(m_Name); } }
        public int fullPathHash { get { return Hash("Base Layer." + m_Name); } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return 1f; } }
        public float speed { get { return 1f; } }
        public bool loop { get { return false; } }

        // A stable hash of a state name (FNV-1a), standing in for the engine's.
        internal static int Hash(string s)
        {
            if (s == null) return 0;
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in s) { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }
    }
}
