// Stand-in for the Google Play Games plug-in (no game service is reachable here): it runs on the in-memory Social
// stand-in; an achievement's steps are its percent, raised to the steps set, up to 100.
using System;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        PlayGamesPlatform() { }

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate() { return Instance; }

        public void SetStepsAtLeast(string achievementID, int steps, Action<bool> callback)
        {
            callback?.Invoke(Social.SetProgress(achievementID, p => Math.Max(p, steps)));
        }

        // there is no screen to show the service's pages on
        public void ShowLeaderboardUI(string leaderboardId)
        {
            if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: leaderboard page requested: " + leaderboardId);
        }
    }
}
