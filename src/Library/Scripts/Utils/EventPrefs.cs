using System;
using System.Collections.Generic;
using Bramerix.Scripts.PlayerPrefs;

namespace Library.Scripts.Utils {
    /// <summary>
    /// Bool prefs that tell listeners when a key changes. Values go through an IPlayerPrefs over
    /// ObscuredPrefs, so a key here is the same key ObscuredPrefs reads and writes elsewhere
    /// (e.g. "100GamesWon", "saveFile_..."). A bool is stored as the int 1 or 0.
    /// </summary>
    public static class EventPrefs {
        private static IPlayerPrefs prefs = new ObscuredPrefsWrapper();
        private static Dictionary<string, List<Action<string>>> listeners = new Dictionary<string, List<Action<string>>>();

        public static bool GetBool(string key, bool defaultValue = false) {
            return prefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value) {
            prefs.SetInt(key, value ? 1 : 0);
            Notify(key);
        }

        public static void DeleteKey(string key) {
            prefs.DeleteKey(key);
            Notify(key);
        }

        public static void Save() {
            prefs.Save();
        }

        /// <summary>
        /// Calls listener with the key whenever SetBool or DeleteKey changes that key. With
        /// callNow true the listener is also called once straight away; by default it is not:
        /// NumberedDecksManager counts its unlocked games itself at start (without a cloud save)
        /// and must not be called back from its Awake, and NumberedDeckStateInfo passes false
        /// because its constructor has already been given the current midGame value.
        /// </summary>
        public static void AddListener(string key, Action<string> listener, bool callNow = false) {
            lock (listeners) {
                List<Action<string>> list;
                if (!listeners.TryGetValue(key, out list)) {
                    list = new List<Action<string>>();
                    listeners.Add(key, list);
                }
                list.Add(listener);
            }

            if (callNow) {
                listener(key);
            }
        }

        public static void RemoveListener(string key, Action<string> listener) {
            // Finalizers call this from the GC thread.
            lock (listeners) {
                List<Action<string>> list;
                if (listeners.TryGetValue(key, out list)) {
                    list.Remove(listener);
                    if (list.Count == 0) {
                        listeners.Remove(key);
                    }
                }
            }
        }

        private static void Notify(string key) {
            List<Action<string>> list;
            Action<string>[] toCall;
            lock (listeners) {
                if (!listeners.TryGetValue(key, out list)) {
                    return;
                }
                // A copy, so listeners may add or remove listeners while being called.
                toCall = list.ToArray();
            }
            foreach (Action<string> listener in toCall) {
                listener(key);
            }
        }
    }
}
