/*
 * Plays the UI tap sound on each click of the Button on this GameObject, but only while this
 * component is enabled.
 */
using AUDIO;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSoundEventHelper : MonoBehaviour
{
    Button button { get; set; }

    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(PlayAudioClicked);
    }

    void OnDestroy()
    {
        button.onClick.RemoveListener(PlayAudioClicked);
    }

    void PlayAudioClicked()
    {
        // Disabling the component mutes the sound without detaching the listener.
        if (enabled)
        {
            AudioManager.PlayUITapSound();
        }
    }
}
