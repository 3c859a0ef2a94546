using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bridges the menu and Google Play Games turn-based play. Platform callbacks store matches in
/// fields that Update consumes, so loading and refresh callbacks run inside Update rather than
/// inside the platform callback.
/// </summary>
public class CaravanGooglePlay : MonoBehaviour
{
    //Images in the notification box appear in a circle
    //the placeholder appears when the image is loading or can't be loaded
    public Sprite PlaceHolderImage;

    //this describes the content in the notification image box
    public Sprite InviteImage;
    public Sprite YourTurnImage;

    //counts of pending invitations and of matches waiting on the player's turn
    public int InviteCount;
    public int CurrentMatchCount;

    //invitation from another player
    private Invitation mIncomingInvitation;

    //allows to take turn in game
    private TurnBasedMatch mIncomingMatch;

    //to access online or search a queue for players to advance games
    private TurnBasedMatch mCurrentMatch;

    //newly started match, launched on the next update
    private TurnBasedMatch mNewMatch;

    /// <summary>
    /// Set by SignIn; CheckSignIn polls mAuthenticating until the sign-in started through Soomla
    /// clears it.
    /// </summary>
    private bool mAuthenticating = false;
    /// <summary>
    /// Gates score and achievement reporting; only set by SignIn or by CheckSignIn when Soomla
    /// already reports Google login.
    /// </summary>
    private bool mAuthenticateSuccess = false;

    //polls the turn status after a turn was sent
    private Coroutine mCheckTurnStatusRoutine;

    //useful to check game state/ used to find an online match
    private TurnBasedMatch[] mCheckMatches;

    /// <summary>
    /// Queued by RefreshCurrentMatch and run once on the next Update.
    /// </summary>
    private Action mRefreshMatchCallback;


    void OnApplicationQuit()
    {
        Debug.Log("Application Quiting");
        ClearMatch();
    }

    //initializes Google Play Games with the invitation and match delegates
    public void Init()
    {
        //builds config to access certain methods from google play
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()         //gives access to saved games
            .WithInvitationDelegate(OnInvitationReceived)
            .WithMatchDelegate(OnGotMatch)
            .Build();

        //starts to log in & connects player accounts to game
        PlayGamesPlatform.InitializeInstance(config);
        // Plugin logging follows the game's debug flag.
        PlayGamesPlatform.DebugLogEnabled = GameController.Instance.DebugVersion;

        //if a player activated the app with their google play account (signed out=0/signed in)
        if (PlayerPrefs.GetInt("GoogleSignedIn", 0) == 1)
        {
            GameController.Instance.SoomlaServices.LoginGoogle(false);
        }
    }

    //leaves the current match if it is still waiting for an automatch opponent
    public void ClearMatch()
    {
        // Only a match still waiting for an automatch opponent is left on the server; a match with
        // an opponent is just forgotten locally.
        if (mCurrentMatch != null && mCurrentMatch.AvailableAutomatchSlots > 0)
        {
            Debug.Log("Leaving Automatch");
            PlayGamesPlatform.Instance.TurnBased.Leave(mCurrentMatch, null);
        }

        mCurrentMatch = null;
    }

    //for easier access to the latest match in play
    public TurnBasedMatch CurrentMatch
    {
        get
        {
            return mCurrentMatch;
        }
    }


    public void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    //authenticates with google play and records the result
    public void SignIn(Action<bool> callback, bool silent)
    {
        mAuthenticating = true;
        PlayGamesPlatform.Instance.Authenticate(
            (bool success) =>
            {
                mAuthenticateSuccess = success;
                mAuthenticating = false;
                if (callback != null)
                {
                    callback(success);
                }
            },
            silent);
    }
    //this runs after the user logs in through google's authentication system
    //it compares Google Play with Soomla login/recieves the login source
    // in order to give access to all the following achievements
    private IEnumerator CheckSignIn(Action<bool> callback)
    {
        if (GameController.Instance.SoomlaServices.LoggedInGoogle)
        {
            mAuthenticateSuccess = true;
        } else
        {
            mAuthenticating = true;
            GameController.Instance.SoomlaServices.LoginGoogle();

            // Relies on SignIn being called from the Soomla login path to clear mAuthenticating;
            // if that never happens this loop never ends and the callback never runs.
            while (mAuthenticating)
            {
                yield return new WaitForSeconds(.1f);
            }
        }

        callback(mAuthenticateSuccess);
    }
    
