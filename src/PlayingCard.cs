/*
 * Turns card codes of the form deck-rank-suit into PlayingCardInfo and exposes the decoded parts
 * on a card object. Each property decodes Definition.Tag on first use and caches it, using a null
 * Deck as the sign that nothing is cached. GetCardInfo finds the deck by matching the first part
 * of the code against every deck of GameController. PlayingCardInfo's constructor builds codes in
 * the same form, so CardDefFromCode can turn a stored code back into a drawable definition.
 */
using UnityEngine;
using System;

// Card codes are plain strings, but having a different name is easier to understand
using CardCode = System.String;

// A card object
public class PlayingCard : Card {
    // The decoded info of this card
    PlayingCardInfo mInfo;

    // Deck of origin
    public PlayingCardDeck Deck {
        // If the tag matches no deck, Deck stays null and decoding repeats on every access.
        get {
            if (mInfo.Deck == null)
                mInfo = GetCardInfo(Definition.Tag);
            return mInfo.Deck;
        }
    }

    // Suit number
    public CardSuits Suit {
        get {
            if (mInfo.Deck == null)
                mInfo = GetCardInfo(Definition.Tag);
            return mInfo.Suit;
        }
    }

    public PictureCards Picture {
        get {
            if (mInfo.Deck == null)
                mInfo = GetCardInfo(Definition.Tag);
            return mInfo.Picture;
        }
    }

    public int Number {
        get {
            if (mInfo.Deck == null)
                mInfo = GetCardInfo(Definition.Tag);
            return mInfo.Number;
        }
    }

    // Gets a drawable card def from a card code
    public static CardDef CardDefFromCode(CardCode storeCode){
        PlayingCardInfo info = GetCardInfo(storeCode);

        // Unknown or malformed codes give null.
        if(info.Deck != null){
            return info.Deck.CreateCardDef(info);
        }
        return null;
    }

    // Decodes a card code into a card info
    public static PlayingCardInfo GetCardInfo(CardCode storeCode) {
        PlayingCardInfo info = new PlayingCardInfo();
        info.StoreCode = storeCode;
        // E.g. "deck-7-hearts" splits into deck, 7 and hearts; a deck code that itself contains
        // '-' can never match.
        string[] param = storeCode.Split('-');
        // A code without '-' returns info with a null Deck.
        if (param.Length > 1) {
            foreach (PlayingCardDeck deck in GameController.Instance.AllDecks) {
                if (deck.StoreCode == param[0]) {
                    info.Deck = deck;

                    if (param[1] == "jack") {
                        info.Picture = PictureCards.Jack;
                    }
                    else if (param[1] == "queen") {
                        info.Picture = PictureCards.Queen;
                    }
                    else if (param[1] == "king") {
                        info.Picture = PictureCards.King;
                    }
                    else if (param[1] == "joker") {
                        info.Picture = PictureCards.Joker;
                    }
                    else {
                        info.Picture = PictureCards.None;
                        if(param[1] == "ace"){
                            info.Number = 1;
                        }
                        else{
                            // int.Parse throws on anything that is not a number or one of the
                            // names above.
                            info.Number = int.Parse(param[1]);
                        }
                    }
                    // Suits parse case-insensitively, and Enum.Parse throws on an unknown name; a
                    // joker's third part only marks the alternate joker and its suit stays None.
                    if (param.Length > 2) {
                        if(info.Picture != PictureCards.Joker){
                            info.Suit = (CardSuits)Enum.Parse(typeof(CardSuits), param[2], true);
                        }
                        else if(param[2] == "alt"){
                            info.Alternate = true;
                        }
                    }
                    
                    // The first deck with a matching code wins.
                    return info;
                }
            }
        }
        
        return info;
    }
}

public struct PlayingCardInfo {
    public PlayingCardDeck Deck;
    public CardSuits Suit;
    public PictureCards Picture;
    public int Number;
	public bool Alternate;
    public string StoreCode;

    public PlayingCardInfo(PlayingCardDeck deck, PictureCards picture, CardSuits suit, int number, bool alternate) {
        Deck = deck;
        Suit = suit;
        Picture = picture;
        Number = number;
		Alternate = alternate;
        // Lowercased so codes match what GetCardInfo parses case-insensitively.
        string suitDesc = Suit.ToString().ToLower();

        switch (Picture) {
            case PictureCards.Joker:
                if(alternate){
                    StoreCode = deck.StoreCode + "-joker-alt";
                }
                else{
                    StoreCode = deck.StoreCode + "-joker";
                }
                break;
            case PictureCards.None:
                // A number of 1 is written as "ace", matching the decoding in GetCardInfo.
                if (Number == 1) {
                    StoreCode = deck.StoreCode + "-ace-" + suitDesc;
                }
                else {
                    StoreCode = deck.StoreCode + "-" + Number.ToString() + "-" + suitDesc;
                }
                break;
            default:
                // E.g. King of Spades gives "-king-spades" after the deck code.
                StoreCode = deck.StoreCode + "-" + Picture.ToString().ToLower() + "-" + suitDesc;
                break;
        }
    }
}

// Card suites; not a flag enum
public enum CardSuits {
    /// <summary>
    /// None is the zero default, and jokers use it.
    /// </summary>
    None,
    Hearts, // = 1; for clarity
    Clubs, // = 2;
    Diamonds, // = 3;
    Spades // = 4;
}
// Pictures on the cards; not a flag enum
public enum PictureCards {
    None,
    Jack,
    Queen,
    King,
    Joker
}
