// Stand-in for Google Play Games' GooglePlayGames.BasicApi.Multiplayer (the plugin is not here): TurnBasedMatch,
// Participant, Player, Invitation and MatchOutcome, each a snapshot seen from the signed-in player.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class TurnBasedMatch
    {
        public enum MatchStatus { Active, AutoMatching, Cancelled, Complete, Expired, Unknown, Deleted }

        public enum MatchTurnStatus { Complete, Invited, MyTurn, TheirTurn, Unknown }

        public string MatchId { get; internal set; }
        public byte[] Data { get; internal set; }                   // null until the first turn is taken
        public uint AvailableAutomatchSlots { get; internal set; }
        public string SelfParticipantId { get; internal set; }
        public Participant Self { get; internal set; }
        public List<Participant> Participants { get; internal set; }
        public MatchStatus Status { get; internal set; }
        public MatchTurnStatus TurnStatus { get; internal set; }
    }

    public class Participant
    {
        public enum ParticipantStatus { NotInvitedYet, Invited, Joined, Declined, Left, Finished, Unresponsive, Unknown }

        public string ParticipantId { get; internal set; }
        public string DisplayName { get; internal set; }
        public ParticipantStatus Status { get; internal set; }
        public Player Player { get; internal set; }
    }

    public class Player
    {
        Texture2D mImage;

        internal Player(string name)
        {
            userName = name;
            // The id is the display name itself, whereas in Play Games a player's id is a separate
            // string from the name.
            id = name;
        }

        public string userName { get; private set; }
        public string id { get; private set; }

        // The avatar is a blank placeholder, there at once.
        public Texture2D image
        {
            get
            {
                if (mImage == null)
                    mImage = new Texture2D(96, 96);
                return mImage;
            }
        }

        public IEnumerator LoadImage()
        {
            // Nothing is downloaded here: the blank placeholder is kept, whereas the plugin loads
            // the avatar from the player's image URL.
            mImage = image;
            yield break;
        }
    }

    public class Invitation
    {
        public string InvitationId { get; internal set; }   // the id of the match it invites to
        public Participant Inviter { get; internal set; }
    }

    public class MatchOutcome
    {
        public enum ParticipantResult { Unset = -1, None = 0, Win = 1, Loss = 2, Tie = 3 }

        internal readonly Dictionary<string, ParticipantResult> Results = new Dictionary<string, ParticipantResult>();
        internal readonly Dictionary<string, uint> Placements = new Dictionary<string, uint>();

        public void SetParticipantResult(string participantId, ParticipantResult result, uint placement)
        {
            Results[participantId] = result;
            Placements[participantId] = placement;
        }
    }
}
