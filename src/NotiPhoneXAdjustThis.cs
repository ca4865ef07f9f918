using UnityEngine;

public class NotiPhoneXAdjustThis : MonoBehaviour
    {
    public Vector3 position;
    public Vector3 scale;
    public RectTransform rectTransform;
    public float rtWidth;
    public float rtHeight;


    void Start()
        {
        // The offsets are added to the default layout on every device without rounded corners.
        if (!NoodleRoundedCorners.instance.isRounded())
            {
            transform.localPosition += position;
            transform.localScale += scale;
            if (rectTransform != null)
                {
                rectTransform.sizeDelta = new Vector2(rtWidth, rtHeight);
                }
            }
        }
    }
