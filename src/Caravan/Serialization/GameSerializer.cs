/*
 * Converts a CaravanGame to and from gzip-compressed XML built from the plain S-classes below, so
 * a game can be written to a stream and rebuilt from it. Save and CreateMultiplayerGame fill an
 * SGame and pass it to SaveStream, while Load and PlayLastMove read one back through LoadStream.
 * Save always writes the local UI player as Player1, so Load swaps the players back when the game
 * is in play and it is the reader's turn, or when a finished game lists the reader as Player2.
 * PlayLastMove replays the opponent's recorded move on the opponent's side, dealing cards first
 * when the move carries the opponent's deck.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

using Caravan.Serialization;
using Unity.IO.Compression;

public class GameSerializer : UnityEngine.MonoBehaviour {

	static void SaveStream(Stream stream, SGame game) {
		XmlSerializerNamespaces xns = new XmlSerializerNamespaces( );
		// Mapping the empty prefix to the empty namespace keeps the serializer from adding xsi and
		// xsd namespace declarations to the root element.
		xns.Add( string.Empty, string.Empty );
		XmlSerializer serializer = new XmlSerializer(typeof(SGame));
		// Truncates the stream so that no bytes from a longer earlier save remain after the new
		// compressed data; the stream must support seeking and writing.
		stream.SetLength( 0L );
		GZipStream tempStream = new GZipStream( stream, CompressionMode.Compress );
		StreamWriter writer = new StreamWriter( tempStream, Encoding.UTF8 );
		serializer.Serialize(writer, game, xns);
		// Closing the writer also closes the gzip stream, which writes out the remaining
		// compressed data.
		writer.Close();
	}

	/// <summary>
	/// Writes a fresh multiplayer game that is waiting for a second player: the shuffled
	/// deck-builder selection becomes Player1's deck, and every other deck, hand and caravan is an
	/// empty array with no last move.
	/// </summary>
	public static void CreateMultiplayerGame(Stream stream) {
		var game = new SGame();
		game.Player1 = new SPlayer();
		game.Player2 = new SPlayer();

		game.TurnNo = 0;
		game.IsPlayer1Turn = false;
		game.State = CaravanGame.GameState.WaitingForPlayer;
		game.IsMultiplayer = true;

		var cards = new List<SCard>();
		foreach(var card in DeckBuilder.mSelectedCards) {
			var cc = new SCard();
			cc.Tag = card.Tag;
			cards.Add(cc);
		}
		CardDeck.Shuffle(cards);
		game.Player1.Deck = cards.ToArray();
		game.Player2.Deck = new SCard[0];

		game.Player1.Hand = new SCard[0];
		game.Player2.Hand = new SCard[0];

		game.Player1.Caravan1 = new SCvnCard[0];
		game.Player1.Caravan2 = new SCvnCard[0];
		game.Player1.Caravan3 = new SCvnCard[0];
		game.Player2.Caravan1 = new SCvnCard[0];
		game.Player2.Caravan2 = new SCvnCard[0];
		game.Player2.Caravan3 = new SCvnCard[0];

		SaveStream(stream, game);
	}

	/// <summary>
	/// Player1 is always the local UI player and Player2 the opponent, and IsPlayer1Turn records
	/// whether the UI player is current; if the local player has no GoogleID yet, googlePlayerID is
	/// stored instead.
	/// </summary>
	public static void Save(CaravanGame Game, Stream stream, string googlePlayerID) {
		var game = new SGame();
		game.Player1 = new SPlayer();
		game.Player2 = new SPlayer();
		game.TurnNo = Game.TurnNo;
		game.State = Game.State;
		game.IsMultiplayer = Game.IsMultiplayer;
		game.IsPlayer1Turn = Game.isUIPlayerCurrent();
		game.LastMove = SaveLastMove(Game);

		if (Game.Player.GoogleID == null) {
			game.Player1.GoogleID = googlePlayerID;
		}
		else {
			game.Player1.GoogleID = Game.Player.GoogleID;
		}
		game.Player2.GoogleID = Game.Opponent.GoogleID;

		game.Player1.Deck = SaveDeck(Game.Player.Deck);
		game.Player2.Deck = SaveDeck(Game.Opponent.Deck);

		game.Player1.Hand = SaveHand(Game.Player.Hand);
		game.Player2.Hand = SaveHand(Game.Opponent.Hand);

		game.Player1.Caravan1 = SaveCaravan(Game.Player.Caravans[0]);
		game.Player1.Caravan2 = SaveCaravan(Game.Player.Caravans[1]);
		game.Player1.Caravan3 = SaveCaravan(Game.Player.Caravans[2]);
		game.Player2.Caravan1 = SaveCaravan(Game.Opponent.Caravans[0]);
		game.Player2.Caravan2 = SaveCaravan(Game.Opponent.Caravans[1]);
		game.Player2.Caravan3 = SaveCaravan(Game.Opponent.Caravans[2]);

		SaveStream(stream, game);
	}

	/// <summary>
	/// Returns null when no move has been made. The mover is stored as 1 for the local player and 2
	/// otherwise, and any OpponentCards are written as OpponentDeck so the receiver can load them.
	/// </summary>
	static SGameMove SaveLastMove(CaravanGame Game) {
		SGameMove g = null;
		CaravanGame.MoveInfo m = Game.LastMove;
		if (m != null) {
			g = new SGameMove();
			g.Player = m.Player == Game.Player ? 1 : 2;
			g.Move = m.Move;
			if (m.Card != null) {
				g.Card = new SCard();
				g.Card.Tag = m.Card;
			}
			g.TargetPlayer = m.TargetPlayer;
			g.TargetCaravan = m.TargetCaravan;
			g.TargetCaravanCard = m.TargetCaravanCard;
			if (Game.OpponentCards != null) {
				var cards = new List<SCard>();
				foreach(var card in Game.OpponentCards) {
					var cc = new SCard();
					cc.Tag = card.Tag;
					cards.Add(cc);
				}
				g.OpponentDeck = cards.ToArray();
			}
		}
		return g;
	}

	static SCard[] SaveDeck(CaravanDeck deck) {
		var cards = new List<SCard>();
		foreach(var card in deck.Cards) {
			var cc = new SCard();
			cc.Tag = card.Tag;
			cards.Add(cc);
		}
		return cards.ToArray();
	}

	static SCard[] SaveHand(CaravanHand hand) {
		var cards = new List<SCard>();
		foreach(var card in hand.GetCards()) {
			var cc = new SCard();
			cc.Tag = card.Definition.Tag;
			cards.Add(cc);
		}
		return cards.ToArray();
	}

	/// <summary>
	/// Each caravan card keeps only its tag, and PictureCards stays null unless cards are attached
	/// to it, which LoadCaravan checks for.
	/// </summary>
	static SCvnCard[] SaveCaravan(CaravanStack caravan) {
		var cards = new List<SCvnCard>();
		foreach(var card in caravan.GetCards()) {
			var cc = new SCvnCard();
			cc.Card = card.Definition.Tag;
			cards.Add(cc);

			CaravanCard[] attachedCards = card.GetCards();
			if (0 < attachedCards.Length) {
				var photoCards = new List<SCard>();
				foreach(var attachedCard in attachedCards) {
					var pc = new SCard();
					pc.Tag = attachedCard.Definition.Tag;
					photoCards.Add(pc);
				}
				cc.PictureCards = photoCards.ToArray();
			}
		}
		return cards.ToArray();
	}

	static SGame LoadStream(Stream stream) {
		GZipStream tempStream = new GZipStream(stream, CompressionMode.Decompress);
		XmlSerializer serializer = new XmlSerializer(typeof(SGame));
		XmlReaderSettings settings = new XmlReaderSettings();
		// With no resolver, no external resources are fetched while the XML is read.
		settings.XmlResolver = null;
		XmlReader reader = XmlReader.Create(tempStream, settings);
		try {
			// Yields null if the root element does not deserialize to an SGame.
			return serializer.Deserialize(reader) as SGame;
		} finally {
			reader.Close();
			tempStream.Close();
		}
	}

	/// <summary>
	/// Does nothing after loading unless it is the reader's turn. When the move carries an
	/// OpponentDeck, that deck and the sender's GoogleID are loaded and the cards are dealt before
	/// the move is replayed and the turn is handed back; otherwise the move is replayed at once.
	/// </summary>
	public static void PlayLastMove(CaravanGame Game, Stream stream, bool myTurn) {
		var game = LoadStream(stream);
		Game.OpponentCards = null;
		if (myTurn) {
			if (game.LastMove.OpponentDeck != null) {
				GameController.Instance.PlayNotification();
				var opponentCards = new List<CardDef>();
				foreach(var sc in game.LastMove.OpponentDeck) {
					opponentCards.Add(PlayingCard.CardDefFromCode(sc.Tag));
				}
				Game.Opponent.Deck.Load(opponentCards);
				// The sender saved itself as Player1, so that ID belongs to the opponent on this
				// side.
				Game.Opponent.GoogleID = game.Player1.GoogleID;
				Game.DealCards(() => {
					PlayMove(Game, game, myTurn);
					Game.Player.OpponentTurnFinished();
				});
			}
			else {
				PlayMove(Game, game, myTurn);
				Game.Player.OpponentTurnFinished();
			}
		}
	}

	/// <summary>
	/// Replays a move on Game.Opponent. TargetCaravan and TargetCaravanCard are 1-based; a target
	/// that falls out of range after subtracting one makes the move do nothing. For example,
	/// TargetCaravan 3 with TargetCaravanCard 1 selects caravan index 2 and card index 0.
	/// </summary>
	static void PlayMove(CaravanGame Game, SGame game, bool myTurn) {
		SGameMove m = game.LastMove;
		CaravanPlayer p = Game.Opponent;
		if (m.Move == CaravanGame.MoveTypes.DiscardCaravan) {
			if (IsValidIndex(m.TargetCaravan-1, p.Caravans.Count())) {
				p.Caravans[m.TargetCaravan-1].Discard();
			}
		}
		else {
			// Searches the opponent's hand for a card whose tag matches the move's card; the loop
			// stops after the first match, so only one card is used when several share the tag.
			foreach(var c in p.Hand.GetCards()) {
				if (m.Card != null && c.Definition.Tag == m.Card.Tag) {
					switch(m.Move) {
					case CaravanGame.MoveTypes.DiscardCard:
						p.Hand.Discard(c);
						break;
					case CaravanGame.MoveTypes.PlayToCaravan:
						if (IsValidIndex(m.TargetCaravan-1, p.Caravans.Count())) {
							p.Hand.PlayCard(p.Caravans[m.TargetCaravan-1], c);
						}
						break;
					case CaravanGame.MoveTypes.PlayToCaravanCard:
						// TargetPlayer was written from the sender's side, so 2 refers to the
						// local player here.
						var player = m.TargetPlayer == 2 ? Game.Player : Game.Opponent;
						if (IsValidIndex(m.TargetCaravan-1, player.Caravans.Count())) {
							var caravan = player.Caravans[m.TargetCaravan-1];
							var caravanCards = caravan.GetCards();
							if (IsValidIndex(m.TargetCaravanCard-1, caravanCards.Count())) {
								var caravanCard = caravanCards[m.TargetCaravanCard-1];
								p.Hand.PlayCard(caravan, caravanCard, c);
							}
						}
						break;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Accepts indexes from zero up to count minus one; for example, a stored TargetCaravan of 0
	/// gives index -1 and is rejected.
	/// </summary>
	static bool IsValidIndex(int index, int count) {
		return 0 <= index && index < count;
	}

	public static void Load(CaravanGame Game, Stream stream, bool myTurn, string myParticipantID) {
		SGame game = LoadStream(stream);
		Game.OpponentCards = null;
		Game.TurnNo = game.TurnNo;
		Game.State = game.State;
		Game.IsMultiplayer = game.IsMultiplayer;

		// Game.State was set just above, so isPlaying and isFinished test the loaded state. In the
		// swap branch the file's Player2 is the local player, so the turn flag is inverted and a
		// win is mirrored: a stored PlayerWins becomes OpponentWins.
		if (Game.isPlaying && myTurn || Game.isFinished && game.Player2.GoogleID == myParticipantID) {
			var p = game.Player1;
			game.Player1 = game.Player2;
			game.Player2 = p;
			Game.SetIsUIPlayerCurrent(!game.IsPlayer1Turn);
			if (game.State == CaravanGame.GameState.PlayerWins) {
				Game.State = CaravanGame.GameState.OpponentWins;
			}
			else if (game.State == CaravanGame.GameState.OpponentWins) {
				Game.State = CaravanGame.GameState.PlayerWins;
			}
		}
		else {
			Game.SetIsUIPlayerCurrent(game.IsPlayer1Turn);
		}

		Game.Player.GoogleID = game.Player1.GoogleID;
		Game.Opponent.GoogleID = game.Player2.GoogleID;

		var playerCards = new List<CardDef>();
		foreach(var sc in game.Player1.Deck) {
			playerCards.Add(PlayingCard.CardDefFromCode(sc.Tag));
		}
		Game.Player.Deck.Load(playerCards);

		var opponentCards = new List<CardDef>();
		foreach(var sc in game.Player2.Deck) {
			opponentCards.Add(PlayingCard.CardDefFromCode(sc.Tag));
		}
		Game.Opponent.Deck.Load(opponentCards);

		// Hand and caravan cards are created through the same player's deck, after that deck has
		// been loaded.
		var playerHand = new List<CaravanCard>();
		foreach(var sc in game.Player1.Hand) {
			playerHand.Add(Game.Player.Deck.CreateCard(PlayingCard.CardDefFromCode(sc.Tag)));
		}
		Game.Player.Hand.Load(playerHand);

		var opponentHand = new List<CaravanCard>();
		foreach(var sc in game.Player2.Hand) {
			opponentHand.Add(Game.Opponent.Deck.CreateCard(PlayingCard.CardDefFromCode(sc.Tag)));
		}
		Game.Opponent.Hand.Load(opponentHand);


		LoadCaravan(Game.Player.Caravans[0], Game.Player.Deck, game.Player1.Caravan1);
		LoadCaravan(Game.Player.Caravans[1], Game.Player.Deck, game.Player1.Caravan2);
		LoadCaravan(Game.Player.Caravans[2], Game.Player.Deck, game.Player1.Caravan3);
		LoadCaravan(Game.Opponent.Caravans[0], Game.Opponent.Deck, game.Player2.Caravan1);
		LoadCaravan(Game.Opponent.Caravans[1], Game.Opponent.Deck, game.Player2.Caravan2);
		LoadCaravan(Game.Opponent.Caravans[2], Game.Opponent.Deck, game.Player2.Caravan3);
	}

	/// <summary>
	/// Empties the caravan, then adds each stored card at position 0 and attaches its picture cards
	/// to it, skipping this step when PictureCards is null.
	/// </summary>
	static void LoadCaravan(CaravanStack caravan, CaravanDeck deck, SCvnCard[] cards) {
		caravan.Clear();
		foreach(var sc in cards) {
			CaravanCard card = deck.CreateCard(PlayingCard.CardDefFromCode(sc.Card));
			caravan.AddToCaravan(card, 0, true);
			if (sc.PictureCards != null) {
				foreach(var pcsc in sc.PictureCards) {
					var photo = deck.CreateCard(PlayingCard.CardDefFromCode(pcsc.Tag));
					caravan.AddToCard(card, photo, 0, true);
				}
			}
		}
	}
}

namespace Caravan.Serialization {

	public class SCard {
		[System.Xml.Serialization.XmlAttribute("tag")]
		public string Tag;
	}

	public class SCvnCard {
		[System.Xml.Serialization.XmlAttribute("tag")]
		public string Card;
		[System.Xml.Serialization.XmlArray("PictureCards"), System.Xml.Serialization.XmlArrayItem("Card")]
		public SCard[] PictureCards;
	}

	/// <summary>
	/// Root of the saved document. Player1 and Player2 are relative to whoever saved the game.
	/// </summary>
	[System.Xml.Serialization.XmlRoot("CaravanGame")]
	public class SGame {

		[System.Xml.Serialization.XmlAttribute("formatVersion")]
		public const int FormatVersion = 1;

		[System.Xml.Serialization.XmlAttribute("state")]
		public CaravanGame.GameState State;

		[System.Xml.Serialization.XmlAttribute("isMultiplayer")]
		public bool IsMultiplayer;

		[System.Xml.Serialization.XmlAttribute("isPlayer1Turn")]
		public bool IsPlayer1Turn;

		[System.Xml.Serialization.XmlAttribute("turnNo")]
		public int TurnNo;

		public SPlayer Player1;
		public SPlayer Player2;
		public SGameMove LastMove;
	}

	/// <summary>
	/// Player is 1 when the saving side made the move and 2 otherwise; TargetPlayer uses the same
	/// numbering, and the caravan targets are 1-based.
	/// </summary>
	public class SGameMove {

		[System.Xml.Serialization.XmlAttribute("player")]
		public int Player;
		[System.Xml.Serialization.XmlAttribute("move")]
		public CaravanGame.MoveTypes Move;
		[System.Xml.Serialization.XmlAttribute("targetPlayer")]
		public int TargetPlayer;
		[System.Xml.Serialization.XmlAttribute("targetCaravan")]
		public int TargetCaravan;
		[System.Xml.Serialization.XmlAttribute("targetCaravanCard")]
		public int TargetCaravanCard;

		public SCard Card;

		[System.Xml.Serialization.XmlArray("OpponentDeck"), System.Xml.Serialization.XmlArrayItem("Card")]
		public SCard[] OpponentDeck;
	}

	public class SPlayer {
		[System.Xml.Serialization.XmlArray("Deck"), System.Xml.Serialization.XmlArrayItem("Card")]
		public SCard[] Deck;
		[System.Xml.Serialization.XmlArray("Hand"), System.Xml.Serialization.XmlArrayItem("Card")]
		public SCard[] Hand;

		[System.Xml.Serialization.XmlArray("Caravan1"), System.Xml.Serialization.XmlArrayItem("CaravanCard")]
		public SCvnCard[] Caravan1;
		[System.Xml.Serialization.XmlArray("Caravan2"), System.Xml.Serialization.XmlArrayItem("CaravanCard")]
		public SCvnCard[] Caravan2;
		[System.Xml.Serialization.XmlArray("Caravan3"), System.Xml.Serialization.XmlArrayItem("CaravanCard")]
		public SCvnCard[] Caravan3;

		[System.Xml.Serialization.XmlAttribute("googleID")]
		public string GoogleID;
	}
}
