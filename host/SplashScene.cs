/*
 * Builds the first scene from small helpers: Go makes a plain object, Ui makes an object with a
 * RectTransform and one component, and Btn, Tgl, Sld, Txt, Cnv, Cam and Spr build on those two.
 * Splash then makes the main camera and event system, and a GameController whose child objects
 * hold two more cameras, eight decks, the Google Play Games and Soomla services, every dialog
 * canvas and the notification panel. Each widget's handler is bound to a GameController, service,
 * stage or tab method as the widget is made. The music player is made at the root of the scene,
 * outside that hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Scene 0, the splash and loading screen, as Unity's scene file would hold it: the camera, the
// persistent GameController with all its UI, services and decks, and the music player.
public static partial class Scenes
{
    static GameObject Go(string name, Transform parent)
    {
        var go = new GameObject(name);
        // False keeps the object's local values rather than its world ones; a new object starts at
        // the origin, so it ends up exactly at its parent's place.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    // A UI object: a RectTransform and the component T.
    static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        // The object already has its RectTransform, so Ui<RectTransform> returns that one instead
        // of adding a second; any other T is added.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        var b = Ui<Button>(name, parent);
        // A null action leaves the button with no listener, which is how the four notification
        // buttons are made.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static Toggle Tgl(string name, Transform parent, UnityAction<bool> onChange, bool isOn = false)
    {
        var t = Ui<Toggle>(name, parent);
        // isOn is set before the listener is added, so the starting value calls no handler.
        t.isOn = isOn;
        t.onValueChanged.AddListener(onChange);
        return t;
    }

    static Slider Sld(string name, Transform parent, UnityAction<float> onChange)
    {
        var s = Ui<Slider>(name, parent);
        s.onValueChanged.AddListener(onChange);
        return s;
    }

    static Text Txt(string name, Transform parent, string text)
    {
        var t = Ui<Text>(name, parent);
        t.text = text;
        return t;
    }

    // A canvas of the persistent UI; UICameraConnect hands it the GameController's UI camera.
    static Canvas Cnv(string name, Transform parent)
    {
        var c = Ui<Canvas>(name, parent);
        c.gameObject.AddComponent<UICameraConnect>();
        return c;
    }

    static Camera Cam(string name, Transform parent)
    {
        var c = Go(name, parent).AddComponent<Camera>();
        c.orthographic = true;
        // Ten units back along -z; a camera looks along its +z, toward the content near the
        // origin.
        c.transform.position = new Vector3(0, 0, -10);
        return c;
    }

    static Sprite Spr(string name)
    {
        var t = new Texture2D(64, 64);
        t.name = name;
        // A blank 64 x 64 texture with its pivot at the centre; only the name tells these sprites
        // apart.
        var s = Sprite.Create(t, new Rect(0, 0, 64, 64), new Vector2(.5f, .5f));
        s.name = name;
        return s;
    }

    static void Splash()
    {
        var cam = Cam("Main Camera", null);
        cam.gameObject.tag = "MainCamera";
        cam.gameObject.AddComponent<UIScreenCapture>();
        Go("EventSystem", null).AddComponent<EventSystem>();

        var gc = Go("GameController", null).AddComponent<GameController>();
        gc.gameObject.AddComponent<AudioSource>();
        Transform root = gc.transform;
        gc.UICamera = Cam("UICamera", root);
        gc.ParticlesCamera = Cam("ParticlesCamera", root);

        // The eight decks; "blue" is the starter deck.
        var decks = Go("AllDecks", root).transform;
        // This order sets the AllDecks index: "blue" at 0 through "orange" at 7.
        string[] codes = { "blue", "red", "green", "black", "gold", "purple", "white", "orange" };
        gc.AllDecks = new PlayingCardDeck[codes.Length];
        for (int i = 0; i < codes.Length; i++)
        {
            // Only the first letter is raised: "blue" gives the Name "Blue" and the object "Blue
            // Deck", while StoreCode keeps "blue".
            string name = char.ToUpper(codes[i][0]) + codes[i].Substring(1);
            var d = Go(name + " Deck", decks).AddComponent<PlayingCardDeck>();
            d.Name = name;
            d.StoreCode = codes[i];
            d.Atlas = new CardAtlas();
            d.Stock = new CardStock();
            gc.AllDecks[i] = d;
        }

        // Google Play Games
        var gp = Go("PlayServices", root).AddComponent<CaravanGooglePlay>();
        gc.PlayServices = gp;
        gp.PlaceHolderImage = Spr("PlaceHolder");
        gp.InviteImage = Spr("Invite");
        gp.YourTurnImage = Spr("YourTurn");

        // Overlay: menu button, card currency and the new card button.
        gc.OverlayCanvas = Cnv("OverlayCanvas", root);
        var t = gc.OverlayCanvas.transform;
        // The menu button gets a UIMenuButton beside its click handler.
        Btn("ShowMenu", t, gc.ShowMenu).gameObject.AddComponent<UIMenuButton>();
        gc.CardCurrencyText = Txt("CardCurrency", t, "0");
        gc.NewCardButton = Btn("ShowNewCard", t, gc.ShowNewCard);

        // Menu
        gc.MenuCanvas = Cnv("MenuCanvas", root);
        t = gc.MenuCanvas.transform;
        Btn("Resume", t, gc.Resume);
        Btn("ShowPlay", t, gc.ShowPlay);
        Btn("ShowSettings", t, gc.ShowSettings);
        Btn("ShowStore", t, gc.ShowStore);
        Btn("ShowHelp", t, gc.ShowHelp);
        gc.BackButton = Btn("GoBack", t, gc.GoBack);
        gc.QuitButton = Btn("Quit", t, gc.Quit);

        // Settings: volumes
        gc.SettingsCanvas = Cnv("SettingsCanvas", root);
        t = gc.SettingsCanvas.transform;
        // The slider's new value is dropped, since SetMusicVolume and SetSFXVolume take no
        // argument.
        gc.MusicVolumeSlider = Sld("SetMusicVolume", t, v => gc.SetMusicVolume());
        gc.SFXVolumeSlider = Sld("SetSFXVolume", t, v => gc.SetSFXVolume());
        Btn("HideDialog Settings", t, gc.HideDialog);

        // Store: the market packs, No Ads
        gc.StoreCanvas = Cnv("StoreCanvas", root);
        t = gc.StoreCanvas.transform;
        foreach (var pack in new[] { StoreProducts.CARD_PACK_4, StoreProducts.CARD_PACK_8, StoreProducts.CARD_PACK_20, StoreProducts.CARD_PACK_60, StoreProducts.CARD_PACK_100 })
        {
            // Each button's lambda holds the ItemId of its own pack, so the five buttons buy five
            // different products.
            string id = pack.ItemId;
            Btn("PurchaseItem " + id, t, () => gc.PurchaseItem(id));
        }
        string noAds = StoreProducts.NO_ADS_LTVG.ItemId;
        // Made like the pack buttons, but kept in NoAdsButton.
        gc.NoAdsButton = Btn("PurchaseItem " + noAds, t, () => gc.PurchaseItem(noAds));
        Btn("HideDialog Store", t, gc.HideDialog);

        // Play dialog: single player (the campaign) and multiplayer tabs
        gc.PlayCanvas = Cnv("PlayCanvas", root);
        t = gc.PlayCanvas.transform;
        var tabs = gc.PlayCanvas.gameObject.AddComponent<UITabController>();
        var single = Ui<RectTransform>("SinglePlayerPanel", t);
        var multi = Ui<RectTransform>("MultiPlayerPanel", t);
        tabs.Panels = new[] { single.gameObject, multi.gameObject };
        tabs.DefaultTab = 0;
        // Only the single-player toggle starts on, matching DefaultTab 0. Each handler ignores the
        // new value, so a change either way, on or off, calls TabPressed with that toggle's index.
        gc.SinglePlayerTab = Tgl("TabPressed 0", t, on => tabs.TabPressed(0), true);
        gc.MultiPlayerTab = Tgl("TabPressed 1", t, on => tabs.TabPressed(1));
        // The group is looked up on the Play canvas beside UITabController, and both toggles get
        // the same one.
        gc.SinglePlayerTab.group = gc.MultiPlayerTab.group = tabs.GetComponent<ToggleGroup>();
        Btn("HideDialog Play", t, gc.HideDialog);

        var campaign = Ui<RectTransform>("Campaign", single);
        gc.Campaign = campaign.gameObject;
        var portrait = new Texture2D(64, 64);
        portrait.name = "Portrait";
        // Stages are numbered 1 to 10, and all share this one portrait texture. Each stage gets
        // four play buttons but lock images only for the second to fourth, all named from the
        // stage, for example "Stage3 PlaySecond".
        for (int s = 1; s <= 10; s++)
        {
            string n = "Stage" + s;
            var stage = Ui<Image>(n, campaign).gameObject.AddComponent<GameStage>();
            Transform st = stage.transform;
            stage.gameControler = gc;
            stage.stage = s;
            stage.portrait = portrait;
            stage.lockedImage = Ui<Image>(n + " Locked", st);
            // The play buttons call the stage's own methods, not the GameController's.
            stage.playOne = Btn(n + " PlayFirst", st, stage.PlayFirst);
            stage.playTwo = Btn(n + " PlaySecond", st, stage.PlaySecond);
            stage.playThree = Btn(n + " PlayThird", st, stage.PlayThird);
            stage.playFour = Btn(n + " PlayFourth", st, stage.PlayFourth);
            stage.lockedTwo = Ui<Image>(n + " LockedTwo", st);
            stage.lockedThree = Ui<Image>(n + " LockedThree", st);
            stage.lockedFour = Ui<Image>(n + " LockedFour", st);
        }
        Btn("ShowSinglePlayerAchievements", single, gp.ShowSinglePlayerAchievements);

        Btn("StartQuickMatch", multi, gp.StartQuickMatch);
        Btn("StartFriendsMatch", multi, gp.StartFriendsMatch);
        Btn("ShowMatchInbox", multi, gp.ShowMatchInbox);
        Btn("UpdateInviteCount", multi, gp.UpdateInviteCount);
        Btn("ShowMultiplayerLeaderboard", multi, gp.ShowMultiplayerLeaderboard);
        Btn("ShowMultiplayerAchievements", multi, gp.ShowMultiplayerAchievements);
        Btn("LeaveMatch", multi, gp.LeaveMatch);
        // Sits in the multiplayer panel but is bound to the GameController, which also keeps it.
        gc.ReplayButton = Btn("Replay", multi, gc.Replay);

        // Social buttons (shown with the menu and the Play dialog): sign-ins and the share dropdown
        gc.SocialButtonsCanvas = Cnv("SocialButtonsCanvas", root);
        t = gc.SocialButtonsCanvas.transform;
        var soomla = Go("SoomlaServices", root).AddComponent<CaravanSoomla>();
        gc.SoomlaServices = soomla;
        soomla.GoogleLoginToggle = Tgl("ToggleGoogleLogin", t, on => soomla.ToggleGoogleLogin());
        soomla.GooglePlusLoginToggle = Tgl("ToggleGooglePlusLogin", t, on => soomla.ToggleGooglePlusLogin());
        soomla.FacebookLoginToggle = Tgl("ToggleFacebookLogin", t, on => soomla.ToggleFacebookLogin());
        soomla.TwitterLoginToggle = Tgl("ToggleTwitterLogin", t, on => soomla.ToggleTwitterLogin());
        // The dropdown opens through a toggle whose handler ignores the value, so every change of
        // the toggle calls Toggle.
        var dropdown = Ui<Toggle>("SocialDropdown", t).gameObject.AddComponent<UIDropdownButtons>();
        dropdown.GetComponent<Toggle>().onValueChanged.AddListener(on => dropdown.Toggle());
        var shares = new List<Button>();
        // Three provider buttons plus ShareSomething: the dropdown's Buttons holds these four in
        // this order.
        foreach (string provider in new[] { "GOOGLE", "FACEBOOK", "TWITTER" })
            shares.Add(Btn("ShareGameScreen " + provider, t, () => soomla.ShareGameScreen(provider)));
        shares.Add(Btn("ShareSomething", t, soomla.ShareSomething));
        dropdown.Buttons = shares.ToArray();

        // Waiting notice, the new card, the error report
        gc.WaitingCanvas = Cnv("WaitingCanvas", root);
        Txt("Waiting", gc.WaitingCanvas.transform, "Waiting...");

        gc.NewCardCanvas = Cnv("NewCardCanvas", root);
        // A plain Card with a MeshRenderer, which Card requires before it can be added.
        var card = Go("NewCard", gc.NewCardCanvas.transform);
        card.AddComponent<MeshRenderer>();
        gc.NewCard = card.AddComponent<Card>();
        Btn("HideCardAnimation", gc.NewCardCanvas.transform, gc.HideCardAnimation);

        gc.ErrorCanvas = Cnv("ErrorCanvas", root);
        gc.ErrorText = Txt("ErrorText", gc.ErrorCanvas.transform, "");
        Btn("SendErrorEmail", gc.ErrorCanvas.transform, gc.SendErrorEmail);

        // Notifications: a fading canvas with the picture, message and four buttons
        var notes = Go("Notifications", root).AddComponent<UINotifications>();
        gc.Notifications = notes;
        // Parented under the Notifications object rather than directly under the GameController;
        // the CanvasGroup is added to this canvas.
        notes.NotificationCanvas = Cnv("NotificationCanvas", notes.transform);
        notes.NotificationCanvas.gameObject.AddComponent<CanvasGroup>();
        t = notes.NotificationCanvas.transform;
        notes.NotificationImage = Ui<Image>("NotificationImage", t);
        notes.MessageArea = Ui<RectTransform>("MessageArea", t);
        notes.MessageImage = Ui<Image>("MessageImage", notes.MessageArea);
        notes.MessageText = Txt("MessageText", notes.MessageArea, "");
        notes.CloseButton = Btn("Notice Close", t, null);
        notes.YesButton = Btn("Notice Yes", t, null);
        notes.NoButton = Btn("Notice No", t, null);
        notes.PlayButton = Btn("Notice Play", t, null);

        // Music: keeps itself across scenes
        var music = Go("MusicPlayer", null).AddComponent<MusicPlayer>();
        // Two clips, each loaded from Resources by its path.
        music.audioClips = new List<AudioClip> { Resources.Load<AudioClip>("Music/Caravan1"), Resources.Load<AudioClip>("Music/Caravan2") };
    }
}
