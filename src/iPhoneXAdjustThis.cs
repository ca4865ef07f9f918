using UnityEngine;

public class iPhoneXAdjustThis : MonoBehaviour {
    public Vector3 position;
    public Vector3 scale;

    public RectTransform rectTransform;
    public float rtWidth;
    public float rtHeight;

    /// <summary>
    /// Adds the offsets once at start, only on a rounded-corner screen (the check iPhoneXAdjust
    /// uses); the size is set outright, not added.
    /// </summary>
    void Start () {
        if (NoodleRoundedCorners.instance.isRounded ()) {
            transform.localPosition += position;
            transform.localScale += scale;

            if (rectTransform != null) {
                rectTransform.sizeDelta = new Vector2 (rtWidth, rtHeight);
            }
        }
    }
}
