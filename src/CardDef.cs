using UnityEngine;
using System;

// How a card face is laid out: a number card shows its symbol, a picture card an image.
public enum CardPattern
{
    Number,
    Picture
}

// The drawable definition of a card: what its face is made of, its value and its tag (the store
// code). Definitions are compared by reference: each owned copy is its own definition.
public class CardDef
{
    public CardAtlas Atlas;
    public CardStock Stock;
    public string Text;
    public Color TextColor;
    public string Symbol;
    public string Image;
    public bool FullImage;
    public string Tag;

    int m_value;

    public CardDef(CardAtlas atlas, CardStock stock, string text, Color textColor, string symbol, int value)
    {
        Atlas = atlas;
        Stock = stock;
        Text = text;
        TextColor = textColor;
        Symbol = symbol;
        m_value = value;
    }

    public CardDef(CardAtlas atlas, CardStock stock, string text, Color textColor, string symbol, int value, string image, bool fullImage)
        : this(atlas, stock, text, textColor, symbol, value)
    {
        Image = image;
        FullImage = fullImage;
    }

    public CardPattern Pattern
    {
        get { return string.IsNullOrEmpty(Image) ? CardPattern.Number : CardPattern.Picture; }
    }

    public int GetValue()
    {
        return m_value;
    }

    // The suit that the symbol names ("hearts-suit" is Hearts); None without a symbol.
    public CardSuits GetSuit()
    {
        CardSuits suit;
        if (Symbol != null && Enum.TryParse(Symbol.Split('-')[0], true, out suit))
            return suit;
        return CardSuits.None;
    }
}
