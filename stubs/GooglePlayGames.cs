// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): no sign-in service is
// reached. The local player is signed in on the next frame, the best score of each leaderboard is
// kept while the game runs, and showing the leaderboards prints them.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance;
        internal readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance = new PlayGamesPlatform();

        public static void Activate() => Social.Active = instance;

        public ILocalUser localUser => this;

        bool signedIn;

        // The local player is always signed in; the answer comes on the next frame, as the service's does.
        public void Authenticate(Action<bool> callback) => Engine.later += () => callback(signedIn = true);

        // A score is taken only once the player is signed in.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!signedIn)
            {
                callback(false);
                return;
            }
            bestScores[board] = Math.Max(score, bestScores.GetValueOrDefault(board));
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            foreach (KeyValuePair<string, long> board in bestScores) Debug.Log("Leaderboard " + board.Key + ": " + board.Value);
        }
    }
}
