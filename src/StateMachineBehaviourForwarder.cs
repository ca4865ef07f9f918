using UnityEngine;

/// <summary>
/// Sometimes the state behaviour with scripts that need to run can be very complicated to set up.
/// Instead of having to set it up in annoying spots and use weird indexes,
/// just attach it directly to the animator and let it find the scripts recursively.
/// This is especially useful when you have a script on each level of a unified pref ui and don't
/// want to have to find the indexes or every single interface.
/// </summary>
public class StateMachineBehaviourForwarder : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Searches the animator's whole child hierarchy each time a state is entered, so handlers
        // added later are still found.
        foreach (var handler in animator.GetComponentsInChildren<IAnimatorStateEnterHandler>()) {
            handler.OnStateEnter(animator, stateInfo, layerIndex);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        foreach (var handler in animator.GetComponentsInChildren<IAnimatorStateExitHandler>()) {
            handler.OnStateExit(animator, stateInfo, layerIndex);
        }
    }
}
