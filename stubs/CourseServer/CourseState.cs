// The course server stand-in's memory: players, progress, questions, scores, resets and the test switches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CourseServer
{
    public class CourseState
    {
        public class Player
        {
            public string PublicId;
            public string Email;
            public string Name;
            public string LicenceCode;
            public string RapidResponseCode;
            public string ConfirmationCode;
            public DateTime LicenceExpiry;
            public DateTime TargetCompletedAt;
            public string Session;
            public bool? CourseComplete;
        }

        // One player's best entry on a leaderboard, named as the game sends it.
        public class Score
        {
            public string public_id;
            public string player_name;
            public int score;
            public int app_duration;
            public int star_count;
            public bool passed;
            public bool ninja;
            public string topic_stats;
        }

        public readonly object Lock = new object();
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();

        // The course as the server hands it out; null until one is loaded or uploaded.
        public JsonObject Course;
        public int Version;
        public string Date = string.Empty;

        // Per board (0 = the overall high scores), each player's best entry as sent.
        public readonly Dictionary<uint, Dictionary<string, Score>> Boards = new Dictionary<uint, Dictionary<string, Score>>();
        public readonly List<Dictionary<string, string>> MinigameStats = new List<Dictionary<string, string>>();

        // Device id -> id of the reset waiting for it.
        public readonly Dictionary<string, int> Resets = new Dictionary<string, int>();

        // Test switches: when the course opens, answers held back or failed with a status per path prefix, media answered 404.
        public DateTime? CourseStartsAt;
        public readonly Dictionary<string, double> Delays = new Dictionary<string, double>();
        public readonly Dictionary<string, int> Failures = new Dictionary<string, int>();
        public readonly HashSet<string> MissingMedia = new HashSet<string>();

        public string MediaRoot;
        public string Url;
        public string CourseFile;

        public Player FindByEmail(string email)
        {
            lock (Lock)
            {
                return Players.Values.FirstOrDefault(p => string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase));
            }
        }

        // The code last mailed to this address (tests read it here; a user reads it on the console).
        public string ConfirmationCodeFor(string email)
        {
            return FindByEmail(email)?.ConfirmationCode;
        }
    }
}
