// Stand-in for the Play Games plugin (GooglePlayGames), a sign-in and achievements service: the
// sign-in always succeeds, and achievement progress is kept in memory, with no service behind it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();
        private readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        /// <summary>
        /// The active platform, or a new one, nobody signed in, until Activate makes it active.
        /// </summary>
        public static PlayGamesPlatform Instance => Social.Active as PlayGamesPlatform ?? new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            var platform = Instance;
            Social.Active = platform;
            return platform;
        }

        public ILocalUser localUser => user;

        /// <summary>
        /// What was kept per achievement id: progress as reported, steps added up.
        /// </summary>
        public IReadOnlyDictionary<string, double> Progress => progress;

        public void ReportProgress(string achievementID, double progressDone, Action<bool> callback) =>
            Keep(achievementID, kept => progressDone, callback);

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback) =>
            Keep(achievementID, kept => kept + steps, callback);

        private void Keep(string achievementID, Func<double, double> update, Action<bool> callback)
        {
            if (user.authenticated)
            {
                progress[achievementID] = update(progress.GetValueOrDefault(achievementID));
                Debug.Log($"Play Games kept {achievementID}: {progress[achievementID]}");
            }
            callback(user.authenticated);
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Placeholder: src/ names this namespace only in a using line.
    /// </summary>
    public class PlayGamesClientConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Placeholder: src/ names this namespace only in a using line.
    /// </summary>
    public interface ISavedGameClient
    {
    }
}
