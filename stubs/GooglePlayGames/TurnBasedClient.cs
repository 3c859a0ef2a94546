// Stand-in for Google Play Games' turn-based multiplayer client (PlayGamesPlatform.Instance.TurnBased; the plugin
// and its servers are not here). Matches live as files in the shared folder (PlayGamesStore), so two hosts on this
// machine, signed in as two players, play one match. Callbacks answer at once, before the call returns.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using MatchStatus = GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch.MatchStatus;
using ParticipantStatus = GooglePlayGames.BasicApi.Multiplayer.Participant.ParticipantStatus;

namespace GooglePlayGames
{
    public class TurnBasedClient
    {
        readonly PlayGamesPlatform mPlatform;

        internal TurnBasedClient(PlayGamesPlatform platform)
        {
            mPlatform = platform;
        }

        string Me { get { return mPlatform.SignedInPlayer; } }

        // Joins the oldest match of another player whose turn waits for a free automatch slot; else opens a new
        // one with self to move and no data.
        public void CreateQuickMatch(uint minOpponents, uint maxOpponents, uint variant, Action<bool, TurnBasedMatch> callback)
        {
            string me = Me;
            if (me == null)
            {
                callback(false, null);
                return;
            }
            MatchRecord match;
            using (PlayGamesStore.Lock())
            {
                // minOpponents is never read here. The code joins any active match of this variant
                // with a free slot whose turn waits for it, and a new match gets maxOpponents free
                // slots. Play Games instead automatches within both bounds.
                match = PlayGamesStore.Matches()
                    .Where(m => m.Status == MatchStatus.Active && m.Slots > 0 && m.Pending == null && m.Variant == variant && m.Of(me) == null)
                    .OrderBy(m => m.Created).FirstOrDefault();
                if (match != null)
                {
                    match.Slots--;
                    match.Pending = Add(match, me, ParticipantStatus.Joined).Id;
                }
                else
                    match = Open(me, maxOpponents, variant, new string[0]);
                PlayGamesStore.Save(match);
            }
            mPlatform.MarkSeen(match);
            PlayGamesPlatform.Log(me + (match.Participants.Count > 1 ? " joined match " : " opened match ") + match.Id);
            callback(true, View(match, me));
        }

        // The invitation screen picks the other players known to the folder, the most recently signed in first.
        // They are invited when the creator takes the first turn.
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, Action<bool, TurnBasedMatch> callback)
        {
            string me = Me;
            // No screen is shown and minOpponents is never read: the opponents are chosen here. At
            // least one is taken even when maxOpponents is 0, unlike Play Games, where the player
            // picks them in its own interface.
            List<string> others = me == null ? new List<string>() : PlayGamesStore.Players()
                .Where(p => p.Name != me).OrderByDescending(p => p.LastSignIn)
                .Take((int)Math.Max(1, maxOpponents)).Select(p => p.Name).ToList();
            if (others.Count == 0)
            {
                Debug.Log("[Play Games] invitation screen: no other players to invite");
                callback(false, null);
                return;
            }
            Debug.Log("[Play Games] invitation screen: " + me + " invites " + string.Join(", ", others));
            // The match opens with no automatch slots, unlike the Play Games screen, which can
            // also offer automatch slots beside the invited players.
            MatchRecord match = Open(me, 0, variant, others);
            using (PlayGamesStore.Lock())
                PlayGamesStore.Save(match);
            callback(true, View(match, me));
        }

        public void GetAllInvitations(Action<Invitation[]> callback)
        {
            string me = Me;
            callback(me == null ? new Invitation[0] : PlayGamesStore.Matches()
                .Where(m => IsInvitation(m, me)).OrderBy(m => m.Created).Select(ToInvitation).ToArray());
        }

        // This player's matches, the most recently changed first (not those it left or declined).
        public void GetAllMatches(Action<TurnBasedMatch[]> callback)
        {
            string me = Me;
            callback(me == null ? new TurnBasedMatch[0] : PlayGamesStore.Matches()
                .Where(m => m.Of(me) != null && m.Of(me).Status != ParticipantStatus.Left && m.Of(me).Status != ParticipantStatus.Declined)
                .OrderByDescending(m => m.Updated).Select(m => View(m, me)).ToArray());
        }

        // The inbox picks the most recently changed match where it is this player's turn, else accepts the oldest
        // invitation; an empty inbox is closed (false).
        public void AcceptFromInbox(Action<bool, TurnBasedMatch> callback)
        {
            string me = Me;
            List<MatchRecord> all = me == null ? new List<MatchRecord>() : PlayGamesStore.Matches();
            MatchRecord mine = all.Where(m => m.Status == MatchStatus.Active && m.Of(me) != null && m.Pending == m.Of(me).Id
                    && m.Of(me).Status == ParticipantStatus.Joined)
                .OrderByDescending(m => m.Updated).FirstOrDefault();
            if (mine != null)
            {
                PlayGamesPlatform.Log(me + " picked match " + mine.Id + " from the inbox");
                mPlatform.MarkSeen(mine);
                callback(true, View(mine, me));
                return;
            }
            MatchRecord invited = all.Where(m => IsInvitation(m, me)).OrderBy(m => m.Created).FirstOrDefault();
            if (invited != null)
            {
                AcceptInvitation(invited.Id, callback);
                return;
            }
            Debug.Log("[Play Games] match inbox: nothing to play");
            callback(false, null);
        }

