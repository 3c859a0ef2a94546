/*
 * Checks card codes both ways. Every card of every deck that the controller lists must have its
 * own store code. Decoding that code must give back the same deck, picture, suit, number and
 * alternate flag, and a card definition tagged with the code. A second test feeds hand-typed
 * codes, some of them malformed, to the two decoders.
 */
using System;
using System.Collections.Generic;
using Xunit;
using static World;

// PlayingCard and PlayingCardInfo: the card codes that the store, the saved selection and saved
// games use.
public class CardCodeTests
{
    [Fact]
    public void EveryCodeOfEveryDeckIsUniqueAndDecodesToTheSameCard()
    {
        using var w = new World();
        // One set spans all decks, so a code shared by two decks also fails its Add, and the code
        // itself becomes the failure message.
        var seen = new HashSet<string>();
        foreach (var deck in Controller.AllDecks)
            foreach (var info in deck.GetAllCards())
            {
                Assert.True(seen.Add(info.StoreCode), info.StoreCode);
                var back = PlayingCard.GetCardInfo(info.StoreCode);
                Assert.Same(deck, back.Deck);
                Assert.Equal((info.Picture, info.Suit, info.Number, info.Alternate), (back.Picture, back.Suit, back.Number, back.Alternate));
                var def = PlayingCard.CardDefFromCode(info.StoreCode);
                Assert.Equal(info.StoreCode, def.Tag);
                // A definition's value is the card's number for number cards and 0 for any picture
                // card, jokers included.
                Assert.Equal(info.Picture == PictureCards.None ? info.Number : 0, def.GetValue());
            }
        // 8 decks of 54 cards make 432, so every listed card was counted exactly once.
        Assert.Equal(8 * 54, seen.Count);
        Assert.Contains("red-ace-spades", seen);
        Assert.Contains("red-joker", seen);
        Assert.Contains("red-joker-alt", seen);
    }

    [Fact]
    public void HandWrittenCodesDecodeAndBadOnesFail()
    {
        using var w = new World();
        // The suit is accepted here with a capital letter, while the generated codes are all lower
        // case.
        var ace = PlayingCard.GetCardInfo("red-ace-Spades");
        Assert.Equal((PictureCards.None, 1, CardSuits.Spades), (ace.Picture, ace.Number, ace.Suit));
        var joker = PlayingCard.GetCardInfo("red-joker");
        Assert.Equal((PictureCards.Joker, CardSuits.None, false), (joker.Picture, joker.Suit, joker.Alternate));
        Assert.True(PlayingCard.GetCardInfo("red-joker-alt").Alternate);
        // CardDefFromCode answers null for an unknown deck name or a code with no number and suit.
        // GetCardInfo instead throws: FormatException for a number part it can't read,
        // ArgumentException for an unknown suit.
        Assert.Null(PlayingCard.CardDefFromCode("teal-7-hearts"));
        Assert.Null(PlayingCard.CardDefFromCode("blue"));
        Assert.Throws<FormatException>(() => PlayingCard.GetCardInfo("blue-eleven-hearts"));
        Assert.Throws<ArgumentException>(() => PlayingCard.GetCardInfo("blue-7-stars"));
    }
}
