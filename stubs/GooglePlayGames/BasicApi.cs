// Stand-in for Google Play Games' GooglePlayGames.BasicApi (the plugin is not here): the client configuration
// and its Builder with the invitation and match delegates, UIStatus and Achievement, as the game calls them.
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);

    public enum UIStatus { Valid = 1, InternalError = -2, NotAuthorized = -3 }

    public struct PlayGamesClientConfiguration
    {
        internal InvitationReceivedDelegate InvitationDelegate;
        internal MatchDelegate MatchDelegate;

        public class Builder
        {
            PlayGamesClientConfiguration mConfig;

            // Saved games are not used by the game; the switch is accepted and changes nothing.
            public Builder EnableSavedGames() { return this; }

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                mConfig.InvitationDelegate = invitationDelegate;
                return this;
            }

            public Builder WithMatchDelegate(MatchDelegate matchDelegate)
            {
                mConfig.MatchDelegate = matchDelegate;
                return this;
            }

            public PlayGamesClientConfiguration Build() { return mConfig; }
        }
    }

    // One achievement of the signed-in player, as kept in the shared folder.
    public class Achievement
    {
        public string Id { get; set; }
        public bool IsIncremental { get; set; }
        public int CurrentSteps { get; set; }
        public bool IsUnlocked { get; set; }
    }
}
