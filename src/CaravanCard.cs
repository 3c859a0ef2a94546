/*
 * A caravan card that other cards can be dropped onto, and that also holds offsets and a discard
 * rank used elsewhere. CanDrop accepts only a single CaravanCard dragged out of a CaravanHand onto
 * a card inside a CaravanStack, and Drop hands it to that hand's PlayCard. A number card is added
 * to the stack, while a picture card attaches to this card, or to its parent card when this card
 * is itself a picture card. SetHighOffset and SetLowOffset must run before GetOffsetIndex returns
 * anything but zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaravanCard : PlayingCard, IDropTarget {
	
	public int CardScore;
	public int CardPosition;
	private int highOffset;
	private int lowOffset;
	
	public CaravanCard(){
		
	}
	
	public void Start () {
    
	}
	
	/// <summary>
	/// Only direct children with a CaravanCard component are collected, in transform order; deeper
	/// descendants are not searched.
	/// </summary>
	public CaravanCard[] GetCards(){
		List<CaravanCard> cards = new List<CaravanCard>();
		
		foreach (Transform subCard in transform){
			CaravanCard card = subCard.GetComponent<CaravanCard>();
			if (card != null){
				cards.Add(card);
			}
		}
		
		return cards.ToArray();
	}
	
	public void Drop(DragInfo info){
		CaravanCard card = info.dragObject.GetComponent<CaravanCard>();
		CaravanStack ourStack = transform.GetComponentInParent<CaravanStack>();
		// The target of a picture card is the number card underneath, so a drop onto an attached
		// picture card is redirected to its parent card.
		if(card.Picture != PictureCards.None){ // playing a picture card
			if(Picture == PictureCards.None){
				info.fromContainer.GetComponent<CaravanHand>().PlayCard(ourStack, this, card, 0);
			}
			else{
				CaravanCard ourCard = transform.parent.GetComponent<CaravanCard>();
				info.fromContainer.GetComponent<CaravanHand>().PlayCard(ourStack, ourCard, card, 0);
			}
		}
		else{ //playing a number card
			info.fromContainer.GetComponent<CaravanHand>().PlayCard(ourStack, card, 0);
		}
		
	}
	
	public bool CanDrop(DragInfo info){
		CaravanCard card = info.dragObject.GetComponent<CaravanCard>();
		// Only cards dragged from a hand may be played; Drop hands them to its CaravanHand.
		if(card == null || info.fromContainer == null || info.fromContainer.GetComponent<CaravanHand>() == null)
			return false;
		// Dragging several cards at once is always refused.
		if(info.extraDragObjects != null && info.extraDragObjects.Count > 0){
			return false;
		}
		if(transform.parent == null){ // nothing to attach these cards to.
			return false;
		}
		
		CaravanStack ourStack = transform.GetComponentInParent<CaravanStack>();
		
		if(ourStack == null)
			return false;
		
		if(card.Picture == PictureCards.None){ // adding card to caravan, cares only about the player
			if(!ourStack.Player.IsUIPlayer){
				return false;
			}
			
			return ourStack.CanAddToCaravan(card);
		}
		else{ // attaching a card
			if(Picture == PictureCards.None){
				// For the UI player a King is refused when the stack score plus the target card's
				// score would pass 26; e.g. a score of 20 and a card worth 7 gives 27, so it is
				// refused. Other players skip this check.
				return ((card.Picture != PictureCards.King || ourStack.Score + CardScore <= 26 || !ourStack.Player.IsUIPlayer)
					&& ourStack.CanAddToCard(this, card));
			}else{
				CaravanCard ourCard = transform.parent.GetComponent<CaravanCard>();
				return ((card.Picture != PictureCards.King || ourStack.Score + ourCard.CardScore <= 26 || !ourStack.Player.IsUIPlayer) && 
					ourStack.CanAddToCard(ourCard, card));
			}
		}
	}
	
	public void SetHighOffset(CardDef HighestCardInDeck){
		// Picture cards have Number 0 and get 11; e.g. a highest card of 10 and Number 7 gives 3.
		highOffset = (Number == 0) ? 11 : HighestCardInDeck.GetValue() - Number;
	}
	
	public void SetLowOffset(CardDef LowestCardInDeck){
		// The +1 makes the lowest card itself score 1; e.g. a lowest card of 2 and Number 5 gives
		// 4.
		lowOffset = (Number == 0) ? 11 : Number - LowestCardInDeck.GetValue() + 1;
	}
	
	public int GetHighOffset(){
		return highOffset;
	}
	
	public int GetLowOffset(){
		return lowOffset;
	}
	
	public int GetOffsetIndex(){
		// Returns the smaller offset; on a tie both values are equal.
		return (lowOffset < highOffset)? lowOffset : highOffset;
	}
	
	public int DiscardPriority(){
		switch(Picture){
			case PictureCards.King:
			return 5;
			
			case PictureCards.Jack:
			return 4;
			
			case PictureCards.Joker:
			return 2;
			
			case PictureCards.Queen:
			return 1;
			
			default:
			// Number cards have no picture and fall here, ranking between Jack and Joker.
			return 3;
		}
	}
	
}
