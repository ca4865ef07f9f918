// Stand-in for the publisher's consent SDK (Noodle.Gdpr, not rebuilt): whether consent rules apply comes from the
// GDPR_APPLICABLE setting, the player's answer from GDPR_ANSWER ("accept" gives consent). The window answers on a
// later frame, shown as a "[consent]" line; the answer is remembered in PlayerPrefs so ShowIfRequired asks once.
using System;
using UnityEngine;

namespace Noodle.Gdpr
{
    public static class Gdpr
    {
        public static bool IsGdprApplicable
        {
            get { return Stubs.Settings.GetInt("GDPR_APPLICABLE", 1) != 0; }
        }
    }
}

namespace Noodle.Gdpr.UI
{
    public static class GdprConsentPopupWindow
    {
        /// <summary>PlayerPrefs key holding the remembered answer (1 consent, 0 refused).</summary>
        public const string AnswerKey = "NoodleGdprConsent";

        /// <summary>Shows the window only when consent rules apply and no answer is remembered; otherwise answers
        /// (true when the rules do not apply, else the remembered answer) on a later frame without showing.</summary>
        public static void ShowIfRequired(Action<bool> onComplete)
        {
            if (!Noodle.Gdpr.Gdpr.IsGdprApplicable)
            {
                Answer(onComplete, true);
            }
            else if (PlayerPrefs.HasKey(AnswerKey))
            {
                Answer(onComplete, PlayerPrefs.GetInt(AnswerKey, 0) != 0);
            }
            else
            {
                Show(onComplete);
            }
        }

        /// <summary>Always shows the window; the answer comes from the GDPR_ANSWER setting on a later frame.</summary>
        public static void Show(Action<bool> onComplete)
        {
            Stubs.Loop.Later(0f, () =>
            {
                bool consent = Stubs.Settings.Get("GDPR_ANSWER", "accept").Trim().ToLowerInvariant() == "accept";
                Console.WriteLine("[consent] Allow personalised ads and analytics? The player "
                    + (consent ? "accepts" : "declines") + ".");
                PlayerPrefs.SetInt(AnswerKey, consent ? 1 : 0);
                PlayerPrefs.Save();
                if (onComplete != null) onComplete(consent);
            });
        }

        private static void Answer(Action<bool> onComplete, bool consent)
        {
            Stubs.Loop.Later(0f, () =>
            {
                if (onComplete != null) onComplete(consent);
            });
        }
    }
}
