// Stand-in for the ads, sign-in, leaderboard and analytics services: not rebuilt; only what this game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Monetization
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowAdCallbacks
    {
        public Action<ShowResult> finishCallback;
    }

    public class PlacementContent { }

    // An ad plays for one second of real time, then finishes.
    public class ShowAdPlacementContent : PlacementContent
    {
        internal static ShowAdCallbacks showing;
        internal static float until;

        public void Show(ShowAdCallbacks cb)
        {
            showing = cb;
            until = Time.unscaledTime + 1f;
        }
    }

    public static class Monetization
    {
        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId, bool testMode) => isInitialized = true;
        public static bool IsReady(string placementId) => isInitialized;
        public static PlacementContent GetPlacementContent(string placementId) => new ShowAdPlacementContent();
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void UpdateAds()
        {
            Monetization.ShowAdCallbacks cb = Monetization.ShowAdPlacementContent.showing;
            if (cb == null || Time.unscaledTime < Monetization.ShowAdPlacementContent.until) return;
            Monetization.ShowAdPlacementContent.showing = null;
            cb.finishCallback(Monetization.ShowResult.Finished);
        }

        static partial void ResetAds() => Monetization.ShowAdPlacementContent.showing = null;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        /// <summary>
        /// In this stub, sign-in reports success at once without signing in; the platform's
        /// Authenticate can report failure.
        /// </summary>
        public void Authenticate(Action<bool> callback) => callback(true);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly SortedDictionary<string, long> best = new();
        public static SocialPlatforms.LocalUser localUser { get; } = new();
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            // This stub keeps only the highest score for each board, in memory, and
            // ShowLeaderboardUI prints those scores instead of opening the platform's leaderboard.
            if (!best.TryGetValue(board, out long s) || score > s) best[board] = score;
            callback(true);
        }
        public static void ShowLeaderboardUI()
        {
            if (best.Count == 0) Console.WriteLine("leaderboard: empty");
            foreach (var e in best) Console.WriteLine($"leaderboard: {e.Key} {e.Value}");
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static void Activate() { }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventPostScore = "post_score", ParameterScore = "score";
        public static void LogEvent(string name) => Console.WriteLine("analytics: " + name);
        /// <summary>
        /// In this stub the parameter and its value are dropped; only the event name is printed.
        /// </summary>
        public static void LogEvent(string name, string parameterName, long value) => LogEvent(name);
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string name) => Console.WriteLine("analytics: " + name);
    }
}
