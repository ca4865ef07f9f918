/*
 * Shows update notes once per notes version. The text asset holds a version number and the notes,
 * separated by '~'; when the saved version differs, the new version is saved and the message
 * stays, otherwise the object is deactivated at Start.
 */
using UnityEngine;

public class closeMessage : MonoBehaviour
{
    public TMPro.TextMeshPro updateNotesText;
    public TextAsset updateNotes_txt;

    void Start()
    {
        string[] updateNotesAndVersion = updateNotes_txt.text.Split('~');
        int latestVersion = int.Parse(updateNotesAndVersion[0]); //first part of text file must be current version
        updateNotesText.text = updateNotesAndVersion[1]; //second part of text file can be the notes

        int latestVersionOnPhone = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("update_latest", 0);
        if (latestVersionOnPhone != latestVersion)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("update_latest", latestVersion);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        }
        else
        {
            close();
        }
    }

    void review()
    {
        // Opens the Play Store review page and also asks for the iOS review prompt, which does
        // nothing off the iPhone player.
        Prime31.EtceteraAndroid.openReviewPageInPlayStore(false);
        SKReviewIOS.requestReview();
    }

    void close()
    {
        gameObject.SetActive(false);
    }
}
