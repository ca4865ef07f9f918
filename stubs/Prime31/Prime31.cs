// Stand-in for the Prime31 plugins' analytics (FlurryAnalytics) and Android utilities (EtceteraAndroid) (Prime31
// namespace, not rebuilt): analytics only logs; the review prompt and the store's review page are shown as lines.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void startSession(string apiKey, bool enableCrashReporting)
        {
            Debug.Log("Analytics: session started");
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters)
        {
            var text = new StringBuilder("Analytics event: " + eventName);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> p in parameters)
                {
                    text.Append(' ').Append(p.Key).Append('=').Append(p.Value);
                }
            }
            Debug.Log(text.ToString());
        }
    }

    public static class EtceteraAndroid
    {
        /// <summary>Shows the rating prompt (a yes/no dialog in the real plugin) to the player.</summary>
        public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts,
            string title, string message, bool isAmazonAppStore)
        {
            Console.WriteLine("[review prompt] " + title + ": " + message);
        }

        /// <summary>Opens the store's review page for this app.</summary>
        public static void openReviewPageInPlayStore(bool isAmazonAppStore)
        {
            Console.WriteLine("[review page] the store's review page for this game opens");
        }
    }
}
