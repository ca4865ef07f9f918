using UnityEngine;

/// <summary>
/// Told by StateMachineBehaviourForwarder when its animator leaves a state.
/// </summary>
public interface IAnimatorStateExitHandler
{
    void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
}
