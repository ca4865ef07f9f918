/*
 * Keeps a CanvasScaler matching the screen axis that fits. On Start and then every frame, it
 * compares the screen's aspect ratio with that of the scaler's reference resolution and sets
 * matchWidthOrHeight from the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustCanvasScaler : MonoBehaviour
{
    private CanvasScaler m_canvasScaler = null;
    /// <summary>
    /// Looks up the CanvasScaler on this object on first use and caches it.
    /// </summary>
    private CanvasScaler canvasScaler {
        get {
            if (m_canvasScaler) {
                return m_canvasScaler;
            }
            else {
                return m_canvasScaler = GetComponent<CanvasScaler>();
            }
        }
    }

    private void Start()
    {
        UpdateReferenceResolution();
    }

    private void Update()
    {
        UpdateReferenceResolution();
    }

    private void UpdateReferenceResolution()
    {
        var referenceResolution = canvasScaler.referenceResolution;
        var referenceAspectRatio = referenceResolution.x / referenceResolution.y;
        var currentAspectRatio = (float) Screen.width / Screen.height;

        // A screen wider than the reference matches height (1), otherwise width (0). For example,
        // a 1080x1920 reference gives 0.5625 and a 1536x2048 screen gives 0.75, so the result is
        // 1.
        canvasScaler.matchWidthOrHeight = currentAspectRatio > referenceAspectRatio ? 1 : 0;
    }
}
