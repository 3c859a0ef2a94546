/*
 * A deck that builds a full card set: four suits of ace to 10 plus Jack, Queen and King, with two
 * jokers added when UseJokers is set. Initialize turns each card into a DeckItem of count one
 * through CreateCardDef and stores them in m_itemList. CreateCardDef picks sprite names, color and
 * value from a PlayingCardInfo and tags the result with its code so PlayingCard can decode it
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

using CardCode = System.String;

/*
 * Deck of cards unique to a game.
 * Jokers are not arranged.
 */
public class PlayingCardDeck : CardDeck {

    // Name of this deck
    public string Name;
    // The code used to recognize which deck a card belongs to
    public CardCode StoreCode;
    // Whether to add jokers
    public bool UseJokers = true;
    
    public Color RedSuitColor = new Color(200, 0, 0);

    // Creates item list for this deck
    public override void Initialize() {
        PlayingCardInfo[] infoList = GetAllCards();
        m_itemList = new DeckItem[infoList.Length];
        for (int i = 0; i < infoList.Length; ++i) {
            DeckItem item = new DeckItem();
            item.Count = 1;
            item.Card = CreateCardDef(infoList[i]);
            m_itemList[i] = item;
        }
    }
    // Returns a list of all possible cards in this deck
    public PlayingCardInfo[] GetAllCards() {
        List<PlayingCardInfo> list = new List<PlayingCardInfo>();
        // j runs 1 to 4, cast to Hearts through Spades; i runs 1 to 13, where 11 to 13 become
        // pictures and 1 to 10 number cards, giving 52 cards.
        for (int j = 1; j < 5; ++j) {
            for (int i = 1; i < 14; ++i) {
                switch(i){
                    case 11: // Jack
                        list.Add(CreatePictureCard(PictureCards.Jack, (CardSuits)j));
                        break;
                    case 12: // Queen
                        list.Add(CreatePictureCard(PictureCards.Queen, (CardSuits)j));
                        break;
                    case 13: // King
                        list.Add(CreatePictureCard(PictureCards.King,(CardSuits)j));
                        break;
                    default:
                        list.Add(CreateNumberCard(i, (CardSuits)j));
                        break;
                }
            }
        }
        // One plain and one alternate joker.
        if (UseJokers) {
            list.Add(CreateJoker(false));
            list.Add(CreateJoker(true));
        }
        return list.ToArray();
    }
    // Creates a card info
    public PlayingCardInfo CreateNumberCard(int number, CardSuits suit) {
        return new PlayingCardInfo(this, PictureCards.None, suit, number, false);
    }
    // Creates a card info
    public PlayingCardInfo CreatePictureCard(PictureCards picture, CardSuits suit) {
        // Picture cards carry Number 0.
        return new PlayingCardInfo(this, picture, suit, 0, false);
    }
    // Creates a card info
    public PlayingCardInfo CreateJoker(bool alt) {
        // Jokers have no suit.
        return new PlayingCardInfo(this, PictureCards.Joker, CardSuits.None, 0, alt);
    }

    // Creates a drawable card def from a card info
    public CardDef CreateCardDef(PlayingCardInfo info) {
        CardDef card = null;

        Color number_color = Color.black;
        // Hearts and diamonds use the red color; others stay black.
        if (info.Suit == CardSuits.Hearts || info.Suit == CardSuits.Diamonds) {
            number_color = RedSuitColor;
        }
        string suittext = info.Suit.ToString().ToLower();
        string numbertext;
        if(info.Picture == PictureCards.None){
            if (info.Number == 1) {
                numbertext = "ace";
            }
            else {
                numbertext = info.Number.ToString();
            }
        }
        else{
            numbertext = info.Picture.ToString().ToLower();
   
        }
        switch (info.Picture) {
            case PictureCards.None:
                // E.g. the ace of hearts uses "text-ace" and "hearts-suit" with a value of 1.
                card = new CardDef(Atlas,
                    Stock,
                    "text-" + numbertext,
                    number_color,
                    suittext + "-suit",
                    info.Number
                );
                break;

            case PictureCards.Joker:
                if(info.Alternate){
                    // Jokers have value 0 and no suit sprite; the alternate one uses the
                    // "joker-bw" picture.
                    card = new CardDef(Atlas, Stock, "text-joker", Color.black, null, 0, "joker-bw", true);
                }
                else{
                    card = new CardDef(Atlas, Stock, "text-joker", Color.black, null, 0, "joker-color", true);
                }
                break;

            default:
                // Picture cards have value 0 and a face sprite such as "spades-king".
                card = new CardDef(Atlas,
                    Stock,
                    "text-" + numbertext,
                    number_color,
                    suittext + "-suit",
                    0,
                    suittext + "-" + numbertext,
                    true
                );
                break;
        }
        // The tag holds the code that PlayingCard decodes back into deck, suit and rank.
        card.Tag = info.StoreCode;
        return card;
    }
}
