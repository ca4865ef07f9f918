// Stand-in for the iOS native plugin's pop-ups and share sheet (IOSNativePopUpManager, IOSDialog, IOSDialogResult,
// IOSSocialManager; not rebuilt): each prints what it shows; a dialog's answer comes after a player's moment (a
// simulated second) from setting DIALOG_ANSWER ("yes", "no" or "later").
using System;
using UnityEngine;
using SA.Common.Pattern;

public enum IOSDialogResult
{
    YES,
    NO,
    REMIND
}

public static class IOSNativePopUpManager
{
    public static void showMessage(string title, string message)
    {
        Console.WriteLine("[dialog] " + title + ": " + message);
    }
}

public class IOSDialog
{
    public event Action<IOSDialogResult> OnComplete;

    public string Title { get; private set; }

    public static IOSDialog Create(string title, string message, string yes = "Yes", string no = "No")
    {
        IOSDialog dialog = new IOSDialog();
        dialog.Title = title;
        Console.WriteLine("[dialog] " + title + ": " + message + " [" + yes + " / " + no + "]");
        Stubs.Loop.Later(1f, dialog.Answer);
        return dialog;
    }

    void Answer()
    {
        string answer = Stubs.Settings.Get("DIALOG_ANSWER", "no").Trim().ToLowerInvariant();
        IOSDialogResult result = answer == "yes" ? IOSDialogResult.YES
            : answer == "later" ? IOSDialogResult.REMIND : IOSDialogResult.NO;
        Debug.Log("dialog \"" + Title + "\" answered " + result);
        if (OnComplete != null) OnComplete(result);
    }
}

public class IOSSocialManager : Singleton<IOSSocialManager>
{
    public void ShareMedia(string text, Texture2D texture)
    {
        Console.WriteLine("[share] " + text + (texture != null ? " (image " + texture.width + "x" + texture.height + ")" : ""));
    }
}
