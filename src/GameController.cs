/*
 * A persistent singleton MonoBehaviour that coordinates the app's dialogs, scene loading, store
 * inventory, interstitial ads, error reporting and sound effects. Awake keeps the first instance
 * across scenes and hides every canvas. Start initialises the play and store services. The store
 * sync callback rebuilds the card collection from inventory balances and PlayerPrefs, then loads
 * the deck builder or a pending match. Dialog state lives in mDialogShown, and ShowDialog and
 * HideDialog close the current dialog before opening another, switching the overlay canvas off and
 * on. Store balance events update the card currency display, campaign progress and the card lists
 * held as static fields on DeckBuilder, while GameOver records wins, grants rewards and may show
 * an ad.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using GoogleMobileAds.Api;

public class GameController : MonoBehaviour
{
    
    /// <summary>
    /// Gates the debug log messages in Start and adds test devices to ad requests in
    /// RequestInterstitial.
    /// </summary>
    public bool DebugVersion = true;

    public CaravanGooglePlay PlayServices;
    public CaravanSoomla SoomlaServices;

    public UINotifications Notifications;

    public PlayingCardDeck[] AllDecks;
    public Text CardCurrencyText;

    public Canvas MenuCanvas;
    public Canvas OverlayCanvas;
    public Canvas SettingsCanvas;
    public Canvas StoreCanvas;
    public Canvas SocialButtonsCanvas;
    public Canvas WaitingCanvas;
    public Canvas NewCardCanvas;
    public Canvas PlayCanvas;
    public Canvas ErrorCanvas;

    public Button QuitButton;
    public Button BackButton;
    public Button NewCardButton;
    public Button NoAdsButton;
    public Button ReplayButton;

    public Toggle SinglePlayerTab;
    public Toggle MultiPlayerTab;

    public Slider MusicVolumeSlider;
    public Slider SFXVolumeSlider;

    public Camera UICamera;
    public Camera ParticlesCamera;

    public Card NewCard;

    public float MusicVolume = 1.0f;
    public float SFXVolume = 1.0f;

    public Text ErrorText;

    public GameObject Campaign;

    /// <summary>
    /// Maps each card's StoreCode to its info so onGoodBalanceChanged can tell card goods from
    /// other goods. RefreshPlayerItems rebuilds it, and a duplicate StoreCode there would make Add
    /// throw.
    /// </summary>
    private Dictionary<string, PlayingCardInfo> AllCardsByStoreCode = new Dictionary<string, PlayingCardInfo>();

    private static GameController instance = null;
    public static GameController Instance { get { return instance; } }

    void Awake ()
    {
        // A later copy destroys its own GameObject and returns before registering the log handler,
        // so only the first instance and its state survive scene changes.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        DontDestroyOnLoad(this.gameObject);

        // Every logged message passes through HandleException, which opens the error dialog only
        // for exceptions.
        Application.logMessageReceived += HandleException;

        // All canvases start hidden. They are turned on later by ShowDialog, HideDialog,
        // LoadLevel, StartWaiting and the new card animation.
        if (MenuCanvas != null)
            MenuCanvas.gameObject.SetActive(false);

        if (OverlayCanvas != null)
            OverlayCanvas.gameObject.SetActive(false);

        if (SettingsCanvas != null)
            SettingsCanvas.gameObject.SetActive(false);

        if (SocialButtonsCanvas != null)
            SocialButtonsCanvas.gameObject.SetActive(false);

        if (StoreCanvas != null)
            StoreCanvas.gameObject.SetActive(false);

        if (NewCardCanvas != null)
            NewCardCanvas.gameObject.SetActive(false);

        if (ErrorCanvas != null)
            ErrorCanvas.gameObject.SetActive(false);

        if (PlayCanvas != null)
            PlayCanvas.gameObject.SetActive(false);

        if (WaitingCanvas != null)
            WaitingCanvas.gameObject.SetActive(false);

        if (ReplayButton != null)
            ReplayButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Holds the current screen. It is set by StartGame and LoadLevel, and LoadLevel casts the same
    /// enum to a scene index.
    /// </summary>
    private GameScreens mGameScreen;
    public GameScreens GameScreen { get { return mGameScreen; } }

    private Dialogs mDialogShown = Dialogs.None;
    public Dialogs DialogShown { get { return mDialogShown; } }

    /// <summary>
    /// True while any dialog is open, a menu button is mid-click, or the waiting canvas is active.
    /// </summary>
    public bool UIShown { get { return mDialogShown != Dialogs.None || MenuButtonClicking || ((WaitingCanvas != null) && WaitingCanvas.gameObject.activeSelf); } }

    void Start ()
    {
        if (DebugVersion) {
            Debug.Log ("Init Play Services");
        }
		if (PlayServices != null) {
			PlayServices.Init ();
		}
		
		if (DebugVersion) {
			Debug.Log ("Init Soomla");
		}

		// The handlers are attached before the store service is initialised, so they are already
		// in place for any balance event raised during the sync.
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
		Soomla.Store.StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
	
		// Without a store service the sync callback runs at once, so startup still reaches
		// StartGame.
		if (SoomlaServices != null) {
			SoomlaServices.Init (OnSyncFinished);
		} else {
			OnSyncFinished ();
		}

        mAudioSource = GetComponent<AudioSource>();

        // Clips are loaded by name from a Resources folder. A name that is not found yields null.
        mNotify = Resources.Load<AudioClip>("Notification");
        mLevelUp = Resources.Load<AudioClip>("LevelUp");
        mClick = Resources.Load<AudioClip>("MenuButton");
        mBadClick = Resources.Load<AudioClip>("GameHit6");

        mSlide = Resources.Load<AudioClip>("Slide");
        mShuffle = Resources.Load<AudioClip>("Shuffle");
        mWin = Resources.Load<AudioClip>("Win");
        mLose = Resources.Load<AudioClip>("Lose");
        mDeal = Resources.Load<AudioClip>("DealShortSmooth");
    }

    // Called when the playing cards have been set from IAps
    void OnSyncFinished ()
    {
        //check if the player has an ownership
        if (SoomlaServices != null) {
            // Rebuilds the card lists from inventory before any scene reads them.
            RefreshPlayerItems ();
        }

        //sync has finished, so games are loaded and we can start a new game
        if (mGameScreen == GameScreens.Splash)
        	StartGame ();
        else if (mGameScreen == GameScreens.DeckBuilder) {
            // A later sync while in the deck builder refreshes the open scene in place instead of
            // reloading it.
            DeckBuilder deckBuilder = FindObjectOfType<DeckBuilder>();
            if (deckBuilder != null)
                deckBuilder.RefreshDeckBuilder();
        }
    }

    void StartGame ()
    {
        if (SoomlaServices != null)
        {
            // A zero balance of the no-ads item means ads are on, so an interstitial is preloaded
            // for GameOver to show.
            if (Soomla.Store.StoreInventory.GetItemBalance(StoreProducts.NO_ADS_LTVG.ItemId) == 0)
                RequestInterstitial();
        }

        // mLoadMatch is set by LoadGame. Without a pending match the deck builder opens. With one,
        // the Caravan scene loads directly so the match can be played.
        if (mLoadMatch == null)
		{
			// The deck builder is only loaded from the splash scene, so a later sync does not reload a
			// scene.
			if (Application.loadedLevel == (int)GameScreens.Splash) {
				mGameScreen = GameScreens.DeckBuilder;
				StartCoroutine (LoadLevel (GameScreens.DeckBuilder, false));
			}
		}
		else
		{
			mGameScreen = GameScreens.Caravan;
			StartCoroutine (LoadLevel (GameScreens.Caravan, false));
		}
    }

    // when the player bought something in the app
    public void onMarketPurchase(Soomla.Store.PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra) {
    }

    /// <summary>
    /// Rebuilds AllCards, the store-code map and DeckBuilder's shared card lists from inventory
    /// balances and saved selections. It also reloads the card currency display and the saved
    /// volumes.
    /// </summary>
    private void RefreshPlayerItems ()
    {
        // "Played" is a one-time flag. When it is 0, every card of the deck coded "blue" is given
        // a saved selection count of 1. Any value other than 2 is then set to 2, so this block
        // never runs again.
        int played = PlayerPrefs.GetInt("Played", 0);
        if (played != 2)
        {
            if (played == 0)
            {
                foreach (PlayingCardDeck deck in Instance.AllDecks)
                {
                    if (deck.StoreCode == "blue")
                    {
                        foreach (PlayingCardInfo cardInfo in deck.GetAllCards())
                        {
                            PlayerPrefs.SetInt(cardInfo.StoreCode, 1);
                        }
                        // Only the first deck coded "blue" is marked.
                        break;
                    }
                }
            }
            PlayerPrefs.SetInt("Played", 2);
            PlayerPrefs.Save();
        }

        // The card currency balance drives both the counter text and whether the new-card button
        // is visible.
        int cardCountInBalance = Soomla.Store.StoreInventory.GetItemBalance(StoreProducts.CARD_CURRENCY.ItemId);
        if (CardCurrencyText != null)
            CardCurrencyText.text = cardCountInBalance.ToString();

        if (NewCardButton != null)
            NewCardButton.gameObject.SetActive(cardCountInBalance > 0);

        MusicVolume = PlayerPrefs.GetFloat("Music Volume", 1.0f);
        // If the music player does not exist yet, the volume is staged in InitialVolume.
        if (MusicPlayer.Instance == null)
            MusicPlayer.InitialVolume = MusicVolume;
        else
            MusicPlayer.Instance.Volume = MusicVolume;

        SFXVolume = PlayerPrefs.GetFloat("SFX Volume", 1.0f);

        List<PlayingCardInfo> cardList = new List<PlayingCardInfo>();
        foreach (PlayingCardDeck deck in Instance.AllDecks)
        {
            cardList.AddRange(deck.GetAllCards());  
        }
        AllCards = cardList.ToArray();
        AllCardsByStoreCode.Clear();

        // These are static lists shared with DeckBuilder. They are cleared in place, so references
        // held elsewhere still see the rebuilt contents.
        List<CardDef> allCards = DeckBuilder.mAllCards;
        List<CardDef> selectCards = DeckBuilder.mSelectedCards;

        allCards.Clear();
        selectCards.Clear();

        foreach (PlayingCardInfo cardInfo in AllCards)
        {
            AllCardsByStoreCode.Add(cardInfo.StoreCode, cardInfo);

            // Each owned copy becomes one CardDef. Cards of the "blue" deck get one extra copy, so
            // they are available even with a zero store balance; for example, a balance of 1 gives
            // 2 copies.
            int cardInDeck = Soomla.Store.StoreInventory.GetItemBalance(cardInfo.StoreCode);
            if (cardInfo.Deck.StoreCode == "blue")
                ++cardInDeck;

            // The saved selection count for the card, keyed by StoreCode, is read only for owned
            // cards.
            int cardSelected = 0;
            if (cardInDeck > 0)
                cardSelected = PlayerPrefs.GetInt(cardInfo.StoreCode, 0); 

            // Example: with cardInDeck 3 and cardSelected 2, three CardDefs go into allCards and
            // the first two also go into selectCards. A saved count above the copy count selects
            // every copy.
            for (int i = 1; i <= cardInDeck; ++i)
            {
                CardDef newCard = cardInfo.Deck.CreateCardDef(cardInfo);
                allCards.Add(newCard);

                if (i <= cardSelected)
                    selectCards.Add(newCard);
            }
        }

        // Sorts by value and then by suit. onGoodBalanceChanged uses the same comparison, so later
        // additions keep the same order.
        allCards.Sort(delegate (CardDef cd1, CardDef cd2) {
            int value = cd1.GetValue().CompareTo(cd2.GetValue());
            if (value == 0)
                return cd1.GetSuit().CompareTo(cd2.GetSuit());

            return value;
        });
    }

    /// <summary>
    /// A flat array of every card from AllDecks, filled by RefreshPlayerItems. ShowNewCard draws
    /// from it.
    /// </summary>
    private PlayingCardInfo[] AllCards;

    void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";

        // Any previous ad object is destroyed before its replacement is created.
        if (mInterstitial != null)
            mInterstitial.Destroy();
        mInterstitial = new InterstitialAd(adUnitId);

        AdRequest.Builder requestBuilder = new AdRequest.Builder();
        // Debug builds register the simulator and this device's hashed id as test devices.
        if (DebugVersion)
        {
            requestBuilder.AddTestDevice("SIMULATOR");
            requestBuilder.AddTestDevice(GetAndroidAdMobID());
        }

        // Loading is asynchronous. ShowAd checks IsLoaded before showing the ad.
        mInterstitial.LoadAd(requestBuilder.Build());
    }

    /// <summary>
    /// Reads the Android secure setting android_id through JNI and returns its MD5 as upper-case
    /// hex. RequestInterstitial uses this value as a test device id.
    /// </summary>
    public static string GetAndroidAdMobID()
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaObject secure = new AndroidJavaObject("android.provider.Settings$Secure");
        string val = secure.CallStatic<string>("getString", contentResolver, "android_id");

        return Md5Sum(val).ToUpper();
    }

    /// <summary>
    /// UTF-8 encodes the input, hashes it with MD5, and writes each byte as two lower-case hex
    /// digits. For example, byte 0x0A gives "a", which is padded to "0a". Sixteen bytes always give
    /// 32 characters, so the final PadLeft leaves the string unchanged.
    /// </summary>
    public static string Md5Sum(string strToEncrypt)
    {
        var ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // encrypt bytes
        var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the encrypted bytes back to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    /// <summary>
    /// Saves how many copies of each card Tag are selected in the deck builder as PlayerPrefs
    /// integers. RefreshPlayerItems reads these counts back by StoreCode.
    /// </summary>
    public void SaveSelected ()
    {
        List<CardDef> allCards = DeckBuilder.mAllCards;
        List<CardDef> selectCards = DeckBuilder.mSelectedCards;
        Dictionary<string, int> cardSelected = new Dictionary<string, int>();

        foreach (CardDef card in allCards)
        {
            int selectedCount = PlayerPrefs.GetInt(card.Tag, 0);
            if (selectCards.Contains(card))
            {
                int toSave = 0;
                // cardSelected counts selected copies per tag as the loop goes, and each selected
                // copy saves the running count. Two selected copies of one tag save 1 and then 2,
                // so the final stored value is the number of selected copies.
                if (cardSelected.TryGetValue(card.Tag, out toSave))
                    cardSelected.Remove(card.Tag);

                cardSelected.Add(card.Tag, ++toSave);
                PlayerPrefs.SetInt(card.Tag, toSave);
            }
            else if (selectedCount > 0 && !cardSelected.ContainsKey(card.Tag))
            {
                // A saved tag with no selected copy seen yet is deleted. The ContainsKey check
                // stops it from erasing a count already written earlier in this loop for the same
                // tag.
                PlayerPrefs.DeleteKey(card.Tag);
            }
        }

        PlayerPrefs.Save();
    }
    
    void Update ()
    {
        // The Menu key toggles the menu. It is ignored while another dialog is open.
        if (Input.GetKeyDown(KeyCode.Menu) && MenuCanvas != null)
        {
            PlayClick();
            if (mDialogShown == Dialogs.Menu)
                HideDialog();
            else if (mDialogShown == Dialogs.None)
                ShowDialog(Dialogs.Menu);
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape goes back from the menu: it quits in the deck builder and returns to the deck
            // builder from Caravan. It opens the menu when no dialog is open, and otherwise calls
            // HideDialog, which returns to the menu from settings or the store.
            if (mDialogShown == Dialogs.Menu)
                GoBack();
            else if (mDialogShown == Dialogs.None)
                ShowDialog(Dialogs.Menu);
            else
                HideDialog();
        }
    }
    
    public void ShowDialog(Dialogs dialog)
    {
        // The open dialog is closed without re-showing the overlay, because the overlay is hidden
        // next anyway.
        if (mDialogShown != Dialogs.None)
            HideDialog(false);

        OverlayCanvas.gameObject.SetActive(false);

        if (dialog == Dialogs.Menu 
        &&  BackButton != null 
        &&  QuitButton != null)
        {
            // In the deck builder the menu offers Quit; on other screens it offers Back.
            if (GameScreen == GameScreens.DeckBuilder)
            {
                BackButton.gameObject.SetActive(false);
                QuitButton.gameObject.SetActive(true);
            }
            else
            {
                BackButton.gameObject.SetActive(true);
                QuitButton.gameObject.SetActive(false);
            }
        }

        if (dialog == Dialogs.Settings 
        &&  MusicVolumeSlider != null
        &&  SFXVolumeSlider != null)
        {
            // The sliders work on a log scale, so the stored linear volumes are converted before
            // being shown.
            MusicVolumeSlider.value = ToDBScale(MusicVolume);
            SFXVolumeSlider.value = ToDBScale(SFXVolume);
        }

        switch (dialog)
        {
            case Dialogs.Menu:
                PlayClick();
                MenuCanvas.gameObject.SetActive(true);
                SocialButtonsCanvas.gameObject.SetActive(true);
                break;
            case Dialogs.Settings:
                PlayClick();
                SettingsCanvas.gameObject.SetActive(true);
                break;
            case Dialogs.Store:
                PlayClick();
                // Once the no-ads item is owned, its purchase button is hidden.
                if (NoAdsButton != null && NoAdsButton.gameObject.activeSelf && Soomla.Store.StoreInventory.GetItemBalance(StoreProducts.NO_ADS_LTVG.ItemId) > 0)
                    NoAdsButton.gameObject.SetActive(false);
                StoreCanvas.gameObject.SetActive(true);
                break;
            case Dialogs.Play:
                PlayClick();
                PlayCanvas.gameObject.SetActive(true);
                SocialButtonsCanvas.gameObject.SetActive(true);
                break;
            case Dialogs.Error:
                // Unlike the other dialogs, the error dialog plays no click.
                ErrorCanvas.gameObject.SetActive(true);
                break;
        }

        mDialogShown = dialog;
    }

    /// <summary>
    /// Settings and Store return to the menu, and Settings first saves both volumes. With no dialog
    /// open, the menu opens. Menu, Play and Error close and bring back the overlay.
    /// </summary>
    public void HideDialog ()
    {
        switch (mDialogShown)
        {
            case Dialogs.None:
                HideDialog(false);
                ShowDialog(Dialogs.Menu);
                break;
            case Dialogs.Settings:
                PlayerPrefs.SetFloat("Music Volume", MusicVolume);
                PlayerPrefs.SetFloat("SFX Volume", SFXVolume);
                PlayerPrefs.Save();
                HideDialog(false);
                ShowDialog(Dialogs.Menu);
                break;
            case Dialogs.Store:
                HideDialog(false);
                ShowDialog(Dialogs.Menu);
                break;
            default:
                PlayClick();
                HideDialog(true);
                break;
        }
    }

    /// <summary>
    /// Deactivates the canvases of the current dialog and marks no dialog shown. The overlay is
    /// re-shown only when showOverlay is true.
    /// </summary>
    public void HideDialog (bool showOverlay)
    {
        switch (mDialogShown)
        {
            case Dialogs.Menu:
                MenuCanvas.gameObject.SetActive(false);
                SocialButtonsCanvas.gameObject.SetActive(false);
                break;
            case Dialogs.Settings:
                SettingsCanvas.gameObject.SetActive(false);
                break;
            case Dialogs.Store:
                StoreCanvas.gameObject.SetActive(false);
                break;
            case Dialogs.Play:
                PlayCanvas.gameObject.SetActive(false);
                SocialButtonsCanvas.gameObject.SetActive(false);
                break;
            case Dialogs.Error:
                ErrorCanvas.gameObject.SetActive(false);
                break;
        }

        if (showOverlay)
            OverlayCanvas.gameObject.SetActive(true);

        mDialogShown = Dialogs.None;
    }

    public void SetMusicVolume ()
    {
        // The slider callback converts the log-scale slider value back to a linear volume and
        // applies it at once.
        MusicVolume = fromDBScale(MusicVolumeSlider.value);

        if (MusicPlayer.Instance == null)
            MusicPlayer.InitialVolume = MusicVolume;
        else
            MusicPlayer.Instance.Volume = MusicVolume;
    }

    public void SetSFXVolume ()
    {
        SFXVolume = fromDBScale(SFXVolumeSlider.value);
    }

    float ToDBScale (float intensity)
    {
        // Maps a linear 0..1 volume to 0..1 with log10(9x + 1). For example, 0 gives 0, 1 gives
        // log10(10) = 1, and 0.5 gives log10(5.5), about 0.74.
        return Mathf.Log10(intensity * 9.0f + 1.0f);
    }

    float fromDBScale (float decibels)
    {
        // The inverse of ToDBScale: (10^0.74 - 1) / 9 is about 0.5.
        return (Mathf.Pow(10, decibels) - 1.0f) / 9.0f;
    }

    public void GoBack ()
    {
        if (mGameScreen == GameScreens.DeckBuilder)
        {
            Application.Quit();
        }
        else if (mGameScreen == GameScreens.Caravan)
        {
            ShowDeckBuilder();
        }
    }

    public void PurchaseItem (string id)
    {
        // After the purchase starts, HideDialog returns from the store to the menu.
        Soomla.Store.StoreInventory.BuyItem(id);

        HideDialog();
    }
    
    public void Quit ()
    {
        PlayClick();

        try {
            Application.Quit();
        }
        catch (Exception e) {
            Debug.Log("Can't quit: " + e.ToString());
        }
    }
    
    public void Resume ()
    {
        HideDialog();
    }
    
    public void ShowMenu ()
    {
        ShowDialog(Dialogs.Menu);
    }
    
    public void ShowSettings ()
    {
        ShowDialog(Dialogs.Settings);
    }
    
    public void ShowStore ()
    {
        ShowDialog(Dialogs.Store);
    }

    public void ShowPlay ()
    {
        ShowDialog(Dialogs.Play);
    }

    public void Replay ()
    {
		// Does nothing unless a game is running. Multiplayer asks the play services for a rematch,
		// while single player restarts the current game locally.
		if (mCurrentGame != null)
		{
			PlayClick();
            if (mCurrentGame.IsMultiplayer)
                PlayServices.Rematch();
            else
                mCurrentGame.RePlay();
			HideDialog();
			ReplayButton.gameObject.SetActive(false);
		}
    }

	public void ShowHelp ()
	{
		PlayClick();
		// Opens the help page in the system browser.
		Application.OpenURL ("http://www.caravan-game.example/caravan/help");
	}

    public void ShowNewCard ()
    {
        PlayClick();

        PlayingCardInfo cardInfo;
        // Redraws random cards until one comes from a deck other than "blue". AllCards must hold
        // at least one such card for the loop to end.
        while (true)
        {
            int index = new System.Random().Next(AllCards.Length);
            cardInfo = AllCards[index];
            if (cardInfo.Deck.StoreCode != "blue")
                break;
        }

        // The purchase, the deck builder refresh and the reveal animation happen only when the
        // store reports the card as affordable.
        if (Soomla.Store.StoreInventory.CanAfford(cardInfo.StoreCode))
        {
            Soomla.Store.StoreInventory.BuyItem(cardInfo.StoreCode);

            DeckBuilder deckBuilder = FindObjectOfType<DeckBuilder>();
            if (deckBuilder != null)
                deckBuilder.RefreshDeckBuilder();

            // The handle is kept so HideCardAnimation can stop the reveal early.
            mNewCardAnimationRoutine = StartCoroutine(NewCardAnimation(cardInfo));
        }
    }

    IEnumerator NewCardAnimation(PlayingCardInfo cardInfo)
    {
        // Builds a fresh CardDef for the card shown on the reveal canvas.
        NewCard.Definition = cardInfo.Deck.CreateCardDef(cardInfo);
        NewCard.Rebuild();

        NewCardCanvas.gameObject.SetActive(true);
        // The three SetFlyTarget calls use scales 1 to 100, 100 to 100, and 100 to 1, with
        // durations of 1, 3 and 1 seconds that match the waits after them.
        NewCard.SetFlyTarget(NewCard.transform.position, NewCard.transform.rotation * Quaternion.Euler(0, 0, 0), new Vector3(1, 1, 1), NewCard.transform.position, NewCard.transform.rotation * Quaternion.Euler(0, 180, 0), new Vector3(100, 100, 100), Vector3.zero, new Quaternion(0, 0, 0, 0), 1.0f);
        yield return new WaitForSeconds(1);

        NewCard.SetFlyTarget(NewCard.transform.position, NewCard.transform.rotation * Quaternion.Euler(0, 0, 0), new Vector3(100, 100, 100), NewCard.transform.position, NewCard.transform.rotation * Quaternion.Euler(0, 180, 0), new Vector3(100, 100, 100), Vector3.zero, new Quaternion(0, 0, 0, 0), 3.0f);
        yield return new WaitForSeconds(3);

        NewCard.SetFlyTarget(NewCard.transform.position, NewCard.transform.rotation * Quaternion.Euler(0, 0, 0), new Vector3(100, 100, 100), NewCard.transform.position, NewCard.transform.rotation * Quaternion.Euler(0, 180, 0), new Vector3(1, 1, 1), Vector3.zero, new Quaternion(0, 0, 0, 0), 1.0f);
        yield return new WaitForSeconds(1);

        // At the end the canvas is hidden and the card's rotation is reset for the next reveal.
        NewCardCanvas.gameObject.SetActive(false);
        NewCard.transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    public void HideCardAnimation ()
    {
        // Dismisses the reveal early. The rotation is reset here because stopping the coroutine
        // skips its own cleanup.
        NewCardCanvas.gameObject.SetActive(false);
        if (mNewCardAnimationRoutine != null)
            StopCoroutine(mNewCardAnimationRoutine);
        NewCard.transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    /// <summary>
    /// The single-player level is the balance of the level currency.
    /// </summary>
    public int Level { get { return Soomla.Store.StoreInventory.GetItemBalance(StoreProducts.SPLevel_CURRENCY.ItemId); } }

    public void GameOver ()
    {
        // The replay button is shown only after multiplayer games.
        if (ReplayButton != null && mCurrentGame.IsMultiplayer)
            ReplayButton.gameObject.SetActive(true);

        if (OverlayCanvas != null)
        {
            // The play dialog's tab is preselected to the mode just played.
            MultiPlayerTab.isOn = mCurrentGame.IsMultiplayer;
            SinglePlayerTab.isOn = !mCurrentGame.IsMultiplayer;
            UITabController playTab = PlayCanvas.GetComponent<UITabController>();
            playTab.TabPressed(mCurrentGame.IsMultiplayer ? 1 : 0);
        }

        // An ad is shown only while the no-ads item is not owned.
        if (SoomlaServices != null  && Soomla.Store.StoreInventory.GetItemBalance(StoreProducts.NO_ADS_LTVG.ItemId) == 0)
            StartCoroutine(ShowAd());

        if (mCurrentGame.State == CaravanGame.GameState.PlayerWins)
        {
            if (mCurrentGame.IsMultiplayer)
            {
                int wins = 0;
                // Multiplayer wins are stored as a string in key-value storage. A missing or
                // unparsable value counts as 0.
                string winStr = Soomla.KeyValueStorage.GetValue("MPWins");

                int winInt;
                if (Int32.TryParse(winStr, out winInt))
                    wins = winInt;

                ++wins;

                Soomla.KeyValueStorage.SetValue("MPWins", wins.ToString());

                PlayServices.UpdateMPWins(wins);

                // For number of wins multiplayer
				if (wins == 5 || wins == 20 || wins == 50 || wins == 200) {
					// One card currency is given on reaching 5, 20, 50 and 200 wins.
					Soomla.Store.StoreInventory.GiveItem (StoreProducts.CARD_CURRENCY.ItemId, 1);
				}
            }
            else
            {
                int currentLevel = Level;

                // The level advances only if the game won was at the player's current level
                // (mCurrentLevel, set by PlayCaravanLevel) and that level is below 40. Winning an
                // earlier level gives nothing.
                if (mCurrentLevel == currentLevel && currentLevel < 40)
                {
                    Soomla.Store.StoreInventory.GiveItem(StoreProducts.SPLevel_CURRENCY.ItemId, 1);
                }
            }
        }

        if (SoomlaServices != null)
            SoomlaServices.OnGameOver (mCurrentGame);

        if (PlayServices != null)
            PlayServices.GameOver (mCurrentGame);
    }

    /// <summary>
    /// SOOMLA EVENTS
    /// </summary>

    public void onCurrencyBalanceChanged (Soomla.Store.VirtualCurrency virtualCurrency, int balance, int amountAdded) {
        // Card currency changes update the counter text and show the new-card button only while
        // the balance is above 0.
        if (virtualCurrency.ItemId == StoreProducts.CARD_CURRENCY.ItemId)
        {
            if (CardCurrencyText != null)
                CardCurrencyText.text = balance.ToString();

            if (NewCardButton != null)
                NewCardButton.gameObject.SetActive(balance > 0);
        }
        else if (virtualCurrency.ItemId == StoreProducts.SPLevel_CURRENCY.ItemId)
        {
            // Each campaign has four stages. A balance of 3 gives level 1, stage 4, and a balance
            // of 4 gives level 2, stage 1.
            int level = balance / 4 + 1; //which campaign are we on, starting at 1 (add 1 here since we by default have one campaign)
            int stage = (balance + 1) - ((level - 1) * 4); //how many stages in this campaign

            // Stage 1 means a campaign has just begun. It gives one card currency and plays the
            // level-up sound if a game is in progress.
            if (stage == 1)
            {
                if (mCurrentGame != null)
                    PlayLevelUp();

                Soomla.Store.StoreInventory.GiveItem(StoreProducts.CARD_CURRENCY.ItemId, 1);

            }

            if (PlayServices != null)
                PlayServices.UnlockSPOpponent(level - 1, balance);

            if (Campaign != null)
            {
                // Calls OnEnable on each active GameStage under Campaign after the level balance
                // changes.
                foreach (GameStage iGameStage in Campaign.GetComponentsInChildren<GameStage>())
                {
                    iGameStage.OnEnable();
                }
            }
        }
    }

    IEnumerator ShowAd ()
    {
        // Nothing is shown if the ad has not finished loading.
        if (mInterstitial != null && mInterstitial.IsLoaded())
        {
            // Wait a frame to keep from animating and showing the
            // interstitial ad at the same time.
            yield return null;
			// Closing the ad requests a new one, which replaces mInterstitial.
			mInterstitial.OnAdClosed += mInterstitial_AdClosed;
			mInterstitial.Show ();
        }
    }

    void mInterstitial_AdClosed (object sender, System.EventArgs e) {
        RequestInterstitial();
    }

    public void onGoodBalanceChanged (Soomla.Store.VirtualGood good, int balance, int amountAdded) {
        PlayingCardInfo cardInfo;
        // Goods that are not cards, such as the no-ads item, are ignored. Each event for a card
        // good appends one CardDef and re-sorts the list.
        if (AllCardsByStoreCode.TryGetValue(good.ItemId, out cardInfo))
        {
            DeckBuilder.mAllCards.Add(cardInfo.Deck.CreateCardDef(cardInfo));
            DeckBuilder.mAllCards.Sort(delegate (CardDef cd1, CardDef cd2) {
                int value = cd1.GetValue().CompareTo(cd2.GetValue());
                if (value == 0)
                    return cd1.GetSuit().CompareTo(cd2.GetSuit());

                return value;
            });
        }
    }

    private void ClearState ()
    {
        // Hides the replay button and clears the play services' current match before a scene
        // change.
        ReplayButton.gameObject.SetActive(false);
        PlayServices.ClearMatch();
    }

    public void PlayCaravan ()
    {
        ClearState();

        // Already on the Caravan screen, the game restarts in place. Otherwise the scene loads
        // behind the splash screen.
        if (mGameScreen == GameScreens.Caravan)
        {
            mCurrentGame.RePlay();
            HideDialog();
        }
        else
            StartCoroutine(LoadLevel(GameScreens.Caravan, true));
    }
    
    public void PlayCaravanLevel (int level, Texture2D portrait, string name)
    {
        // These values are exposed through GetCurrentLevel, GetPortrait and GetName. GameOver
        // compares mCurrentLevel with Level.
        mCurrentLevel = level;
        mPortrait = portrait;
        mName = name;
        PlayCaravan();
    }

    public void LoadGame (GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch match, bool isCurrent)
    {
        mLoadMatch = match;
        mMatchCurrent = isCurrent;

        ReplayButton.gameObject.SetActive(false);

		// On the splash screen nothing loads here, because StartGame later sees mLoadMatch and
		// opens Caravan.
		if (mGameScreen == GameScreens.Splash)
        {

        }
		else if (mGameScreen == GameScreens.Caravan)
			mCurrentGame.LoadGame();
		else
			StartCoroutine (LoadLevel (GameScreens.Caravan, true));
    }

    public void ShowDeckBuilder ()
    {
        ClearState();

        StartCoroutine(LoadLevel(GameScreens.DeckBuilder, true));
    }

    IEnumerator LoadLevel (GameScreens level, bool showLoadScreen)
    {
        // Clears the current game so Replay does nothing until a new game is set.
        mCurrentGame = null;

        // Any open dialog is closed without the overlay, since the overlay is handled below.
        if (mDialogShown != Dialogs.None)
            HideDialog(false);

        if (showLoadScreen)
        {
            if (OverlayCanvas != null)
                OverlayCanvas.gameObject.SetActive(false);
            // The splash scene serves as the loading screen. The yield below lets it appear before the
            // target scene loads.
            Application.LoadLevel((int)GameScreens.Splash);
        }

        // Yields a frame before and after loading the target scene. mGameScreen is updated only
        // after the second yield.
        yield return null;
        Application.LoadLevel((int)level);
		yield return null;
		mGameScreen = level;

        // The overlay is shown once the target scene has been requested.
        if (OverlayCanvas != null)
            OverlayCanvas.gameObject.SetActive(true);
    }

    void OnDestroy ()
    {
        // Releases the interstitial when the controller is destroyed.
        if (mInterstitial != null)
            mInterstitial.Destroy();
    }

    public void SendErrorEmail ()
    {
        // Builds the report from the last exception's details plus device, graphics, scene and
        // engine information.
        StringBuilder message = new StringBuilder();
        message.AppendFormat("Caravan {0}, version {1}", Application.platform, Application.version);
        message.AppendLine();
        message.AppendLine(mLastErrorDetails);
        message.AppendFormat("Model: {0}\nDevice: {1}\n\nOS: {2}\nMem: {3}\nProc: {4}\nCount: {5}x\n\nRes: {6}x{7} {8}dpi\nGfx: {9}\nVendor: {10}\nVMem: {11}\nMax Texture: {12}\n\nScene: {13}\nUnity Ver: {14}\n",
            SystemInfo.deviceModel, SystemInfo.deviceType,
            SystemInfo.operatingSystem, SystemInfo.systemMemorySize, SystemInfo.processorType, SystemInfo.processorCount,
            Screen.currentResolution.width, Screen.currentResolution.height, Screen.dpi, SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceVendor, SystemInfo.graphicsMemorySize, SystemInfo.maxTextureSize,
            Application.loadedLevelName, Application.unityVersion);

        // A failure to open the mail client is only logged, and the app quits either way.
        try {
            SendEmail("support@caravan-game.example", "Caravan Error Report", message.ToString());
        }
        catch (System.Exception e) {
            Debug.Log("Report Crash: " + e.ToString());
        }

        Quit();
    }
	
    void HandleException(string condition, string stackTrace, LogType type)
    {
        // Only exceptions open the error dialog, and only when its canvas and text exist. Other
        // log types are ignored.
        if (type == LogType.Exception && ErrorCanvas != null && ErrorText != null)
        {
            mLastErrorDetails = condition + "\n" + stackTrace;
            ErrorText.text = mLastErrorDetails;
            ShowDialog(Dialogs.Error);
        }
    }

    void SendEmail(string address, string subject, string body)
    {
        // Builds a mailto URL whose subject and body are URL-escaped.
        Application.OpenURL("mailto:" + address + "?subject=" + MyEscapeURL(subject) + "&body=" + MyEscapeURL(body));
    }

    string MyEscapeURL (string url)
    {
        // EscapeURL writes spaces as '+' and a literal '+' as %2B. Replacing '+' with %20
        // therefore changes only spaces.
        return UnityEngine.WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void StartWaiting ()
    {
        // While this canvas is active, UIShown reports true.
        WaitingCanvas.gameObject.SetActive(true);
    }

    public void StopWaiting ()
    {
        WaitingCanvas.gameObject.SetActive(false);
    }

    public Texture2D GetPortrait ()
    {
        return mPortrait;
    }

    public string GetName ()
    {
        return mName;
    }

    public int GetCurrentLevel()
    {
        return mCurrentLevel;
    }

    public void PlayNotification()
    {
        // Each sound plays its clip once at the main camera's position at SFXVolume. A main camera
        // must exist.
        AudioSource.PlayClipAtPoint(mNotify, Camera.main.transform.position, SFXVolume);
    }

    public void PlayClick()
    {
        AudioSource.PlayClipAtPoint(mClick, Camera.main.transform.position, SFXVolume);
    }

    public void PlayBadClick()
    {
        AudioSource.PlayClipAtPoint(mBadClick, Camera.main.transform.position, SFXVolume);
    }

    public void PlaySlide()
    {
        AudioSource.PlayClipAtPoint(mSlide, Camera.main.transform.position, SFXVolume);
    }

    public void PlayShuffle()
    {
        AudioSource.PlayClipAtPoint(mShuffle, Camera.main.transform.position, SFXVolume);
    }

    public void PlayWin()
    {
        AudioSource.PlayClipAtPoint(mWin, Camera.main.transform.position, SFXVolume);
    }

    public void PlayLose()
    {
        AudioSource.PlayClipAtPoint(mLose, Camera.main.transform.position, SFXVolume);
    }

    public void PlayDeal()
    {
        AudioSource.PlayClipAtPoint(mDeal, Camera.main.transform.position, SFXVolume);
    }

    public void PlayLevelUp()
    {
        AudioSource.PlayClipAtPoint(mLevelUp, Camera.main.transform.position, SFXVolume);
    }

	[HideInInspector]
    internal bool MenuButtonClicking = false;
	[HideInInspector]
	internal CaravanGame mCurrentGame;
	[HideInInspector]
	internal GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch mLoadMatch;
	[HideInInspector]
	internal bool mMatchCurrent;

    /// <summary>
    /// The last exception's message and stack trace, shown in the error dialog and sent by
    /// SendErrorEmail.
    /// </summary>
    private string mLastErrorDetails;

    private AudioSource mAudioSource;
    private AudioClip mNotify;
    private AudioClip mLevelUp;
    private AudioClip mClick;
    private AudioClip mBadClick;
    private AudioClip mSlide;
    private AudioClip mShuffle;
    private AudioClip mWin;
    private AudioClip mLose;
    private AudioClip mDeal;

    private Coroutine mNewCardAnimationRoutine;

    /// <summary>
    /// The single-player level chosen in PlayCaravanLevel. A win raises the level only when this
    /// equals Level.
    /// </summary>
    private int mCurrentLevel;

    private Texture2D mPortrait;
    private string mName;

    /// <summary>
    /// The current interstitial ad. RequestInterstitial replaces it, and OnDestroy destroys it.
    /// </summary>
    private InterstitialAd mInterstitial;
}
