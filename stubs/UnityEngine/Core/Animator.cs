// Stand-in for Unity's UnityEngine.Animator, StateMachineBehaviour and AnimatorStateInfo (engine, not rebuilt):
// no clips are played. The animator is in one named state; SetTrigger(name) goes to the state of that name: it
// leaves the current state and enters the new one, calling OnStateExit / OnStateEnter of the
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

        private string currentState;

        private void OnEnable()
        {
            if (currentState == null && !string.IsNullOrEmpty(defaultState)) ChangeState(defaultState);
        }

        private void OnDisable()
        {
            // The engine rewinds an animator that is switched off; it starts again from its default state.
            currentState = null;
        }

        public void SetTrigger(string name)
        {
            ChangeState(name);
        }

        private AnimatorStateInfo Info(string state)
        {
            return new AnimatorStateInfo(state);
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
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name)
        {
            m_Name = name;
        }

        public bool IsName(string name)
        {
            if (m_Name == null || name == null) return false;
            return name == m_Name || name == "Base Layer." + m_Name;
        }
    }
}
