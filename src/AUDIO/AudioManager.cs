using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace AUDIO
{
    /// <summary>
    /// The game's sounds. There is no audio output here: each sound is logged. With haptics on,
    /// each sound gives its vibration through NoodleVibrate. The ambient track and the haptics
    /// choice are kept in prefs.
    /// </summary>
    public static class AudioManager
    {
        /// <summary>
        /// Ambient tracks are 0 ocean, 1 creek, 2 rainstorm; maxAmbient means none.
        /// </summary>
        public const int maxAmbient = 3;

        static readonly string[] ambientNames = { "ocean", "creek", "rainstorm", "none" };

        const string ambientKey = "ambientAudio";
        const string hapticsKey = "hapticsAmt";

        public static int curAmbient
        {
            get
            {
                int ambient = ObscuredPrefs.GetInt(ambientKey, 0);

                if (ambient < 0 || ambient > maxAmbient)
                    ambient = 0;

                return ambient;
            }
        }

        /// <summary>
        /// Steps to the next ambient track, then none, then the first again.
        /// </summary>
        public static void NextAmbient()
        {
            int next = curAmbient + 1;

            if (next > maxAmbient)
                next = 0;

            ObscuredPrefs.SetInt(ambientKey, next);
            ObscuredPrefs.Save();

            Debug.Log("ambient audio: " + ambientNames[next]);
        }

        /// <summary>
        /// 0 = off, 2 = on.
        /// </summary>
        public static int GetHapticsAmt()
        {
            return ObscuredPrefs.GetInt(hapticsKey, 2);
        }

        public static void SetHapticsAmt(int amount)
        {
            ObscuredPrefs.SetInt(hapticsKey, amount);
            ObscuredPrefs.Save();
        }

        public static void PlayWin()
        {
            play("win", NoodleVibrate.Success);
        }

        public static void PlayDrop()
        {
            play("drop", NoodleVibrate.Mid);
        }

        public static void PlayBlocked()
        {
            play("blocked", NoodleVibrate.Failure);
        }

        public static void PlayDeal()
        {
            play("deal", NoodleVibrate.Weak);
        }

        public static void PlayUITapSound()
        {
            play("ui tap", NoodleVibrate.Weak);
        }

        public static void PlayNotificationSound()
        {
            play("notification", NoodleVibrate.Notify);
        }

        /// <summary>
        /// The stamp sound for the nth stamp on the rewards card; the fifth is the strongest.
        /// </summary>
        public static void PlayStamp(int n)
        {
            play("stamp " + n, n >= 5 ? (Action)NoodleVibrate.VeryStrong : NoodleVibrate.Strong);
        }

        static void play(string sound, Action haptic)
        {
            Debug.Log("sound: " + sound);

            if (GetHapticsAmt() > 0)
                haptic();
        }
    }
}
