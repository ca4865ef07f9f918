using UnityEngine;

/// <summary>
/// Pulses its object (grows and shrinks its scale) while something is being waited for, e.g. a
/// purchase. stopAnimation puts the object back at its resting scale.
/// </summary>
public class waitingAnimator : MonoBehaviour
{
    public float pulseScale = 1.2f;
    public float halfPeriod = 0.4f;

    bool playing = false;
    bool haveRestScale = false;
    Vector3 restScale;

    public void playAnimation()
    {
        if (playing)
        {
            return;
        }
        if (!haveRestScale)
        {
            // Taken before the first pulse, so it is the scale the object was built with.
            restScale = transform.localScale;
            haveRestScale = true;
        }
        playing = true;
        LeanTween.cancel(gameObject);
        grow();
    }

    public void stopAnimation()
    {
        playing = false;
        LeanTween.cancel(gameObject);
        if (haveRestScale)
        {
            transform.localScale = restScale;
        }
    }

    // stopAnimation cancels the tween, so these only run while playing.
    void grow()
    {
        LeanTween.scale(gameObject, restScale * pulseScale, halfPeriod).setEase(LeanTweenType.easeInOutCubic).setOnComplete(shrink);
    }

    void shrink()
    {
        LeanTween.scale(gameObject, restScale, halfPeriod).setEase(LeanTweenType.easeInOutCubic).setOnComplete(grow);
    }
}
