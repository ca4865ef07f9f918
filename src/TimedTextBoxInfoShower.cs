/*
 * Reveals queued text pieces one at a time in a TextMeshPro, then activates a list of extra
 * objects one by one, all on a timer run in Update. Callers use init to reset, queue entries with
 * addText and addReturn, then call show. Once delayToStart has counted down, each entry is
 * appended after curDelay seconds. skip sets that delay to zero so the rest appears on the
 * following frames, and when everything is shown the back handler is re-enabled and the timer
 * stops.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TMPro.TextMeshPro))]
public class TimedTextBoxInfoShower : MonoBehaviour
{
    /// <summary>
    /// One queued entry: either a bare newline, or text that can first undo the previous text entry
    /// and can also activate an object.
    /// </summary>
    public struct ShowObject
    {
        public bool justReturn;
        public bool replaceLast;
        public string text;
        public GameObject alsoObject;
    }

    private TMPro.TextMeshPro txt;
    /// <summary>
    /// Text as it was before the last appended entry, so that a replaceLast entry can overwrite
    /// that entry.
    /// </summary>
    private string textBeforeLast;
    private List<ShowObject> infoToShow;
    public float delayPerShow = 1;
    public float delayToStart;
    public float curDelay;
    private float sinceLastShow = 0;
    private bool showing = false;

    public GameObject[] postTextShowableObjects;
    public int postTextIndex = 0;

    private float lastSkip = -1;

    public void init()
    {
        // The first call creates the list and fetches the TextMeshPro, so init must run before
        // addText, addReturn or show.
        if (infoToShow == null)
        {
            infoToShow = new List<ShowObject>();
            txt = gameObject.GetComponent<TMPro.TextMeshPro>();
        }
        infoToShow.Clear();
        txt.text = string.Empty;
        showing = false;
        foreach (GameObject go in postTextShowableObjects)
        {
            go.SetActive(false);
        }
        postTextIndex = 0;
    }

    public void addReturn()
    {
        ShowObject newO = new ShowObject();
        newO.text = string.Empty;
        newO.replaceLast = false;
        newO.justReturn = true;
        infoToShow.Add(newO);
    }

    public void addText(string text, bool replaceLast = false, GameObject alsoObject = null)
    {
        ShowObject newO = new ShowObject();
        newO.text = text;
        newO.replaceLast = replaceLast;
        newO.justReturn = false;
        newO.alsoObject = alsoObject;
        infoToShow.Add(newO);
    }

    public void show()
    {
        showing = true;
        sinceLastShow = 0;
        textBeforeLast = string.Empty;
        // Example: with delayPerShow at 1, the first entry appears just over a second after
        // delayToStart runs out.
        curDelay = delayPerShow;
        lastSkip = -1;
    }

    public void skip()
    {
        NoodleBackHandler.instance.backEnabled = true;
        // With curDelay at 0 any elapsed time exceeds it, so one entry or object appears per
        // frame.
        curDelay = 0;
    }

    void Update()
    {
        if (showing)
        {
            if (delayToStart <= 0)
            {
                if (infoToShow.Count > 0)
                {
                    sinceLastShow += Time.deltaTime;
                    if (sinceLastShow > curDelay)
                    {
                        ShowObject toShow = infoToShow[0];
                        infoToShow.RemoveAt(0);
                        if (toShow.justReturn)
                        {
                            // A newline entry does not reset sinceLastShow, so the next entry can
                            // follow on the very next frame.
                            txt.text += "\n";
                            
                        }
                        else
                        {
                            if (toShow.replaceLast)
                            {
                                // Example: queue "Loading", then "Done" with replaceLast; the text
                                // first shows "Loading", then the text from before it plus "Done".
                                txt.text = textBeforeLast;
                            }
                            
                            textBeforeLast = txt.text;
                            txt.text += toShow.text;
                            sinceLastShow = 0;

                            if (toShow.alsoObject != null)
                            {
                                toShow.alsoObject.SetActive(true);
                            }
                        }
                    }
                }
                else if (postTextIndex < postTextShowableObjects.Length)
                {
                    sinceLastShow += Time.deltaTime;
                    if (sinceLastShow > curDelay)
                    {
                        postTextShowableObjects[postTextIndex].SetActive(true);
                        postTextIndex++;
                        sinceLastShow = 0;
                    }
                }
                else
                {
                    // Back navigation is turned on again only after every entry and object has
                    // been shown.
                    NoodleBackHandler.instance.backEnabled = true;
                    showing = false;
                }
            }
            else
            {
                delayToStart -= Time.deltaTime;
            }
        }
    }
}
