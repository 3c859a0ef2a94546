using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Art placeholders of the card kit: the art itself is not here, so they carry nothing.
public class CardAtlas { }
public class CardStock { }

// One entry of a deck: Count copies of a card.
[System.Serializable]
public class DeckItem
{
    public int Count;
    public CardDef Card;
}

// A deck of card definitions: the items it is made of, and the live cards drawn from the top
// (the end of the list).
public class CardDeck : MonoBehaviour
{
    public CardAtlas Atlas;
    public CardStock Stock;
    public DeckItem[] m_itemList;

    List<CardDef> m_cards = new List<CardDef>();

    // Fills the item list; a plain deck keeps the items it was given.
    public virtual void Initialize()
    {
        if (m_itemList == null)
            m_itemList = new DeckItem[0];
    }

    // Rebuilds the live cards from the items, Count copies each, in item order.
    public void Reset()
    {
        m_cards.Clear();
        foreach (DeckItem item in m_itemList)
            for (int i = 0; i < item.Count; i++)
                m_cards.Add(item.Card);
    }

    // Low to high by value, then by suit; equal cards keep their order. Pop takes the highest.
    public void SortByValue()
    {
        m_cards = m_cards.OrderBy(c => c.GetValue()).ThenBy(c => c.GetSuit()).ToList();
    }

    // The top card, taken off the deck; null when empty.
    public CardDef Pop()
    {
        int i = m_cards.Count - 1;
        if (i < 0)
            return null;
        CardDef card = m_cards[i];
        m_cards.RemoveAt(i);
        return card;
    }

    // Fisher-Yates shuffle in place.
    public static void Shuffle<T>(List<T> list)
    {
        for (int n = list.Count - 1; n > 0; n--)
        {
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
