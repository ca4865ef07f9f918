// Stand-in for the publisher's games overlay plugin (STFJ.GamesOverlayManager, not rebuilt): keeps whether the
// overlay is visible; it draws nothing here.
using UnityEngine;

namespace STFJ
{
    public static class GamesOverlayManager
    {
        /// <summary>Last value passed to SetVisible (false before any call).</summary>
        public static bool Visible { get; private set; }

        static GamesOverlayManager()
        {
            Stubs.Loop.OnReset += () => Visible = false;
        }

        public static void SetVisible(bool visible)
        {
            Visible = visible;
            Debug.Log("Games overlay " + (visible ? "visible" : "hidden"));
        }
    }
}
