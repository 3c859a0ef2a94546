// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform (the plugin is not here). Authenticate signs in
// as the player that CARAVAN_PLAYER names and records that player in the shared folder (see PlayGamesStore);
// scores and achievements are kept there per player; the leaderboard and achievements screens are printed on the
// console. While signed in, a hidden helper object polls the folder from the engine loop and calls the delegates of
// the client configuration for each match another player handed to this one and for each new invitation, as the
// service pushes them. What a player was already given is kept in the folder too, so it is not given twice.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform sInstance;
        static PlayGamesHelperObject sHelper;

        readonly PlayGamesClientConfiguration mConfig;
        SeenRecord mSeen;
        Dictionary<string, DateTime> mPolled;

        PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            mConfig = config;
            TurnBased = new TurnBasedClient(this);
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null)
                    sInstance = new PlayGamesPlatform(new PlayGamesClientConfiguration());
                return sInstance;
            }
        }

        // As in the plugin, a second call is ignored; but once the objects that the delegates call back are
        // destroyed (a reset engine), a new instance with this configuration, signed out, replaces the old one.
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (sInstance != null && (Alive(sInstance.mConfig.MatchDelegate) || Alive(sInstance.mConfig.InvitationDelegate)))
            {
                Log("already initialized, ignoring this call");
                return;
            }
            sInstance = new PlayGamesPlatform(configuration);
        }

        static bool Alive(Delegate callback)
        {
            UnityEngine.Object target = callback == null ? null : callback.Target as UnityEngine.Object;
            return callback != null && (!(callback.Target is UnityEngine.Object) || target != null);
        }

        public TurnBasedClient TurnBased { get; private set; }

        // The signed-in player's name, null when signed out.
        internal string SignedInPlayer { get; private set; }

        internal static void Log(string message)
        {
            if (DebugLogEnabled)
                Debug.Log("[Play Games] " + message);
        }

        /// <summary>
        /// Here, sign-in always succeeds and the silent flag is ignored. In the plugin, sign-in can
        /// fail, and its sign-in screen may appear when silent is false.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            string name = PlayGamesStore.PlayerName;
            PlayGamesStore.Write(PlayGamesStore.PathOf("players", name), new PlayerRecord { Name = name, LastSignIn = DateTime.UtcNow });
            SignedInPlayer = name;
            mSeen = PlayGamesStore.Read<SeenRecord>(PlayGamesStore.PathOf("seen", name)) ?? new SeenRecord();
            mPolled = new Dictionary<string, DateTime>();
            if (sHelper == null)
            {
                var helper = new GameObject("PlayGamesHelperObject");
                UnityEngine.Object.DontDestroyOnLoad(helper);
                sHelper = helper.AddComponent<PlayGamesHelperObject>();
            }
            Debug.Log("[Play Games] signed in as " + name);
            if (callback != null)
                callback(true);
        }

        public void SignOut()
        {
            if (SignedInPlayer != null)
                Debug.Log("[Play Games] " + SignedInPlayer + " signed out");
            SignedInPlayer = null;
        }

        // Keeps the player's best score.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            string me = SignedInPlayer;
            if (me != null)
                using (PlayGamesStore.Lock())
                {
                    string path = PlayGamesStore.PathOf("leaderboards", board);
                    Dictionary<string, long> scores = PlayGamesStore.Read<Dictionary<string, long>>(path) ?? new Dictionary<string, long>();
                    long best;
                    // Here a higher score always counts as better. The service ranks each
                    // leaderboard by its own configured order, which can favour lower scores.
                    if (!scores.TryGetValue(me, out best) || score > best)
                        scores[me] = score;
                    PlayGamesStore.Write(path, scores);
                }
            Log(me + " reported " + score + " to " + board);
            if (callback != null)
                callback(me != null);
        }

        public void ShowLeaderboardUI(string leaderboardId, Action<UIStatus> callback)
        {
            if (SignedInPlayer == null)
            {
                callback(UIStatus.NotAuthorized);
                return;
            }
            var text = new StringBuilder("[Play Games] leaderboard " + leaderboardId + ":");
            Dictionary<string, long> scores = PlayGamesStore.Read<Dictionary<string, long>>(PlayGamesStore.PathOf("leaderboards", leaderboardId));
            int rank = 0;
            if (scores != null)
                foreach (KeyValuePair<string, long> s in scores.OrderByDescending(s => s.Value))
                    text.Append("\n  " + ++rank + ". " + s.Key + " " + s.Value + (s.Key == SignedInPlayer ? " (you)" : ""));
            if (rank == 0)
                text.Append("\n  no scores yet");
            Debug.Log(text.ToString());
            callback(UIStatus.Valid);
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            if (SignedInPlayer == null)
            {
                callback(UIStatus.NotAuthorized);
                return;
            }
            var text = new StringBuilder("[Play Games] achievements of " + SignedInPlayer + ":");
            Dictionary<string, Achievement> all = Achievements(SignedInPlayer);
            foreach (Achievement a in all.Values.OrderBy(a => a.Id))
                text.Append("\n  " + a.Id + ": " + (a.IsUnlocked ? "unlocked" : a.CurrentSteps + " steps"));
            if (all.Count == 0)
                text.Append("\n  none yet");
            Debug.Log(text.ToString());
            callback(UIStatus.Valid);
        }

        // null until the player has made progress on it.
        public Achievement GetAchievement(string achievementId)
        {
            Achievement a = null;
            if (SignedInPlayer != null)
                Achievements(SignedInPlayer).TryGetValue(achievementId, out a);
            return a;
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            bool done = steps > 0 && ChangeAchievement(achievementId, a => {
                a.IsIncremental = true;
                a.CurrentSteps += steps;
            });
            Log(SignedInPlayer + " incremented " + achievementId + " by " + steps + (done ? "" : ": refused"));
            if (callback != null)
                callback(done);
        }

        // 100 (percent) unlocks the achievement; less only records it.
        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            // Here only the unlock flag changes, even for an incremental achievement. The plugin
            // would instead turn the percentage into steps for an incremental achievement.
            bool done = ChangeAchievement(achievementId, a => a.IsUnlocked |= progress >= 100.0);
            Log(SignedInPlayer + " reported " + progress + "% of " + achievementId);
            if (callback != null)
                callback(done);
        }

        static Dictionary<string, Achievement> Achievements(string player)
        {
            return PlayGamesStore.Read<Dictionary<string, Achievement>>(PlayGamesStore.PathOf("achievements", player))
                ?? new Dictionary<string, Achievement>();
        }

        bool ChangeAchievement(string id, Action<Achievement> change)
        {
            string me = SignedInPlayer;
            if (me == null)
                return false;
            using (PlayGamesStore.Lock())
            {
                Dictionary<string, Achievement> all = Achievements(me);
                Achievement a;
                if (!all.TryGetValue(id, out a))
                    all[id] = a = new Achievement { Id = id };
                change(a);
                PlayGamesStore.Write(PlayGamesStore.PathOf("achievements", me), all);
            }
            return true;
        }

        // A match or invitation this player got through its own call is not pushed to it again.
        internal void MarkSeen(MatchRecord match)
        {
            ParticipantRecord self = match.Of(SignedInPlayer);
            int seen;
            if (self == null || mSeen.Matches.TryGetValue(match.Id, out seen) && seen >= self.Push && mSeen.Invitations.Contains(match.Id))
                return;
            mSeen.Matches[match.Id] = self.Push;
            if (!mSeen.Invitations.Contains(match.Id))
                mSeen.Invitations.Add(match.Id);
            PlayGamesStore.Write(PlayGamesStore.PathOf("seen", SignedInPlayer), mSeen);
        }

        // Called by the helper object from the engine loop.
        internal static void Poll()
        {
            if (sInstance != null)
                sInstance.PollChanges();
        }

        void PollChanges()
        {
            string me = SignedInPlayer;
            if (me == null)
                return;
            var invitations = new List<Invitation>();
            var matches = new List<TurnBasedMatch>();
            foreach (MatchRecord m in PlayGamesStore.ChangedMatches(mPolled))
            {
                ParticipantRecord self = m.Of(me);
                if (self == null)
                    continue;
                if (TurnBasedClient.IsInvitation(m, me) && !mSeen.Invitations.Contains(m.Id))
                {
                    mSeen.Invitations.Add(m.Id);
                    invitations.Add(TurnBasedClient.ToInvitation(m));
                }
                int seen;
                mSeen.Matches.TryGetValue(m.Id, out seen);
                if (self.Push > seen)
                {
                    mSeen.Matches[m.Id] = self.Push;
                    matches.Add(TurnBasedClient.View(m, me));
                }
            }
            if (invitations.Count + matches.Count == 0)
                return;
            PlayGamesStore.Write(PlayGamesStore.PathOf("seen", me), mSeen);
            foreach (Invitation invitation in invitations)
            {
                Log(me + " got an invitation from " + invitation.Inviter.DisplayName + " to match " + invitation.InvitationId);
                if (mConfig.InvitationDelegate != null)
                    mConfig.InvitationDelegate(invitation, false);
            }
            foreach (TurnBasedMatch match in matches)
            {
                Log(me + " got match " + match.MatchId + " (" + match.Status + ", " + match.TurnStatus + ")");
                if (mConfig.MatchDelegate != null)
                    mConfig.MatchDelegate(match, false);
            }
        }
    }
}
