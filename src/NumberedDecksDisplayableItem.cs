using Library.Scripts.UI.DisplayCollection;

/// <summary>
/// The numbered deals screen. Showing or hiding it shows or hides each DealsView on it too, so
/// every mode's view fades in with the screen.
/// </summary>
public class NumberedDecksDisplayableItem : DisplayableItem
{
    protected override void ApplyVisibility(bool changed)
    {
        base.ApplyVisibility(changed);

        // At Awake the views put their own starting state in place.
        if (!changed) return;

        foreach (DealsView view in GetComponentsInChildren<DealsView>(true))
        {
            view.visible = visible;
        }
    }
}
