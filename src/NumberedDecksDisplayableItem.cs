using Library.Scripts.UI.DisplayCollection;
using UnityEngine;

/// <summary>
/// The numbered deals screen. Showing or hiding it shows or hides each DealsView on it too, so
/// every mode's view fades in with the screen.
/// </summary>
public class NumberedDecksDisplayableItem : DisplayableItem
{
    /// <summary>
    /// The views on this screen; when none are set, the DealsViews under this object are used.
    /// </summary>
    [SerializeField]
    private DealsView[] m_dealsViews;

    private DealsView[] dealsViews
    {
        get
        {
            if (m_dealsViews == null || m_dealsViews.Length == 0)
            {
                m_dealsViews = GetComponentsInChildren<DealsView>(true);
            }
            return m_dealsViews;
        }
    }

    protected override void ApplyVisibility(bool changed)
    {
        base.ApplyVisibility(changed);

        // At Awake the views put their own starting state in place.
        if (!changed) return;

        foreach (DealsView view in dealsViews)
        {
            if (view != null)
            {
                view.visible = visible;
            }
        }
    }
}
