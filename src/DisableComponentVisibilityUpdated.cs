/*
 * Turns a chosen Behaviour on or off whenever the DisplayableItem on this object reports a
 * visibility change. Start subscribes and then applies the current state once, and OnDestroy
 * unsubscribes. Each change is applied in a coroutine that waits for the end of the frame.
 */
using System.Collections;
using Library.Scripts.UI.DisplayCollection;
using UnityEngine;
using UnityEngine.EventSystems;

public class DisableComponentVisibilityUpdated : MonoBehaviour
{
    [SerializeField]
    private Behaviour m_toChange = null;
    private Behaviour toChange { get { return m_toChange; } }
    [SerializeField]
    private bool m_enabledOnVisible = false;
    private bool enabledOnVisible { get { return m_enabledOnVisible; } }

    [SerializeField]
    private DisplayableItem m_displayableItem = null;
    /// <summary>
    /// Uses the inspector reference if one is set, otherwise finds the DisplayableItem on the same
    /// GameObject.
    /// </summary>
    private DisplayableItem displayableItem {
        get {
            if (m_displayableItem == null) {
                m_displayableItem = GetComponent<DisplayableItem>();
            }
            return m_displayableItem;
        }
    }

    private void Start() {
        displayableItem.visibilityUpdated.AddListener(VisibilityUpdated);

        VisibilityUpdated(displayableItem);
    }

    private void OnDestroy() {
        displayableItem.visibilityUpdated.RemoveListener(VisibilityUpdated);
    }

    private void VisibilityUpdated(DisplayableItem item) {
        // Each event starts its own coroutine, so several events in one frame all read the item's
        // latest visible value.
        StartCoroutine(VisibilityUpdatedAsync());
    }

    private IEnumerator VisibilityUpdatedAsync() {
        yield return new WaitForEndOfFrame(); // toChange.enabled won't take effect correctly otherwise.

        // When enabledOnVisible is false, a visible item disables the behaviour and a hidden one
        // enables it.
        toChange.enabled = (enabledOnVisible == displayableItem.visible);
    }
}
