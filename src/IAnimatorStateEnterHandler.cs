using UnityEngine;

/// <summary>
/// Told by StateMachineBehaviourForwarder when its animator enters a state.
/// </summary>
public interface IAnimatorStateEnterHandler
{
    void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
}
