/*
 * Holds one caravan: a row of number cards parented under this object, each of which may carry
 * picture cards as its own children. A card is first checked with CanAddToCaravan or CanAddToCard,
 * then placed with AddToCaravan or AddToCard, either at once or by a fly animation. Placing a card
 * updates the shared running state: card count, last card, score and stack direction. LayoutHand
 * rebuilds count, last card and direction from the current children, for example after a jack
 * removes a card, and ReCalcScore rebuilds the score from the kings present. As a drag container
 * it lets the whole caravan be dragged to the discard pile, and as a drop target it accepts number
 * cards dragged from a CaravanHand.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public partial class CaravanStack : MonoBehaviour, IDropTarget, IDragContainer
{
    public CaravanPlayer Player;
    public TextMesh ScoreText;
    /// <summary>
    /// Reset to None whenever two equal numbers meet, here or in LayoutHand; GetAIDirection falls
    /// back on it while m_direction is None.
    /// </summary>
    public StackDirection m_AIDirection;
    public float VerticalSpacing = 0.8f;
    public float HorizontalSpacing = 0.35f;

    /// <summary>
    /// Direction set by the last two number cards and flipped by a queen; it is None with fewer
    /// than two cards or after two equal numbers.
    /// </summary>
    private StackDirection m_direction;
    private int m_cardCount;
    private int m_score;
    /// <summary>
    /// Most recently added number card; new cards are compared against it, and a queen may only be
    /// attached to it.
    /// </summary>
    private CaravanCard m_lastCard;

    /// <summary>
    /// isWon treats 1 as won and isLost treats -1 as lost; any other value means neither.
    /// </summary>
    public int WinLoseStatus = 0;
    // Methods
    public void LayoutHand()
    {
        // Rebuilds count, last card and both directions from the children in transform order,
        // moving each card into its slot; m_score is not touched here, and ReCalcScore rebuilds
        // it.
        m_cardCount = 0;
        m_lastCard = null;
        m_AIDirection = StackDirection.None;
        m_direction = StackDirection.None;
        Vector3 cardPosition;
        Quaternion cardRotation;
        foreach (CaravanCard card in GetCards())
        {
            // The slot index is taken before the increment and CardPosition after it, so the first
            // card gets slot 0 and CardPosition 1.
            this.getCardTransform(m_cardCount++, out cardPosition, out cardRotation);
            card.transform.position = transform.TransformPoint(cardPosition);
            card.transform.rotation = cardRotation;
            card.CardPosition = m_cardCount;
            if (m_lastCard != null)
            {
                // The direction comes from the step between neighbouring cards; for example 3 then
                // 7 gives Ascending, and 7 then 3 gives Descending.
                if (card.Number > m_lastCard.Number)
                {
                    m_direction = StackDirection.Ascending;
                }
                else
                {
                    if (card.Number < m_lastCard.Number)
                    {
                        m_direction = StackDirection.Descending;
                    }
                    else
                    {
                        m_direction = StackDirection.None;
                        m_AIDirection = StackDirection.None;
                    }
                }
                // Each queen on this card flips the direction, so two queens cancel out. The next
                // card recomputes the direction, so only queens on the last card shape the final
                // direction, which matches the rule in CanAddToCard.
                foreach (CaravanCard childCard in card.GetCards())
                {
                    if (childCard.Picture == PictureCards.Queen)
                    {
                        if (m_direction == StackDirection.Ascending)
                        {
                            m_direction = StackDirection.Descending;
                        }
                        else
                        {
                            if (m_direction == StackDirection.Descending)
                            {
                                m_direction = StackDirection.Ascending;
                            }
                        }
                    }
                }
            }
            m_lastCard = card;
        }
    }

    /// <summary>
    /// Falls back on m_AIDirection only while no direction is set.
    /// </summary>
    public StackDirection GetAIDirection()
    {
        if (m_direction == StackDirection.None)
        {
            return m_AIDirection;
        }
        return m_direction;
    }

    public StackDirection GetDirection()
    {
        return m_direction;
    }

    /// <summary>
    /// Only number cards are accepted. During Initial the caravan must be empty; otherwise the game
    /// must be Started. The total may not exceed 26: a score of 20 plus a 7 gives 27, which is
    /// rejected. The first card is always accepted once these checks pass.
    /// </summary>
    public bool CanAddToCaravan(CaravanCard card)
    {
        if (card.Picture != PictureCards.None)
        {
            return false;
        }
        if (Player.Game.State == CaravanGame.GameState.Initial)
        {
            if (m_cardCount != 0)
            {
                return false;
            }
        }
        else
        {
            if (Player.Game.State != CaravanGame.GameState.Started)
            {
                return false;
            }
        }
        if ((m_score + card.Number) > 26)
        {
            return false;
        }
        if (m_lastCard == null)
        {
            return true;
        }
        // The direction rule applies when a direction exists and the suit differs, or when the
        // number equals the last one; an equal number passes neither check and is rejected.
        // Example: last card 5 of hearts while ascending, a 3 of spades is refused but a 3 of
        // hearts is accepted.
        if (((m_direction != StackDirection.None) && (card.Suit != m_lastCard.Suit)) || (card.Number == m_lastCard.Number))
        {
            if ((m_direction == StackDirection.Ascending) && (card.Number > m_lastCard.Number))
            {
                return true;
            }
            return (m_direction == StackDirection.Descending) && (card.Number < m_lastCard.Number);
        }
        return true;
    }

    /// <summary>
    /// Any picture card may be attached while the game is Started; a queen also needs a set
    /// direction and may only go on the last number card.
    /// </summary>
    public bool CanAddToCard(CaravanCard stackCard, CaravanCard card)
    {
        return (((card.Picture != PictureCards.None) && (Player.Game.State == CaravanGame.GameState.Started)) && ((card.Picture != PictureCards.Queen) || ((m_direction != StackDirection.None) && (stackCard == m_lastCard))));
    }

    public void AddToCaravan(CaravanCard card, float flyTime)
    {
        this.AddToCaravan(card, flyTime, false);
    }

    /// <summary>
    /// The card goes into slot m_cardCount, placed instantly when loading or when flyTime is 0,
    /// otherwise flown there. Direction, last card, count and score are then updated in the same
    /// way LayoutHand would rebuild them.
    /// </summary>
    public void AddToCaravan(CaravanCard card, float flyTime, bool isLoading)
    {
        card.transform.SetParent(transform);
        Vector3 cardPosition;
        Quaternion cardRotation;
        this.getCardTransform(m_cardCount, out cardPosition, out cardRotation);
        if (isLoading || flyTime == 0.0f)
        {
            card.transform.position = transform.TransformPoint(cardPosition);
            card.transform.rotation = cardRotation;
        }
        else
        {
            card.SetFlyTarget(transform.TransformPoint(cardPosition), cardRotation, transform.localScale, new Vector3(0f, 0f, -1f), Quaternion.identity, flyTime);
        }
        if (m_lastCard != null)
        {
            if (card.Number > m_lastCard.Number)
            {
                m_direction = StackDirection.Ascending;
            }
            else
            {
                if (card.Number < m_lastCard.Number)
                {
                    m_direction = StackDirection.Descending;
                }
                else
                {
                    m_direction = StackDirection.None;
                    m_AIDirection = StackDirection.None;
                }
            }
        }
        else
        {
            // A first card leaves the caravan with no direction.
            m_direction = StackDirection.None;
        }
        m_lastCard = card;
        m_cardCount++;
        // CardScore starts at the face number; each king attached later doubles it.
        card.CardScore = card.Number;
        card.CardPosition = m_cardCount;
        m_score += card.Number;
        this.ScoreText.text = m_score.ToString();
    }

    public void AddToCard(CaravanCard stackCard, CaravanCard card, float flyTime)
    {
        this.AddToCard(stackCard, card, flyTime, false);
    }

    /// <summary>
    /// The card becomes a child of stackCard, so childCount already includes it. On a number card
    /// with no other children, it sits at x = 1 * 0.35 and z = -0.02, a little nearer the camera
    /// than its host. It is also tilted by a random angle of up to one degree.
    /// </summary>
    public void AddToCard(CaravanCard stackCard, CaravanCard card, float flyTime, bool isLoading)
    {
        card.transform.SetParent(stackCard.transform);
        int childCount = stackCard.transform.childCount;
        Vector3 position = new Vector3(childCount * HorizontalSpacing, 0f, -(childCount + 1) * 0.01f);
        Quaternion cardRotation = stackCard.transform.rotation * Quaternion.AngleAxis(Random.Range(-1f, 1f), Vector3.forward);
        if (isLoading || flyTime == 0.0f)
        {
            card.transform.position = stackCard.transform.TransformPoint(position);
            card.transform.rotation = cardRotation;
        }
        else
        {
            card.SetFlyTarget(stackCard.transform.TransformPoint(position), cardRotation, stackCard.transform.localScale, new Vector3(0f, 0f, -1f), Quaternion.identity, flyTime);
        }
        switch (card.Picture)
        {
            // Adding the current CardScore and then doubling it keeps the total in step. A 4 with
            // its first king adds 4 to the score and CardScore becomes 8; a second king adds 8
            // more and CardScore becomes 16.
            case PictureCards.King:
                m_score += stackCard.CardScore;
                this.ScoreText.text = m_score.ToString();
                stackCard.CardScore *= 2;
                break;

            // A queen flips the direction; None stays None.
            case PictureCards.Queen:
                if (m_direction == StackDirection.Ascending)
                {
                    m_direction = StackDirection.Descending;
                }
                else if (m_direction == StackDirection.Descending)
                {
                    m_direction = StackDirection.Ascending;
                }
                break;

            // During loading the jack is only placed and the card is not removed.
            case PictureCards.Jack:
                if (!isLoading)
                {
                    this.RemoveCard(stackCard, flyTime);
                }
                break;

            // The joker's effect is passed to Player.PlayJoker, and it is skipped while loading.
            case PictureCards.Joker:
                if (!isLoading)
                {
                    Player.PlayJoker(stackCard);
                }
                break;
        }
    }

    /// <summary>
    /// Waits jackFlyTime when the UI player is current, otherwise 1 s. It then schedules a relayout
    /// and sends the attached cards to the discard pile from last to first, 0.1 s apart, with
    /// stackCard itself sent last.
    /// </summary>
    public IEnumerator RemoveCardAnimation(float jackFlyTime, CaravanCard stackCard)
    {
        CardBin bin = Player.Game.DiscardPile;

        if (Player.Game.isUIPlayerCurrent())
        {
            yield return new WaitForSeconds(jackFlyTime);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }
        CaravanCard[] cards = stackCard.GetCards();

        // The wait is 0.1 s per attached card plus 0.1 s, capped at 0.4 s: 2 cards give 0.3 s, and
        // 5 cards give 0.6 s, which is capped to 0.4 s.
        float layoutWaitTime = cards.Length * 0.10f + 0.10f;
        if (layoutWaitTime > 0.40f)
        {
            layoutWaitTime = 0.40f;
        }
        StartCoroutine(AsyncLayout(layoutWaitTime));

        for (int i = cards.Length - 1; i >= 0; i--)
        {
            bin.AddToBin(cards[i], 0.3f);
            yield return new WaitForSeconds(0.10f);
        }
        bin.AddToBin(stackCard, 0.3f);
    }

    private IEnumerator AsyncLayout(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.LayoutHand();

    }

    /// <summary>
    /// Score and count change at once. Unparenting stackCard before the animation keeps it out of
    /// GetCards, and so out of the later LayoutHand.
    /// </summary>
    public void RemoveCard(CaravanCard stackCard, float flyTime)
    {
        m_score -= stackCard.CardScore;
        this.ScoreText.text = m_score.ToString();
        stackCard.transform.SetParent(null);
        m_cardCount--;
        StartCoroutine(RemoveCardAnimation(flyTime, stackCard));
    }

    /// <summary>
    /// Only direct children are collected, so picture cards, which are children of the number
    /// cards, are not included.
    /// </summary>
    public CaravanCard[] GetCards()
    {
        List<CaravanCard> list = new List<CaravanCard>();
        foreach (Transform child in transform)
        {
            CaravanCard card = child.GetComponent<CaravanCard>();
            if (card != null)
            {
                list.Add(card);
            }
        }
        return list.ToArray();
    }

    // Properties
    public int CardCount
    {
        get
        {
            return m_cardCount;
        }
    }

    public int Score
    {
        get
        {
            return m_score;
        }
    }

    /// <summary>
    /// Sold means a total from 21 to 26 inclusive.
    /// </summary>
    public bool isSold()
    {
        return (m_score >= 21 && m_score <= 26);
    }
    public bool isOver()
    {
        return (m_score > 26);
    }

    public bool isWon()
    {
        return (WinLoseStatus == 1);
    }

    public bool isLost()
    {
        return (WinLoseStatus == -1);
    }

    public void Clear()
    {
        Clear(false);
    }

    /// <summary>
    /// When not discarding, the cards are destroyed here. When discarding, the caller has already
    /// handed them to the discard pile, and the move is recorded in LastMove. Both paths reset
    /// every piece of running state and the score text.
    /// </summary>
    private void Clear(bool discarding)
    {
        if (!discarding)
        {
            CaravanCard[] cards = GetCards();
            foreach (CaravanCard card in cards)
            {
                Destroy(card.gameObject);
            }
        }
        else
        {
            Player.Game.LastMove = CaravanGame.MoveInfo.DiscardCaravan(Player, this);
        }
        m_lastCard = null;
        m_cardCount = 0;
        m_score = 0;
        m_AIDirection = StackDirection.None;
        m_direction = StackDirection.None;
        this.ScoreText.text = m_score.ToString();
    }

    // IDropTarget implementations
    public void Drop(DragInfo info)
    {
        // The card is passed to the hand's PlayCard with flyTime 0, so it is placed without
        // flying; CanDrop has already made sure the source holds a CaravanHand.
        info.fromContainer.GetComponent<CaravanHand>().PlayCard(this, info.dragObject.GetComponent<CaravanCard>(), 0f);
    }

    /// <summary>
    /// Only the UI player may drop, only a CaravanCard, and only one dragged out of a CaravanHand.
    /// </summary>
    public bool CanDrop(DragInfo info)
    {
        CaravanCard card = info.dragObject.GetComponent<CaravanCard>();
        if (((card != null) && Player.IsUIPlayer) && (info.fromContainer != null) && (info.fromContainer.GetComponent<CaravanHand>() != null))
        {
            return this.CanAddToCaravan(card);
        }
        return false;
    }

    /// <summary>
    /// Every other card of the caravan is added to the extra drag objects, so the whole caravan
    /// moves with the one grabbed.
    /// </summary>
    public void BeginDrag(DragInfo info)
    {
        Player.Game.ShowDiscardPile();
        CaravanCard[] cards = GetCards();
        if (cards.Length > 0)
        {
            if (info.extraDragObjects == null)
            {
                info.extraDragObjects = new List<GameObject>();
            }
            foreach (CaravanCard card in cards)
            {
                if (card.transform != info.dragObject.transform)
                {
                    info.extraDragObjects.Add(card.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Each number card goes to the bin together with its attached children. Clear(true) then
    /// resets the state without destroying anything, because AddToBin already destroys each card
    /// after its flight.
    /// </summary>
    public void Discard()
    {
        CardBin bin = Player.Game.DiscardPile;
        CaravanCard[] cards = GetCards();
        foreach (CaravanCard card in cards)
        {
            bin.AddToBin(card, 0.3f);
        }
        Clear(true);
    }

    /// <summary>
    /// AddToBin unparents the card at once, so GetCards no longer counts it and the caravan is
    /// cleared as soon as its last card leaves.
    /// </summary>
    public void DiscardCard(CaravanCard card)
    {
        Player.Game.DiscardPile.AddToBin(card, 0.3f);
        if (GetCards().Length == 0)
        {
            Clear();
        }
    }

    public bool CanDrag(GameObject obj)
    {
        return ((Player.CanDrag && (Player.Game.State == CaravanGame.GameState.Started)));
    }

    /// <summary>
    /// The caravan was dragged onto a target, so its state is cleared as discarded and the turn
    /// ends.
    /// </summary>
    public void Dropped(DragInfo info, GameObject target)
    {
        Player.Game.HideDiscardPile();
        Clear(true);
        Player.PlayerTurnFinished();
    }

    public void CancelDrag(DragInfo info)
    {
        Player.Game.HideDiscardPile();
    }

    /// <summary>
    /// Each number card scores its face value doubled once per attached king: a 5 with two kings
    /// scores 20.
    /// </summary>
    public void ReCalcScore()
    {
        int totalScore = 0;
        CaravanCard[] caravanCards = this.GetCards();
        foreach (CaravanCard stackCard in caravanCards)
        {
            stackCard.CardScore = stackCard.Number;
            CaravanCard[] cards = stackCard.GetCards();

            foreach (CaravanCard card in cards)
            {
                if (card.Picture == PictureCards.King)
                {
                    stackCard.CardScore *= 2;
                }
            }
            totalScore += stackCard.CardScore;
        }
        m_score = totalScore;
        ScoreText.text = totalScore.ToString();
    }

    public CaravanCard GetLastCard()
    {
        return m_lastCard;
    }

}
