// Stand-in for Unity's Social API (no game service is reachable here): a local user signs in at once, and the
// scores and achievement progress reported are kept in memory and loaded back from there.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;

namespace UnityEngine.SocialPlatforms
{
    public struct Range
    {
        public int from;
        public int count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    /// <summary>
    /// Unlike Unity's IUserProfile, which also has isFriend, state and image, this one has only
    /// userName and id.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also has underage and an Authenticate overload whose callback also
    /// receives an error string; this stub has neither.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }

    /// <summary>
    /// Unity's IScore also has leaderboardID, date, formattedValue, rank and ReportScore; this one
    /// has only userID and value.
    /// </summary>
    public interface IScore
    {
        string userID { get; }
        long value { get; }
    }

    /// <summary>
    /// Unity's IAchievement also has completed, hidden, lastReportedDate and ReportProgress.
    /// </summary>
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    /// <summary>
    /// Unity's ILeaderboard also has userScope, timeScope, SetUserFilter, localUserScore, maxRange
    /// and title, so this board has no filters.
    /// </summary>
    public interface ILeaderboard
    {
        string id { get; set; }
        Range range { get; set; }
        bool loading { get; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string userName { get; set; } = "";
            public string id { get; set; } = "";
            public bool authenticated { get; set; }
            public IUserProfile[] friends { get; } = new IUserProfile[0];

            public void Authenticate(Action<bool> callback)
            {
                if (!authenticated)
                {
                    userName = Environment.UserName;
                    id = "local:" + userName;
                    authenticated = true;
                }
                callback?.Invoke(true);
            }

            public void LoadFriends(Action<bool> callback) { callback?.Invoke(authenticated); }
        }

        sealed class Score : IScore
        {
            public string userID { get; set; }
            public long value { get; set; }
        }

        sealed class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
        }

        sealed class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public Range range { get; set; } = new Range(1, 10);
            public bool loading { get; private set; }
            public IScore[] scores { get; private set; } = new IScore[0];

            // the best score of each user, highest first, cut to the range (from is 1-based)
            public void LoadScores(Action<bool> callback)
            {
                if (!s_localUser.authenticated)
                {
                    callback?.Invoke(false);
                    return;
                }
                loading = true;
                List<Score> board = new List<Score>();
                if (id != null && s_scores.TryGetValue(id, out Dictionary<string, long> best))
                    foreach (KeyValuePair<string, long> entry in best) board.Add(new Score { userID = entry.Key, value = entry.Value });
                board.Sort((a, b) => b.value.CompareTo(a.value));
                int from = Math.Max(0, range.from - 1);
                int count = Math.Max(0, Math.Min(range.count, board.Count - from));
                scores = count > 0 ? board.GetRange(from, count).ToArray() : new IScore[0];
                loading = false;
                callback?.Invoke(true);
            }
        }

        static readonly LocalUser s_localUser = new LocalUser();
        static readonly Dictionary<string, Dictionary<string, long>> s_scores = new Dictionary<string, Dictionary<string, long>>();
        static readonly Dictionary<string, Achievement> s_achievements = new Dictionary<string, Achievement>();

        public static ILocalUser localUser { get { return s_localUser; } }

        public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!s_localUser.authenticated || string.IsNullOrEmpty(board))
            {
                callback?.Invoke(false);
                return;
            }
            if (!s_scores.TryGetValue(board, out Dictionary<string, long> best))
                s_scores[board] = best = new Dictionary<string, long>();
            if (!best.TryGetValue(s_localUser.id, out long old) || score > old) best[s_localUser.id] = score;
            callback?.Invoke(true);
        }

        // progress is a percentage; it never goes down and stops at 100
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(SetProgress(achievementID, p => Math.Max(p, progress)));
        }

        internal static bool SetProgress(string achievementID, Func<double, double> change)
        {
            if (!s_localUser.authenticated || string.IsNullOrEmpty(achievementID)) return false;
            if (!s_achievements.TryGetValue(achievementID, out Achievement a))
                s_achievements[achievementID] = a = new Achievement { id = achievementID };
            a.percentCompleted = Math.Min(100.0, Math.Max(0.0, change(a.percentCompleted)));
            return true;
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            List<IAchievement> list = new List<IAchievement>();
            if (s_localUser.authenticated) list.AddRange(s_achievements.Values);
            callback?.Invoke(list.ToArray());
        }

        // only the local user is known here
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            List<IUserProfile> found = new List<IUserProfile>();
            if (s_localUser.authenticated && userIDs != null)
                foreach (string id in userIDs)
                    if (id == s_localUser.id && !found.Contains(s_localUser)) found.Add(s_localUser);
            callback?.Invoke(found.ToArray());
        }

        // there is no screen to show the service's pages on
        public static void ShowAchievementsUI() { Debug.Log("Social: achievements page requested"); }
    }
}
