// Stand-in for the Heyzap ads SDK (namespaces Heyzap and com.heyzap.sdk.ads; not rebuilt): a plain ad network
// with fill. Fetch makes an ad available ("available") after setting AD_FILL_SECONDS (default 0.5 simulated seconds);
// Show plays it ("show", then "hide" a few simulated seconds later; an incentivized one first
// "incentivized_result_complete"). Answers come on later frames.
using System;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        /// <summary>
        /// Only logs here, and the publisher id is ignored, whereas the real SDK's Start
        /// initialises the ad network with it.
        /// </summary>
        public static void Start(string publisherId, int flags)
        {
            Debug.Log("[heyzap] started (flags " + flags + ")");
        }

        /// <summary>
        /// Only logs the consent here, while the real SDK passes it on to the ad networks.
        /// </summary>
        public static void SetGdprConsent(bool consent)
        {
            Debug.Log("[heyzap] GDPR consent " + consent);
        }

        /// <summary>
        /// Prints one line instead of opening the SDK's mediation test suite screen.
        /// </summary>
        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("[ad] mediation test suite");
        }
    }

    // One ad type's state: whether an ad is loaded, loading or playing, and who listens.
    internal class HZAdUnit
    {
        const float PlaySeconds = 3f;

        readonly string kind;
        readonly bool incentivized;
        Action<string, string> listener;
        bool available, fetching, playing;
        int generation;

        public HZAdUnit(string kind, bool incentivized)
        {
            this.kind = kind;
            this.incentivized = incentivized;
            Stubs.Loop.OnReset += Clear;
        }

        void Clear()
        {
            listener = null;
            available = fetching = playing = false;
            generation++;
        }

        void Tell(string state)
        {
            if (listener != null) listener(state, "default");
        }

        public void SetListener(Action<string, string> l) { listener = l; }

        public bool IsAvailable() { return available; }

        /// <summary>
        /// Every fetch fills after the delay, so this stub never reports a failed fetch, unlike a
        /// real network that can have no ad to give.
        /// </summary>
        public void Fetch()
        {
            if (available || fetching) return;
            fetching = true;
            int gen = generation;
            float fill = float.Parse(Stubs.Settings.Get("AD_FILL_SECONDS", "0.5"), System.Globalization.CultureInfo.InvariantCulture);
            Stubs.Loop.Later(fill, () => {
                if (gen != generation) return;
                fetching = false;
                available = true;
                Tell("available");
            });
        }

        public void Show()
        {
            int gen = generation;
            if (!available || playing)
            {
                Stubs.Loop.Later(0f, () => { if (gen == generation) Tell("failed"); });
                return;
            }
            available = false;
            playing = true;
            Stubs.Loop.Later(0f, () => {
                if (gen != generation) return;
                Console.WriteLine("[ad] " + kind + " playing");
                Tell("show");
                Stubs.Loop.Later(PlaySeconds, () => {
                    if (gen != generation) return;
                    playing = false;
                    if (incentivized) Tell("incentivized_result_complete");
                    Tell("hide");
                });
            });
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static readonly HZAdUnit unit = new HZAdUnit("interstitial", false);

        public static void Fetch() { unit.Fetch(); }
        public static bool IsAvailable() { return unit.IsAvailable(); }
        public static void Show() { unit.Show(); }
        public static void SetDisplayListener(AdDisplayListener listener)
        {
            unit.SetListener(listener == null ? null : new Action<string, string>(listener));
        }
    }

    public static class HZVideoAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static readonly HZAdUnit unit = new HZAdUnit("video", false);

        public static void Fetch() { unit.Fetch(); }
        public static bool IsAvailable() { return unit.IsAvailable(); }
        public static void Show() { unit.Show(); }
        public static void SetDisplayListener(AdDisplayListener listener)
        {
            unit.SetListener(listener == null ? null : new Action<string, string>(listener));
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static readonly HZAdUnit unit = new HZAdUnit("rewarded video", true);

        public static void Fetch() { unit.Fetch(); }
        public static bool IsAvailable() { return unit.IsAvailable(); }
        public static void Show() { unit.Show(); }
        public static void SetDisplayListener(AdDisplayListener listener)
        {
            unit.SetListener(listener == null ? null : new Action<string, string>(listener));
        }
    }
}

namespace com.heyzap.sdk.ads
{
    // The SDK's older namespace, imported by AdManager; the game calls nothing in it.
    public static class HeyzapAdsLegacy { }
}
