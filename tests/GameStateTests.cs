/*
 * Checks CaravanGame's end-of-game rules on a table from the World. Each test sets the lane scores
 * by laying cards, calls UpdateGameState, and reads back the state, the win and lose panels and
 * the enlarged scores. Further tests cover a side running out of cards, and the opening, which
 * lasts until turn 6 and allows a discard only when the hand has no number cards.
 */
using System.Linq;
using Xunit;
using static World;
using State = CaravanGame.GameState;

// CaravanGame: when the opening ends, when a match is won or lost, and when a card may be discarded.
public class GameStateTests
{
    // Lays tens (and the rest) on a caravan until it scores n.
    static void Score(CaravanStack s, int n)
    {
        // While 10 or more is left, each pass lays a ten; otherwise it lays one card for the rest,
        // an ace for 1. So 23 lays 10H, 10H, 3H; 21 lays 10H, 10H, AH; and 0 lays nothing.
        for (; n > 0; n -= 10) Lay(s, n >= 10 ? "10H" : n == 1 ? "AH" : n + "H");
    }

    // Each lane: the player's scores, the opponent's, the end state, and per lane whose score is
    // enlarged as the winner's (P, O or -).
    [Theory]
    [InlineData("22 23 0", "0 10 24", State.PlayerWins, "PPO")]
    [InlineData("21 25 10", "21 20 23", State.Started, "-PO")]
    [InlineData("22 24 0", "21 0 0", State.Started, "PP-")]
    [InlineData("26 27 21", "25 26 22", State.OpponentWins, "POO")]
    public void AMatchEndsWhenAllThreeLanesAreDecidedAndOneSideHoldsTwo(string mine, string theirs, State end, string winners)
    {
        using var w = new World();
        var game = Table(1);
        game.State = State.Started;
        int[] a = mine.Split(' ').Select(int.Parse).ToArray(), b = theirs.Split(' ').Select(int.Parse).ToArray();
        for (int i = 0; i < 3; i++)
        {
            Score(game.Player.Caravans[i], a[i]);
            Score(game.Opponent.Caravans[i], b[i]);
        }
        // From the rows: a lane goes to the higher score between 21 and 26, and a tie stays open
        // (21 against 21). A score over 26 loses the lane (27 against 26). The match ends only
        // once no lane is open, so two won lanes with one still open (third row) leave the game
        // Started.
        game.UpdateGameState();
        Assert.Equal(end, game.State);
        Assert.Equal(end == State.PlayerWins, game.WinResult.activeSelf);
        Assert.Equal(end == State.OpponentWins, game.LoseResult.activeSelf);
        // A score drawn larger than size 24 marks that lane's winner.
        Assert.Equal(winners, string.Concat(Enumerable.Range(0, 3).Select(i =>
            game.Player.Caravans[i].ScoreText.fontSize > 24 ? 'P' : game.Opponent.Caravans[i].ScoreText.fontSize > 24 ? 'O' : '-')));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ASideThatRunsOutOfCardsLoses(bool opponentOut)
    {
        using var w = new World();
        var game = Table(1);
        game.State = State.Started;
        (opponentOut ? game.Opponent : game.Player).Hand.Clear();
        // With one side's hand empty, the other side wins at once, and the UI player no longer has
        // the turn.
        game.UpdateGameState();
        Assert.Equal(opponentOut ? State.PlayerWins : State.OpponentWins, game.State);
        Assert.Equal(opponentOut, game.WinResult.activeSelf);
        Assert.Equal(!opponentOut, game.LoseResult.activeSelf);
        Assert.False(game.isUIPlayerCurrent());
    }

    [Fact]
    public void TheOpeningLastsSixTurnsAndAllowsADiscardOnlyWithoutNumberCards()
    {
        using var w = new World();
        var game = Table(1);
        var me = game.Player;
        var hand = Hand(me, "KH", "5C");
        // In the opening, a hand holding a number card can't discard and its king can't be
        // dragged. A hand of picture cards only can discard, and its king becomes draggable.
        Assert.False(game.CanDiscard(me));
        Assert.False(me.Hand.CanDrag(hand[0].gameObject));
        Assert.True(me.Hand.CanDrag(hand[1].gameObject));
        hand = Hand(me, "KH", "QC");
        Assert.True(game.CanDiscard(me));
        Assert.True(me.Hand.CanDrag(hand[0].gameObject));
        game.TurnNo = 5;
        game.UpdateGameState();
        // Turn 5 is still the opening and turn 6 starts the game. After that, discarding is
        // allowed with number cards in hand too.
        Assert.Equal(State.Initial, game.State);
        game.TurnNo = 6;
        game.UpdateGameState();
        Assert.Equal(State.Started, game.State);
        hand = Hand(me, "KH", "5C");
        Assert.True(game.CanDiscard(me));
        Assert.True(me.Hand.CanDrag(hand[0].gameObject));
    }
}
