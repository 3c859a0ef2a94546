using Soomla.Store;
using System.Collections.Generic;

/// <summary>
/// This class defines our game's economy and the assets that the player can acquire in the game.
/// </summary>
public class StoreProducts : IStoreAssets
{
	/** Currencies **/

    public static VirtualCurrency CARD_CURRENCY = new VirtualCurrency(
		"Card",											// name							
		"Unopened card",								// description				
		"card_currency_ID"								// item id
	);

    /// <summary>
    /// The packs below refer to the card currency by the string "card_currency_ID", which must stay
    /// equal to CARD_CURRENCY's item id.
    /// </summary>
    public static VirtualCurrency EXP_CURRENCY = new VirtualCurrency(
		"Experience",											// name							
		"Player experience",								// description				
		"exp_currency_ID"								// item id
	);

    public static VirtualCurrency SPBR_CURRENCY = new VirtualCurrency(
		"Single Player Battle Rating",											// name							
		"Battle rating for matching AI opponents",								// description				
		"SPBR_currency_ID"								// item id
	);

    public static VirtualCurrency SPLevel_CURRENCY = new VirtualCurrency(
		"Single Player Level",											// name							
		"Level of AI opponents unlocked",								// description				
		"SPLevel_currency_ID"								// item id
	);

    /** Virtual Currency Packs **/

    public static VirtualCurrencyPack CARD_PACK_4 = new VirtualCurrencyPack(
		"4 Cards",											// name							
		"4 random playing cards",							// description				
		"cards_4_ID",										// item id						
		4,													// number of currencies in the pack
		"card_currency_ID",									// the currency associated with this pack
		new PurchaseWithMarket("cards_4_id", 0.50)			// purchase type and value 
	);
	
	/// <summary>
	/// Price per card falls with pack size: 4 for 0.50 is 0.125 each, 8 for 0.95 is about 0.119, 20
	/// for 2.25 is 0.1125, 60 for 6.35 is about 0.106, and 100 for 10.0 is 0.10.
	/// </summary>
	public static VirtualCurrencyPack CARD_PACK_8 = new VirtualCurrencyPack(
		"8 Cards",											// name							
		"8 random playing cards",							// description				
		"cards_8_ID",										// item id						
		8,													// number of currencies in the pack
		"card_currency_ID",									// the currency associated with this pack
		new PurchaseWithMarket("cards_8_id", 0.95)			// purchase type and value 
	);

    /// <summary>
    /// The market product id differs in case from the item id. It is the id sent to the app store,
    /// so it must match the product configured there.
    /// </summary>
    public static VirtualCurrencyPack CARD_PACK_20 = new VirtualCurrencyPack(
		"20 Cards",											// name							
		"20 random playing cards",							// description				
		"cards_20_ID",										// item id						
		20,													// number of currencies in the pack
		"card_currency_ID",									// the currency associated with this pack
		new PurchaseWithMarket("cards_20_id", 2.25)			// purchase type and value 
	);

    public static VirtualCurrencyPack CARD_PACK_60 = new VirtualCurrencyPack(
		"60 Cards",											// name							
		"60 random playing cards",							// description				
		"cards_60_ID",										// item id						
		60,													// number of currencies in the pack
		"card_currency_ID",									// the currency associated with this pack
		new PurchaseWithMarket("cards_60_id", 6.35)			// purchase type and value 
	);

    public static VirtualCurrencyPack CARD_PACK_100 = new VirtualCurrencyPack(
		"100 Cards",											// name							
		"100 random playing cards",							// description				
		"cards_100_ID",										// item id						
		100,													// number of currencies in the pack
		"card_currency_ID",									// the currency associated with this pack
		new PurchaseWithMarket("cards_100_id", 10.0)			// purchase type and value 
	);

    /** Goods **/

    public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
		"No Ads",                                                       // name
		"No more advertisments shown in the game",                      // description
		"no_ads_ID",                             // item id
        new PurchaseWithMarket("no_ads_id", 1.99)
	);

    // virtual categories: here, we define our virtual category (goods' tabs in the game's store shelf)
    // The important thing in defining a virtual category is the virtual goods associated with it. The association
    // allows the game to display all goods associated with the same category in the same tab.
    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
		"General", new List<string>(new string[] { NO_ADS_LTVG.ItemId })
	);

    /// <summary>
    /// Increase this whenever currencies, packs or goods change, so the store replaces its saved
    /// copy of the definitions.
    /// </summary>
    public int GetVersion()
    {
        return 16;
    }
	public VirtualCurrency[] GetCurrencies() {
        return new VirtualCurrency[] { CARD_CURRENCY, EXP_CURRENCY, SPBR_CURRENCY, SPLevel_CURRENCY };
	}

    public VirtualGood[] GetGoods() {
        
        List<VirtualGood> items = new List<VirtualGood>();
        items.Add(NO_ADS_LTVG);
        // Reads GameController.Instance.AllDecks, so the decks must be loaded before
        // SoomlaStore.Initialize is called.
        foreach (PlayingCardDeck d in GameController.Instance.AllDecks)
        {
            foreach (PlayingCardInfo i in d.GetAllCards())
            {
                string name;
                if (i.Picture == PictureCards.Joker)
                {
                    if (i.Alternate) name = "Joker Alternate";
                    else name = "Joker";
                }
                else if (i.Picture == PictureCards.None)
                {
                    // Number 1 gives "Ace of <suit>" and 7 gives "7 of <suit>". The deck name is
                    // put in front, as in "<deck> - Ace of <suit>".
                    if (i.Number == 1) name = "Ace of " + i.Suit;
                    else name = i.Number + " of " + i.Suit;
                }
                else name = i.Picture + " of " + i.Suit;
                // StoreCode becomes the item id, so it must be unique across all decks. Each card
                // costs one unit of card currency.
                items.Add(new SingleUseVG(d.Name + " - " + name, "Playing Card", i.StoreCode, new PurchaseWithVirtualItem("card_currency_ID", 1)));
            }
        }
		return items.ToArray();
	}

    public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[] {
			CARD_PACK_4,
			CARD_PACK_8,
			CARD_PACK_20,
			CARD_PACK_60,
			CARD_PACK_100 
		};
	}

	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[] {
			GENERAL_CATEGORY
		};
	}
	
}
