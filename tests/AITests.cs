using System.Linq;
using UnityEngine;
using Xunit;
using static World;
using Move = CaravanGame.MoveTypes;

// CaravanPlayer.AITurn's choices, and the computer's deck for each level (AIDeckBuilder). The
// computer is the game's Opponent; at level 1 its deck holds every number from ace to 10.
public class AITests
{
    [Fact]
    public void TheOpeningPlaysTheCardNearestAnEndOfTheDeckAndRunsItAwayFromThatEnd()
    {
        using var w = new World();
        var game = Table(1);
        var ai = game.Opponent;
        Hand(ai, "KH", "QC", "JD");   // no number card: the lowest discard priority goes
        ai.AITurn();
        Assert.Equal(Move.DiscardCard, game.LastMove.Move);
        Assert.Equal(Code("QC"), game.LastMove.Card);
        Assert.Equal("KH,JD".Split(',').Select(c => Code(c)), ai.Hand.GetCards().Select(c => c.Definition.Tag));

        Hand(ai, "AH", "9C", "5D");   // 9 and ace are one step from an end: the higher goes first
        ai.AITurn();
        Assert.Equal("9:blue-9-clubs", Lane(ai.Caravans[0]));
        Assert.Equal(StackDirection.Descending, ai.Caravans[0].GetAIDirection());
        ai.AITurn();
        Assert.Equal("1:blue-ace-hearts", Lane(ai.Caravans[1]));
        Assert.Equal(StackDirection.Ascending, ai.Caravans[1].GetAIDirection());
        ai.AITurn();
        Assert.Equal("5:blue-5-diamonds", Lane(ai.Caravans[2]));
        Assert.Equal(StackDirection.Descending, ai.Caravans[2].GetAIDirection());
    }

    [Fact]
    public void WithALaneWonAndOneLostItSellsTheThirdWithTheHighestFittingNumber()
    {
        using var w = new World();
        var game = Started();
        var ai = game.Opponent;
        Lay(ai.Caravans[0], "10H", "10C", "2D");
        Lay(game.Player.Caravans[1], "10D", "9D", "4H");
        Lay(ai.Caravans[2], "10S", "8S");
        Hand(ai, "8C", "7C", "5H", "3D");
        ai.AITurn();
        Assert.Equal("25:blue-10-spades,blue-8-spades,blue-7-clubs", Lane(ai.Caravans[2]));
    }

    [Fact]
    public void ABustedCaravanIsPulledBackByAJackOrElseDiscarded()
    {
        using var w = new World();
        var game = Started();
        var ai = game.Opponent;
        Lay(ai.Caravans[0], "10H", "9H", "6C", "5C");
        Hand(ai, "JS", "KH");
        ai.AITurn();   // the smallest card whose loss leaves more than 21
        Assert.Equal(25, ai.Caravans[0].Score);
        Engine.Advance(2);
        Assert.Equal("25:blue-10-hearts,blue-9-hearts,blue-6-clubs", Lane(ai.Caravans[0]));

        Lay(ai.Caravans[1], "10D", "9D", "8S");
        Hand(ai, "KH", "QD");
        ai.AITurn();
        Assert.Equal("0:", Lane(ai.Caravans[1]));
        Assert.Equal(Move.DiscardCaravan, game.LastMove.Move);
        Assert.Equal(2, game.LastMove.TargetCaravan);
    }

    [Fact]
    public void AJackTakesTheBiggestCardOffTheOtherSidesSoldCaravanAbove20()
    {
        using var w = new World();
        var game = Started();
        var ai = game.Opponent;
        Lay(ai.Caravans[0], "10H", "10C", "6D");
        Lay(game.Player.Caravans[0], "10S", "9S", "6H");
        Hand(ai, "JD");
        ai.AITurn();
        Engine.Advance(2);
        Assert.Equal("15:blue-9-spades,blue-6-hearts", Lane(game.Player.Caravans[0]));
    }

    [Fact]
    public void AKingBustsTheOtherSidesCaravanWhenItWouldOverloadItsOwn()
    {
        using var w = new World();
        var game = Started();
        var ai = game.Opponent;
        Lay(ai.Caravans[1], "10D", "9D");
        Lay(game.Player.Caravans[0], "10H", "8C");
        Hand(ai, "KS");
        ai.AITurn();
        Assert.Equal("28:blue-10-hearts+blue-king-spades,blue-8-clubs", Lane(game.Player.Caravans[0]));
        Assert.Equal(19, ai.Caravans[1].Score);
    }

    [Fact]
    public void WithNothingToPlayItDiscardsTheLowestDiscardPriorityAndDraws()
    {
        using var w = new World();
        var game = Started();
        var ai = game.Opponent;
        var hand = Hand(ai, "KH", "JC", "QD", "*");   // every caravan empty: no target for any of them
        ai.AITurn();
        Assert.Equal(Move.DiscardCard, game.LastMove.Move);
        Assert.Equal(Code("QD"), game.LastMove.Card);
        Assert.True(hand[2].transform.parent == null);
        Assert.Equal(4, ai.Hand.GetCards().Length);
    }

    // Per level group (Easy and Boss are in the job tests): the deck's size, its cards of value 0
    // (pictures and jokers), the sum of its values and how many of the eight decks it draws from.
    [Theory]
    [InlineData(6, 45, 5, 220, 1)]
    [InlineData(16, 50, 14, 180, 1)]
    [InlineData(22, 35, 15, 60, 2)]
    [InlineData(25, 36, 20, 56, 2)]
    [InlineData(28, 32, 16, 82, 3)]
    [InlineData(36, 36, 24, 60, 6)]
    [InlineData(37, 54, 20, 236, 8)]
    [InlineData(38, 24, 8, 56, 8)]
    [InlineData(39, 24, 8, 40, 8)]
    public void TheComputersDeckForEachLevelGroup(int level, int count, int pictures, int sum, int decks)
    {
        using var w = new World();
        var ai = Table(level).Opponent;
        var cards = ai.Deck.Cards.Concat(ai.Hand.GetCards().Select(c => c.Definition)).ToList();
        Assert.Equal(count, cards.Count);
        Assert.Equal(pictures, cards.Count(c => c.GetValue() == 0));
        Assert.Equal(sum, cards.Sum(c => c.GetValue()));
        Assert.Equal(decks, cards.Select(c => c.Tag.Split('-')[0]).Distinct().Count());
    }
}
