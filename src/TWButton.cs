/*
 * A pointer-driven button that, when clicked, uses SendMessage to send a named message to a target
 * GameObject, with an optional string argument. Disabling fades its text and alsoDisable text to
 * the disableFade alpha and turns off its collider; enabling reverses both. With
 * requireConfirmation set, the first click swaps the label to confirmationText and only the second
 * click sends the message; disable, enable and OnDisable all put the label back. FFButton mode
 * adds a press effect: pointer down and re-entry swap characters in expression and alsoDisable,
 * and exit or click swap them back.
 */
using UnityEngine;
using AUDIO;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TWButton : InputEventHandler
{
    public bool FFButton;
    public TMPro.TextMeshPro expression;
    /// <summary>
    /// Holds expression's text from pointer down so that exit and click can put it back.
    /// </summary>
    string oldFace;
    /// <summary>
    /// Set on an FFButton press and cleared on pointer up or click. It gates the enter and exit
    /// swaps, so hovering without pressing changes nothing.
    /// </summary>
    bool mouseDown;

    [Header("_-------------------------------------------------------------")]
    [Space(4)]
    public TMPro.TextMeshPro text;
    public TMPro.TextMeshPro alsoDisable;
    public BoxCollider collider;
    public GameObject target;
    public string message;
    public string argument;
    public bool disabled = false;
    public bool useDisabledStateArt = true;
    public bool audioOn = true;
    [Tooltip("Should this button require confirmation before performing the action when clicked?")]
    public bool requireConfirmation = false;
    [Tooltip("Text to be displayed on button when confirmation is required.")]
    public string confirmationText = string.Empty;
    /// <summary>
    /// True between the first and second click of a confirmation-required button; restoreText holds
    /// the label to put back.
    /// </summary>
    bool confirming = false;
    string restoreText;
    public AudioClip customButtonNoise;
    public Camera camera;
    /// <summary>
    /// Alpha targets used by fadeUp and fadeDown; only the alpha of the current text colour
    /// changes.
    /// </summary>
    public float enableFade = 1;
    public float disableFade = 0.5f;

    void Awake()
    {
        if (text == null)
        {
            text = gameObject.GetComponent<TMPro.TextMeshPro>();
        }

        // The collider is always fetched from this GameObject, replacing any inspector value,
        // because disable and enable toggle it.
        collider = gameObject.GetComponent<BoxCollider>();
    }

    void Start()
    {
        // Applies the inspector's disabled flag to the text art at startup.
        updateDisabledState();

        // Needs an object tagged MainCamera in the scene for this lookup to succeed.
        camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        confirming = false;
    }

    void Update()
    {
    }

    public void disable()
    {
        disabled = true;
        updateDisabledState();
        // Drops any pending confirmation so that a later enable starts from the normal label.
        restorePreConfirmButtonState();
        collider.enabled = false;
    }

    public void enable()
    {
        disabled = false;
        updateDisabledState();
        restorePreConfirmButtonState();
        collider.enabled = true;
    }

    void updateDisabledState()
    {
        // Nothing fades when text is missing or useDisabledStateArt is off; alsoDisable fades only
        // under the same condition.
        if (text != null && useDisabledStateArt)
        {
            if (disabled)
            {
                fadeDown(text);
            }
            else
            {
                fadeUp(text);
            }

            if (alsoDisable != null)
            {
                if (disabled)
                {
                    fadeDown(alsoDisable);
                }
                else
                {
                    fadeUp(alsoDisable);
                }
            }
        }
    }

    public override void OnPointerDown(PointerEventData pointerInfo)
    {
        if (FFButton && !disabled && this.enabled)
        {
            if (expression != null)
            {
                oldFace = expression.text;
                expression.text = "L";
            }

            alsoDisable.text = alsoDisable.text.Replace('H', 'a');
            alsoDisable.text = alsoDisable.text.Replace('O', 'b');
            alsoDisable.text = alsoDisable.text.Replace('I', 'c');
            mouseDown = true;
        }
    }

    public override void OnPointerExit(PointerEventData pointerInfo)
    {
        // Undoes the swap only while the press is still held, so leaving after release changes
        // nothing.
        if (mouseDown && FFButton && !disabled && this.enabled)
        {
            if (expression != null)
            {
                expression.text = oldFace;
            }

            alsoDisable.text = alsoDisable.text.Replace('a', 'H');
            alsoDisable.text = alsoDisable.text.Replace('b', 'O');
            alsoDisable.text = alsoDisable.text.Replace('c', 'I');
        }
    }

    public override void OnPointerEnter(PointerEventData pointerInfo)
    {
        // Re-applies the swap when a held pointer comes back over the button.
        if (mouseDown && FFButton && !disabled && this.enabled)
        {
            if (expression != null)
            {
                expression.text = "L";
            }

            alsoDisable.text = alsoDisable.text.Replace('H', 'a');
            alsoDisable.text = alsoDisable.text.Replace('O', 'b');
            alsoDisable.text = alsoDisable.text.Replace('I', 'c');
        }
    }

    public override void OnPointerUp(PointerEventData pointerInfo)
    {
        if (!disabled && this.enabled)
        {
            // Releasing ends the held state, so later enter events don't re-apply the swap.
            mouseDown = false;
        }
    }

    public override void OnPointerClick(PointerEventData pointerInfo)
    {
        if (FFButton && !disabled && this.enabled)
        {
            if (expression != null)
            {
                expression.text = oldFace;
            }

            alsoDisable.text = alsoDisable.text.Replace('a', 'H');
            alsoDisable.text = alsoDisable.text.Replace('b', 'O');
            alsoDisable.text = alsoDisable.text.Replace('c', 'I');
            mouseDown = false;
        }

        // trigger runs on every click, FFButton or not, and repeats the disabled check itself.
        trigger();
    }

    void trigger()
    {
        if (!disabled && this.enabled)
        {
            bool noConfirmationRequired = true;

            // Example: with requireConfirmation on, click one stores the label and shows
            // confirmationText without sending; click two finds confirming true, sends the message
            // and restores the label.
            if (requireConfirmation && !confirming)
            {
                confirming = true;
                noConfirmationRequired = false;
                restoreText = text.text;
                text.text = confirmationText;
            }

            if (noConfirmationRequired)
            {
                // An empty argument sends the message with no parameter, so the receiving method
                // must take none; otherwise it receives the string.
                if (argument == string.Empty)
                {
                    target.SendMessage(message);
                }
                else
                {
                    target.SendMessage(message, argument);
                }

                restorePreConfirmButtonState();
            }

            // The default tap sound plays on both confirming and sending clicks, and is skipped
            // whenever customButtonNoise is assigned.
            if (audioOn && customButtonNoise == null)
            {
                AudioManager.PlayUITapSound();
            }
        }
    }

    void restorePreConfirmButtonState()
    {
        // Rewrites the label only while a confirmation is pending, so a restoreText that was never
        // stored is not applied.
        if (requireConfirmation && confirming)
        {
            text.text = restoreText;
        }

        confirming = false;
    }

    private void OnDisable()
    {
        // A button hidden mid-confirmation comes back showing its normal label.
        restorePreConfirmButtonState();
    }

    void fadeUp(TMPro.TextMeshPro text)
    {
        // Cancels any tween on the text object first, so that a fade already in flight can't
        // overwrite this one; fadeDown does the same.
        LeanTween.cancel(text.gameObject);
        LeanTween.value(text.gameObject, text.color, new Color(text.color.r, text.color.g, text.color.b, enableFade), 0.2f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((Color val) =>
        {
            text.color = val;
        });
    }

    void fadeDown(TMPro.TextMeshPro text)
    {
        LeanTween.cancel(text.gameObject);
        LeanTween.value(text.gameObject, text.color, new Color(text.color.r, text.color.g, text.color.b, disableFade), 0.2f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((Color val) =>
        {
            text.color = val;
        });
    }
}