        public void AcceptInvitation(string invitationId, Action<bool, TurnBasedMatch> callback)
        {
            string me = Me;
            MatchRecord match = null;
            if (me != null)
                using (PlayGamesStore.Lock())
                {
                    match = PlayGamesStore.Match(invitationId);
                    if (match != null && IsInvitation(match, me))
                    {
                        match.Of(me).Status = ParticipantStatus.Joined;
                        PlayGamesStore.Save(match);
                    }
                    else
                        match = null;
                }
            PlayGamesPlatform.Log(me + (match != null ? " accepted " : " could not accept ") + "invitation " + invitationId);
            if (match != null)
                mPlatform.MarkSeen(match);
            callback(match != null, match == null ? null : View(match, me));
        }

        public void DeclineInvitation(string invitationId)
        {
            Change(invitationId, null, "declined the invitation", (m, self) => {
                if (!IsInvitation(m, self.Player))
                    return false;
                self.Status = ParticipantStatus.Declined;
                CancelIfAlone(m);
                return true;
            });
        }

        // Stores the data and gives the turn to the named participant; none named: to the player who takes the free
        // automatch slot, or with no free slot to the next participant still in.
        public void TakeTurn(TurnBasedMatch match, byte[] data, string pendingParticipantId, Action<bool> callback)
        {
            Change(match.MatchId, callback, "took a turn", (m, self) => {
                if (m.Status != MatchStatus.Active || m.Pending != self.Id)
                    return false;
                ParticipantRecord next = null;
                if (pendingParticipantId != null)
                {
                    next = m.ById(pendingParticipantId);
                    if (next == null || !InGame(next))
                        return false;
                }
                else if (m.Slots == 0 && (next = NextAfter(m, self)) == null)
                    return false;
                m.Data = data;
                foreach (ParticipantRecord p in m.Participants)
                    if (p.Status == ParticipantStatus.NotInvitedYet)
                        p.Status = ParticipantStatus.Invited;
                GiveTurn(m, next);
                return true;
            });
        }

        // Stores the data and the results and completes the match; the others still joined are told.
        public void Finish(TurnBasedMatch match, byte[] data, MatchOutcome outcome, Action<bool> callback)
        {
            Change(match.MatchId, callback, "finished", (m, self) => {
                if (m.Status != MatchStatus.Active || m.Pending != self.Id)
                    return false;
                m.Data = data;
                m.Status = MatchStatus.Complete;
                m.Pending = null;
                m.Slots = 0;
                foreach (ParticipantRecord p in m.Participants)
                {
                    MatchOutcome.ParticipantResult result;
                    if (outcome.Results.TryGetValue(p.Id, out result))
                    {
                        p.Result = result;
                        p.Placement = outcome.Placements[p.Id];
                    }
                    if (p != self && p.Status == ParticipantStatus.Joined)
                        p.Push = ++m.Seq;
                }
                self.Status = ParticipantStatus.Finished;
                return true;
            });
        }

        public void AcknowledgeFinished(TurnBasedMatch match, Action<bool> callback)
        {
            Change(match.MatchId, callback, "acknowledged the end", (m, self) => {
                if (m.Status != MatchStatus.Complete)
                    return false;
                if (self.Status == ParticipantStatus.Joined)
                    self.Status = ParticipantStatus.Finished;
                return true;
            });
        }

        public void Leave(TurnBasedMatch match, Action<bool> callback)
        {
            Change(match.MatchId, callback, "left", (m, self) => Quit(m, self, null));
        }

        public void LeaveDuringTurn(TurnBasedMatch match, string pendingParticipantId, Action<bool> callback)
        {
            Change(match.MatchId, callback, "left during the turn", (m, self) => m.Pending == self.Id && Quit(m, self, pendingParticipantId));
        }

        // A new match of the same players, self to move with no data; the others are invited with the first turn.
        public void Rematch(TurnBasedMatch match, Action<bool, TurnBasedMatch> callback)
        {
            string me = Me;
            MatchRecord old = me == null ? null : PlayGamesStore.Match(match.MatchId);
            if (old == null || old.Status != MatchStatus.Complete || old.Of(me) == null)
            {
                callback(false, null);
                return;
            }
            MatchRecord rematch = Open(me, 0, old.Variant, old.Participants.Where(p => p.Player != me).Select(p => p.Player));
            using (PlayGamesStore.Lock())
                PlayGamesStore.Save(rematch);
            PlayGamesPlatform.Log(me + " opened rematch " + rematch.Id + " of " + old.Id);
            callback(true, View(rematch, me));
        }

