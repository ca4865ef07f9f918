/*
 * Captures the screen and passes it on for sharing. takeScreenshot stores the share text and
 * starts a coroutine that waits for the end of the frame, reads the screen into a texture, writes
 * it as a PNG to the temporary cache, and opens the native share sheet with that file, a subject
 * and the text. A second path driven by _capture hides the listed renderers and objects in
 * OnPreCull; in OnPostRender it reads the screen, shares it through the iOS social manager, and
 * then restores them.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using SA.Common.Pattern;
using SA.Common.Models;

public class TweetAScreenshot : MonoBehaviour
{
    public Renderer[] hideOnScreenshot;
    public GameObject[] hideOnScreenshotGO;
    public bool _capture;
    bool readyToCapture;
    public string shareText;

    public void takeScreenshot(string txt)
    {
        shareText = txt;
        StartCoroutine(TakeSSAndShare());
    }

    void OnPreCull()
    {
        if (_capture)
        {
            foreach (Renderer item in hideOnScreenshot)
            {
                item.enabled = false;
            }

            foreach (GameObject go in hideOnScreenshotGO)
            {
                go.SetActive(false);
            }

            // Ensures OnPostRender only grabs a frame whose cull pass has already hidden the
            // objects.
            readyToCapture = true;
        }
    }

    void OnPostRender()
    {
        if (_capture && readyToCapture)
        {
            Texture2D image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            image.Apply();

            IOSSocialManager.Instance.ShareMedia(shareText + " - http://www.cardgame.example #FlipflopSolitaire ", image);

            // Clearing _capture means each request captures a single frame.
            _capture = false;

            foreach (Renderer item in hideOnScreenshot)
            {
                item.enabled = true;
            }

            foreach (GameObject go in hideOnScreenshotGO)
            {
                go.SetActive(true);
            }
        }
    }

    string getEndingForNumber(int number)
    {
        if (number == 11 || number == 12 || number == 13)
        {
            return "th";
        }
        else
        {
            int lastDigit;
            if (number < 10)
            {
                lastDigit = number;
            }
            else
            {
                // number / 10 is already integer division, so this yields the last digit; for
                // example, 47 - 40 = 7 and 22 gives 2, which returns "nd".
                lastDigit = number - (Mathf.FloorToInt(number / 10) * 10);
            }

            if (lastDigit == 1)
            {
                return "st";
            }
            else if (lastDigit == 2)
            {
                return "nd";
            }
            else if (lastDigit == 3)
            {
                return "rd";
            }
            else
            {
                return "th";
            }
        }
    }

    IEnumerator TakeSSAndShare()
    {
        // Waits for the end of the frame so that ReadPixels reads the finished frame buffer.
        yield return new WaitForEndOfFrame();

        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();

        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        // Each share overwrites the same file name.
        File.WriteAllBytes(filePath, screenshot.EncodeToPNG());

        // To avoid memory leaks
        Destroy(screenshot);

        new NativeShare().AddFile(filePath)
            .SetSubject("Flipflop Solitaire")
            .SetText(shareText + " - http://www.cardgame.example #FlipflopSolitaire ")
            .Share();
    }
}
