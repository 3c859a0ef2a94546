/*
 * Holds one player's hand as child card objects and keeps counts of all cards and of non-picture
 * cards. Cards arrive through AddToHand, used for dealing and by Load. They leave through Discard
 * or PlayCard, which record LastMove on the game before CardPlayed lays the hand out again and,
 * once the game has Started, deals a replacement. As a drag container it shows the discard pile
 * when discarding is allowed, and on a drop it discards cards released onto a CardBin before
 * ending the player's turn.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class CaravanHand : MonoBehaviour, IDragContainer
{
	public CaravanPlayer Player;

	public float HandRadius;

	public float CardSpacing = 0.3f;

	/// <summary>
	/// cardCount is kept only by AddToHand, CardPlayed and Clear and is never recounted from
	/// children; numberCount is recounted by LayoutHand.
	/// </summary>
	private int cardCount = 0;
	private int numberCount = 0;

	public CaravanCard[] GetCards()
	{
		return GetComponentsInChildren<CaravanCard>();
	}

	public void LayoutHand(int dealCount)
	{
		numberCount = 0;

		Vector3 targetPos;
		Quaternion targetRot;

		CaravanCard[] cards = GetCards();
		for (int i=0; i<cards.Length; i++)
		{
			getCardTransform(i, dealCount, out targetPos, out targetRot);

			cards[i].transform.position = this.transform.position + targetPos;
			cards[i].transform.rotation = targetRot;

			if (cards[i].Definition.Pattern != CardPattern.Picture)
				numberCount += 1;
		}
	}

	public void AddToHand(CaravanCard card, int dealCount, float flyTime)
	{
		Vector3 targetPos;
		Quaternion targetRot;

		// The slot index is taken before cardCount is incremented, so the new card goes into the
		// next free slot.
		getCardTransform(cardCount, dealCount, out targetPos, out targetRot);

		card.transform.SetParent(this.transform);
		cardCount++;
		if (card.Definition.Pattern != CardPattern.Picture)
			numberCount += 1;

		// A zero fly time snaps the card into place, which is how Load rebuilds a hand.
		if (flyTime == 0)
		{
			card.transform.position   = this.transform.position + targetPos;
			card.transform.rotation   = targetRot;
			card.transform.localScale = this.transform.localScale;
		}
		else
		{
			card.SetFlyTarget(this.transform.position + targetPos, targetRot,
				this.transform.localScale, new Vector3(0f,0f,-1f), Quaternion.identity, flyTime);
		}
	}

	public void Load(List<CaravanCard> cards)
	{
		Clear();

		foreach (CaravanCard card in cards)
			AddToHand(card, cards.Count, 0f);
	}

	public void Clear()
	{
		CaravanCard[] cards = GetCards();
		// Unity's Destroy takes effect after the current frame, so the counters are zeroed
		// directly instead of being recounted from the children.
		foreach (CaravanCard c in cards)
			UnityEngine.Object.Destroy(c.gameObject);
		this.cardCount = 0;
		this.numberCount = 0;
	}

	public int CardCount
	{
		get { return cardCount; }
	}

	public int NumberCount
	{
		get { return numberCount; }
	}

	public void BeginDrag(DragInfo info)
	{
		if (Player.Game.CanDiscard(Player))
			Player.Game.ShowDiscardPile();
	}

	public void CancelDrag(DragInfo info)
	{
		Player.Game.HideDiscardPile();
	}

	public bool CanDrag(GameObject obj)
	{
		CaravanCard card = obj.GetComponent<CaravanCard>();
		// Started allows any card; in Initial only non-picture cards can be dragged unless
		// CanDiscard already permits discarding.
		return (card != null) && Player.CanDrag && (Player.Game.CanDiscard(Player) ||
			Player.Game.State == CaravanGame.GameState.Started ||
			(Player.Game.State == CaravanGame.GameState.Initial && card.Picture == PictureCards.None));
	}

	public void Dropped(DragInfo info, GameObject target)
	{
		Player.Game.HideDiscardPile();
		if (target.GetComponent<CardBin>() != null)
		{
			Discard(info.dragObject.GetComponent<CaravanCard>());
		}
		// The turn ends on every drop, whether or not the target was the discard bin.
		Player.PlayerTurnFinished();
	}

	private void CardPlayed()
	{
		GameController.Instance.PlayDeal();
		cardCount--;
		if (Player.Game.State == CaravanGame.GameState.Started)
		{
			// After the Started phase begins, the hand is laid out for one more slot than it now
			// holds, and a replacement is dealt; for example, playing from 8 leaves 7 and lays out
			// for 8. In Initial the hand just shrinks.
			LayoutHand(cardCount+1);
			Player.Deck.DealOneCard();
		}
		else
		{
			LayoutHand(cardCount);
		}
	}

	public void Discard(CaravanCard card)
	{
		CardBin bin = Player.Game.DiscardPile;
		bin.AddToBin(card, 0.3f);
		Player.Game.LastMove = CaravanGame.MoveInfo.DiscardCard(Player, card);
		CardPlayed();
	}

	public void PlayCard(CaravanStack stack, CaravanCard card)
	{
		PlayCard(stack, card, 0.5f);
	}

	public void PlayCard(CaravanStack stack, CaravanCard card, float flyTime)
	{
		stack.AddToCaravan(card, flyTime);
		Player.Game.LastMove = CaravanGame.MoveInfo.PlayToCaravan(Player, card, stack);
		CardPlayed();
	}

	public void PlayCard(CaravanStack stack, CaravanCard stackCard, CaravanCard card)
	{
		PlayCard(stack, stackCard, card, 0.5f);
	}

	public void PlayCard(CaravanStack stack, CaravanCard stackCard, CaravanCard card, float flyTime)
	{
		// With no stack card, the card is played onto the caravan itself.
		if (stackCard == null)
			PlayCard(stack, card, flyTime);
		else
		{
			stack.AddToCard(stackCard, card, flyTime);
			Player.Game.LastMove = CaravanGame.MoveInfo.PlayToCaravanCard(Player, card, stack, stackCard);
			CardPlayed();
		}
	}
}
