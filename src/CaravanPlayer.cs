/*
 * Runs one side of a three-stack card game. It links its deck, hand and stacks back to itself, and
 * passes each turn between the local UI side and either the multiplayer service or a computer
 * opponent. As that computer opponent, AITurn splits the hand into number and picture cards and
 * scores all three stack pairs into WinLoseStatus on both sides. It then walks a fixed list of
 * plays and stops at the first that succeeds. TestForWin, TestForBlock, Unburden and TestJoker
 * each return a card plus the stack card it targets, and AIDeckBuilder fills the computer's card
 * list by level.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections;

/// <summary>
/// One instance per side. Game.Player is the side the local UI drives, and the other side is
/// reached through Game.GetOtherPlayer(this) or Game.Opponent.
/// </summary>
public class CaravanPlayer : MonoBehaviour
{
    public CaravanGame Game;
    public CaravanDeck Deck;
    public CaravanHand Hand;
    public string GoogleID;
    /// <summary>
    /// Always three stacks, indexed 0–2. Every win, loss and block check pairs index i here with
    /// index i on the other player's side. The initializer only creates three null slots, and
    /// Initialize dereferences all three, so each slot must be filled before it runs.
    /// </summary>
    public CaravanStack[] Caravans = new CaravanStack[3];

    // AI Properties
    public bool TestAIStacking;
    /// <summary>
    /// Deck extremes cached by Reset. AITurn passes them to SetHighOffset and SetLowOffset, and the
    /// Queen rules compare a stack's top number with their GetValue(). They stay at their last
    /// values until Reset runs again.
    /// </summary>
    private CardDef lowestCardInDeck;
    private CardDef highestCardInDeck;
    /// <summary>
    /// Kept between turns by the debug stacking routine in AITurn. It is set once stack 0 reaches
    /// four cards and cleared when that stack holds fewer than one card or more than four.
    /// </summary>
    private bool TestStackDone;

    // Methods
    public void Initialize()
    {
        // Gives the deck, the hand and each stack a reference back to this player.
        Deck.Player = this;
        Hand.Player = this;
        Caravans[0].Player = this;
        Caravans[1].Player = this;
        Caravans[2].Player = this;
    }

    public void Reset()
    {
        // The deck is reset before its extremes are read, so the cached lowest and highest cards
        // describe the deck for the coming game rather than the previous one.
        Deck.Reset();
        lowestCardInDeck = Deck.GetLowestCard();
        highestCardInDeck = Deck.GetHighestCard();
        Hand.Clear();
        Caravans[0].Clear();
        Caravans[1].Clear();
        Caravans[2].Clear();
    }

    // Properties
    public bool IsUIPlayer
    {
        get
        {
            // True only for the side that Game.Player points to.
            return Game.Player == this;
        }
    }

    public bool CanDrag
    {
        get
        {
            // All four must hold: no overlay UI shown, a game in progress, the UI side holding the
            // turn, and this being that UI side. Failing any one blocks dragging.
            return
                !GameController.Instance.UIShown &&
                Game.isPlaying &&
                Game.isUIPlayerCurrent() &&
                IsUIPlayer;
        }
    }

    public void PlayerTurnFinished()
    {
        // The UI flag is cleared first, which makes CanDrag false during the handoff. TurnNo
        // advances and the state is recomputed before isPlaying is read, so a move that ends the
        // game stops here without passing the turn on.
        Game.SetIsUIPlayerCurrent(false);
        Game.TurnNo++;
        Game.UpdateGameState();
        if (Game.isPlaying)
        {
            // In multiplayer the play service takes the turn. Otherwise the computer answers
            // through a coroutine on this component, so this method returns before the reply is
            // made.
            if (Game.IsMultiplayer)
            {
                GameController.Instance.PlayServices.FinishTurn(Game);
            }
            else
            {
                StartCoroutine(AITurnAsync());
            }
        }
    }

    private IEnumerator AITurnAsync()
    {
        // After a half-second pause, Game.Opponent picks and plays one move. TurnNo then advances
        // a second time, so a full local-plus-computer round adds two, and control goes back to
        // the UI side.
        yield return new WaitForSeconds(0.5f);
        Game.Opponent.AITurn();
        Game.TurnNo++;
        Game.UpdateGameState();
        Game.SetIsUIPlayerCurrent(true);
    }

    public void OpponentTurnFinished()
    {
        // Only advances the turn counter, recomputes state and hands control back after the same
        // half-second pause; no move is made here.
        StartCoroutine(OpponentTurnAsync());
    }

    private IEnumerator OpponentTurnAsync()
    {
        yield return new WaitForSeconds(0.5f);
        Game.TurnNo++;
        Game.UpdateGameState();
        Game.SetIsUIPlayerCurrent(true);
    }

    public void AITurn()
    {
        // Performs at most one action for this side. Every branch ends in a single PlayCard,
        // Discard or stack Discard followed by return, so the order of branches is the priority
        // order. In the Initial state it opens an empty stack. In Started it runs through winning,
        // forcing, blocking, extending, repairing, joker, king, jack and queen steps before
        // discarding.
        List<CaravanCard> numberCards = new List<CaravanCard>();
        List<CaravanCard> pictureCards = new List<CaravanCard>();

        // Only the last picture card of each kind met in hand order is kept in these slots;
        // earlier duplicates appear only in pictureCards.
        CaravanCard jackCard = null;
        CaravanCard queenCard = null;
        CaravanCard kingCard = null;
        CaravanCard jokerCard = null;
        CaravanCard[] cardsInHand = Hand.GetCards();

        // Both ignore picture cards and are null when the hand has no number card. highestCard is
        // only read in the Initial branch, after that case has already returned.
        CaravanCard highestCard = GetHighestCard();
        CaravanCard lowestCard = GetLowestCard();

        // Separate numbers from picture cards
        foreach (var card in cardsInHand)
        {
            // Number cards get their high and low offsets against the cached deck extremes. The
            // Initial branch sorts on GetOffsetIndex right after this loop.
            if (card.Picture == PictureCards.None)
            {
                numberCards.Add(card);
                card.SetHighOffset(highestCardInDeck);
                card.SetLowOffset(lowestCardInDeck);
            }
                
            if (card.Picture != PictureCards.None)
            {
                pictureCards.Add(card);
                // A picture value other than the four named kinds sets none of the slots but still
                // counts in pictureCards.
                switch (card.Picture)
                {
                    case PictureCards.Jack:
                        jackCard = card;
                        break;

                    case PictureCards.Queen:
                        queenCard = card;
                        break;

                    case PictureCards.King:
                        kingCard = card;
                        break;

                    case PictureCards.Joker:
                        jokerCard = card;
                        break;
                }
            }
        }

        // Highest Number first. The descending-stack step below relies on this order to try large
        // cards first; the Initial branch re-sorts on its own.
        numberCards.Sort((x, y) => -x.Number.CompareTo(y.Number));

        // Start of game
        if (Game.State == CaravanGame.GameState.Initial)
        {
            // With no number card there is nothing to open with, so the card with the lowest
            // DiscardPriority is thrown away instead. For example, priorities 3, 1 and 2 discard
            // the second card.
            if (numberCards.Count == 0)
            {
                Hand.Discard(cardsInHand.OrderBy(x => x.DiscardPriority()).ToList()[0]);
                return;
            }
            // Lowest GetOffsetIndex first. On a tie, the card whose definition value is larger
            // comes first; for example, two cards with index 0 and values 4 and 7 put the 7 ahead.
            numberCards.Sort((c1, c2) =>
            {
                int i = c1.GetOffsetIndex().CompareTo(c2.GetOffsetIndex());
                if (i == 0) return c2.Definition.GetValue().CompareTo(c1.Definition.GetValue()); else return i;
            });
            // Stacks are tried in order 0, 1, 2, and only the first empty one is used. A card
            // equal in Number to the hand's highest number card marks the stack Descending for
            // later AI play; anything else marks it Ascending. For example, hand numbers 2, 6 and
            // 9 give Descending when the 9 is played and Ascending when the 6 is.
            foreach (var caravan in Caravans)
            {
                if (caravan.CardCount == 0)
                {
                    Hand.PlayCard(caravan, numberCards[0]);
                    caravan.m_AIDirection = (numberCards[0].Number == highestCard.Number ? StackDirection.Descending : StackDirection.Ascending);
                    return;
                }
            }
            // Reached when all three stacks already hold cards while the state is still Initial.
            // Nothing is played this turn.
            Debug.LogError("Invalid game state");
        }

        // In progress
        else if (Game.State == CaravanGame.GameState.Started)
        {
            // Debug-only routine. It fills stack 0 with number cards until it holds four, then
            // puts picture cards on its top card. Stack 0 dropping below one card or passing four
            // restarts the fill phase. When neither play is possible, the normal logic below still
            // runs.
            if (GameController.Instance.DebugVersion && TestAIStacking)
            {
                if (Caravans[0].CardCount < 1 || Caravans[0].CardCount > 4)
                {
                    TestStackDone = false;
                }
                if (!TestStackDone && numberCards.Count > 0)
                {
                    Hand.PlayCard(Caravans[0], numberCards[0]);
                    if (Caravans[0].CardCount == 4) TestStackDone = true;
                    return;
                }
                else if (pictureCards.Count > 0 && Caravans[0].CardCount > 0)
                {
                    // Picture cards attach to the stack's last card, index CardCount - 1.
                    Hand.PlayCard(Caravans[0], Caravans[0].GetCards()[Caravans[0].CardCount - 1], pictureCards[0]);
                    return;
                }
            }
            List<CaravanStack> caravansWon = new List<CaravanStack>();
            List<CaravanStack> caravansLost = new List<CaravanStack>();

            // Scoring
            for (int i = 0 ; i < 3 ; i++)
            {
                // Each index gets 1 on the winning side and -1 on the losing side, mirrored onto
                // the other player's stack, or 0 on both when undecided. Every later step,
                // TotalWonLost and the OrderByDescending calls on the other player's stacks read
                // these values, so this loop has to run first.
                if (CaravanWonTest(i))
                {
                    caravansWon.Add(Caravans[i]);
                    Caravans[i].WinLoseStatus = 1;
                    Game.GetOtherPlayer(this).Caravans[i].WinLoseStatus = -1;
                }
                else if (CaravanLostTest(i))
                {
                    caravansLost.Add(Caravans[i]);
                    Caravans[i].WinLoseStatus = -1;
                    Game.GetOtherPlayer(this).Caravans[i].WinLoseStatus = 1;
                }
                else
                {
                    Caravans[i].WinLoseStatus = 0;
                    Game.GetOtherPlayer(this).Caravans[i].WinLoseStatus = 0;
                }
            }
            // Winning test: if >= 1 caravan is sold, and exists another sold caravan to win
            if (caravansWon.Count >= 1 && (caravansWon.Count + caravansLost.Count) >= 2)
            {
                // The surrounding test passes when at least one stack is won and two or more are
                // decided. For example, won/lost/undecided qualifies but lost/undecided/undecided
                // does not. The first undecided stack not at exactly 26 is chosen, and the other
                // player's score on that index is the number to beat. For example, ours at 19
                // against their 22 gives target 22, and a playable 4 reaches 23. Only this one
                // stack is tried.
                int targetStack = -1;
                for (int i = 0 ; i < 3 ; i++)
                {
                    if (Caravans[i].WinLoseStatus == 0 &&
                        Caravans[i].Score != 26)
                    {
                        targetStack = i;
                        break;
                    }
                }
                if (targetStack != -1)
                {
                    CaravanCard targetCard;
                    var cardToPlay = TestForWin(Caravans[targetStack], Game.GetOtherPlayer(this).Caravans[targetStack].Score, numberCards, jackCard, kingCard, jokerCard, out targetCard);
                    if (cardToPlay != null)
                    {
                        // For a plain number card, TestForWin leaves targetCard null and that null
                        // is passed on here.
                        Hand.PlayCard(Caravans[targetStack], targetCard, cardToPlay);
                        return;
                    }
                }
            }

            // Force response to caravans one away from winning
            if (caravansWon.Count == 2)
            {
                // With two stacks won, each undecided index is checked on the other player's side.
                // The empty number list leaves TestForWin only its Jack/Joker unbust branch and
                // its King branch. The target is our score minus one, and becomes 21 when outside
                // 21–26; for example, our 20 gives 19, so 21 is used. The chosen card is played on
                // the other player's stack.
                for (int i = 0 ; i < 3 ; i++)
                {
                    if (Caravans[i].WinLoseStatus == 0)
                    {
                        CaravanCard targetCard;
                        var cardToPlay = TestForWin(Game.GetOtherPlayer(this).Caravans[i], Caravans[i].Score - 1, new List<CaravanCard>(), jackCard, kingCard, jokerCard, out targetCard);
                        if (cardToPlay != null)
                        {
                            Hand.PlayCard(Game.GetOtherPlayer(this).Caravans[i], targetCard, cardToPlay);
                            return;
                        }
                    }
                }
            }

            // Play a blocking card
            if (caravansWon.Count + caravansLost.Count >= 1)
            {
                // Lost stacks come first. TestForBlock looks for a Joker, King or Jack play on the
                // other player's stack at the same index, using our score there as the target.
                for (int i = 0 ; i < 3 ; i++)
                {
                    if (Caravans[i].WinLoseStatus == -1)
                    {
                        CaravanCard targetCard;
                        var cardToPlay = TestForBlock(Game.GetOtherPlayer(this).Caravans[i], Caravans[i].Score, jackCard, kingCard, jokerCard, out targetCard);
                        if (cardToPlay != null)
                        {
                            Hand.PlayCard(Game.GetOtherPlayer(this).Caravans[i], targetCard, cardToPlay);
                            return;
                        }
                    }
                }

                // Next come undecided indices where the other player's stack scores from 11 to 26
                // inclusive, searched the same way.
                for (int i = 0 ; i < 3 ; i++)
                {
                    if (Caravans[i].WinLoseStatus == 0 && Game.GetOtherPlayer(this).Caravans[i].Score > 10 && Game.GetOtherPlayer(this).Caravans[i].Score < 27)
                    {
                        CaravanCard targetCard;
                        var cardToPlay = TestForBlock(Game.GetOtherPlayer(this).Caravans[i], Caravans[i].Score, jackCard, kingCard, jokerCard, out targetCard);
                        if (cardToPlay != null)
                        {
                            Hand.PlayCard(Game.GetOtherPlayer(this).Caravans[i], targetCard, cardToPlay);
                            return;
                        }
                    }
                }
            }

            // Play in possible winning descending caravan
            foreach (var card in numberCards)
            {
                // Cards are tried largest first, in the order from the first sort, against every
                // stack not marked Ascending. A stack is skipped when already won, or when
                // undecided while TotalWonLost is -2. With three values in {-1, 0, 1}, -2 only
                // arises as two lost and one undecided. CanAddToCaravan has the final say on each
                // card.
                foreach (var caravan in Caravans)
                {
                    if (caravan.GetAIDirection() == StackDirection.Ascending)
                    {
                        continue;
                    }
                    if (caravan.WinLoseStatus == 0 && TotalWonLost() == -2)
                    {
                        continue;
                    }
                    if (caravan.WinLoseStatus == 1)
                    {
                        continue;
                    }
                    if (caravan.CanAddToCaravan(card))
                    {
                        Hand.PlayCard(caravan, card);
                        return;
                    }
                }
            }

            // Re-sorted smallest first, so Ascending stacks receive the lowest card they accept.
            numberCards.Sort((x, y) => x.Number.CompareTo(y.Number));

            // Play in possible winning ascending caravan
            foreach (var card in numberCards)
            {
                foreach (var caravan in Caravans)
                {
                    if (caravan.GetAIDirection() != StackDirection.Ascending)
                    {
                        continue;
                    }
                    if (caravan.WinLoseStatus == 0 && TotalWonLost() == -2)
                    {
                        continue;
                    }
                    if (caravan.WinLoseStatus == 1)
                    {
                        continue;
                    }
                    if (caravan.CanAddToCaravan(card))
                    {
                        Hand.PlayCard(caravan, card);
                        return;
                    }
                }
            }

            // A Joker or Jack can bring one of our stacks above 26 back into range. Unburden with
            // target 21 looks for a card whose removal leaves 22 to 26. For example, at score 30
            // removing a 5 leaves 25 and qualifies, while removing a 10 leaves 20 and does not.
            if (jokerCard != null || jackCard != null)
            {
                foreach (var caravan in Caravans)
                {
                    if (caravan.Score > 26)
                    {
                        CaravanCard targetCard;
                        var cardToPlay = Unburden(caravan, 21, jackCard, jokerCard, out targetCard);
                        if (cardToPlay != null)
                        {
                            Hand.PlayCard(caravan, targetCard, cardToPlay);
                            return;
                        }
                    }
                }
            }


            // Play Joker on obvious advantage

            if (jokerCard != null)
            {
                // targetCaravan is the stack holding the chosen card, which can be on either side.
                // The 0.2f is passed straight through to PlayCard.
                CaravanStack targetCaravan = null;
                CaravanCard targetCard = TestJoker(out targetCaravan);
                if (targetCard != null)
                {
                    Hand.PlayCard(targetCaravan, targetCard, jokerCard, 0.2f);
                    return;
                }
            }

            // Handle busted caravan if joker doesn't win
            foreach (var caravan in Caravans)
            {
                // Any of our stacks still above 26 after the repair and joker steps is discarded
                // whole. Only the first such stack, in index order, is handled this turn.
                if (caravan.Score > 26)
                {
                    caravan.Discard();
                    return;
                }
            }

            // Play King on obvious target
            if (kingCard != null)
            {
                // Only kings that don't cause a bust are valid
                List<CardAndCaravan> cardsToDiscardToKillKing = new List<CardAndCaravan>();
                foreach (var caravan in Caravans)
                {
                    // windowSpace is the room left below 26, and only cards whose CardScore fits
                    // in it are kept. For example, score 15 leaves 11, so a card scoring 8
                    // qualifies and one scoring 12 does not. Stacks at 26 or above add nothing to
                    // the list.
                    int windowSpace = 26 - caravan.Score;
                    if (windowSpace > 0)
                    {
                        foreach (var card in caravan.GetCards())
                        {
                            if (card.CardScore <= windowSpace)
                            {
                                cardsToDiscardToKillKing.Add(new CardAndCaravan(card, caravan));
                            }
                        }
                    }
                }

                if (cardsToDiscardToKillKing.Count > 0)
                {
                    // Greater cards should be preferred
                    cardsToDiscardToKillKing.Sort((x, y) => -x.Card.CardScore.CompareTo(y.Card.CardScore));

                    // Skip a card if:
                    // Caravan is undecided
                    // And two caravans are lost
                    // And Result of King is >= 21
                    foreach (var item in cardsToDiscardToKillKing)
                    {
                        // The empty branch means skip. For example, an undecided stack at 14 with
                        // a card scoring 7 reaches 21 and is passed over when two stacks are lost.
                        // Candidates are tried largest CardScore first.
                        if (item.Caravan.WinLoseStatus == 0 && caravansLost.Count == 2 && item.Caravan.Score + item.Card.CardScore >= 21)
                        {
                        }
                        else
                        {
                            Hand.PlayCard(item.Caravan, item.Card, kingCard);
                            return;
                        }
                    }
                }
            }

            // Play Jack on opponent's sold caravan past a certain threshold
            if (jackCard != null)
            {
                // The other player's stacks are visited highest WinLoseStatus first, so the ones
                // they are winning come first. requiredDrop is how far a sold stack sits above 20.
                // A card scoring strictly more than that takes the stack below 20 when taken away:
                // at 25, a 6 leaves 19, while a 5 would leave 20 and is not chosen. The largest
                // qualifying card is used.
                foreach (var caravan in Game.GetOtherPlayer(this).Caravans.OrderByDescending(x => x.WinLoseStatus))
                {
                    int requiredDrop = caravan.isSold() ? caravan.Score - 20 : 0;
                    if (requiredDrop > 0)
                    {
                        List<CaravanCard> eligibleCards = new List<CaravanCard>();
                        foreach (var card in caravan.GetCards())
                        {
                            if (card.CardScore > requiredDrop) eligibleCards.Add(card);
                        }
                        if (eligibleCards.Count > 0)
                        {
                            eligibleCards.Sort((x, y) => -x.CardScore.CompareTo(y.CardScore));
                            Hand.PlayCard(caravan, eligibleCards[0], jackCard);
                            return;
                        }
                    }
                }
            }

            // Play King to bust an opponent's caravan
            if (kingCard != null)
            {
                foreach (var caravan in Game.GetOtherPlayer(this).Caravans.OrderByDescending(x => x.WinLoseStatus))
                {
                    // cardScoreAllowed is the room left up to 26. Any card scoring more than that
                    // is a King target that pushes the stack past 26; for example, score 20 leaves
                    // 6, so a card scoring 7 qualifies. Stacks already above 26 fail the >= 0 test
                    // and are skipped. The largest qualifying card is chosen.
                    int cardScoreAllowed = (26 - caravan.Score);
                    if (cardScoreAllowed >= 0)
                    {
                        List<CaravanCard> eligibleCards = new List<CaravanCard>();
                        foreach (var card in caravan.GetCards())
                        {
                            if (card.CardScore > cardScoreAllowed)
                            {
                                eligibleCards.Add(card);
                            }
                        }
                        if (eligibleCards.Count > 0)
                        {
                            eligibleCards.Sort((x, y) => -x.CardScore.CompareTo(y.CardScore));
                            Hand.PlayCard(caravan, eligibleCards[0], kingCard);
                            return;
                        }
                    }
                }
            }

            // Play Queen on own caravan that has reached the end of the deck's range
            if (queenCard != null)
            {
                foreach (var caravan in Caravans)
                {
                    // Applies to our stacks that are not won and hold at least one card. A Queen
                    // goes on the top card once an Ascending stack tops out at the deck's highest
                    // value, or a Descending stack bottoms out at the deck's lowest. GetDirection
                    // is read here, not the AI direction set when the stack was opened.
                    if (caravan.WinLoseStatus != 1 && caravan.GetLastCard() != null)
                    {
                        if (caravan.GetDirection() == StackDirection.Ascending)
                        {
                            if (caravan.GetLastCard().Number == highestCardInDeck.GetValue())
                            {
                                Hand.PlayCard(caravan, caravan.GetLastCard(), queenCard);
                                return;
                            }
                        }
                        else if (caravan.GetDirection() == StackDirection.Descending && caravan.GetLastCard().Number == lowestCardInDeck.GetValue())
                        {
                            Hand.PlayCard(caravan, caravan.GetLastCard(), queenCard);
                            return;
                        }
                    }
                }
            }

            // Otherwise play a Queen on an opponent's caravan
            if (queenCard != null)
            {
                foreach (var caravan in Game.GetOtherPlayer(this).Caravans)
                {
                    // Applies to the other player's stacks that they have not won and that score
                    // below 26. Ascending: a Queen when the top card is 1, or under 10 with more
                    // room to 26 than its number, e.g. score 17 and top 6 gives 9 > 6. Descending:
                    // when the top card is 10, or above 1 with room no greater than its number,
                    // e.g. score 20 and top 7 gives 6 <= 7.
                    if (caravan.WinLoseStatus != 1)
                    {
                        if (caravan.GetDirection() == StackDirection.Ascending && caravan.Score < 26)
                        {
                            if (caravan.GetLastCard().Number == 1 ||
                                (caravan.GetLastCard().Number < 10 && 26 - caravan.Score > caravan.GetLastCard().Number))
                            {
                                Hand.PlayCard(caravan, caravan.GetLastCard(), queenCard);
                                return;
                            }
                        }
                        else if (caravan.GetDirection() == StackDirection.Descending && caravan.Score < 26)
                        {
                            if (caravan.GetLastCard().Number == 10 ||
                                (caravan.GetLastCard().Number > 1 && 26 - caravan.Score <= caravan.GetLastCard().Number))
                            {
                                Hand.PlayCard(caravan, caravan.GetLastCard(), queenCard);
                                return;
                            }
                        }
                    }
                }
            }

            // Discard if no other play available
            if (cardsInHand.Length > 0)
            {
                // Last resort whenever the hand is not empty: the card with the lowest
                // DiscardPriority is discarded.
                Hand.Discard(cardsInHand.OrderBy(x => x.DiscardPriority()).ToList()[0]);
            }
        }
    }

    private bool CaravanWonTest(int caravan)
    {
        // Won when our stack at this index is sold and either the other player's is not sold, or
        // both are sold and ours scores strictly higher. Equal sold scores count as neither won
        // nor lost, and so do two unsold stacks.
        bool won = false;

        if (Caravans[caravan].isSold())
        {
            if (Game.GetOtherPlayer(this).Caravans[caravan].isSold())
            {
                if (Caravans[caravan].Score > Game.GetOtherPlayer(this).Caravans[caravan].Score)
                {
                    won = true;
                }
            }
            else
            {
                won = true;
            }
        }
        return won;
    }

    private bool CaravanLostTest(int caravan)
    {
        // Mirror image of CaravanWonTest from the other player's side. When both return false, the
        // index gets status 0.
        bool lost = false;

        if (Game.GetOtherPlayer(this).Caravans[caravan].isSold())
        {
            if (Caravans[caravan].isSold())
            {
                if (Game.GetOtherPlayer(this).Caravans[caravan].Score > Caravans[caravan].Score)
                {
                    lost = true;
                }
            }
            else
            {
                lost = true;
            }
        }
        return lost;
    }

    private int TotalWonLost()
    {
        // Sum of our three statuses, ranging from -3 to 3. For example, won, lost and undecided
        // give 0.
        int total = 0;
        foreach (var caravan in Caravans)
        {
            total += caravan.WinLoseStatus;
        }
        return total;
    }

    private CaravanCard GetHighestCard()
    {
        // Highest Number among the number cards in hand, or null when there are none. The strict
        // comparison keeps the first of equal cards in hand order.
        CaravanCard foundCard = null;
        CaravanCard[] cardsInHand = Hand.GetCards();
        foreach (var card in cardsInHand)
        {
            if (card.Picture == PictureCards.None)
            {
                if (foundCard == null || card.Number > foundCard.Number)
                {
                    foundCard = card;
                }
            }
        }
        return foundCard;
    }

    private CaravanCard GetLowestCard()
    {
        // Lowest Number among the number cards in hand, or null when there are none. The first of
        // equal cards in hand order is kept.
        CaravanCard foundCard = null;
        CaravanCard[] cardsInHand = Hand.GetCards();
        foreach (var card in cardsInHand)
        {
            if (card.Picture == PictureCards.None)
            {
                if (foundCard == null || card.Number < foundCard.Number)
                {
                    foundCard = card;
                }
            }
        }
        return foundCard;
    }

    private bool PlayLargestCard(CaravanStack caravan)
    {
        // Plays the highest number card on the given stack and reports whether there was one. The
        // loop uses the same strict test as GetHighestCard, so the pick matches it.
        CaravanCard cardToPlay = GetHighestCard();
        CaravanCard[] cardsInHand = Hand.GetCards();
        foreach (var card in cardsInHand)
        {
            if (card.Picture == PictureCards.None)
            {
                if (cardToPlay == null || card.Number > cardToPlay.Number)
                {
                    cardToPlay = card;
                }
            }
        }

        if (cardToPlay != null)
        {
            Hand.PlayCard(caravan, cardToPlay);
            return true;
        }
        return false;
    }

    private void DiscardPicture()
    {
        // Discards the first picture card in hand order, or does nothing when the hand has none.
        CaravanCard[] cardsInHand = Hand.GetCards();
        foreach (var card in cardsInHand)
        {
            if (card.Picture != PictureCards.None)
            {
                Hand.Discard(card);
                return;
            }
        }
        return;
    }

    CaravanCard TestForWin(CaravanStack caravan, int target, List<CaravanCard> numberCards, CaravanCard jack, CaravanCard king, CaravanCard joker, out CaravanCard targetCard)
    {
        // Returns the card to play, or null. targetCard is set only for Jack, Joker and King
        // plays; a plain number card comes back with targetCard null. The order is: unbust first,
        // then the number card that gives the highest total above target up to 26, then a King.
        targetCard = null;
        // For example, a target of 18 becomes 21, while 24 stays 24.
        target = target > 26 || target < 21 ? 21 : target;

        // Unbust a caravan, preferring joker over jack
        if (caravan.Score > 26)
        {
            // When a stack above 26 meets a Joker or Jack in hand, the search ends here even if
            // Unburden finds nothing. Without either card, the number and King checks still run.
            if (joker != null || jack != null)
            {
                var unburdenCard = Unburden(caravan, target, jack, joker, out targetCard);
                if (unburdenCard != null)
                {
                    return unburdenCard;
                }
                return null;
            }
        }

        // Play a card to put you right on the target
        CaravanCard foundCard = null;
        // valueToTargetScore holds the best total so far, so the highest qualifying total wins.
        // For example, with score 16, target 21 and cards 4, 7 and 9: 20 fails, 23 and 25 pass,
        // and the 9 is returned. Cards that CanAddToCaravan rejects are ignored.
        int valueToTargetScore = 0;
        foreach (var card in numberCards)
        {
            if (caravan.CanAddToCaravan(card) &&
                ((caravan.Score + card.Number) > target) &&
                (caravan.Score + card.Number) <= 26 &&
                (caravan.Score + card.Number) > valueToTargetScore)
            {
                valueToTargetScore = caravan.Score + card.Number;
                foundCard = card;
            }
        }
        if (foundCard != null)
        {
            return foundCard;
        }

        // Play a king to bring the caravan past the target
        if (king != null)
        {
            // King candidates are cards of this stack whose CardScore, added to the score, lands
            // above target and at most 26. The largest is chosen. For example, with score 14 and
            // target 21, cards scoring 5 and 8 give 19 and 22, so the 8 is chosen.
            List<CaravanCard> eligibleCardsToKing = new List<CaravanCard>();
            foreach (var card in caravan.GetCards())
            {
                if (caravan.Score + card.CardScore > target && caravan.Score + card.CardScore <= 26)
                {
                    eligibleCardsToKing.Add(card);
                }
            }
            if (eligibleCardsToKing.Count > 0)
            {
                eligibleCardsToKing.Sort((x, y) => -x.CardScore.CompareTo(y.CardScore));
                targetCard = eligibleCardsToKing[0];
                return king;
            }
        }

        return null;
    }

    private CaravanCard TestForBlock(CaravanStack caravan, int target, CaravanCard jack, CaravanCard king, CaravanCard joker, out CaravanCard targetCard)
    {
        // Searches for a Joker, then a King, then a Jack play on the given stack. It returns the
        // picture card and sets targetCard to the card it acts on, or returns null with targetCard
        // null.
        targetCard = null;
        // The target is the caller's own score, or 20 when that score lies outside 21–26. For
        // example, 18 becomes 20, while 23 stays 23.
        target = target > 26 || target < 21 ? 20 : target;

        // Only allow cards that would be eligible to remove the card if it gets time to Jack
        // Therefore, don't allow the AI to Joker those that already are over-sold
        if (joker != null)
        {
            // Don't play joker if that would "overtake" a win
            List<CaravanCard> eligibleCards = new List<CaravanCard>();
            // Joker candidates are stack cards whose removal alone would take the score below
            // target. For example, with score 25 and target 22, any card scoring 4 or more
            // qualifies.
            foreach (var card in caravan.GetCards())
            {
                if (caravan.Score - card.CardScore < target)
                {
                    eligibleCards.Add(card);
                }
            }

            if (eligibleCards.Count > 0)
            {
                foreach (var card in eligibleCards)
                {
                    List<CaravanCard> potentialTargets = new List<CaravanCard>();
                    List<CaravanCard> potentialTargetsAces = new List<CaravanCard>();
                    int potentialSuited = 0;
                    // Matches are sought only in this player's own stacks. A card with the
                    // candidate's non-ace number goes into potentialTargets. A card of its suit
                    // raises potentialSuited, and such a card that is an ace also goes into
                    // potentialTargetsAces. Exactly one same-number card of ours becomes the joker
                    // target.
                    foreach (var stack in Caravans)
                    {
                        foreach (var c in stack.GetCards())
                        {
                            if (c.Number != 1 && c.Number == card.Number)
                            {
                                potentialTargets.Add(c);
                            }
                            if (c.Suit.Equals(card.Suit))
                            {
                                potentialSuited++;
                                if (c.Number == 1)
                                {
                                    potentialTargetsAces.Add(c);
                                }
                            }
                        }
                    }
                    // An ace of the candidate's suit in our own stacks is used as the joker
                    // target when it is our only card of that suit (potentialSuited counts the
                    // ace as well).
                    if (potentialTargetsAces.Count > 0 && potentialSuited == 1)
                    {
                        targetCard = potentialTargetsAces[0];
                        return joker;
                    }
                    else if (potentialTargets.Count == 1)
                    {
                        targetCard = potentialTargets[0];
                        return joker;
                    }
                }
            }
        }

        // Play a king on an oppenent's large caravan value
        if (king != null)
        {
            // King candidates are cards whose CardScore, added to the score, passes 26. For
            // example, at score 20 a card scoring 7 qualifies. The largest CardScore is taken
            // first.
            List<CaravanCard> eligibleCards = new List<CaravanCard>();
            foreach (var card in caravan.GetCards())
            {
                if (caravan.Score + card.CardScore > 26)
                {
                    eligibleCards.Add(card);
                }
            }

            if (eligibleCards.Count > 0)
            {
                eligibleCards.Sort((x, y) => -x.CardScore.CompareTo(y.CardScore));
                targetCard = eligibleCards[0];
                return king;
            }
        }

        // Play a Jack on an oppenent's largest caravan value card
        if (jack != null)
        {
            // Jack candidates are cards whose removal takes the score below target, and the
            // largest is taken. For example, with score 24 and target 20, any card scoring 5 or
            // more qualifies, and a 10 is preferred over a 6.
            List<CaravanCard> eligibleCards = new List<CaravanCard>();
            foreach (var card in caravan.GetCards())
            {
                if (caravan.Score - card.CardScore < target)
                {
                    eligibleCards.Add(card);
                }
            }
            if (eligibleCards.Count > 0)
            {
                eligibleCards.Sort((x, y) => -x.CardScore.CompareTo(y.CardScore));
                targetCard = eligibleCards[0];
                return jack;
            }
        }

        return null;
    }

    private CaravanCard Unburden(CaravanStack caravan, int target, CaravanCard jack, CaravanCard joker, out CaravanCard targetCard)
    {
        // Unburden should lower the caravan below the max value without going below the min value
        targetCard = null;

        // Play Joker if possible, then Jack
        List<CaravanCard> eligibleCards = new List<CaravanCard>();
        // Finds a Joker or Jack play on one of our stacks that leaves the score above target and
        // at most 26. Candidates are tried smallest CardScore first. With a Joker, the first
        // candidate that passes one of the four target rules below wins. Otherwise a Jack takes
        // the smallest candidate. Returns null when there is no candidate, or when no rule matches
        // and no Jack is held.
        foreach (var card in caravan.GetCards())
        {
            if (caravan.Score - card.CardScore > target && caravan.Score - card.CardScore <= 26)
            {
                eligibleCards.Add(card);
            }
        }
        if (eligibleCards.Count > 0)
        {
            // Use the smaller cards when unburdening
            eligibleCards.Sort((x, y) => x.CardScore.CompareTo(y.CardScore));

            if (joker != null)
            {
                foreach (var card in eligibleCards)
                {
                    List<CaravanCard> potentialTargets = new List<CaravanCard>();
                    List<CaravanCard> potentialTargetsAces = new List<CaravanCard>();
                    // From the other player's stacks: cards with the candidate's non-ace number,
                    // and aces of the candidate's suit.
                    foreach (var stack in Game.GetOtherPlayer(this).Caravans)
                    {
                        foreach (var c in stack.GetCards())
                        {
                            if (c.Number != 1 && c.Number == card.Number)
                            {
                                potentialTargets.Add(c);
                            }
                            if (c.Number == 1 && c.Suit.Equals(card.Suit))
                            {
                                potentialTargetsAces.Add(c);
                            }
                        }
                    }
                    List<CaravanCard> personalPotentialTargets = new List<CaravanCard>();
                    List<CaravanCard> personalPotentialTargetsAces = new List<CaravanCard>();
                    int personalSuited = 0;
                    int personalTotal = 0;
                    // From our own stacks: personalTotal counts cards with the candidate's number,
                    // the candidate included, and stays 0 when the candidate is an ace.
                    // personalSuited counts cards of its suit, the candidate included. The
                    // candidate itself is left out of both target lists.
                    foreach (var stack in Caravans)
                    {
                        foreach (var c in stack.GetCards())
                        {
                            if (card.Number != 1 && c.Number == card.Number)
                            {
                                personalTotal++;
                                if (c != card) personalPotentialTargets.Add(c);
                            }
                            if (c.Number == 1 && c.Suit.Equals(card.Suit) && c != card)
                            {
                                personalPotentialTargetsAces.Add(c);
                            }
                            if (c.Suit.Equals(card.Suit)) personalSuited++;
                        }
                    }
                    // Rule order: personalSuited of 2 with one of our aces found means the
                    // candidate and that ace are our only cards of the suit, so the ace is
                    // targeted. personalSuited of 1 means the candidate is our only card of its
                    // suit, so an opposing ace is targeted. The number rules follow the same
                    // pattern, with personalTotal of 2 or 1.
                    if (personalPotentialTargetsAces.Count > 0 && personalSuited == 2)
                    {
                        targetCard = personalPotentialTargetsAces[0];
                        return joker;
                    }
                    else if (potentialTargetsAces.Count > 0 && personalSuited == 1)
                    {
                        targetCard = potentialTargetsAces[0];
                        return joker;
                    }
                    else if (personalPotentialTargets.Count > 0 && personalTotal == 2)
                    {
                        targetCard = personalPotentialTargets[0];
                        return joker;
                    }
                    else if (potentialTargets.Count > 0 && personalTotal == 1)
                    {
                        targetCard = potentialTargets[0];
                        return joker;
                    }
                }
            }

            if (jack != null)
            {
                // Fallback: the Jack takes the smallest eligible card. For example, with score 29
                // and target 21, removing a 3 leaves 26 and removing a 5 leaves 24, so the 3 is
                // chosen.
                targetCard = eligibleCards[0];
                return jack;
            }
        }
        return null;
    }

    CaravanCard TestJoker(out CaravanStack targetCaravan)
    {
        // Weighs every card on all six stacks as a joker target. A candidate drops to Count 0 when
        // the joker would also remove another of our cards, or when a matching opposing card sits
        // on a stack above 26. Otherwise Count is the number of opposing cards it would remove.
        targetCaravan = null;

        List<JokerWeight> targets = new List<JokerWeight>();

        foreach (var caravan in Caravans)
        {
            foreach (var card in caravan.GetCards())
            {
                targets.Add(new JokerWeight(card, caravan));
            }
        }
        foreach (var caravan in Game.GetOtherPlayer(this).Caravans)
        {
            foreach (var card in caravan.GetCards())
            {
                targets.Add(new JokerWeight(card, caravan));
            }
        }

        foreach (var jw in targets)
        {
            bool cancel = false;
            CaravanCard c = jw.Card;
            foreach (var caravan in Caravans)
            {
                foreach (var card in caravan.GetCards())
                {
                    if (card != c)
                    {
                        // An ace target matches cards of its suit, and the Number > 1 test means
                        // our other aces of that suit do not cancel it. A non-ace target matches
                        // cards with the same number.
                        if ((c.Number == 1 && card.Suit == c.Suit && card.Number > 1) ||
                            (c.Number != 1 && card.Number == c.Number))
                        {
                            jw.Count = 0;
                            cancel = true;
                            break;
                        }
                    }
                    if (cancel) break;
                }
            }
            if (cancel) continue;
            // Each opposing match adds one to Count. For example, our 7 as target, with opposing
            // 7s on stacks scoring 15 and 20, gives Count 2. A match on a stack above 26 zeroes
            // Count and stops counting for this candidate.
            foreach (var caravan in Game.GetOtherPlayer(this).Caravans)
            {
                foreach (var card in caravan.GetCards())
                {
                    if (!cancel && card != c)
                    {
                        if ((c.Number == 1 && card.Suit == c.Suit) ||
                            (c.Number != 1 && card.Number == c.Number))
                        {
                            if (caravan.Score > 26)
                            {
                                cancel = true;
                                jw.Count = 0;
                            }
                            else
                            {
                                jw.Count++;
                            }
                        }
                    }
                }
            }
        }

        // Highest Count first. Equal counts go to the card on the lower-scoring stack.
        targets.Sort((jw1, jw2) =>
        {
            int i = jw2.Count.CompareTo(jw1.Count);
            if (i == 0)
            {
                return jw1.Caravan.Score.CompareTo(jw2.Caravan.Score);
            }
            return i;
        });


        // targets is empty when all six stacks are empty. Count above zero means at least one
        // opponent card would be removed and none of ours would.
        if (targets.Count > 0 && targets[0].Count > 0)
        {
            targetCaravan = targets[0].Caravan;
            return targets[0].Card;
        }
        return null;
    }

    public void PlayJoker(CaravanCard targetCard)
    {
        // Removes every card other than targetCard that matches it, from all six stacks: same suit
        // for an ace target, same number otherwise. && binds tighter than ||, so each test reads
        // (ace and same suit) or (not ace and same number). The target card itself stays.
        bool targetIsAce = targetCard.Number == 1;

        // Player's cards
        foreach (var caravan in Caravans)
        {
            // Matches are gathered first and removed once the scan of this stack has finished.
            List<CaravanCard> cardsToRemove = new List<CaravanCard>();
            foreach (var card in caravan.GetCards())
            {
                if (card != targetCard)
                {
                    if (targetIsAce && card.Suit.Equals(targetCard.Suit) ||
                        !targetIsAce && card.Number == targetCard.Number)
                    {
                        cardsToRemove.Add(card);
                    }
                }
            }
            foreach (var card in cardsToRemove)
            {
                caravan.RemoveCard(card, 0.2f);
            }
        }

        // Opponent's cards
        foreach (var caravan in Game.GetOtherPlayer(this).Caravans)
        {
            // Same matching on the other player's stacks, again deferring removal until each
            // stack's scan ends.
            List<CaravanCard> cardsToRemove = new List<CaravanCard>();
            foreach (var card in caravan.GetCards())
            {
                if (card != targetCard)
                {
                    if (targetIsAce && card.Suit.Equals(targetCard.Suit) ||
                        !targetIsAce && card.Number == targetCard.Number)
                    {
                        cardsToRemove.Add(card);
                    }
                }
            }
            foreach (var card in cardsToRemove)
            {
                caravan.RemoveCard(card, 0.2f);
            }
        }
    }


    public List<CardDef> AIDeckBuilder(List<PlayingCardDeck> decks)
    {
        // Builds the computer's card list for the current level by popping from the supplied
        // decks. addFromDeck keeps what it pops and skipThroughDeck drops it, so each level's run
        // of counts selects fixed positions in each deck's pop order. decks must have an entry for
        // every index a level uses, and each deck must have enough cards for its pops.
        List<CardDef> cards = new List<CardDef>();
        int numberOfDecks = 0;
        int companion1 = 0;
        int companion2 = 0;

        switch (GameController.Instance.GetCurrentLevel())
        {
            case 0: //Easy 1
                // Level 0 keeps the first 36 pops and level 1 the first 40.
                this.addFromDeck(cards, decks[0], 36);
                break;
            case 1: //Easy 2
                this.addFromDeck(cards, decks[0], 40);
                break;

            case 2: //Boss 1
                this.addFromDeck(cards, decks[0], 40);
                // The Boss levels keep 40, drop 4, then keep 1 to 4 more, for 41 to 44 cards.
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 1);
                break;
            case 3: //Boss 2
                this.addFromDeck(cards, decks[0], 40);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 4: //Boss 3
                this.addFromDeck(cards, decks[0], 40);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 3);
                break;
            case 5: //Boss 4
                this.addFromDeck(cards, decks[0], 40);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);
                break;
            case 6: //Golden Quest 1
                // Golden Quest 1 and 2 extend the Boss 4 pattern with another 4 dropped and 1 or 2
                // kept, for 45 or 46 cards.
                this.addFromDeck(cards, decks[0], 40);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 1);
                break;
            case 7: //Golden Quest 2
                this.addFromDeck(cards, decks[0], 40);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 8: //Golden Quest 3
                this.addFromDeck(cards, decks[0], 40);
                // Levels 8 to 14 shorten the dropped runs step by step. For example, level 8 keeps
                // 40 + 1 + 4 + 2 = 47 cards and level 14 keeps 40 + 4 + 4 + 3 + 2 = 53.
                this.addFromDeck(cards, decks[0], 1);
                this.skipThroughDeck(decks[0], 3);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 9: //Golden Quest 4
                this.addFromDeck(cards, decks[0], 40);
                this.addFromDeck(cards, decks[0], 2);
                this.skipThroughDeck(decks[0], 2);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 10: //Golden Quest 5
                this.addFromDeck(cards, decks[0], 40);
                this.addFromDeck(cards, decks[0], 3);
                this.skipThroughDeck(decks[0], 1);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 11: //Golden Quest 6
                this.addFromDeck(cards, decks[0], 40);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 12: //Golden Quest 7
                this.addFromDeck(cards, decks[0], 40);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[0], 1);
                this.skipThroughDeck(decks[0], 3);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 13: //Golden Quest 8
                this.addFromDeck(cards, decks[0], 40);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[0], 2);
                this.skipThroughDeck(decks[0], 2);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 14: //Golden Quest 9
                this.addFromDeck(cards, decks[0], 40);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[0], 3);
                this.skipThroughDeck(decks[0], 1);
                this.addFromDeck(cards, decks[0], 2);
                break;
            case 15: //Golden Quest 10
                // Keeps 54 consecutive pops.
                this.addFromDeck(cards, decks[0], 54);
                break;
            case 16: //Journey 1
                // The Journey levels drop 4 times the level step and keep the rest of 54 pops. For
                // example, Journey 3 drops 12 and keeps 42.
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 50);
                break;
            case 17: //Journey 2
                this.skipThroughDeck(decks[0], 8);
                this.addFromDeck(cards, decks[0], 46);
                break;
            case 18: //Journey 3
                this.skipThroughDeck(decks[0], 12);
                this.addFromDeck(cards, decks[0], 42);
                break;
            case 19: //Journey 4
                this.skipThroughDeck(decks[0], 16);
                this.addFromDeck(cards, decks[0], 38);
                break;
            case 20: //Journey 5
                this.skipThroughDeck(decks[0], 20);
                this.addFromDeck(cards, decks[0], 34);
                break;
            case 21: // Road to Wealth 1
                // Drops 20, keeps 8, drops 4 and keeps 22: 30 cards from 54 pops.
                this.skipThroughDeck(decks[0], 20);
                this.addFromDeck(cards, decks[0], 8);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 22);
                break;
            case 22: //Road to Wealth 2
                this.skipThroughDeck(decks[0], 20);
                this.addFromDeck(cards, decks[0], 8);
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 20);
                // The second deck adds single cards, keeping 7 out of 49 pops, for 28 + 7 = 35
                // cards in total.
                this.skipThroughDeck(decks[1], 20);
                this.addFromDeck(cards, decks[1], 1);
                this.skipThroughDeck(decks[1], 3);
                this.addFromDeck(cards, decks[1], 1);
                this.skipThroughDeck(decks[1], 3);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[1], 1);
                this.skipThroughDeck(decks[1], 3);
                this.addFromDeck(cards, decks[1], 1);
                this.skipThroughDeck(decks[1], 3);
                this.addFromDeck(cards, decks[1], 1);
                this.skipThroughDeck(decks[1], 3);
                this.addFromDeck(cards, decks[1], 1);
                this.skipThroughDeck(decks[1], 3);
                this.addFromDeck(cards, decks[1], 1);
                this.skipThroughDeck(decks[1], 3);
                break;
            case 23: // Road to Wealth 3
                this.skipThroughDeck(decks[0], 20);
                this.addFromDeck(cards, decks[0], 4);   //4 aces
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);   //4 twos
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 16);
                // The second deck keeps 2 cards six times, for 24 + 12 = 36 cards in total.
                this.skipThroughDeck(decks[1], 20);
                this.addFromDeck(cards, decks[1], 2);
                this.skipThroughDeck(decks[1], 2);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[1], 2);
                this.skipThroughDeck(decks[1], 2);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[1], 2);
                this.skipThroughDeck(decks[1], 2);
                this.addFromDeck(cards, decks[1], 2);
                this.skipThroughDeck(decks[1], 2);
                this.addFromDeck(cards, decks[1], 2);
                this.skipThroughDeck(decks[1], 2);
                this.addFromDeck(cards, decks[1], 2);
                this.skipThroughDeck(decks[1], 2);
                break;
            case 24: //Road to Wealth 4
                this.skipThroughDeck(decks[0], 20);
                this.addFromDeck(cards, decks[0], 4);   //4 aces
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 4);   //4 twos
                this.skipThroughDeck(decks[0], 4);
                this.addFromDeck(cards, decks[0], 8);
                this.addFromDeck(cards, decks[0], 4);   //4 5's
                this.addFromDeck(cards, decks[0], 4);   //4 10's
                // The second deck keeps 3 cards five times, for 24 + 15 = 39 cards in total.
                this.skipThroughDeck(decks[1], 20);
                this.addFromDeck(cards, decks[1], 3);
                this.skipThroughDeck(decks[1], 1);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[1], 3);
                this.skipThroughDeck(decks[1], 1);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[1], 3);
                this.skipThroughDeck(decks[1], 1);
                this.addFromDeck(cards, decks[1], 3);
                this.skipThroughDeck(decks[1], 1);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[1], 3);
                this.skipThroughDeck(decks[1], 1);
                break;
            case 25: //Warm Up 1
                // Keeps 20 from the first deck and 16 from the second, 36 in all; each deck is
                // popped 52 times.
                this.skipThroughDeck(decks[0], 24);
                this.skipThroughDeck(decks[1], 24);
                this.addFromDeck(cards, decks[0], 8);
                this.addFromDeck(cards, decks[1], 8);
                this.skipThroughDeck(decks[0], 8);
                this.skipThroughDeck(decks[1], 8);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[1], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[1], 4);
                break;
            case 26: //Warm Up 2
                // Same 20 + 16 = 36 split with different drop lengths, as is Warm Up 3.
                this.skipThroughDeck(decks[0], 20);
                this.skipThroughDeck(decks[1], 20);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[1], 4);
                this.skipThroughDeck(decks[0], 12);
                this.skipThroughDeck(decks[1], 12);
                this.addFromDeck(cards, decks[0], 8);
                this.addFromDeck(cards, decks[1], 8);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[1], 4);
                break;
            case 27: //Warm Up 3
                this.skipThroughDeck(decks[0], 28);
                this.skipThroughDeck(decks[1], 28);
                this.addFromDeck(cards, decks[0], 8);
                this.addFromDeck(cards, decks[1], 8);
                this.skipThroughDeck(decks[0], 4);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[1], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.skipThroughDeck(decks[1], 4);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[1], 4);
                break;
            case 28: //Golden Challenge #1 
                // companion1 and companion2 are two different values from 1 to 3, since the upper
                // bound of Next is exclusive and the do-while redraws until they differ. j walks
                // positions 1–54 of each deck, popping once per position, and j % 4 picks
                // positions within each block of four.
                numberOfDecks = 3;
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 
                companion2 = companion1;
                do
                {
                    companion2 = new System.Random().Next(1, 4);
                }
                while (companion2 == companion1);

                for (int i = 0; i < numberOfDecks; i++)     //3 decks 
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 4)
                        {
                            // For decks 0 and 1, this keeps the two positions in 1–4 whose
                            // remainder is not a companion, and remainder 0 is always one of them.
                            // Deck 2 (i > 1) keeps none.
                            if (j % 4 == companion1 || j % 4 == companion2 || i > 1)
                                this.skipThroughDeck(decks[i], 1);
                            else
                                this.addFromDeck(cards, decks[i], 1);
                        }
                        else if (j > 4 && j <= 24)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 24 && j <= 32)
                        {
                            // Positions 25–32 hold each remainder twice, so two companions keep 4
                            // cards per deck. Over the whole loop, decks 0 and 1 keep 12 each and
                            // deck 2 keeps 8, for 32 cards.
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 32 && j <= 44)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 44 && j <= 48)
                        {
                            if (j % 4 == companion1 || j % 4 == companion2 || i > 1)
                                this.skipThroughDeck(decks[i], 1);
                            else
                                this.addFromDeck(cards, decks[i], 1);
                        }
                        else if (j > 48 && j <= 52)
                        {
                            // Reverse of the rule above: the two non-companion positions of 49–52
                            // are kept.
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.skipThroughDeck(decks[i], 1);
                            else
                                this.addFromDeck(cards, decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.addFromDeck(cards, decks[i], 1);
                    }
                }
                break;
            case 29: //Golden Challenge #2 
                // Six decks, each keeping 4 companion positions from 25–32 and 2 non-companion
                // positions from 49–52, for 36 cards.
                numberOfDecks = 6;
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 
                companion2 = companion1;
                do
                {
                    companion2 = new System.Random().Next(1, 4);
                }
                while (companion2 == companion1);

                for (int i = 0; i < numberOfDecks; i++)     //6 decks 
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 24)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 24 && j <= 32)
                        {
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 32 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.skipThroughDeck(decks[i], 1);
                            else
                                this.addFromDeck(cards, decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
            case 30: //Golden Challenge #3 
                // Per deck 2 + 2 + 2 = 6 cards, for 36 over six decks.
                numberOfDecks = 6;
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 
                companion2 = companion1;
                do
                {
                    companion2 = new System.Random().Next(1, 4);
                }
                while (companion2 == companion1);

                for (int i = 0; i < numberOfDecks; i++)     //6 decks 
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 20)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 20 && j <= 24)
                        {
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 24 && j <= 36)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 36 && j <= 40)
                        {
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.skipThroughDeck(decks[i], 1);
                            else
                                this.addFromDeck(cards, decks[i], 1);
                        }
                        else if (j > 40 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.skipThroughDeck(decks[i], 1);
                            else
                                this.addFromDeck(cards, decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
            case 31: //Golden Challenge #4 
                // Per deck 4 from 29–36 and 2 from 49–52, for 36 in total.
                numberOfDecks = 6;
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 

                companion2 = companion1;
                do
                {
                    companion2 = new System.Random().Next(1, 4);
                }
                while (companion2 == companion1);

                for (int i = 0; i < numberOfDecks; i++)     //6 decks 
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 28)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 28 && j <= 36)
                        {
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 36 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1 || j % 4 == companion2)
                                this.skipThroughDeck(decks[i], 1);
                            else
                                this.addFromDeck(cards, decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
            case 32: //Golden Challenge #5 
                // Only one companion value is used. The 24 positions in 21–44 hold it six times,
                // plus once in 49–52, so each deck keeps 7 and five decks give 35.
                numberOfDecks = 5;
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 

                for (int i = 0; i < numberOfDecks; i++)     //5 decks 
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 20)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 20 && j <= 44)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 44 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
            case 33: //Golden Challenge #6 
                // Per deck 2 + 3 + 1 = 6, for 30 over five decks.
                numberOfDecks = 5;
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 

                for (int i = 0; i < numberOfDecks; i++)     //5 decks 
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 20)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 20 && j <= 28)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 28 && j <= 32)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 32 && j <= 44)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 44 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
            case 34: //Golden Challenge #7
                // Per deck 1 + 1 + 2 + 1 = 5, for 30 over six decks.
                numberOfDecks = 6;
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 

                for (int i = 0; i < numberOfDecks; i++)     //6 decks 
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 20)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 20 && j <= 24)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 24 && j <= 28)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 28 && j <= 32)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 32 && j <= 36)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 36 && j <= 44)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 44 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
            case 35: //Golden Challenge #8
                // Per deck 1 + 2 + 1 = 4, for 32 over eight decks.
                numberOfDecks = 8;
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 

                for (int i = 0; i < numberOfDecks; i++)     //8 decks 
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 20)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 20 && j <= 24)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 24 && j <= 36)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 36 && j <= 44)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 44 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
            case 36: //Quick-Fire Event 
                // Decks 0–2 give 4 cards twice each, and decks 3–5 give 4 each after 48 are
                // dropped: 36 cards, with six decks required.
                this.skipThroughDeck(decks[0], 20);
                this.skipThroughDeck(decks[1], 20);
                this.skipThroughDeck(decks[2], 20);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[1], 4);
                this.addFromDeck(cards, decks[2], 4);
                this.skipThroughDeck(decks[0], 24);
                this.skipThroughDeck(decks[1], 24);
                this.skipThroughDeck(decks[2], 24);
                this.addFromDeck(cards, decks[0], 4);
                this.addFromDeck(cards, decks[1], 4);
                this.addFromDeck(cards, decks[2], 4);
                this.skipThroughDeck(decks[3], 48);
                this.skipThroughDeck(decks[4], 48);
                this.skipThroughDeck(decks[5], 48);
                this.addFromDeck(cards, decks[3], 4);
                this.addFromDeck(cards, decks[4], 4);
                this.addFromDeck(cards, decks[5], 4);
                break;
            case 37: //Community Play Mode v1 
                // numberOfDecks comes from GameController.Instance.AllDecks, so decks needs at
                // least that many entries. Per deck, i < 3 keeps 9 cards, 3 ≤ i ≤ 5 keeps 7 and
                // later decks keep 3.
                numberOfDecks = GameController.Instance.AllDecks.Count();
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 

                for (int i = 0; i < numberOfDecks; i++)
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 4)
                        {
                            // Compares j itself rather than j % 4, so for decks below 6 exactly
                            // one of positions 1–3 is dropped and position 4 is always kept.
                            if (j == companion1 || i > 5)
                                this.skipThroughDeck(decks[i], 1);
                            else
                                this.addFromDeck(cards, decks[i], 1);
                        }
                        else if (j > 4 && j <= 24)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 24 && j <= 32)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 32 && j <= 44)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 44 && j <= 48)
                        {
                            if ((j % 4 == companion1) && i < 6)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                        {
                            if (i < 3)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                    }
                }
                break;
            case 38: //Community Play Mode v2 
                numberOfDecks = GameController.Instance.AllDecks.Count();
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 

                for (int i = 0; i < numberOfDecks; i++)
                {
                    // j runs to 55, but position 55 matches no branch and pops nothing, so each
                    // deck is still popped 54 times. Each deck keeps 2 + 1 = 3 cards.
                    for (int j = 1; j <= 55; j++)
                    {
                        if (j <= 24)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 24 && j <= 32)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 32 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
            default: //Community Play Mode v3
                // Used for any other level: per deck, 2 from 29–36 and 1 from 49–52.
                numberOfDecks = GameController.Instance.AllDecks.Count();
                companion1 = new System.Random().Next(1, 4);    // -- 1 is hearts, 2 is diamonds, 3 is spades 
                for (int i = 0; i < numberOfDecks; i++)
                {
                    for (int j = 1; j < 55; j++)
                    {
                        if (j <= 28)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 28 && j <= 36)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 36 && j <= 48)
                            this.skipThroughDeck(decks[i], 1);
                        else if (j > 48 && j <= 52)
                        {
                            if (j % 4 == companion1)
                                this.addFromDeck(cards, decks[i], 1);
                            else
                                this.skipThroughDeck(decks[i], 1);
                        }
                        else if (j > 52 && j <= 54)
                            this.skipThroughDeck(decks[i], 1);
                    }
                }
                break;
        }

        return cards;
    }
    private void addFromDeck(List<CardDef> cards, CardDeck deck, int total)
    {
        // Appends the next total pops in pop order; a total of 0 adds nothing.
        for (int i = 0; i < total; i++) {
            cards.Add(deck.Pop());
        }
    }
    private void skipThroughDeck(CardDeck deck, int total)
    {
        // Advances the deck by total pops and drops the cards.
        for (int i = 0; i < total; i++)
        {
            deck.Pop();
        }
    }

    /// <summary>
    /// Pairs a stack card with the stack holding it, for the King candidate list in AITurn.
    /// </summary>
    class CardAndCaravan
    {
        public CaravanCard Card;
        public CaravanStack Caravan;

        public CardAndCaravan(CaravanCard card, CaravanStack caravan)
        {
            Card = card;
            Caravan = caravan;
        }
    }

    /// <summary>
    /// Joker candidate for TestJoker. Count starts at 0 and ends as the number of opposing cards
    /// the joker would remove, or 0 when the candidate is ruled out.
    /// </summary>
    class JokerWeight
    {
        public CaravanCard Card;
        public CaravanStack Caravan;
        public int Count;

        public JokerWeight(CaravanCard card, CaravanStack caravan)
        {
            Card = card;
            Caravan = caravan;
        }
    }
}
