/*
 * Static wrapper that calls a natively linked review-request function, and does nothing on any
 * platform other than the iPhone player.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class SKReviewIOS
{
    [DllImport("__Internal")]
    private static extern void _requestReview();

    public static void requestReview()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _requestReview();
        }
    }
}
