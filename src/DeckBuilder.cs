/*
 * Deck-building screen: each definition in the static mAllCards is shown twice, in a top row at
 * AllCardsPos and a face-down row at SelectedCardsPos. The static mSelectedCards list holds the
 * selection. Selecting a card in either row toggles its definition and flips both the card and its
 * twin in the other row, so the two rows stay in agreement. Because both lists are static, a
 * rebuild by RefreshDeckBuilder shows the existing selection again as flipped cards. The total
 * turns yellow at 30 or more, and Play only continues with at least 30 selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DeckBuilder : MonoBehaviour
{
    public float cardSpacing = 0.70f;

    public CardDeck intialDeck;
    public static CardDeck Deck;

    public GameObject AllCardsPos;
    public GameObject SelectedCardsPos;


    public Button AllButton, RandomButton;
    public Text TotalText;
    public Button NoneButton, PlayButton;

    private List<BuilderCard> mAllCardsTop = new List<BuilderCard>();
    private List<BuilderCard> mAllCardsBottom = new List<BuilderCard>();
    public static List<CardDef> mAllCards = new List<CardDef>();
    public static List<CardDef> mSelectedCards = new List<CardDef>();


    Vector3 flipCard = new Vector3(0, 180, 0);

    /// <summary>
    /// Number of definitions; used for the scroll boundary and for random selection.
    /// </summary>
    private static int totalCards = 0;
    void Start()
    {
        this.TotalText.color = Color.red;
        totalCards = mAllCards.Count;
        this.StartDeckBuilder();
        GameController.Instance.PlayShuffle();
    }


    public void RefreshDeckBuilder()
    {
        foreach (BuilderCard card in mAllCardsTop)
        {
            Destroy(card.gameObject);
        }
        mAllCardsTop.Clear();
        foreach (BuilderCard card in mAllCardsBottom)
        {
            Destroy(card.gameObject);
        }
        mAllCardsBottom.Clear();
        totalCards = mAllCards.Count;
        this.StartDeckBuilder();
    }


    private void StartDeckBuilder()
    {
        foreach (CardDef card in mAllCards)
        {
            this.AddCard(card, this.AllCardsPos, false, mAllCardsTop);
            this.AddCard(card, this.SelectedCardsPos, true, mAllCardsBottom);
        }
    }

    /// <summary>
    /// Each card starts at its row's origin and flies out over 1.5 s to a spot set by its index in
    /// the row. The third card (index 2), with spacing 0.7, ends 1.4 to the right and at z =
    /// -0.002, so later cards draw in front. A small random vertical jitter is added to each card.
    /// </summary>
    private void AddCard(CardDef cardDef, GameObject position, bool faceDown, List<BuilderCard> deck)
    {
        GameObject card = new GameObject();
        card.name = "Card";
        BuilderCard builderCard = card.AddComponent<BuilderCard>();
        builderCard.deckBuilder = this;
        builderCard.topDeck = deck == mAllCardsTop;
        builderCard.Definition = cardDef;
        card.transform.parent = position.transform;
        builderCard.TryBuild();
        card.AddComponent<BoxCollider>();
        float xCoord = position.transform.position.x + deck.Count * this.cardSpacing;
        float yCoord = position.transform.position.y + Random.Range(-0.1f, 0.1f);
        float zCoord = deck.Count * -0.001f;
        deck.Add(builderCard);
        Vector3 orgPosition = position.transform.position;
        builderCard.transform.position = orgPosition;
        // Cards already selected fly in with their face state inverted and are marked as selected.
        if (mSelectedCards.Contains(cardDef))
        {
            builderCard.SetFlyTarget(orgPosition, new Vector3(xCoord, yCoord, zCoord), 1.5f, !faceDown);
            builderCard.selected = true;
        }
        else
        {
            builderCard.SetFlyTarget(orgPosition, new Vector3(xCoord, yCoord, zCoord), 1.5f, faceDown);
        }
        DisplaySelectedTotal();
    }
    /// <summary>
    /// With 40 cards this gives 40 * 0.7 - 14.2 = 13.8.
    /// </summary>
    public float GetXBoundry()
    {
        return totalCards * cardSpacing - 14.2f;
    }

    /// <summary>
    /// Toggles the definition in the selection, flips the clicked card, and flips its twin in the
    /// other row, found with Definition.Equals.
    /// </summary>
    public void SelectCard(BuilderCard card)
    {
        if (mSelectedCards.Contains(card.Definition))
        {
            mSelectedCards.Remove(card.Definition);
        }
        else
        {
            mSelectedCards.Add(card.Definition);
        }
        card.transform.Rotate(flipCard);
        card.selected = !card.selected;
        if (card.topDeck)
        {

            BuilderCard bottomCard = mAllCardsBottom.Find((BuilderCard i) => i.Definition.Equals(card.Definition));
            if (bottomCard != null)
            {
                this.FlipCard(bottomCard);
            }
        }
        else
        {

            BuilderCard topCard = mAllCardsTop.Find((BuilderCard i) => i.Definition.Equals(card.Definition));
            if (topCard != null)
            {
                this.FlipCard(topCard);
            }
        }
        this.DisplaySelectedTotal();
    }

    public void PlayCardSound()
    {
        GameController.Instance.PlaySlide();
    }

    private void FlipCard(BuilderCard builderCard)
    {
        builderCard.transform.Rotate(flipCard);
        builderCard.selected = !builderCard.selected;
    }

    private void DisplaySelectedTotal()
    {
        this.TotalText.text = mSelectedCards.Count + "";
        // Parses the count just written: below 30 it is shown red, otherwise yellow.
        if (int.Parse(this.TotalText.text) < 30)
        {
            this.TotalText.color = Color.red;
        }
        else
        {
            this.TotalText.color = Color.yellow;
        }
    }

    /// <summary>
    /// The list is rebuilt from the top row, so each definition appears once; only cards not yet
    /// selected are flipped.
    /// </summary>
    public void SelectAll()
    {
        mSelectedCards.Clear();
        foreach (BuilderCard card in mAllCardsTop)
        {
            mSelectedCards.Add(card.Definition);
            if (!card.selected)
            {
                this.FlipCard(card);
            }
        }

        foreach (BuilderCard card in mAllCardsBottom)
        {
            if (!card.selected)
            {
                this.FlipCard(card);
            }
        }
        this.DisplaySelectedTotal();
        GameController.Instance.PlaySlide();
    }

    public void SelectRandom()
    {
        this.SelectNone();
        // Picks between 30 and all cards inclusive; with fewer than 30 cards, all of them.
        int randomSize = Random.Range(Mathf.Min(30, totalCards), totalCards + 1);

        int count = 0;
        // Random indices are drawn until randomSize distinct definitions are chosen; a draw that
        // is already selected is skipped without counting. SelectCard also flips each card's twin
        // in the bottom row.
        while (count < randomSize)
        {
            int randomIndex = Random.Range(0, totalCards);
            BuilderCard randomCard = mAllCardsTop[randomIndex];
            if (!mSelectedCards.Contains(randomCard.Definition))
            {
                this.SelectCard(randomCard);
                count++;
            }
        }
    }

    public void SelectNone()
    {
        mSelectedCards.Clear();
        foreach (BuilderCard card in mAllCardsTop)
        {
            if (card.selected)
            {
                this.FlipCard(card);
            }
        }
        foreach (BuilderCard card in mAllCardsBottom)
        {
            if (card.selected)
            {
                this.FlipCard(card);
            }
        }
        this.DisplaySelectedTotal();
        GameController.Instance.PlaySlide();
    }

    public void Play()
    {

        // At least 30 cards are needed to save and continue; otherwise only the bad-click sound
        // plays.
        if (mSelectedCards.Count > 29)
        {
            GameController.Instance.SaveSelected();
            GameController.Instance.ShowPlay();
        }
        else
        {
            GameController.Instance.PlayBadClick();
        }
    }
}