        void Change(string matchId, Action<bool> callback, string what, Func<MatchRecord, ParticipantRecord, bool> change)
        {
            string me = Me;
            bool done = false;
            if (me != null)
                using (PlayGamesStore.Lock())
                {
                    MatchRecord m = PlayGamesStore.Match(matchId);
                    ParticipantRecord self = m == null ? null : m.Of(me);
                    done = self != null && change(m, self);
                    if (done)
                        PlayGamesStore.Save(m);
                }
            PlayGamesPlatform.Log(me + (done ? " " : " was refused: ") + what + ", match " + matchId);
            if (callback != null)
                callback(done);
        }

        static bool Quit(MatchRecord m, ParticipantRecord self, string nextId)
        {
            if (m.Status != MatchStatus.Active || self.Status != ParticipantStatus.Joined)
                return false;
            self.Status = ParticipantStatus.Left;
            if (CancelIfAlone(m) || m.Pending != self.Id)
                return true;
            ParticipantRecord next = nextId == null ? null : m.ById(nextId);
            if (next == null || !InGame(next))
                next = m.Slots > 0 ? null : NextAfter(m, self);
            GiveTurn(m, next);
            return true;
        }

        // Fewer than two players left in (counting free slots): the match is cancelled.
        static bool CancelIfAlone(MatchRecord m)
        {
            if (m.Participants.Count(InGame) + m.Slots >= 2)
                return false;
            m.Status = MatchStatus.Cancelled;
            m.Pending = null;
            return true;
        }

        // next null: the turn waits for the player who takes the free slot. A joined player is told.
        static void GiveTurn(MatchRecord m, ParticipantRecord next)
        {
            m.Pending = next == null ? null : next.Id;
            if (next != null && next.Status == ParticipantStatus.Joined)
                next.Push = ++m.Seq;
        }

        static bool InGame(ParticipantRecord p)
        {
            return p.Status == ParticipantStatus.Joined || p.Status == ParticipantStatus.Invited || p.Status == ParticipantStatus.NotInvitedYet;
        }

        static ParticipantRecord NextAfter(MatchRecord m, ParticipantRecord self)
        {
            int at = m.Participants.IndexOf(self);
            for (int i = 1; i < m.Participants.Count; i++)
            {
                ParticipantRecord p = m.Participants[(at + i) % m.Participants.Count];
                if (InGame(p))
                    return p;
            }
            return null;
        }

        static MatchRecord Open(string me, uint slots, uint variant, IEnumerable<string> invited)
        {
            var match = new MatchRecord {
                Id = DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8),
                Created = DateTime.UtcNow.Ticks, Status = MatchStatus.Active, Slots = slots, Variant = variant };
            match.Creator = match.Pending = Add(match, me, ParticipantStatus.Joined).Id;
            foreach (string player in invited)
                Add(match, player, ParticipantStatus.NotInvitedYet);
            return match;
        }

        static ParticipantRecord Add(MatchRecord m, string player, ParticipantStatus status)
        {
            var p = new ParticipantRecord { Id = "p_" + (m.Participants.Count + 1), Player = player, Status = status };
            m.Participants.Add(p);
            return p;
        }

        internal static bool IsInvitation(MatchRecord m, string me)
        {
            return m.Status == MatchStatus.Active && m.Of(me) != null && m.Of(me).Status == ParticipantStatus.Invited;
        }

        internal static Invitation ToInvitation(MatchRecord m)
        {
            return new Invitation { InvitationId = m.Id, Inviter = ToParticipant(m.ById(m.Creator)) };
        }

        static Participant ToParticipant(ParticipantRecord p)
        {
            return new Participant { ParticipantId = p.Id, DisplayName = p.Player, Status = p.Status, Player = new Player(p.Player) };
        }

        // The match as the player sees it.
        internal static TurnBasedMatch View(MatchRecord m, string me)
        {
            ParticipantRecord self = m.Of(me);
            var match = new TurnBasedMatch {
                MatchId = m.Id,
                Data = m.Data == null ? null : (byte[])m.Data.Clone(),
                AvailableAutomatchSlots = m.Slots,
                SelfParticipantId = self == null ? null : self.Id,
                Participants = m.Participants.Select(ToParticipant).ToList() };
            match.Self = match.Participants.Find(p => self != null && p.ParticipantId == self.Id);
            match.Status = m.Status != MatchStatus.Active ? m.Status
                : m.Slots > 0 && m.Pending == null ? MatchStatus.AutoMatching : MatchStatus.Active;
            match.TurnStatus = self == null ? TurnBasedMatch.MatchTurnStatus.Unknown
                : m.Status != MatchStatus.Active ? TurnBasedMatch.MatchTurnStatus.Complete
                : self.Status == ParticipantStatus.Invited ? TurnBasedMatch.MatchTurnStatus.Invited
                : m.Pending == self.Id ? TurnBasedMatch.MatchTurnStatus.MyTurn : TurnBasedMatch.MatchTurnStatus.TheirTurn;
            return match;
        }
    }
}
