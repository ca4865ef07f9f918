// Stand-in for the publisher's games overlay plugin (STFJ.GamesOverlayManager, not rebuilt): logs whether the
// overlay is visible; it draws nothing here.
using UnityEngine;

namespace STFJ
{
    public static class GamesOverlayManager
    {
        public static void SetVisible(bool visible)
        {
            Debug.Log("Games overlay " + (visible ? "visible" : "hidden"));
        }
    }
}
