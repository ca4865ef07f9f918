// Stand-in for the publisher's news/cross-promotion SDK (NoodleNewsClient, not rebuilt): after StartSession,
// ShowCreative and ShowMoreGames show a "[news]" line on a later frame, raising OnWillShowCreative then, and
// OnDidDismissCreative a moment later when the player closes it.
using System;
using UnityEngine;

public static class NoodleNewsClient
{
    /// <summary>Raised when a creative is about to show; the argument asks the game to mute.</summary>
    public static event Action<bool> OnWillShowCreative;

    /// <summary>Raised when the creative closes; the argument is whether the player acted on it.</summary>
    public static event Action<bool> OnDidDismissCreative;

    /// <summary>True once StartSession ran in this process.</summary>
    private static bool sessionStarted;

    static NoodleNewsClient()
    {
        Stubs.Loop.OnReset += () =>
        {
            sessionStarted = false;
            OnWillShowCreative = null;
            OnDidDismissCreative = null;
        };
    }

    public static void StartSession(string store, bool limitTracking)
    {
        sessionStarted = true;
        Debug.Log("News session started (store " + store + ", tracking " + (limitTracking ? "limited" : "allowed") + ")");
    }

    public static void ShowCreative()
    {
        Present("a promotion for another game from the publisher");
    }

    public static void ShowMoreGames()
    {
        Present("the publisher's more-games page");
    }

    private static void Present(string what)
    {
        if (!sessionStarted)
        {
            Debug.Log("News: no session, nothing shown");
            return;
        }
        Stubs.Loop.Later(0f, () =>
        {
            if (OnWillShowCreative != null) OnWillShowCreative(false);
            Console.WriteLine("[news] " + what);
            Stubs.Loop.Later(2f, () =>
            {
                if (OnDidDismissCreative != null) OnDidDismissCreative(false);
            });
        });
    }
}
