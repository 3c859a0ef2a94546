// Stand-in for the Play Games servers (Google's service is not here): players, matches (with their invitations),
// what each player has been told, scores and achievements, as JSON files in the folder that CARAVAN_PLAY_GAMES
// names (default $HOME/.caravan/playgames), shared by every host on this machine. Files are replaced atomically
// (written aside, then renamed); read-modify-write runs under an exclusive lock on the file ".lock".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
    // matches/<id>.json. An invitation is a participant whose status is Invited.
    internal class MatchRecord
    {
        public string Id;
        public long Created;                 // UTC ticks
        public long Updated;
        public TurnBasedMatch.MatchStatus Status;   // Active, Complete or Cancelled
        public uint Variant;
        public uint Slots;                   // free automatch slots
        public string Creator;               // participant id of the one who opened it
        public string Pending;               // participant id to move; null while the turn waits for the free slot
        public int Seq;                      // counts the changes pushed to participants
        public byte[] Data;
        public List<ParticipantRecord> Participants = new List<ParticipantRecord>();

        public ParticipantRecord Of(string player) { return Participants.Find(p => p.Player == player); }
        public ParticipantRecord ById(string id) { return Participants.Find(p => p.Id == id); }
    }

    internal class ParticipantRecord
    {
        public string Id;                    // p_1, p_2, ...
        public string Player;
        public Participant.ParticipantStatus Status;
        public int Push;                     // Seq of the last change pushed to this participant
        public MatchOutcome.ParticipantResult Result = MatchOutcome.ParticipantResult.Unset;
        public uint Placement;
    }

    // players/<name>.json
    internal class PlayerRecord
    {
        public string Name;
        public DateTime LastSignIn;
    }

    // seen/<name>.json: what the player's delegates were already given
    internal class SeenRecord
    {
        public Dictionary<string, int> Matches = new Dictionary<string, int>();
        public List<string> Invitations = new List<string>();
    }

    internal static class PlayGamesStore
    {
        static readonly JsonSerializerOptions sJson = new JsonSerializerOptions {
            IncludeFields = true, WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

        internal static string Root => UnityEngine.Application.SettingFolder("CARAVAN_PLAY_GAMES", "playgames");

        internal static string PlayerName
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("CARAVAN_PLAYER");
                return string.IsNullOrEmpty(name) ? "player1" : name;
            }
        }

        static string Folder(string folder)
        {
            string dir = Path.Combine(Root, folder);
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static string PathOf(string folder, string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(Folder(folder), name + ".json");
        }

        internal static T Read<T>(string path) where T : class
        {
            try
            {
                return JsonSerializer.Deserialize<T>(File.ReadAllText(path), sJson);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        internal static void Write(string path, object value)
        {
            string temp = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(value, value.GetType(), sJson));
            File.Move(temp, path, true);
        }

        // Exclusive across processes (and within one): not reentrant.
        internal static IDisposable Lock()
        {
            string path = Path.Combine(Root, ".lock");
            for (int tries = 0; ; tries++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (tries < 1000)
                {
                    Thread.Sleep(10);
                }
            }
        }

        internal static MatchRecord Match(string id)
        {
            return id == null ? null : Read<MatchRecord>(PathOf("matches", id));
        }

        internal static void Save(MatchRecord match)
        {
            match.Updated = DateTime.UtcNow.Ticks;
            Write(PathOf("matches", match.Id), match);
        }

        internal static List<MatchRecord> Matches()
        {
            return Directory.GetFiles(Folder("matches"), "*.json").Select(Read<MatchRecord>).Where(m => m != null).ToList();
        }

        // The match files written since the last call with this cache (path -> last write time).
        internal static List<MatchRecord> ChangedMatches(Dictionary<string, DateTime> cache)
        {
            var changed = new List<MatchRecord>();
            foreach (string path in Directory.GetFiles(Folder("matches"), "*.json"))
            {
                DateTime written = File.GetLastWriteTimeUtc(path);
                DateTime known;
                if (cache.TryGetValue(path, out known) && known == written)
                    continue;
                MatchRecord match = Read<MatchRecord>(path);
                if (match == null)
                    continue;
                cache[path] = written;
                changed.Add(match);
            }
            return changed;
        }

        internal static List<PlayerRecord> Players()
        {
            return Directory.GetFiles(Folder("players"), "*.json").Select(Read<PlayerRecord>).Where(p => p != null).ToList();
        }
    }
}
