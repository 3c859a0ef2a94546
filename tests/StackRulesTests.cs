/*
 * Exercises caravan rules on tables opened through World: each test lays cards straight onto
 * stacks with Lay, asks CanAddToCaravan, CanAddToCard or CanDrop, and reads Score, GetDirection or
 * the Lane text. Table leaves the game in the opening, Started puts level 1 past it, and a test
 * may set the state itself, which decides which rules apply. Removals by jacks and jokers change
 * scores and counts at once, but the card objects go only after simulated time, so those tests
 * advance the engine before reading lanes or card references.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static World;

// CaravanStack and CaravanCard: what a caravan takes, and what picture cards do to it.
public class StackRulesTests
{
    /// <summary>
    /// In the opening each caravan takes one number card and no picture card; a second number must
    /// go to another caravan until the state is Started.
    /// </summary>
    [Fact]
    public void TheOpeningOpensEachCaravanWithOneNumberCardAndAFinishedGameTakesNothing()
    {
        using var w = new World();
        var game = Table();
        var p = game.Player;
        var stack = p.Caravans[0];
        Assert.False(stack.CanAddToCaravan(Card(p, "KH")));
        Assert.True(stack.CanAddToCaravan(Card(p, "7H")));
        Lay(stack, "7H");
        Assert.False(stack.CanAddToCaravan(Card(p, "8H")));
        Assert.True(p.Caravans[1].CanAddToCaravan(Card(p, "8H")));
        game.State = CaravanGame.GameState.Started;
        Assert.True(stack.CanAddToCaravan(Card(p, "8H")));
        // Once a winner is set, even the card the running game just took is refused.
        game.State = CaravanGame.GameState.PlayerWins;
        Assert.False(stack.CanAddToCaravan(Card(p, "8H")));
    }

    [Fact]
    public void NumbersFollowTheDirectionUnlessTheSuitMatchesAndNeverRepeat()
    {
        using var w = new World();
        var p = Started().Player;
        var stack = p.Caravans[0];
        // With one card the direction is None: a number of another value fits whatever its suit,
        // but the same value never does.
        Lay(stack, "5H");
        Assert.Equal(StackDirection.None, stack.GetDirection());
        Assert.False(stack.CanAddToCaravan(Card(p, "5C")));
        Assert.False(stack.CanAddToCaravan(Card(p, "5H")));
        Assert.True(stack.CanAddToCaravan(Card(p, "2C")));
        Lay(stack, "8C");
        Assert.Equal(StackDirection.Ascending, stack.GetDirection());
        // Direction comes from the last two numbers, 5 then 8, so a lower 7 of another suit is
        // refused and a 9 taken.
        Assert.False(stack.CanAddToCaravan(Card(p, "7D")));
        Assert.True(stack.CanAddToCaravan(Card(p, "9D")));
        Assert.True(stack.CanAddToCaravan(Card(p, "3C")));   // the last card's suit: any other number
        // A matching suit frees the direction but not the value: the last card's own 8 is refused.
        Assert.False(stack.CanAddToCaravan(Card(p, "8C")));
        Lay(stack, "3C");
        // 8 then 3 now reads descending, so of the diamonds only the lower 2 fits, not the 4.
        Assert.Equal(StackDirection.Descending, stack.GetDirection());
        Assert.False(stack.CanAddToCaravan(Card(p, "4D")));
        Assert.True(stack.CanAddToCaravan(Card(p, "2D")));
    }

    [Fact]
    public void ACaravanNeverGoesAbove26AndIsSoldFrom21To26()
    {
        using var w = new World();
        var p = Started().Player;
        var stack = p.Caravans[0];
        // 2 + 8 + 10 = 20 is not yet sold; a 7 would make 27, past 26, while a 6 makes exactly 26.
        Lay(stack, "2H", "8H", "10H");
        Assert.False(stack.isSold());
        Assert.False(stack.CanAddToCaravan(Card(p, "7H")));
        Assert.True(stack.CanAddToCaravan(Card(p, "6H")));
        var six = Lay(stack, "6H")[0];
        Assert.True(stack.isSold());
        Assert.Equal("26", stack.ScoreText.text);
        // At 26 even an ace, which counts 1, would make 27 and is refused.
        Assert.False(stack.CanAddToCaravan(Card(p, "AH")));
        // A king added straight with AddToCard goes past the cap: the six counts 12, so 2 + 8 + 10
        // + 12 = 32, over and no longer sold.
        stack.AddToCard(six, Card(p, "KS"), 0);
        Assert.Equal(32, stack.Score);
        Assert.True(stack.isOver());
        Assert.False(stack.isSold());
    }

    [Fact]
    public void AKingDoublesItsCardAndReCalcScoreCountsTheSame()
    {
        using var w = new World();
        var p = Started().Player;
        var stack = p.Caravans[0];
        var cards = Lay(stack, "4H", "7C");
        // 4 + 7 = 11; a king doubles the 4 to 8, giving 15, and a second king doubles it again to
        // 16, giving 23.
        stack.AddToCard(cards[0], Card(p, "KS"), 0);
        Assert.Equal(15, stack.Score);
        Assert.Equal(8, cards[0].CardScore);
        stack.AddToCard(cards[0], Card(p, "KD"), 0);
        Assert.Equal(23, stack.Score);
        Assert.Equal(16, cards[0].CardScore);
        // Overwriting the stored card scores shows ReCalcScore does not just sum them: it rebuilds
        // 16 and 7 from the cards and their kings and rewrites the total and its text.
        cards[0].CardScore = 4;
        cards[1].CardScore = 0;
        stack.ReCalcScore();
        Assert.Equal(23, stack.Score);
        Assert.Equal("23", stack.ScoreText.text);
        Assert.Equal(16, cards[0].CardScore);
        Assert.Equal(7, cards[1].CardScore);
    }

    [Fact]
    public void AQueenGoesOnTheLastCardOfARunningCaravanAndTurnsItAlsoAfterARelayout()
    {
        using var w = new World();
        var game = Started();
        var p = game.Player;
        var stack = p.Caravans[0];
        var cards = Lay(stack, "2H", "4C", "6C");
        var queen = Card(p, "QD");
        // A queen goes only on the last card and turns the ascending 2, 4, 6 to descending: a
        // lower 5 then fits and a higher 7 does not.
        Assert.False(stack.CanAddToCard(cards[1], queen));
        Assert.True(stack.CanAddToCard(cards[2], queen));
        stack.AddToCard(cards[2], queen, 0);
        Assert.Equal(StackDirection.Descending, stack.GetDirection());
        Assert.True(stack.CanAddToCaravan(Card(p, "5D")));
        Assert.False(stack.CanAddToCaravan(Card(p, "7D")));
        stack.AddToCard(cards[0], Card(p, "JS"), 0);   // the rest is laid out again: 4, 6 and the queen
        // After the jack takes the 2 and the engine runs, the lane is 4 + 6 = 10 and the queen
        // still turns 4, 6 to descending.
        Engine.Advance(2);
        Assert.Equal("10:blue-4-clubs,blue-6-clubs+blue-queen-diamonds", Lane(stack));
        Assert.Equal(StackDirection.Descending, stack.GetDirection());

        var single = p.Caravans[1];
        // On a caravan of a single card the queen is refused even though it sits on the last card,
        // while a king is taken; in the opening the king is refused too.
        var five = Lay(single, "5H")[0];
        Assert.False(single.CanAddToCard(five, Card(p, "QS")));
        Assert.True(single.CanAddToCard(five, Card(p, "KS")));
        game.State = CaravanGame.GameState.Initial;
        Assert.False(single.CanAddToCard(five, Card(p, "KS")));
    }

    [Fact]
    public void AJackTakesItsCardWithWhatHangsOnItAndTheRestCloseUp()
    {
        using var w = new World();
        var p = Started().Player;
        var stack = p.Caravans[0];
        // 8 + 3 + the 5 doubled by its king = 21; the last two numbers, 3 then 5, read ascending.
        var cards = Lay(stack, "8H", "3C", "5C+KD");
        Assert.Equal(21, stack.Score);
        Assert.Equal(StackDirection.Ascending, stack.GetDirection());
        // Score and count drop at once (8 + 10 = 18), but the jacked card's object is gone only
        // after the engine advances, when Unity's null check on it turns true.
        stack.AddToCard(cards[1], Card(p, "JS"), 0);
        Assert.Equal(18, stack.Score);
        Assert.Equal(2, stack.CardCount);
        Engine.Advance(2);
        Assert.True(cards[1] == null);
        // The rest close up: the 5 moves to position 2, becomes the last card, and 8 then 5 now
        // reads descending.
        Assert.Equal(new[] { cards[0], cards[2] }, stack.GetCards());
        Assert.Equal(2, cards[2].CardPosition);
        Assert.Same(cards[2], stack.GetLastCard());
        Assert.Equal(StackDirection.Descending, stack.GetDirection());
        // A jack on the kinged 5 takes the king with it, leaving only the 8.
        stack.AddToCard(cards[2], Card(p, "JH"), 0);
        Assert.Equal(8, stack.Score);
    }

    [Fact]
    public void AJokerRemovesTheMatchingCardsOnBothSidesButNotItsTarget()
    {
        using var w = new World();
        var game = Started();
        var me = game.Player;
        var it = game.Opponent;
        var m0 = Lay(me.Caravans[0], "6H", "9C");
        Lay(me.Caravans[1], "2S", "6S");
        Lay(it.Caravans[0], "6D", "4D");
        var o1 = Lay(it.Caravans[1], "AH", "7H", "3C");

        me.Caravans[0].AddToCard(m0[0], Card(me, "*"), 0);   // on a number: that number goes everywhere
        // Every other 6 leaves both players' caravans: the 6 of spades leaves 2, the 6 of diamonds
        // leaves 4; the jokered 6 of hearts stays, so its caravan is 6 + 9 = 15, and the caravan
        // with no 6 keeps 1 + 7 + 3 = 11.
        Assert.Equal(2, me.Caravans[1].Score);
        Assert.Equal(4, it.Caravans[0].Score);
        Engine.Advance(2);
        Assert.Equal("15:blue-6-hearts+blue-joker,blue-9-clubs", Lane(me.Caravans[0]));
        Assert.Equal("2:blue-2-spades", Lane(me.Caravans[1]));
        Assert.Equal("4:blue-4-diamonds", Lane(it.Caravans[0]));
        Assert.Equal("11:blue-ace-hearts,blue-7-hearts,blue-3-clubs", Lane(it.Caravans[1]));

        it.Caravans[1].AddToCard(o1[0], Card(it, "*alt"), 0);   // on an ace: its suit goes everywhere
        Engine.Advance(2);
        // Every other heart goes: the 6 of hearts takes its joker along, leaving 9, and the 7 of
        // hearts goes, leaving ace + 3 = 4; the spades caravan is untouched.
        Assert.Equal("9:blue-9-clubs", Lane(me.Caravans[0]));
        Assert.Equal("4:blue-ace-hearts+blue-joker-alt,blue-3-clubs", Lane(it.Caravans[1]));
        Assert.Equal("2:blue-2-spades", Lane(me.Caravans[1]));
    }

    [Fact]
    public void TheUIPlayerDropsNumbersOnlyOnItsOwnCaravansAndNoKingThatOverloadsThem()
    {
        using var w = new World();
        var game = Started();
        var me = game.Player;
        var it = game.Opponent;
        var mine = Lay(me.Caravans[0], "5H", "7C+KS");   // 19
        var theirs = Lay(it.Caravans[0], "10S", "9S");   // 19
        var hand = Hand(me, "KH", "6C");
        // Each drag comes from the player's own hand, as the UI player's drops do.
        DragInfo Drag(CaravanCard c) => new DragInfo { dragObject = c.gameObject, fromContainer = me.Hand.gameObject };

        Assert.True(mine[0].CanDrop(Drag(hand[0])));                  // 19 + 5
        Assert.False(mine[1].CanDrop(Drag(hand[0])));                 // 19 + 14
        Assert.False(mine[1].GetCards()[0].CanDrop(Drag(hand[0])));   // on the king above the 7: the 7 counts
        Assert.True(theirs[0].CanDrop(Drag(hand[0])));                // the other side may be overloaded
        // The 6 of clubs follows a 7 of clubs, so the suit lets it go lower, and 19 + 6 = 25; on
        // the opponent's side a number is refused on card and caravan alike.
        Assert.True(mine[1].CanDrop(Drag(hand[1])));
        Assert.True(me.Caravans[0].CanDrop(Drag(hand[1])));
        Assert.False(theirs[1].CanDrop(Drag(hand[1])));
        Assert.False(it.Caravans[1].CanDrop(Drag(hand[1])));
        // Two cards dragged together are refused even where the 6 alone is taken.
        var two = Drag(hand[1]);
        two.extraDragObjects = new List<GameObject> { hand[0].gameObject };
        Assert.False(mine[1].CanDrop(two));
    }

    [Fact]
    public void ACaravanDraggedOntoAnotherCaravansCardGoesBackAndTheTurnStays()
    {
        using var w = new World();
        var game = Started();
        var me = game.Player;
        var errors = new List<string>();
        // Only exception logs are gathered, so the misplaced drop can be shown to throw nothing.
        Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) errors.Add(message); };
        var one = Lay(me.Caravans[0], "5H")[0];
        var two = Lay(me.Caravans[1], "2C", "3C");
        var hand = Hand(me, "9D");
        // By the rules the laid 5 could follow 2, 3 on caravan 1, yet dragged onto that caravan's
        // card it goes back, both lanes stay as they were and the turn is kept.
        Assert.True(me.Caravans[1].CanAddToCaravan(one));

        Engine.Drag(At(one), At(two[1]));
        Assert.Empty(errors);
        Assert.Same(me.Caravans[0], one.GetComponentInParent<CaravanStack>());
        Assert.Equal("5:blue-5-hearts", Lane(me.Caravans[0]));
        Assert.Equal("5:blue-2-clubs,blue-3-clubs", Lane(me.Caravans[1]));
        Assert.True(game.isUIPlayerCurrent());

        // A hand card dropped on the empty caravan 2 is laid and passes the turn.
        Engine.Drag(At(hand[0]), At(me.Caravans[2]));
        Assert.Equal("9:blue-9-diamonds", Lane(me.Caravans[2]));
        Assert.False(game.isUIPlayerCurrent());

        hand[0].transform.parent = null;   // with no parent, let go where nothing takes it: it stays
        Engine.Drag(At(hand[0]), new Vector2(1200, 60));
        Engine.Frame();
        Assert.True(hand[0] != null && hand[0].transform.parent == null);
    }
}
