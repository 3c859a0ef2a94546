/*
 * Holds a player's draw pile as a list of CardDef whose last element is the top card. Reset fills
 * it from the deck builder's selection for the UI player, or from the AI deck builder over all
 * decks otherwise, then shuffles; Load replaces it without shuffling. Pop and Peek work from the
 * end of the list, and Refresh shows the top card and the remaining count after changes.
 * PopNewCard creates a card object under the deck, and DealOneCard and DealCards send such cards
 * to the player's hand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// Card deck with a simple Pop() function that returns null when empty
public class CaravanDeck : MonoBehaviour {
	
	public List<PlayingCardDeck> Decks;
	public CaravanPlayer Player;
	public List<CardDef> Cards {
		get { return m_cards; }
	}
	public CaravanCard CardPrefab;
	
	public Card TopCard;
	public TextMesh CountText;
	
	List<CardDef> m_cards;
	
	public void Load(List<CardDef> list){
		m_cards = list;
		Refresh();
	}

	public void Reset()	{
		// An empty selection makes even the UI player use the AI-built deck.
		if(!Player.IsUIPlayer || DeckBuilder.mSelectedCards.Count == 0){
			Decks = Player.Game.GetAllDecks().ToList();
		    // Every deck is rebuilt, reset and sorted before the AI builder picks from them.
		    foreach(CardDeck cd in Decks){
				cd.Initialize();
				cd.Reset();
				cd.SortByValue();
			}
			
			m_cards = Player.AIDeckBuilder(Decks);
		}else{
			// A copy, so popping cards never empties the static selection.
			m_cards = new List<CardDef>(DeckBuilder.mSelectedCards); 
		}
		Shuffle();
		Refresh();
	}
	
	/// <summary>
	/// Needs m_cards to be set by Load or Reset first.
	/// </summary>
	void Refresh(){
		CardDef c = Peek();
		if (c != null) {
			TopCard.gameObject.SetActive(true);
			TopCard.Definition = c;
			TopCard.Rebuild();
		}
		else {
			TopCard.gameObject.SetActive(false);
		}
		CountText.text = m_cards.Count.ToString();
	}
	
	public CaravanCard CreateCard(CardDef def){
		CaravanCard card = (CaravanCard)Instantiate(CardPrefab);
		card.Definition = def;
		card.TryBuild();
		return card;
	}
	
	public CaravanCard PopNewCard(){
		CardDef cardDef = Pop();
		if (cardDef != null) {
			CaravanCard newCard = CreateCard(cardDef);
			newCard.transform.SetParent(transform, false);
			// Offsets the new card 0.1 along its local z axis relative to the deck.
			newCard.transform.Translate(0, 0, 0.1f);
			
			Refresh();
			return newCard;
		}
		return null;
	}
    
    public CaravanCard DealOneCard(){
        CaravanCard card = PopNewCard();
        if(card != null) {
			GameController.Instance.PlayDeal();
            // The hand position is one past the current card count.
            Player.Hand.AddToHand(card, Player.Hand.CardCount + 1, Player.Game.DealFlyTime);
        }
        return card;
    }
	
	/// <summary>
	/// A coroutine; when the deck runs out, remaining iterations skip without waiting, so fewer
	/// than count cards are dealt. Every card gets count as its hand position.
	/// </summary>
	public IEnumerator DealCards(int count){
		for(int i = 0; i < count; i++){
			CaravanCard card = PopNewCard();
			if(card != null) {
				GameController.Instance.PlayDeal();
                Player.Hand.AddToHand(card, count, Player.Game.DealFlyTime);
                yield return new WaitForSeconds(Player.Game.DealWaitTime);
			}
		}
	}
	
	CardDef Pop() {
		int i = m_cards.Count - 1;
		if (i >= 0) {
			CardDef c = m_cards[i];
			m_cards.RemoveAt(i);
			return c;
		}
		else {
			return null;
		}
	}
	
	CardDef Peek() {
		int i = m_cards.Count - 1;
		if (i >= 0) {
			return m_cards[i];
		}
		else {
			return null;
		}
	}
	
	public void Shuffle(){
		CardDeck.Shuffle(m_cards);
	}
	
	public void SortByValue(){
		// Sorts highest value first, with equal values ordered by suit ascending.
		m_cards.Sort((CardDef cd1, CardDef cd2) => { int diff = cd2.GetValue().CompareTo(cd1.GetValue()); if(diff == 0) return cd1.GetSuit().CompareTo(cd2.GetSuit()); else return diff;});
	}
	
	public CardDef GetHighestCard(){
		CardDef highestCard = null;
		foreach(CardDef cd in m_cards){
			// Cards whose value falls outside 1 to 10 are skipped; returns null if none qualify,
			// and the first of equal values wins.
			if(cd.GetValue() >= 1 && cd.GetValue() <= 10){
				if(highestCard == null || cd.GetValue() > highestCard.GetValue() ){
					highestCard = cd;
				}
			}
		}
		
		return highestCard;
	}

	public CardDef GetLowestCard(){
		CardDef lowestCard = null;
		foreach(CardDef cd in m_cards){
			// Same filter as GetHighestCard, keeping the smallest value instead.
			if(cd.GetValue() >= 1 && cd.GetValue() <= 10){
				if(lowestCard == null || cd.GetValue() < lowestCard.GetValue() ){
					lowestCard = cd;
				}
			}
		}
		
		return lowestCard;
	}
}
