// Stand-in for the Play Games sign-in and leaderboard service: a local player always signs in,
// scores and achievement steps are kept in memory for the life of the process.
using System;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        bool authenticated;
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();

        public static void Activate() => Debug.Log("PlayGames: activated");

        public bool IsAuthenticated() => authenticated;

        public void Authenticate(Action<bool> callback) => Authenticate(callback, false);

        public void Authenticate(Action<bool> callback, bool silent)
        {
            // Sign-in succeeds at once here, silent or not; the real service answers later and can
            // report failure.
            authenticated = true;
            Debug.Log("PlayGames: signed in" + (silent ? " silently" : ""));
            callback(true);
        }

        /// <summary>
        /// Empty here, where the real call sets the leaderboard the UI opens by default.
        /// </summary>
        public void SetDefaultLeaderboardForUI(string leaderboardId) { }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("PlayGames: leaderboard " + leaderboardId + ", your score " + PlayerScore(leaderboardId));
        }

        long PlayerScore(string leaderboardId) => scores.TryGetValue(leaderboardId, out var s) ? s : 0;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = Math.Max(score, PlayerScore(board));
            Debug.Log("PlayGames: score " + score + " reported to " + board);
            callback(authenticated);
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            callback(new LeaderboardScoreData { Valid = authenticated, PlayerScore = new Score { value = PlayerScore(leaderboardId) } });
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            achievementSteps.TryGetValue(achievementId, out var done);
            achievementSteps[achievementId] = done + steps;
            Debug.Log("PlayGames: achievement " + achievementId + " at " + (done + steps) + " steps");
            callback(authenticated);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores, PlayerCentered }
    public enum LeaderboardCollection { Public, Social }
    public enum LeaderboardTimeSpan { Daily, Weekly, AllTime }

    public class Score { public long value; }

    public class LeaderboardScoreData
    {
        public bool Valid { get; internal set; }
        public Score PlayerScore { get; internal set; }
    }
}
