/*
 * Decides whether this device's model appears in a newline-separated list held in a text asset.
 * The first call to isRounded computes the answer, and later calls return the cached value.
 */
using UnityEngine;

public class NoodleRoundedCorners : MonoBehaviour
    {

    public TextAsset phoneList;
    public static NoodleRoundedCorners instance;

    private bool wasSet = false;
    private bool rounded = false;

    void Awake()
        {
        // Set in Awake so that Start methods elsewhere, such as the layout adjusters, can call
        // isRounded through it.
        instance = this;
        }


    public bool isRounded()
        {
        if (!wasSet)
            {
            string[] models = phoneList.text.Split(new char[] { '\n' });
            foreach (string model in models)
                {
                // The match must be exact apart from letter case. For example, a list line
                // "iphone10,3" matches the model "iPhone10,3".
                if (model.ToLower() == SystemInfo.deviceModel.ToLower())
                    {
                    rounded = true;
                    }
                }
            }
        wasSet = true;
        return rounded;
        }
    }
