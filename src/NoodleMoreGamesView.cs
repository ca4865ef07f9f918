/*
 * Shows a web page of more games that slides in and out over the scene. Start creates a web view,
 * copies a fixed set of page files from streaming assets into persistent storage, and loads the
 * copied index.html once it has been written. toggle slides this object between two local Y
 * positions with LeanTween and fades a dark background in or out. While the view is open, every
 * other TWButton is disabled and a back-stack entry is held. Update ties the web view's margin to
 * this object's screen position each frame, so the page follows the slide.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NoodleMoreGamesView : MonoBehaviour
    {

    public Camera cam;
    public SpriteRenderer fadeBG;

    /// <summary>
    /// Created at runtime in Start. toggle, hide and Update all call into it, so they depend on
    /// Start having run first.
    /// </summary>
    private WebViewObject webViewObject;

    private int margin;
    /// <summary>
    /// Chooses which branch toggle runs next: false opens the view, true closes it.
    /// </summary>
    private bool showing;
    /// <summary>
    /// Set for the length of a slide. toggle returns early while it is true, so a second tap cannot
    /// start a competing tween.
    /// </summary>
    private bool animating;

    /// <summary>
    /// The single TWButton that toggle leaves enabled while the view is open, so it can still be
    /// pressed to close the view.
    /// </summary>
    public TWButton button;

    /// <summary>
    /// Start is a coroutine so that each file read can be awaited with yield before the next one
    /// begins.
    /// </summary>
    IEnumerator Start()
        {
        margin = Screen.height;
        webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        // The message callback treats the first character as a command. '0' opens the rest of the
        // message with Application.OpenURL, '1' asks NoodleNewsClient to show more games, and any
        // other character is ignored.
        webViewObject.Init(
            (string msg) =>
                {
                Debug.Log(string.Format("Sam CallFromJS[{0}]", msg));
                switch (msg.ToCharArray()[0])
                    {
                    case '0':
                        Application.OpenURL(msg.Substring(1));
                        break;
                    case '1':
                        NoodleNewsClient.ShowMoreGames();
                        break;
                    }
                },
            false,
            string.Empty,
            (string msg) =>
                {
                Debug.Log(string.Format("Sam CallOnError[{0}]", msg));
                },
            null,
            (string msg) =>
                {
                Debug.Log(string.Format("Sam CallOnLoaded[{0}]", msg));
                },
            true,
            null);
        // The margin is set to the full screen height and the view is hidden, so the page shows
        // nothing until toggle opens it.
        webViewObject.SetMargins(0, 0, 0, Screen.height);
        webViewObject.SetVisibility(false);

        // The folders are created first because File.WriteAllBytes does not create missing
        // directories.
        string[] dirs = new string[] { "assets", "assets/css", "assets/img", "assets/js", "assets/js/min", "assets/scss" };
        for (int d = 0; d < dirs.Length; d++)
            {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, dirs[d]));
            }

        // index.html is last in this list. The loop loads the page only at the last index, so this
        // happens after every earlier file has been attempted.
        string[] urls = new string[]
            {
            "assets/css/style.css",
            "assets/img/zalmevel_logo.png",
            "assets/img/portrait2.jpg",
            "assets/js/plugins.js",
            "assets/js/retina.js",
            "assets/js/script.js",
            "assets/js/min/jquery-3.1.1.min.js",
            "assets/js/min/plugins.min.js",
            "assets/js/min/retina.min.js",
            "assets/js/min/script.min.js",
            "assets/scss/style.scss",
            "index.html"
            };

        for (int i = 0; i < urls.Length; i++)
            {
            // Streaming assets are read with WWW because on some platforms they sit inside the app
            // package and cannot be opened with File APIs.
            string src = Path.Combine(Application.streamingAssetsPath, urls[i]);
            string dst = Path.Combine(Application.persistentDataPath, urls[i]);
            Debug.Log("url saving: " + dst);
            WWW www = new WWW(src);
            yield return www;
            // A file that fails to load is not written, and a failed index.html is not loaded.
            if (www.error != null)
                {
                Debug.Log("url saving failed: " + src + ": " + www.error);
                continue;
                }
            Debug.Log("url saving2: " + dst);
            byte[] result = www.bytes;
            File.WriteAllBytes(dst, result);
            if (i == urls.Length - 1)
                {
                // Spaces are escaped as %20 because the persistent data path can contain spaces,
                // which a file URL cannot hold unescaped.
                webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
                }
            }
        }

    /// <summary>
    /// Opens the view if it is closed and closes it if it is open. Calls made while a slide is
    /// still running are ignored.
    /// </summary>
    public void toggle()
        {
        if (animating)
            {
            return;
            }
        Debug.Log("toggle");
        animating = true;

        if (!showing)
            {
            // Every other TWButton and its collider is switched off, so taps cannot reach the menu
            // behind the page.
            foreach (TWButton b in FindObjectsOfType<TWButton>())
                {
                if (b != button)
                    {
                    b.enabled = false;
                    if (b.collider != null)
                        {
                        b.collider.enabled = false;
                        }
                    }
                }
            // The back button stays disabled until the slide finishes. The pushed delegate makes a
            // back press call toggle, which closes the view.
            NoodleBackHandler.instance.backEnabled = false;
            NoodleBackHandler.instance.PushToBackStack(new NoodleBackHandler.BackDelegate(toggle));
            webViewObject.SetVisibility(true);
            showing = true;

            fadeBG.gameObject.SetActive(true);
            // The fade restarts from transparent each time it opens. Any running fade is
            // cancelled, then it tweens to 0.8 alpha over 0.5 seconds.
            fadeBG.color = new Color(0f, 0f, 0f, 0f);
            LeanTween.cancel(fadeBG.gameObject);
            LeanTween.value(fadeBG.gameObject, fadeBG.color, new Color(0f, 0f, 0f, 0.8f), 0.5f)
                .setEase(LeanTweenType.easeOutCubic)
                .setOnUpdate((Color val) => { fadeBG.color = val; });

            LeanTween.cancel(gameObject);
            // The view slides to local Y -5.47 over 0.7 seconds. The back button and the animating
            // flag are restored only when the slide completes.
            LeanTween.moveLocalY(gameObject, -5.47f, 0.7f)
                .setEase(LeanTweenType.easeOutCubic)
                .setOnComplete(() =>
                    {
                    NoodleBackHandler.instance.backEnabled = true;
                    animating = false;
                    });
            }
        else
            {
            foreach (TWButton b in FindObjectsOfType<TWButton>())
                {
                if (b != button)
                    {
                    b.enabled = true;
                    if (b.collider != null)
                        {
                        b.collider.enabled = true;
                        }
                    }
                }
            NoodleBackHandler.instance.backEnabled = false;
            // Removes the toggle entry that was pushed when the view opened.
            NoodleBackHandler.instance.PopStack();
            showing = false;

            LeanTween.cancel(fadeBG.gameObject);
            // The fade-out starts from whatever alpha the background has now, so interrupting an
            // open fade still ends cleanly. The background is deactivated at the end.
            LeanTween.value(fadeBG.gameObject, fadeBG.color, new Color(0f, 0f, 0f, 0f), 0.8f)
                .setEase(LeanTweenType.easeInCubic)
                .setOnUpdate((Color val) => { fadeBG.color = val; })
                .setOnComplete(() => { fadeBG.gameObject.SetActive(false); });

            LeanTween.cancel(gameObject);
            // The closed position includes the iPhoneXAdjust offset. hide runs only after the
            // slide completes, so the page stays visible while it moves out.
            LeanTween.moveLocalY(gameObject, 6.54f + iPhoneXAdjust.moreGamesY, 0.7f)
                .setEase(LeanTweenType.easeOutCubic)
                .setOnComplete(() =>
                    {
                    hide();
                    NoodleBackHandler.instance.backEnabled = true;
                    animating = false;
                    });
            }

        // Sets the margin right away. Update then keeps it in step for the rest of the tween.
        webViewObject.SetMargins(0, 0, 0, (int)cam.WorldToScreenPoint(transform.position).y);
        }

    void hide()
        {
        webViewObject.SetVisibility(false);
        }

    // Update is called once per frame
    void Update()
        {
        // WorldToScreenPoint returns y in pixels from the bottom of the screen, and the cast
        // truncates it. For example, an object at y 400.7 pixels gives a margin of 400.
        webViewObject.SetMargins(0, 0, 0, (int)cam.WorldToScreenPoint(transform.position).y);
        }
    }
