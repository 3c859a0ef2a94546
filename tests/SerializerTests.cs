using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static World;
using State = CaravanGame.GameState;
using Move = CaravanGame.MoveTypes;

// GameSerializer: a match's whole state and its last move, as the two sides exchange them.
public class SerializerTests
{
    static byte[] Save(CaravanGame game, string me = "p1")
    {
        var stream = new MemoryStream();
        GameSerializer.Save(game, stream, me);
        return stream.ToArray();
    }

    static void Load(CaravanGame game, byte[] data, bool myTurn, string me)
    {
        GameSerializer.Load(game, new MemoryStream(data), myTurn, me);
        Engine.Frame();
    }

    // One side as text: its deck, its hand, its caravans.
    static string Side(CaravanPlayer p) => string.Join(",", p.Deck.Cards.Select(c => c.Tag)) + " | "
        + Tags(p.Hand.GetCards()) + " | " + Lanes(p);

    static string Lanes(CaravanPlayer p) => string.Join(" | ", p.Caravans.Select(Lane));

    // A match under way, with picture cards on both sides.
    static CaravanGame Board()
    {
        var game = Table(1);
        game.State = State.Started;
        game.TurnNo = 9;
        game.Opponent.GoogleID = "p2";
        Lay(game.Player.Caravans[0], "10H", "4C+KH+KS");
        Lay(game.Player.Caravans[2], "AD");
        Lay(game.Opponent.Caravans[1], "9S", "3S+QD");
        return game;
    }

    [Fact]
    public void ASavedGameLoadsBackIntoTheSameHandsDecksAndCaravans()
    {
        using var w = new World();
        var game = Board();
        game.SetIsUIPlayerCurrent(false);
        string me = Side(game.Player), it = Side(game.Opponent);
        var data = Save(game);
        game.Player.Reset();
        game.Opponent.Reset();
        game.State = State.Initial;
        game.TurnNo = 0;
        game.SetIsUIPlayerCurrent(true);
        Load(game, data, false, "p1");
        Assert.Equal(me, Side(game.Player));
        Assert.Equal(it, Side(game.Opponent));
        Assert.Equal(State.Started, game.State);
        Assert.Equal(9, game.TurnNo);
        Assert.False(game.isUIPlayerCurrent());
        Assert.Equal("p1", game.Player.GoogleID);
    }

    [Fact]
    public void TheOtherSideReadsTheGameSwapped()
    {
        using var w = new World();
        var game = Board();
        game.SetIsUIPlayerCurrent(false);
        string me = Side(game.Player), it = Side(game.Opponent);
        var playing = Save(game, "p1");
        game.State = State.PlayerWins;
        var won = Save(game, "p1");

        Load(game, playing, true, "p2");
        Assert.Equal(it, Side(game.Player));
        Assert.Equal(me, Side(game.Opponent));
        Assert.Equal("p2", game.Player.GoogleID);
        Assert.Equal("p1", game.Opponent.GoogleID);
        Assert.True(game.isUIPlayerCurrent());

        Load(game, won, false, "p2");
        Assert.Equal(State.OpponentWins, game.State);
        Assert.Equal(it, Side(game.Player));
        Load(game, won, false, "p1");
        Assert.Equal(State.PlayerWins, game.State);
        Assert.Equal(me, Side(game.Player));
    }

    // The sender makes a move and saves; the other side, loaded from the sender's previous save,
    // replays it on its Opponent and ends up with the sender's own picture of the table.
    [Theory]
    [InlineData(Move.PlayToCaravan)]
    [InlineData(Move.PlayToCaravanCard)]
    [InlineData(Move.DiscardCard)]
    [InlineData(Move.DiscardCaravan)]
    public void TheOtherSideReplaysEachKindOfMove(Move move)
    {
        using var w = new World();
        var game = Board();
        CaravanPlayer me = game.Player, it = game.Opponent;
        var hand = Hand(me, "6S", "3C", "KD", "9H");
        var before = Save(game);
        string senderBefore = Side(me);
        switch (move)
        {
            case Move.PlayToCaravan: me.Hand.PlayCard(me.Caravans[2], hand[0]); break;
            case Move.PlayToCaravanCard: me.Hand.PlayCard(it.Caravans[1], it.Caravans[1].GetCards()[1], hand[2]); break;
            case Move.DiscardCard: me.Hand.Discard(hand[1]); break;
            default: me.Caravans[0].Discard(); break;
        }
        Assert.Equal(move, game.LastMove.Move);
        game.SetIsUIPlayerCurrent(false);
        string sender = Side(me), other = Lanes(it);
        var after = Save(game);

        Load(game, before, true, "p2");
        GameSerializer.PlayLastMove(game, new MemoryStream(after), false);
        Assert.Equal(senderBefore, Side(game.Opponent));
        GameSerializer.PlayLastMove(game, new MemoryStream(after), true);
        Assert.Equal(sender, Side(game.Opponent));
        Assert.Equal(other, Lanes(game.Player));
        Engine.Advance(1);
        Assert.Equal(10, game.TurnNo);
        Assert.True(game.isUIPlayerCurrent());
    }

    // Two players of one match in one process. The one who waits keeps the match on its table while
    // the other's move comes in, as two running hosts do: the move is made once, the match file is put
    // back to before the waiting side's own move, that move is made again, and the file of the other's
    // move is written over it.
    [Fact]
    public void BothPlayersAgreeOnHandsAndDecksAfterTheOpeningsLastMoveAndTheNext()
    {
        using var w = new World(boot: false);
        var game = QuickMatch(w);
        string match = Directory.GetFiles(Path.Combine(w.Folder, "playgames", "matches"))[0];
        var files = new string[8];   // the match file after each move; bob makes the odd ones
        string Counts(CaravanPlayer p) => p.Hand.CardCount + "/" + p.Deck.Cards.Count;
        string Move(int move)
        {
            // A hand left with picture cards only discards in the opening too, as the rules let it.
            var number = ANumber(game.Player);
            if (move < 7 && number != null) Engine.Drag(At(number), At(game.Player.Caravans[(move - 1) / 2]));
            else Engine.Drag(At(game.Player.Hand.GetCards()[0]), At(game.DiscardPile));
            Engine.Advance(1);
            files[move] = File.ReadAllText(match);
            return Counts(game.Player) + " " + Counts(game.Opponent);
        }
        void Open(string player)
        {
            Multiplayer(w, player, false);
            Click("ShowMatchInbox");
            Until(() => (game = Find<CaravanGame>()) != null && game.isUIPlayerCurrent() && game.Player.Hand.CardCount > 0);
            Engine.Advance(1);
        }
        void Receive(int move)
        {
            File.WriteAllText(match, files[move]);
            Until(() => game.TurnNo == move && game.isUIPlayerCurrent());
            Engine.Advance(1);
        }

        Move(1);
        for (int move = 2; move <= 5; move++) { Open(move % 2 == 0 ? "alice" : "bob"); Move(move); }
        Open("alice");
        string alice = Move(6);
        File.WriteAllText(match, files[4]);
        Open("bob");
        Move(5);
        Receive(6);
        Assert.Equal(alice, Counts(game.Opponent) + " " + Counts(game.Player));
        string bob = Move(7);
        File.WriteAllText(match, files[5]);
        Open("alice");
        Move(6);
        Receive(7);
        Assert.Equal(bob, Counts(game.Opponent) + " " + Counts(game.Player));
    }
}
