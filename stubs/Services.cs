// Stand-in for the sign-in service (Social, UnityEngine.SocialPlatforms, GooglePlayGames): signs in at once, keeps scores and achievements in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine {
    public static class Social {
        class LocalUser : ILocalUser {
            public bool authenticated => signedIn;

            public void Authenticate(Action<bool> callback) {
                signedIn = true;
                callback?.Invoke(true);
            }
        }

        static bool signedIn;
        static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static ILocalUser localUser { get; } = new LocalUser();

        /// <summary>
        /// Only the highest score per board is kept, and success is reported at once.
        /// </summary>
        public static void ReportScore(long score, string board, Action<bool> callback) {
            if (!bestScores.TryGetValue(board, out long best) || score > best) {
                bestScores[board] = score;
            }
            callback?.Invoke(true);
        }

        public static void ReportProgress(string id, double progress, Action<bool> callback) {
            SetProgress(id, progress);
            callback?.Invoke(true);
        }

        internal static void SetProgress(string id, double progress) {
            achievements[id] = progress;
            Console.WriteLine("achievement " + id + ": " + progress.ToString(CultureInfo.InvariantCulture));
        }

        internal static double Progress(string id) => achievements.TryGetValue(id, out double p) ? p : 0;

        internal static string BestScoreText(string board) =>
            bestScores.TryGetValue(board, out long best) ? "best " + best : "no score";

        internal static void Reset() {
            signedIn = false;
            bestScores.Clear();
            achievements.Clear();
        }
    }
}

namespace GooglePlayGames {
    public class PlayGamesPlatform {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>
        /// The configuration is ignored here.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate() => Instance;

        public void IncrementAchievement(string id, int steps, Action<bool> callback) {
            UnityEngine.Social.SetProgress(id, UnityEngine.Social.Progress(id) + steps);
            callback?.Invoke(true);
        }

        /// <summary>
        /// Prints the stored best score instead of opening a leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI(string id) {
            Console.WriteLine("Leaderboard " + id + ": " + UnityEngine.Social.BestScoreText(id));
        }
    }
}

namespace GooglePlayGames.BasicApi {
    public class PlayGamesClientConfiguration {
        public class Builder {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}
