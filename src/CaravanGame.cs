/*
 * Runs one Caravan match between the local Player and an Opponent, with the phase kept in State
 * and the turn count in TurnNo. Start either loads a multiplayer match handed over by
 * GameController or begins a local game through RePlay. Both paths can end in DealCardsAsync,
 * which deals eight cards to each deck, sets State to Initial and resets TurnNo. UpdateGameState
 * moves Initial to Started once TurnNo reaches 6, then scores the three caravan pairs to decide a
 * winner. Moves played through a hand are stored in LastMove as a MoveInfo, which holds the card
 * by its tag and the target player and caravan as small integers.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;

public class CaravanGame : MonoBehaviour
{
	public CaravanPlayer Player;
	public CaravanPlayer Opponent;
	public CardBin DiscardPile;

	/// <summary>
	/// Compared against 6 in UpdateGameState and set back to 0 when dealing finishes.
	/// </summary>
	public int TurnNo = 0;
	public bool IsMultiplayer = false;
	/// <summary>
	/// Overwritten by CaravanHand on every discard or play, so it only ever describes the most
	/// recent move.
	/// </summary>
	public MoveInfo LastMove;
	public CardDef[] OpponentCards;
	public GameObject OpponentPic;
	public TextMesh OpponentName;
	public GameObject WaitingForOpponent;
	public GameObject WinResult;
	public GameObject LoseResult;
	public Texture2D DefaultAvatar;

	/// <summary>
	/// True while loading a match that Play Services reports as Complete but in which this
	/// participant is still Joined; it stops FinishMatch from being sent again when the result is
	/// re-evaluated.
	/// </summary>
	private bool mJustCompleted = false;

	public float DealFlyTime = 0.5f;

	public GameState State;

	public float DealWaitTime = 0.35f;

	/// <summary>
	/// The order matters: isFinished treats every value after Started as finished, and isPlaying
	/// covers WaitingForPlayer, Initial and Started, so Invalid counts as neither.
	/// </summary>
	public enum GameState
	{
		Invalid,
		WaitingForPlayer,
		Initial,
		Started,
		OpponentWins,
		PlayerWins,
		NobodyWins,
	}

	public enum MoveTypes
	{
		PlayToCaravan,
		PlayToCaravanCard,
		DiscardCard,
		DiscardCaravan,
	}

	/// <summary>
	/// TargetPlayer is 1 when the target caravan belongs to the game's Player and 2 otherwise;
	/// TargetCaravan is 1 to 3, or 0 when not found; a discard leaves both at 0.
	/// </summary>
	public class MoveInfo
	{
		public MoveInfo() { }

		public static MoveInfo DiscardCard(CaravanPlayer player, CaravanCard card)
		{
			return new MoveInfo() { Player = player, Move = MoveTypes.DiscardCard, Card = card.Definition.Tag };
		}

		public static MoveInfo DiscardCaravan(CaravanPlayer player, CaravanStack caravan)
		{
			return new MoveInfo() { Player = player, Move = MoveTypes.DiscardCaravan, TargetCaravan = GetCaravan(caravan) };
		}

		public static MoveInfo PlayToCaravan(CaravanPlayer player, CaravanCard card, CaravanStack caravan)
		{
			MoveInfo info = new MoveInfo();
			info.Player = player;
			info.Move = MoveTypes.PlayToCaravan;
			info.Card = card.Definition.Tag;
			// The value is relative to Game.Player, not to the mover: the Opponent playing onto
			// one of the local player's caravans still records 1.
			info.TargetPlayer = (caravan.Player == player.Game.Player) ? 1 : 2;
			info.TargetCaravan = GetCaravan(caravan);
			return info;
		}

		public static MoveInfo PlayToCaravanCard(CaravanPlayer player, CaravanCard card, CaravanStack caravan, CaravanCard stackCard)
		{
			return new MoveInfo() { Player = player, Move = MoveTypes.PlayToCaravanCard, Card = card.Definition.Tag, TargetPlayer = (caravan.Player == player.Game.Player) ? 1 : 2, TargetCaravan = GetCaravan(caravan), TargetCaravanCard = stackCard.CardPosition };
		}

		/// <summary>
		/// Returns the 1-based index among the owner's first three caravans, so Caravans[2] gives
		/// 3; any other stack gives 0.
		/// </summary>
		private static int GetCaravan(CaravanStack caravan)
		{
			if (caravan == caravan.Player.Caravans[0])
				return 1;
			else if (caravan == caravan.Player.Caravans[1])
				return 2;
			else if (caravan == caravan.Player.Caravans[2])
				return 3;
			return 0;
		}

		public MoveTypes Move;
		public CaravanPlayer Player;
		public string Card;
		public int TargetPlayer;
		public int TargetCaravan;
		public int TargetCaravanCard;
	}

	// Use this for initialization
	void Start()
	{
		// Both players are initialized before loading or replaying, because those paths reset and
		// deal into their decks and caravans.
		Player.Initialize();
		Opponent.Initialize();

		GameController.Instance.mCurrentGame = this;
		if (GameController.Instance.mLoadMatch != null)
			LoadGame();
		else
			RePlay();
	}

	public bool isFinished { get { return State > GameState.Started; } }

	public bool isPlaying { get { return State == GameState.Started || State == GameState.Initial || State == GameState.WaitingForPlayer; } }

	public void UpdateGameState()
	{
		if (State == GameState.Initial)
		{
			if (TurnNo >= 6)
				State = GameState.Started;
		}
		else if (State == GameState.Started)
		{
			int playerWins = 0;
			int opponentWins = 0;
			int completed = 0;
			// Lane i pairs Player.Caravans[i] with Opponent.Caravans[i]. A lane is completed once
			// either side is sold, and it is won by the only sold side or by the sold side with
			// the strictly higher Score. For example, both sold at 24 and 21 gives the player the
			// lane, while both sold at an equal score completes it for nobody. The winning score
			// text is enlarged to 28.
			for (int i=0; i<3; i++)
			{
				CaravanStack cp = Player.Caravans[i];
				CaravanStack co = Opponent.Caravans[i];

				cp.ScoreText.fontSize = 24;
				co.ScoreText.fontSize = 24;

				bool caravanComplete = cp.isSold() || co.isSold();
				if (caravanComplete)
				{
					completed++;
					if (cp.isSold() && (!co.isSold() || cp.Score > co.Score))
					{
						playerWins++;
						cp.ScoreText.fontSize = 28;
					}
					else if (co.isSold() && (!cp.isSold() || co.Score > cp.Score))
					{
						opponentWins++;
						co.ScoreText.fontSize = 28;
					}
				}
			}
			// A lane win needs all three lanes completed and two wins; with one win each and a
			// tied lane, neither branch fires and the hand checks below decide. An empty opponent
			// hand is checked before an empty player hand.
			if (completed == 3 && playerWins >= 2)
			{
				State = GameState.PlayerWins;
				GameController.Instance.PlayWin();
				WinResult.SetActive(true);
				SetIsUIPlayerCurrent(false);
				// A just-completed match was already acknowledged while loading, so FinishMatch is
				// not sent for it.
				if (IsMultiplayer && !mJustCompleted)
					GameController.Instance.PlayServices.FinishMatch(this);
				GameController.Instance.GameOver();
			}
			else if (completed == 3 && opponentWins >= 2)
			{
				State = GameState.OpponentWins;
				GameController.Instance.PlayLose();
				LoseResult.SetActive(true);
				SetIsUIPlayerCurrent(false);
				if (IsMultiplayer && !mJustCompleted)
					GameController.Instance.PlayServices.FinishMatch(this);
				GameController.Instance.GameOver();
			}
			else if (Opponent.Hand.CardCount == 0)
			{
				State = GameState.PlayerWins;
				GameController.Instance.PlayWin();
				WinResult.SetActive(true);
				SetIsUIPlayerCurrent(false);
				if (IsMultiplayer && !mJustCompleted)
					GameController.Instance.PlayServices.FinishMatch(this);
				GameController.Instance.GameOver();
			}
			else if (Player.Hand.CardCount == 0)
			{
				State = GameState.OpponentWins;
				GameController.Instance.PlayLose();
				LoseResult.SetActive(true);
				SetIsUIPlayerCurrent(false);
				if (IsMultiplayer && !mJustCompleted)
					GameController.Instance.PlayServices.FinishMatch(this);
				GameController.Instance.GameOver();
			}
		}
	}

	public void LoadGame()
	{
		TurnBasedMatch match = GameController.Instance.mLoadMatch;
		// A match without Self is refreshed first, and the refreshed CurrentMatch is loaded inside
		// the callback.
		if (match.Self == null)
		{
			Debug.LogWarning("Match received from Play Services incomplete, refreshing.");
			GameController.Instance.PlayServices.RefreshCurrentMatch(
				() => { LoadMatch(GameController.Instance.PlayServices.CurrentMatch); } );
		}
		else
			LoadMatch (match);
	}

	private void LoadMatch(TurnBasedMatch match)
	{
		CaravanGooglePlay games = GameController.Instance.PlayServices;

		mJustCompleted = false;
		if (match.Status == TurnBasedMatch.MatchStatus.Complete &&
			match.Self != null && match.Self.Status == GooglePlayGames.BasicApi.Multiplayer.Participant.ParticipantStatus.Joined)
		{
			mJustCompleted = true;
			games.AcknowledgeFinish(match);
		}

		// With a current match and a game still playing or just completed, only the last move is
		// replayed onto the existing board; otherwise the whole board is rebuilt from the match
		// data.
		if (GameController.Instance.mMatchCurrent && (isPlaying || mJustCompleted))
		{
			if (State == GameState.WaitingForPlayer)
				LoadOpponent(games.GetOpponent(match));

			GameSerializer.PlayLastMove(this, new MemoryStream(match.Data),
				match.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn || mJustCompleted);
		}
		else
		{
			Player.Caravans[0].ScoreText.fontSize    = 24;
			Player.Caravans[1].ScoreText.fontSize    = 24;
			Player.Caravans[2].ScoreText.fontSize    = 24;
			Opponent.Caravans[0].ScoreText.fontSize = 24;
			Opponent.Caravans[1].ScoreText.fontSize = 24;
			Opponent.Caravans[2].ScoreText.fontSize = 24;

			WinResult.SetActive(false);
			LoseResult.SetActive(false);
			WaitingForOpponent.SetActive(false);

			byte[] data = match.Data;
			// Null data marks a new match: an initial state is serialized, submitted with
			// FinishTurn, and then loaded with the my-turn flag forced to false.
			bool isNew = data == null;
			if (isNew)
			{
				MemoryStream stream = new MemoryStream();
				GameSerializer.CreateMultiplayerGame(stream);
				data = stream.ToArray();
				games.FinishTurn(data);
			}
			
			GameSerializer.Load(this, new MemoryStream(data),
				match.TurnStatus == TurnBasedMatch.MatchTurnStatus.MyTurn && !isNew,
				match.SelfParticipantId);
			// A just-completed match is put back into Started so UpdateGameState re-scores it and
			// shows the result, while mJustCompleted stops FinishMatch.
			if (mJustCompleted)
			{
				State = GameState.Started;
				UpdateGameState();
			}
			else
			{
				switch (State)
				{
				case GameState.PlayerWins:
					WinResult.SetActive(true);
					break;
				case GameState.OpponentWins:
					LoseResult.SetActive(true);
					break;
				}
			}
			LoadOpponent(games.GetOpponent(match));
		}
		// Clears the handoff so a later Start will not load this match again.
		GameController.Instance.mLoadMatch = null;
		// While still waiting for an opponent with an empty deck, the deck is reset, a snapshot is
		// kept in OpponentCards, and cards are dealt.
		if (State == GameState.WaitingForPlayer && Player.Deck.Cards.Count == 0)
		{
			Player.Deck.Reset();
			OpponentCards = Player.Deck.Cards.ToArray();
			DealCards();
		}
	}

	/// <summary>
	/// The name falls back to "Waiting..." with no participant. The picture uses the player's image
	/// when it has one, otherwise it is loaded in a coroutine, and DefaultAvatar is used when the
	/// load returns null or there is no player.
	/// </summary>
	private void LoadOpponent(GooglePlayGames.BasicApi.Multiplayer.Participant opponent)
	{
		GooglePlayGames.BasicApi.Multiplayer.Player gameOpponent = null;
		if (opponent != null)
		{
			OpponentName.text = opponent.DisplayName;
			gameOpponent = opponent.Player;
		}
		else
		{
			OpponentName.text = "Waiting...";
		}

		if (gameOpponent != null)
		{
			if (gameOpponent.image != null)
			{
				OpponentPic.GetComponent<Renderer>().material.mainTexture = gameOpponent.image;
			}
			else
			{
				StartCoroutine(CaravanGooglePlay.LoadOpponentPic(gameOpponent, 
					(Texture2D image) => 
					{
						if (image != null)
						{
							OpponentPic.GetComponent<Renderer>().material.mainTexture = image;
						}
						else
						{
							OpponentPic.GetComponent<Renderer>().material.mainTexture = DefaultAvatar;
						}
					}
				));
			}
		}
		else
		{
			OpponentPic.GetComponent<Renderer>().material.mainTexture = DefaultAvatar;
		}
	}

	public void RePlay()
	{
		// State stays Invalid until DealCardsAsync finishes and sets Initial.
		State = GameState.Invalid;
		Player.Caravans[0].ScoreText.fontSize    = 24;
		Player.Caravans[1].ScoreText.fontSize    = 24;
		Player.Caravans[2].ScoreText.fontSize    = 24;
		Opponent.Caravans[0].ScoreText.fontSize = 24;
		Opponent.Caravans[1].ScoreText.fontSize = 24;
		Opponent.Caravans[2].ScoreText.fontSize = 24;
		mIsUIPlayerCurrent = true;
		IsMultiplayer = false;
		OpponentCards = null;

		WinResult.SetActive(false);
		LoseResult.SetActive(false);
		WaitingForOpponent.SetActive(false);
		OpponentPic.GetComponent<Renderer>().material.mainTexture = GameController.Instance.GetPortrait();
		OpponentName.text = GameController.Instance.GetName();

		Player.Reset();
		Opponent.Reset();
		DealCards();
	}

	public void DealCards()
	{
		StartCoroutine(DealCardsAsync(null));
	}

	public void DealCards(Action callback)
	{
		StartCoroutine(DealCardsAsync(callback));
	}

	private IEnumerator DealCardsAsync(Action callback)
	{
		// Both deals start together, but only the opponent's deal is awaited before State becomes
		// Initial.
		StartCoroutine(Player.Deck.DealCards(8));
		yield return StartCoroutine(Opponent.Deck.DealCards(8));
		State = GameState.Initial;
		TurnNo = 0;
		if (callback != null)
			callback();
	}

	public bool CanDiscard(CaravanPlayer player)
	{
		// In Initial, discarding is allowed only once the hand holds no number cards; for example,
		// a hand of only picture cards gives true.
		return State == GameState.Started || (State == GameState.Initial && player.Hand.NumberCount == 0);
	}

	public void ShowDiscardPile()
	{
		if (DiscardPile != null)
		{
			if (Player.Game.State == GameState.Started || Player.Game.State == GameState.Initial)
				DiscardPile.gameObject.SetActive(true);
		}
	}

	public void HideDiscardPile()
	{
		if (DiscardPile != null)
			DiscardPile.gameObject.SetActive(false);
	}

	public CaravanPlayer GetOtherPlayer(CaravanPlayer currentPlayer)
	{
		if (currentPlayer == Player)
			return Opponent;
		else
			return Player;
	}

	public PlayingCardDeck[] GetAllDecks()
	{
		return GameController.Instance.AllDecks;
	}

	bool mIsUIPlayerCurrent = true;

	public void SetIsUIPlayerCurrent(bool isUiPlayer)
	{
		mIsUIPlayerCurrent = isUiPlayer;

		// The waiting banner shows only while a game is in play and it is not the UI player's
		// turn.
		WaitingForOpponent.SetActive(isPlaying && !isUiPlayer);
	}

	public bool isUIPlayerCurrent()
	{
		return mIsUIPlayerCurrent;
	}
}