    //loads the image of the player who shows an ivite to play
    private void LoadInvitationImage(Action<Sprite> imageLoaded)
    {
        if (mIncomingInvitation != null)
        {
            StartCoroutine(
                LoadOpponentPic(mIncomingInvitation.Inviter.Player,
                    (Texture2D image) => {
                        // LoadOpponentPic can pass null after its retries run out; the notice then
                        // keeps its placeholder.
                        imageLoaded(image == null ? null : Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(.5f, .5f)));	// pivot in center
                    }
                )
            );
        }
    }

    private void LoadMatchOpponentImage(Action<Sprite> imageLoaded)
    {
        if (mIncomingMatch != null)
        {
            StartCoroutine(
                LoadOpponentPic(GetOpponent(mIncomingMatch).Player,
                    (Texture2D image) => {
                        imageLoaded(image == null ? null : Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(.5f, .5f)));	// pivot in center
                    }
                )
            );
        }
    }

    //loads the player profile pic/image
    public static IEnumerator LoadOpponentPic(Player player, Action<Texture2D> callback)
    {
        // A null player never invokes the callback.
        if (player != null)
        {
            yield return player.LoadImage();

            Texture2D image = player.image;

            // Waits up to 20 x 0.1 s = 2 s for the image to appear, then reports whatever it has,
            // possibly null.
            for (int i = 0; i < 20 && image == null; i++)
            {
                yield return new WaitForSeconds(.1f);
                image = player.image;
            }

            callback(image);
        }
    }

    //handles an incoming invitation, accepting it or showing a notification
    public void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
    {
        if(GameController.Instance.DebugVersion)
            Debug.Log("Invitation Recieved");

        // Auto-accepted invitations skip the notification and start the match directly.
        if (shouldAutoAccept)
        {
            PlayGamesPlatform.Instance.TurnBased.AcceptInvitation(
                invitation.InvitationId, OnMatchStarted);
        }
        else
        {
            mIncomingInvitation = invitation;

            //loads images from player profiles
            Player opponent = invitation.Inviter.Player;

            Sprite opponentImage = PlaceHolderImage;
            UINotifications.LoadImage loadImage = null;
            // A cached image is used at once; otherwise the placeholder is shown and the
            // notification is given a loader to fetch the real picture.
            if (opponent != null && opponent.image != null)
            {
                opponentImage = Sprite.Create(opponent.image, new Rect(0, 0, opponent.image.width, opponent.image.height), new Vector2(.5f, .5f));	// pivot in center
            }
            else if (opponent != null)
            {
                loadImage = LoadInvitationImage;
            }
            
            //will show the image, the "InviteImage" displays as a part of the box
            //then the player may choose one of the following buttons "no" or "yes" 
            //"no" declines the invitation, "yes" accepts it and plays the game
            GameController.Instance.Notifications.ShowNotification(
                opponentImage,
                InviteImage,
                invitation.Inviter.DisplayName,
                new[] { UINotifications.NotificationButtons.Yes, UINotifications.NotificationButtons.No },
                (button) => {
                    //if you choose yes, the invitation is accepted and the match starts
                    if (button == UINotifications.NotificationButtons.Yes)
                    {
                        GameController.Instance.HideDialog(true);
                        PlayGamesPlatform.Instance.TurnBased.AcceptInvitation(
                            invitation.InvitationId, OnMatchStarted);
                    }

                    if (button == UINotifications.NotificationButtons.No)
                    {
                        PlayGamesPlatform.Instance.TurnBased.DeclineInvitation(invitation.InvitationId);
                    }
                },
                8,
                loadImage
            );
        }
    }
    //handles an incoming match, launching it or notifying the player
    //when the match is complete or it is the player's turn
    private void OnGotMatch(TurnBasedMatch match, bool shouldAutoLaunch)
    {
        if (GameController.Instance.DebugVersion)
            Debug.Log("Match Recieved");

        // An update for the match already in play loads straight away instead of notifying, which
        // is how the opponent's turn reaches the running game.
        if (shouldAutoLaunch || (mCurrentMatch != null && mCurrentMatch.MatchId == match.MatchId))
        {
            OnMatchStarted(true, match);
        }
        else
        {
            mIncomingMatch = match;

            //end of round/game logic
            if ((match.Status == TurnBasedMatch.MatchStatus.Complete) || 
                (match.Status == TurnBasedMatch.MatchStatus.Active 
                    && match.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn))
            {
                //for retrieving the opponent's data from the match server
                //such as opponent's name and profile picture
                Participant opponentParticipant = GetOpponent(match);
                // Assumes the match has an opponent participant; GetOpponent returns null when
                // none exists.
                Player opponent = opponentParticipant.Player;

                Sprite opponentImage = PlaceHolderImage;
                UINotifications.LoadImage loadImage = null;
                if (opponent != null && opponent.image != null)
                {
                    opponentImage = Sprite.Create(opponent.image, new Rect(0, 0, opponent.image.width, opponent.image.height), new Vector2(.5f, .5f));	// pivot in center
                }
                else if (opponent != null)
                {
                    loadImage = LoadMatchOpponentImage;
                }
                //displays in the notification image box, the image of the opponent and your turn image
                //the play button starts the match
                GameController.Instance.Notifications.ShowNotification(
                    opponentImage,
                    YourTurnImage,
                    opponentParticipant.DisplayName,
                    new[] { UINotifications.NotificationButtons.Play },
                    (button) => {
                        if (button == UINotifications.NotificationButtons.Play)
                        {
                            GameController.Instance.HideDialog(true);
                            OnMatchStarted(true, match);
                        }
                    },
                    8,
                    loadImage
                );
            }
        }
    }

    //loads the game for a started match, noting whether it is the match already in play
    private void OnMatchStarted(bool success, TurnBasedMatch match)
    {
        if (success)
        {
            if (GameController.Instance.DebugVersion)
                Debug.Log("Match Started");

            // Any pending turn poll is stopped so it can't reload this match a second time.
            if (mCheckTurnStatusRoutine != null)
            {
                StopCoroutine(mCheckTurnStatusRoutine);
                mCheckTurnStatusRoutine = null;
            }
            
            // Same match id as the one in play means it's continued in place; this must be read
            // before mCurrentMatch is replaced.
            bool isCurrent = mCurrentMatch != null && mCurrentMatch.MatchId == match.MatchId;
            mCurrentMatch = match;

            GameController.Instance.LoadGame(match, isCurrent);
        }
        else
        {
            LogError("Unable to start match.");
        }
    }
    //sets with acknowledgement that the match is over or the game/end of round has been determined
    public void AcknowledgeFinish(TurnBasedMatch match)
    {
        PlayGamesPlatform.Instance.TurnBased.AcknowledgeFinished(match,
            (successAck) => {
                if (!successAck)
                {
                    LogError("Unable to acknowledge match finished.");
                }
            }
        );
    }

    //finds who can go next for the automatching system
    //if there are available automatch slots, then it returns null
    private string DecideWhoIsNext(TurnBasedMatch match)
    {
        // While an automatch slot is open there's no opponent yet, so null lets the server pick
        // the next participant.
        if (match.AvailableAutomatchSlots > 0)
        {
            return null;
        }

        //no automatch & player 1 is up --> player 2 up
        //no automatch & player 2 is up --> player 1 up
        Participant other = GetOpponent(match);
        if (other != null)
        {
            return other.ParticipantId;
        }

        // Reached only when every participant is this player.
        throw new Exception("Could not find next match participant");
    }

    public Participant GetOpponent(TurnBasedMatch match)
    {
        foreach (Participant p in match.Participants)
        {
            // Returns the first non-self participant, which fits two-player matches only.
            if (!p.ParticipantId.Equals(match.SelfParticipantId))
            {
                return p;
            }
        }
        return null;
    }

    private void Update()
    {
        //checks fetched matches for the current match's turn
        if (mCheckMatches != null)
        {
            // Cleared after use so fetched matches are processed once.
            UpdateCurrentMatch(mCheckMatches);
            mCheckMatches = null;
        }
        
        //finds and refreshes current match up
        if (mRefreshMatchCallback != null)
        {
            mRefreshMatchCallback();
            mRefreshMatchCallback = null;
        }

        //checks for new matches
        if (mNewMatch != null)
        {
            // Matches created by callbacks are started here, one per Update.
            OnMatchStarted(true, mNewMatch);
            mNewMatch = null;
        }
    }

    private void UpdateCurrentMatch(TurnBasedMatch[] matches)
    {
        //checks for current match against other match(es)
        //if both the current match, and the next match have the same ID
        //and it's your turn: then load up the game
        if (mCurrentMatch != null && mCheckTurnStatusRoutine != null)
        {
            foreach (TurnBasedMatch m in matches)
            {
                if (mCurrentMatch.MatchId == m.MatchId 
                    && m.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn)
                {
                    OnMatchStarted(true, m);
                    return;
                }
            }
        }
    }
    //counts pending invitations and matches where it's the player's turn
    public void UpdateInviteCount()
    {
        // Both counts arrive asynchronously and may update at different times.
        PlayGamesPlatform.Instance.TurnBased.GetAllInvitations((Invitation[] invites) => {
            InviteCount = invites.Length;
        });

        PlayGamesPlatform.Instance.TurnBased.GetAllMatches((TurnBasedMatch[] matches) => {
            CurrentMatchCount = 0;
            foreach (TurnBasedMatch m in matches)
            {
                if (m.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn)
                    CurrentMatchCount++;
            }
        });
    }

    //starts an automatched game (Player 1 Mode)
    public void StartQuickMatch()
    {
        GameController.Instance.PlayClick();

        GameController.Instance.StartWaiting();
        GameController.Instance.HideDialog();
        StartCoroutine(CheckSignIn((success) => {
            if (success)
            {
                // One opponent minimum and maximum, with no variant.
                PlayGamesPlatform.Instance.TurnBased.CreateQuickMatch(1, 1, 0, OnNewMatchStarted);
            }
            else
            {
                GameController.Instance.StopWaiting();
            }
        }));
    }

    //starts a game through an invite menu (Player 1 Mode)
    public void StartFriendsMatch()
    {
        GameController.Instance.PlayClick();

        GameController.Instance.StartWaiting();
        GameController.Instance.HideDialog();
        StartCoroutine(CheckSignIn((success) => {
            if (success)
            {
                PlayGamesPlatform.Instance.TurnBased.CreateWithInvitationScreen(1, 1, 0, OnNewMatchStarted);
            }
            else
            {
                GameController.Instance.StopWaiting();
            }
        }));
    }

    //queues the new match to be loaded up
    private void OnNewMatchStarted(bool success, TurnBasedMatch match)
    {
        GameController.Instance.StopWaiting();
        if (success)
        {
            // Leaves any previous automatch still waiting before the new match replaces it.
            ClearMatch();
            mNewMatch = match;
        }
    }

    //opens the match inbox so the player can pick a match to play
    public void ShowMatchInbox()
    {
        GameController.Instance.PlayClick();
        GameController.Instance.StartWaiting();
        GameController.Instance.HideDialog();

        StartCoroutine(CheckSignIn((success) => {
            if (success)
            {
                PlayGamesPlatform.Instance.TurnBased.AcceptFromInbox(OnNewMatchStarted);
            }
            else
            {
                GameController.Instance.StopWaiting();
            }
        }));
    }

    //shows the multiplayer leaderboard
    public void ShowMultiplayerLeaderboard()
    {
        GameController.Instance.PlayClick();
        GameController.Instance.StartWaiting();

        StartCoroutine(CheckSignIn((success) => {
            if (success)
            {
                // Waiting is stopped whatever the leaderboard status, including when the UI is
                // dismissed.
                PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_MULTIPLAYER_LEADERBOARD_ID", (status) => {
                    GameController.Instance.StopWaiting();
                });
            }
            else
            {
                GameController.Instance.StopWaiting();
            }
        }));
    }

    public void ShowMultiplayerAchievements()
    {
        ShowAchievements();
    }

    public void ShowSinglePlayerAchievements()
    {
        ShowAchievements();
    }
    
    //shows the achievements screen
    public void ShowAchievements()
    {
        GameController.Instance.PlayClick();
        GameController.Instance.StartWaiting();

        StartCoroutine(CheckSignIn((success) => {
            if (success)
            {
                PlayGamesPlatform.Instance.ShowAchievementsUI((status) => {
                    GameController.Instance.StopWaiting();
                });
            }
            else
            {
                GameController.Instance.StopWaiting();
            }
        }));
    }

    public void Rematch()
    {
        if (mCurrentMatch != null)
        {
            GameController.Instance.StartWaiting();

            // Result goes through the same path as new matches, so it loads on the next Update.
            PlayGamesPlatform.Instance.TurnBased.Rematch(mCurrentMatch, (bool success, TurnBasedMatch match) => {
                OnNewMatchStarted(success, match);
            });
        }
    }

    public void GameOver(CaravanGame game)
    {
    }

    //reports the total multiplayer wins to the online leaderboard
    //and to the cup achievements
    public void UpdateMPWins(int val)
    {
        //Update online leaderboard w/ total multiplayer score
        if (mAuthenticateSuccess)
        {
            PlayGamesPlatform.Instance.ReportScore(val, "YOUR_MULTIPLAYER_LEADERBOARD_ID", (success) => {
            });
           
            // Update Cup Level Achievements
            const int max = 4;
            // All four cup achievements get the same total wins.
            for (int i=1; i<=max; i++)
            {
                string cup = null;

                switch (i)
                {
                    case 1:
                        cup = "YOUR_CUP_ACHIEVEMENT_1_ID";
                        break;
                    case 2:
                        cup = "YOUR_CUP_ACHIEVEMENT_2_ID";
                        break;
                    case 3:
                        cup = "YOUR_CUP_ACHIEVEMENT_3_ID";
                        break;
                    case 4:
                        cup = "YOUR_CUP_ACHIEVEMENT_4_ID";
                        break;
                }

                if (cup != null)
                {
                    Achievement achievement = PlayGamesPlatform.Instance.GetAchievement(cup);
                    // With no cached achievement the step count is unknown, so a single step is
                    // added.
                    if (achievement == null)
                    {
                        PlayGamesPlatform.Instance.IncrementAchievement(cup, 1, (success) => {});
                    } else
                    {
                        // Increments by the difference so stored steps reach val: 7 wins with 5
                        // steps adds 2. A negative difference is sent as is.
                        PlayGamesPlatform.Instance.IncrementAchievement(cup, val - achievement.CurrentSteps, (success) => { });
                    }
                }

            }

        }
    }

    //Update single player achievements opponents unlocked and level unlocked
    public void UnlockSPOpponent(int opponent, int level)
    {
        if (mAuthenticateSuccess)
        {
            // Update Opponents Unlocked
            for (int i = 1; i <= opponent; i++)
            {
                string opp = null;

                //Update desired achievement
                switch (i)
                {
                    case 1:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_1_ID";
                        break;
                    case 2:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_2_ID";
                        break;
                    case 3:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_3_ID";
                        break;
                    case 4:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_4_ID";
                        break;
                    case 5:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_5_ID";
                        break;
                    case 6:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_6_ID";
                        break;
                    case 7:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_7_ID";
                        break;
                    case 8:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_8_ID";
                        break;
                    case 9:
                        opp = "YOUR_OPPONENT_ACHIEVEMENT_9_ID";
                        break;
                }

                if (opp != null)
                {
                    PlayGamesPlatform.Instance.ReportProgress(opp, 100.0, (success) =>
                    { });
                }
            }

            // Update level unlocked
            Achievement a = PlayGamesPlatform.Instance.GetAchievement("YOUR_LEVEL_ACHIEVEMENT_ID");

            // Level progress is only reported when the achievement is cached, unlike the cup loop.
            if (a != null)
            {
                PlayGamesPlatform.Instance.IncrementAchievement("YOUR_LEVEL_ACHIEVEMENT_ID",
                      level - a.CurrentSteps, (success) =>
                      { });
            }

        }
    }

    //saves the game state, sends the turn and starts checking for the opponent's reply
    public void FinishTurn(CaravanGame game) {
        MemoryStream stream = new MemoryStream();
        // Requires a current match; a null mCurrentMatch throws here.
        GameSerializer.Save(game, stream, mCurrentMatch.SelfParticipantId);
        FinishTurn(stream.ToArray());
        // After 15 s the match list is fetched once to see whether the opponent has already
        // replied.
        mCheckTurnStatusRoutine = StartCoroutine(CheckTurnStatus(15));
    }

    private IEnumerator CheckTurnStatus(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (mCurrentMatch != null)
        {
            PlayGamesPlatform.Instance.TurnBased.GetAllMatches((TurnBasedMatch[] matches) => {
                // Checked again because the match may have been left or restarted while the
                // request was pending.
                if (mCurrentMatch != null && mCheckTurnStatusRoutine != null)
                {
                    mCheckMatches = matches;
                }
            });
        }
    }

    //sends the turn data to the next player
    //logs error if it can't do so through messages interface
    public void FinishTurn(byte[] matchData)
    {
        string whoIsNext = DecideWhoIsNext(mCurrentMatch);

        PlayGamesPlatform.Instance.TurnBased.TakeTurn(mCurrentMatch, matchData, whoIsNext, (successTurn) => {
            if (successTurn)
            {
                // A successful turn refreshes local match data without a follow-up callback.
                RefreshCurrentMatch(null);
            }
            else
            {
                LogError("Unable to finish turn.");
            }
        });
    }

    //this is called when a match is finished
    //it determines whether each participant is a winner or a loser, or whether it's a tie
    public void FinishMatch(CaravanGame game)
    {
        MemoryStream stream = new MemoryStream();
        GameSerializer.Save(game, stream, mCurrentMatch.SelfParticipantId);

        MatchOutcome outcome = new MatchOutcome();
        // Every participant gets a result: all tie on NobodyWins, otherwise self wins on
        // PlayerWins and the other side wins on OpponentWins.
        foreach (Participant p in mCurrentMatch.Participants)
        {
            if (game.State == CaravanGame.GameState.NobodyWins)
            {
                // Placement 0 is passed for every result.
                outcome.SetParticipantResult(p.ParticipantId, MatchOutcome.ParticipantResult.Tie, 0);
            }
            else if ((game.State == CaravanGame.GameState.PlayerWins && mCurrentMatch.SelfParticipantId == p.ParticipantId) ||
                (game.State == CaravanGame.GameState.OpponentWins && mCurrentMatch.SelfParticipantId != p.ParticipantId))
            {
                outcome.SetParticipantResult(p.ParticipantId, MatchOutcome.ParticipantResult.Win, 0);
            }
            else
            {
                outcome.SetParticipantResult(p.ParticipantId, MatchOutcome.ParticipantResult.Loss, 0);
            }
        }

        PlayGamesPlatform.Instance.TurnBased.Finish(mCurrentMatch, stream.ToArray(), outcome, (success) => {
            if (!success)
            {
                LogError("Unable to finish match.");
            }
        });
    }

    //leaves the current match, during the player's turn if it is theirs
    public void LeaveMatch()
    {
        // Leaving during one's own turn needs the turn-passing call; leaving out of turn uses
        // plain Leave.
        bool userHasTurn = mCurrentMatch.Status == TurnBasedMatch.MatchStatus.Active &&
            mCurrentMatch.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn;

        if (userHasTurn)
        {
            // It's best practice to specify whoIsNext so that the next player can be sent a notification
            Participant opponent = GetOpponent(mCurrentMatch);
            string whoIsNext = opponent == null ? null : opponent.ParticipantId;

            PlayGamesPlatform.Instance.TurnBased.LeaveDuringTurn(mCurrentMatch, whoIsNext, (success) => {
                if (!success)
                {
                    LogError("Unable to leave match during my turn.");
                }
            });
        }
        else
        {
            PlayGamesPlatform.Instance.TurnBased.Leave(mCurrentMatch, (success) => {
                if (!success)
                {
                    LogError("Unable to leave match.");
                }
            });
        }

        // Cleared immediately, without waiting for the server reply.
        mCurrentMatch = null;
    }

    //refreshes the current match data and queues the callback for the next update
    public void RefreshCurrentMatch(Action callback)
    {
        if (mCurrentMatch != null)
        {
            PlayGamesPlatform.Instance.TurnBased.GetAllMatches((TurnBasedMatch[] matches) => {
                // Checked again because the match may have been cleared while the fetch was
                // pending.
                if (mCurrentMatch != null)
                {
                    foreach (TurnBasedMatch m in matches)
                    {
                        if (m.MatchId == mCurrentMatch.MatchId)
                        {
                            mCurrentMatch = m;
                            mRefreshMatchCallback = callback;
                            return;
                        }
                    }

                    Debug.LogWarning("Unable to refresh match, using what we have.");

                    // The callback still runs when the match isn't found, with the old data kept.
                    mRefreshMatchCallback = callback;
                }
            });
        }
    }

    //allows to display any sort of error/warning on/off screen
    //if the game is in debug mode
    private void LogError(string message)
    {
        Debug.LogWarning(message);

        if (GameController.Instance.DebugVersion)
        {
            // On-screen notices appear only in debug builds, for 2 s.
            GameController.Instance.Notifications.ShowNotification(message, 2f);
        }
    }
}
