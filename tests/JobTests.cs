/*
 * Plays the program end to end, one test per feature. Each test builds a World and acts only
 * through the engine's input and clock and the store's inventory calls. It then checks game
 * objects, store balances, PlayerPrefs keys and log lines. The static helpers collect log
 * messages, find one-shot sounds by clip, and read the deck builder's top row and a player's whole
 * deck. Two-player tests start the World with boot: false, switch sides with SignInAs, and wait
 * with Until for each turn to arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soomla.Profile;
using Soomla.Store;
using UnityEngine;
using Xunit;
using static World;
using State = CaravanGame.GameState;

// One test for each job the program offers, run as the program runs: the host's scenes driven by the
// engine's input (clicks, taps, drags, keys, time), the result read from the game's own objects.
public class JobTests
{
    /// <summary>
    /// Store item ids of the level balance, the card currency and the no-ads item, read once for
    /// all tests.
    /// </summary>
    static readonly string LevelId = StoreProducts.SPLevel_CURRENCY.ItemId, CardsId = StoreProducts.CARD_CURRENCY.ItemId,
        NoAdsId = StoreProducts.NO_ADS_LTVG.ItemId;

    // What the program logs from now on (devices and services report there).
    static List<string> Listen()
    {
        var log = new List<string>();
        // The handler stays attached after Listen returns, so the list keeps collecting every
        // message logged later in the test.
        Application.logMessageReceived += (message, stack, type) => log.Add(message);
        return log;
    }

    // The one-shot sounds playing now, by clip name.
    static AudioSource[] Sounds(string clip) => Engine.AllObjects().Where(g => g.name == "One shot audio")
        .Select(g => g.GetComponent<AudioSource>()).Where(s => s.clip.name.EndsWith(clip)).ToArray();

    /// <summary>
    /// Each read queries the builder's upper row anew, so it sees cards added or removed since the
    /// last read.
    /// </summary>
    static BuilderCard[] TopRow => Find<DeckBuilder>().AllCardsPos.GetComponentsInChildren<BuilderCard>();

    /// <summary>
    /// A player's full deck: the cards still to be drawn plus the cards in hand, as definitions.
    /// </summary>
    static List<CardDef> DeckOf(CaravanPlayer p) => p.Deck.Cards.Concat(p.Hand.GetCards().Select(c => c.Definition)).ToList();

    [Fact]
    public void StartGrantsTheStarterDeckAndOpensTheDeckBuilder()
    {
        using var w = new World();
        // The first scene after booting is the deck builder.
        Assert.Equal("DeckBuilder", Application.loadedLevelName);
        Engine.Advance(2);   // the cards fly to their places
        Assert.Equal(54, TopRow.Length);
        // On the first run, the whole starter deck sits in the top row and is selected.
        Assert.All(TopRow, c => Assert.True(c.selected && c.Definition.Tag.StartsWith("blue-")));
        Assert.Equal("54", Find<DeckBuilder>().TotalText.text);
        Assert.True(Controller.OverlayCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void DeckBuilderSelectsByTapAndButtonsScrollsAndZooms()
    {
        using var w = new World();
        Engine.Advance(2);
        var builder = Find<DeckBuilder>();
        BuilderCard card = TopRow[3];
        // A tap toggles the card off, together with its copy at the same index in the lower row,
        // and the total drops to 53.
        Engine.Tap(At(card));
        Assert.False(card.selected);
        Assert.DoesNotContain(card.Definition, DeckBuilder.mSelectedCards);
        Assert.False(builder.SelectedCardsPos.GetComponentsInChildren<BuilderCard>()[3].selected);   // its twin below
        Assert.Equal("53", builder.TotalText.text);
        Click("SelectNone");
        Assert.Empty(DeckBuilder.mSelectedCards);
        // The total turns red with nothing selected, and yellow after a random pick.
        Assert.Equal(Color.red, builder.TotalText.color);
        Click("SelectRandom");
        // Here Random picks between 30 and 54 cards, both ends included.
        Assert.InRange(DeckBuilder.mSelectedCards.Count, 30, 54);
        Assert.Equal(Color.yellow, builder.TotalText.color);
        Click("SelectAll");
        Assert.Equal("54", builder.TotalText.text);

        Camera cam = Camera.main;
        Engine.Drag(new Vector2(1000, 200), new Vector2(400, 200));   // 600 pixels to the left
        // 720 pixels of height cover 2 * orthographicSize units. With size 5, that is 72 pixels a
        // unit, so 600 pixels move the camera 600 / 72 = 8.33 units to the right, checked to two
        // decimals.
        Assert.Equal(600f / (720 / (2 * cam.orthographicSize)), cam.transform.position.x, 2);
        Engine.Drag(At(TopRow[20]), At(TopRow[20]) - new Vector2(300, 0));   // a drag over a card scrolls too, not selects
        Assert.True(TopRow[20].selected);
        // Both drags together have moved the camera past x = 9.
        Assert.True(cam.transform.position.x > 9);
        Engine.Pinch(-100);   // fingers together: zoom out
        Assert.Equal(5f, cam.orthographicSize, 2);

        // RemoveRange(20, 34) keeps the first 20 cards. RefreshDeckBuilder rebuilds the rows from
        // the shortened list before Random is tried.
        DeckBuilder.mAllCards.RemoveRange(20, 34);   // fewer than 30 cards: Random takes them all
        builder.RefreshDeckBuilder();
        Click("SelectRandom");
        Assert.Equal(20, DeckBuilder.mSelectedCards.Count);
    }

    [Fact]
    public void PlayNeedsThirtyCardsAndSavesTheSelection()
    {
        using var w = new World();
        Engine.Advance(2);
        var builder = Find<DeckBuilder>();
        Click("SelectNone");
        // Twenty-nine cards, top-row positions 1 to 29, one short of the 30 that Play needs.
        foreach (BuilderCard c in TopRow.Skip(1).Take(29)) builder.SelectCard(c);
        Click("Play");
        // The Play is refused, so no dialog opens.
        Assert.Equal(Dialogs.None, Controller.DialogShown);
        Assert.NotEmpty(Sounds("GameHit6"));   // the bad click
        // The saved counts still add up to the 54 saved on the first run, so a refused Play saves
        // nothing.
        Assert.Equal(54, TopRow.Sum(c => PlayerPrefs.GetInt(c.Definition.Tag, 0)));   // the first run's selection kept

        Engine.Tap(At(TopRow[0]));   // the 30th card
        Click("Play");
        Assert.Equal(Dialogs.Play, Controller.DialogShown);
        Assert.True(Controller.PlayCanvas.gameObject.activeSelf);
        // Play saves the 30 selected copies. Position 40 was never selected and reads 0.
        Assert.Equal(30, TopRow.Sum(c => PlayerPrefs.GetInt(c.Definition.Tag, 0)));
        Assert.Equal(0, PlayerPrefs.GetInt(TopRow[40].Definition.Tag, 0));
    }

    [Fact]
    public void CampaignLevelsOpenWithTheLevelBalanceAndStart()
    {
        using var w = new World();
        Click("Play");
        // Engine.Click returns false when the named button takes no click. At balance 0, stage 1's
        // second level and all of stage 2 are locked.
        Assert.False(Engine.Click("Stage1 PlaySecond"));   // locked
        Assert.False(Engine.Click("Stage2 PlayFirst"));
        StoreInventory.GiveItem(LevelId, 5);   // five levels won: stage 2, its second level
        Assert.False(Engine.Click("Stage2 PlayThird"));
        Click("Stage2 PlaySecond");
        var game = Dealt();
        Assert.Equal("Caravan", Application.loadedLevelName);
        // Levels are counted from 0, four to a stage: stage 2's second level is (2 - 1) * 4 + 1 =
        // 5.
        Assert.Equal(5, Controller.GetCurrentLevel());
        // The computer's portrait is the texture named Portrait.
        Assert.Equal("Portrait", game.OpponentPic.GetComponent<Renderer>().material.mainTexture.name);
    }

    [Fact]
    public void SinglePlayerMatchIsPlayedByDragAndWonForTheNextStage()
    {
        using var w = new World();
        StoreInventory.GiveItem(LevelId, 3);   // stage 1's last level is open
        Click("Play", "Stage1 PlayFourth");
        var game = Dealt();
        var caravan = game.Player.Caravans[1];
        var card = ANumber(game.Player);
        Engine.Drag(At(card), At(caravan));   // opens a caravan
        Assert.Same(caravan, card.GetComponentInParent<CaravanStack>());
        // The number card starts the caravan, which then scores its number. The hand is down to 7
        // and the turn has passed to the computer.
        Assert.Equal(card.Number, caravan.Score);
        Assert.Equal(7, game.Player.Hand.CardCount);
        Assert.False(game.isUIPlayerCurrent());
        Engine.Advance(1);   // the computer answers
        Assert.True(game.isUIPlayerCurrent());
        // The computer has laid one card on its caravans and also holds 7.
        Assert.Equal(1, game.Opponent.Caravans.Sum(c => c.CardCount));
        Assert.Equal(7, game.Opponent.Hand.CardCount);

        game.TurnNo = 6;   // the opening is over
        game.UpdateGameState();
        Engine.Drag(At(card), At(game.DiscardPile));   // the caravan is discarded
        Assert.Equal(0, caravan.CardCount);
        Assert.False(game.DiscardPile.gameObject.activeSelf);
        Engine.Advance(1);
        game.Opponent.Hand.Clear();   // the computer has run out of cards
        // With the computer's hand empty, this discard ends the match in the player's favour.
        Engine.Drag(At(game.Player.Hand.GetCards()[0]), At(game.DiscardPile));   // a card discarded
        Assert.Equal(CaravanGame.MoveTypes.DiscardCard, game.LastMove.Move);
        Assert.Equal(State.PlayerWins, game.State);
        Assert.True(game.WinResult.activeSelf);
        Assert.Equal(4, StoreInventory.GetItemBalance(LevelId));   // the next stage opens ...
        Assert.Equal(1, StoreInventory.GetItemBalance(CardsId));   // ... with a card to buy
        Assert.True(Controller.NewCardButton.gameObject.activeSelf);

        Click("ShowMenu", "ShowPlay", "Stage2 PlayFirst");   // the next level, on the same table
        // The next level is dealt on the same CaravanGame, with the win panel hidden again and
        // every caravan emptied.
        Assert.Same(game, Dealt());
        Assert.False(game.WinResult.activeSelf);
        // Stage 2's first level is level 4.
        Assert.Equal(4, Controller.GetCurrentLevel());
        Assert.Equal(0, game.Player.Caravans.Sum(c => c.CardCount));
    }

    [Fact]
    public void TheComputersDeckIsBuiltAfreshForEachLevelStarted()
    {
        using var w = new World();
        StoreInventory.GiveItem(LevelId, 3);
        Click("Play", "Stage1 PlayFirst");
        var game = Dealt();
        for (int i = 0; i < 2; i++)
        {
            // The second pass replays the same level. Finding the same counts shows that the deck
            // was built again, not left as the first match left it.
            if (i == 1)
            {
                Click("ShowMenu", "ShowPlay", "Stage1 PlayFirst");   // the same level again
                Dealt();
            }
            var cards = DeckOf(game.Opponent);   // level 1: each number of the starter deck, no pictures
            // 36 cards worth 216 in all, 6 a card on average.
            Assert.Equal(36, cards.Count);
            Assert.Equal(216, cards.Sum(c => c.GetValue()));
            Assert.Equal(54, DeckOf(game.Player).Count);   // the player's deck is the selection
        }
        Click("ShowMenu", "ShowPlay", "Stage1 PlayThird");   // the first boss
        Dealt();
        // The boss deck holds 41 cards. Exactly one of them has value 0, the value a picture
        // card's definition gives.
        Assert.Equal(41, DeckOf(game.Opponent).Count);
        Assert.Single(DeckOf(game.Opponent), c => c.GetValue() == 0);
    }

    [Fact]
    public void MenuOpensByButtonAndKeysAndLeadsToSettingsHelpBackAndQuit()
    {
        using var w = new World();
        var log = Listen();
        Click("ShowMenu");
        Assert.Equal(Dialogs.Menu, Controller.DialogShown);
        Assert.False(Controller.BackButton.gameObject.activeSelf);   // from the deck builder only Quit
        Click("ShowSettings");
        // Engine.Set returns true once the named slider is found and set.
        Assert.True(Engine.Set("SetMusicVolume", 0.5f));
        Assert.True(Engine.Set("SetSFXVolume", 0.25f));
        Click("HideDialog Settings");
        Assert.Equal(Dialogs.Menu, Controller.DialogShown);
        // The saved values are the volumes, not the slider positions.
        Assert.Equal(Controller.MusicVolume, PlayerPrefs.GetFloat("Music Volume", 1), 4);
        Assert.Equal(Controller.SFXVolume, PlayerPrefs.GetFloat("SFX Volume", 1), 4);
        // Below 1, the curve lies under the slider: 0.5 gives (3.1623 - 1) / 9 = 0.240, and 0.25
        // gives (1.7783 - 1) / 9 = 0.086.
        Assert.True(Controller.SFXVolume < Controller.MusicVolume && Controller.MusicVolume < 0.5f);
        Click("ShowHelp");
        // Help shows up only as a logged OpenURL line, an http address ending in /help.
        Assert.Contains(log, l => l.StartsWith("Application.OpenURL: http") && l.EndsWith("/help"));
        Click("Resume");
        Assert.Equal(Dialogs.None, Controller.DialogShown);
        Assert.True(Controller.OverlayCanvas.gameObject.activeSelf);
        // Each key press is followed by a frame, in which it takes effect. Pressed twice, the Menu
        // key opens the menu and then closes it.
        Engine.PressKey(KeyCode.Menu);
        Engine.Frame();
        Assert.Equal(Dialogs.Menu, Controller.DialogShown);
        Engine.PressKey(KeyCode.Menu);
        Engine.Frame();
        Assert.Equal(Dialogs.None, Controller.DialogShown);

        // At the game table, the menu shows Back as well.
        Table();
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(Dialogs.Menu, Controller.DialogShown);
        Assert.True(Controller.BackButton.gameObject.activeSelf);
        Engine.PressKey(KeyCode.Escape);   // back, to the deck builder
        // Until waits for both the scene load and the controller's screen to reach the deck
        // builder.
        Until(() => Application.loadedLevelName == "DeckBuilder" && Controller.GameScreen == GameScreens.DeckBuilder);
        // Going back doesn't ask to quit; the menu's Quit button does.
        Assert.False(Engine.QuitRequested);
        Click("ShowMenu", "Quit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void StoreAnswersMarketPurchasesUnpaidAndSellsANewCardForCardCurrency()
    {
        using var w = new World();
        // A market purchase from the store grants nothing, neither card currency nor no-ads, and
        // the store closes back to the menu.
        Click("ShowMenu", "ShowStore", "PurchaseItem " + StoreProducts.CARD_PACK_20.ItemId);
        Assert.Equal(0, StoreInventory.GetItemBalance(CardsId));
        Assert.Equal(Dialogs.Menu, Controller.DialogShown);
        Click("ShowStore", "PurchaseItem " + NoAdsId);
        Assert.Equal(0, StoreInventory.GetItemBalance(NoAdsId));
        Click("Resume");

        StoreInventory.GiveItem(CardsId, 1);
        Assert.Equal("1", Controller.CardCurrencyText.text);
        // Spending the one card currency shows a card from outside the blue starter deck. One copy
        // of it is added to the inventory, the collection and the top row, and the button is
        // hidden.
        Click("ShowNewCard");
        CardDef bought = Controller.NewCard.Definition;
        Assert.False(bought.Tag.StartsWith("blue-"));
        Assert.Equal(1, StoreInventory.GetItemBalance(bought.Tag));
        Assert.Equal(0, StoreInventory.GetItemBalance(CardsId));
        Assert.False(Controller.NewCardButton.gameObject.activeSelf);
        Assert.True(Controller.NewCardCanvas.gameObject.activeSelf);
        Assert.Equal(55, DeckBuilder.mAllCards.Count);
        Assert.Contains(TopRow, c => c.Definition.Tag == bought.Tag);
        Engine.Advance(5.5f);   // the card's show ends by itself
        Assert.False(Controller.NewCardCanvas.gameObject.activeSelf);
    }

    // A player of a match: signs in to Google once per data folder, then opens the multiplayer tab.
    [Fact]
    public void MultiplayerQuickMatchPassesTurnsAndEndsWithResultsOnBothSides()
    {
        using var w = new World(boot: false);
        var game = QuickMatch(w);
        Assert.True(game.IsMultiplayer);
        Assert.Equal("alice", game.OpponentName.text);
        var card = ANumber(game.Player);
        Engine.Drag(At(card), At(game.Player.Caravans[0]));
        // After its move, this side waits for the other player.
        Assert.True(game.WaitingForOpponent.activeSelf);

        w.SignInAs("alice");
        // Switching to the other player brings the turn as a notice, with a Play button and the
        // mover's name as its text.
        Until(() => Controller.Notifications.PlayButton.gameObject.activeInHierarchy);   // "your turn"
        Assert.Equal("bob", Controller.Notifications.MessageText.text);
        // The wait lets the notice finish fading in, since clicks before that are ignored.
        Engine.Advance(0.3f);
        Click("Notice Play");
        // The game is looked up again, since the reference held for the other side need not be the
        // table now shown. The wait ends once the first move has arrived.
        Until(() => (game = Find<CaravanGame>()) != null && game.Opponent.Caravans[0].CardCount == 1);
        // Each side sees the other's caravans as Opponent, so the card laid on lane 0 shows up on
        // the opponent's lane 0.
        Assert.Equal(card.Definition.Tag, game.Opponent.Caravans[0].GetCards()[0].Definition.Tag);
        Engine.Advance(1);
        Assert.True(game.isUIPlayerCurrent());
        var answer = ANumber(game.Player);
        Engine.Drag(At(answer), At(game.Player.Caravans[2]));
        // The answer passes the turn back.
        Assert.False(game.isUIPlayerCurrent());

        w.SignInAs("bob");
        Until(() => Controller.Notifications.PlayButton.gameObject.activeInHierarchy);
        Engine.Advance(0.3f);
        Click("Notice Play");
        Until(() => (game = Find<CaravanGame>()) != null && game.Opponent.Caravans[2].CardCount == 1);
        Assert.Equal(answer.Definition.Tag, game.Opponent.Caravans[2].GetCards()[0].Definition.Tag);
        // The first mover's own lane 0 still holds its opening card.
        Assert.Equal(card.Definition.Tag, game.Player.Caravans[0].GetCards()[0].Definition.Tag);

        game.TurnNo = 6;   // past the opening, alice out of cards: bob's next card ends the match
        game.UpdateGameState();
        game.Opponent.Hand.Clear();
        Engine.Drag(At(ANumber(game.Player)), At(game.Player.Caravans[1]));
        // The winning side sees its win panel at once.
        Assert.True(game.WinResult.activeSelf);
        Assert.Equal("1", Soomla.KeyValueStorage.GetValue("MPWins"));   // the win is counted and reported

        w.SignInAs("alice");
        Until(() => Controller.Notifications.PlayButton.gameObject.activeInHierarchy);
        Engine.Advance(0.3f);
        Click("Notice Play");
        // The other side learns of its loss when it next opens the match from the notice.
        Until(() => (game = Find<CaravanGame>()) != null && game.State == State.OpponentWins);
        Assert.True(game.LoseResult.activeSelf);
    }

    [Fact]
    public void SignInTogglesAndSharingTheGameScreen()
    {
        using var w = new World();
        var log = Listen();
        // One click on each toggle signs in to all four services.
        Click("ShowMenu", "ToggleGoogleLogin", "ToggleFacebookLogin", "ToggleTwitterLogin", "ToggleGooglePlusLogin");
        var soomla = Controller.SoomlaServices;
        Assert.True(soomla.GoogleLoginToggle.isOn && soomla.LoggedInGoogle);
        // The Google sign-in is remembered in PlayerPrefs as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("GoogleSignedIn", 0));
        Assert.True(SoomlaProfile.IsLoggedIn(Provider.FACEBOOK) && soomla.FacebookLoginToggle.isOn);
        Assert.True(SoomlaProfile.IsLoggedIn(Provider.TWITTER) && soomla.TwitterLoginToggle.isOn);
        Assert.True(SoomlaProfile.IsLoggedIn(Provider.GOOGLE) && soomla.GooglePlusLoginToggle.isOn);
        // A second click signs out again and turns the toggle off; for Google, 0 is saved.
        Click("ToggleGoogleLogin", "ToggleTwitterLogin");
        Assert.False(soomla.GoogleLoginToggle.isOn || soomla.LoggedInGoogle);
        Assert.Equal(0, PlayerPrefs.GetInt("GoogleSignedIn", 1));
        Assert.False(SoomlaProfile.IsLoggedIn(Provider.TWITTER) || soomla.TwitterLoginToggle.isOn);
        Click("ToggleGoogleLogin");
        soomla.GoogleLoginToggle = null;   // a scene without the toggle still signs out
        soomla.LogoutGoogle();
        Assert.False(soomla.LoggedInGoogle);
        Assert.Equal(0, PlayerPrefs.GetInt("GoogleSignedIn", 1));

        Assert.False(Engine.Click("ShareGameScreen TWITTER"));   // the dropdown is closed
        Click("SocialDropdown", "ShareGameScreen TWITTER");   // signs in again to share
        // The share is logged with the translated title in quotes, followed by the message.
        Assert.Contains(log, l => l == "Soomla profile: screenshot uploaded to twitter: \"" + Translate.ShareScreenTitle + "\" " + Translate.ShareScreenMessage);
        Assert.False(string.IsNullOrEmpty(Translate.ShareScreenTitle));
        Assert.True(soomla.TwitterLoginToggle.isOn);
        Assert.False(Engine.Click("ShareSomething"));   // the dropdown closed after sharing
        Click("SocialDropdown", "ShareSomething");
        // The other share item opens the app's rating page.
        Assert.Contains("Soomla profile: app rating page opened", log);
    }

    [Fact]
    public void AnInvitationNoticeFadesInAndItsYesButtonJoinsTheMatch()
    {
        using var w = new World(boot: false);
        // Each call readies one player. The player readied last then issues the invitation and
        // waits for the other.
        Multiplayer(w, "bob", true);
        Multiplayer(w, "alice", true);
        Click("StartFriendsMatch");   // invites bob, the other player known
        Until(() => Find<CaravanGame>() != null && Find<CaravanGame>().State == State.WaitingForPlayer);

        w.SignInAs("bob");
        var notes = Controller.Notifications;
        var fade = notes.NotificationCanvas.GetComponent<CanvasGroup>();
        // The notice appears while still fading in, with alpha under 1 and the inviter's name as
        // its text.
        Until(() => notes.NotificationCanvas.gameObject.activeSelf);
        Assert.True(fade.alpha < 1);
        Assert.Equal("alice", notes.MessageText.text);
        Assert.Equal("0110", string.Concat(new[] { notes.CloseButton, notes.YesButton, notes.NoButton, notes.PlayButton }
            .Select(b => b.gameObject.activeSelf ? '1' : '0')));
        Engine.Advance(0.3f);
        // After 0.3 seconds the notice is fully shown and its Yes button answers.
        Assert.Equal(1, fade.alpha);
        Click("Notice Yes");
        Assert.False(notes.NotificationCanvas.gameObject.activeSelf);
        var game = Dealt();
        // The invited side joins the match and moves first against the inviter.
        Assert.True(game.IsMultiplayer && game.isUIPlayerCurrent());
        Assert.Equal("alice", game.OpponentName.text);
    }

    /// <summary>
    /// Throws once, in its first frame. It destroys itself before throwing, so it isn't updated
    /// again.
    /// </summary>
    class Thrower : MonoBehaviour
    {
        void Update()
        {
            Destroy(this);
            throw new InvalidOperationException("the test's fault");
        }
    }

    [Fact]
    public void AnExceptionOpensTheErrorDialogAndSendMailsTheReportAndQuits()
    {
        using var w = new World();
        var log = Listen();
        new GameObject("Thrower").AddComponent<Thrower>();
        Engine.Frame();
        // The exception from a component's Update opens the error dialog. Its text is the type,
        // the message and a newline, then a stack naming the throwing method.
        Assert.Equal(Dialogs.Error, Controller.DialogShown);
        Assert.True(Controller.ErrorCanvas.gameObject.activeSelf);
        Assert.StartsWith("InvalidOperationException: the test's fault\n", Controller.ErrorText.text);
        Assert.Contains("Thrower.Update", Controller.ErrorText.text);
        Click("SendErrorEmail");
        // Sending opens exactly one mailto address, with subject and message percent-encoded (%20
        // a space, %27 an apostrophe), and then asks to quit.
        string mail = log.Single(l => l.StartsWith("Application.OpenURL: mailto:"));
        Assert.Contains("subject=Caravan%20Error%20Report", mail);
        Assert.Contains("the%20test%27s%20fault", mail);
        Assert.True(Engine.QuitRequested);
        Engine.PressKey(KeyCode.Escape);   // the dialog closes
        Engine.Frame();
        Assert.Equal(Dialogs.None, Controller.DialogShown);
        Assert.False(Controller.ErrorCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void F12SavesAScreenshotInTheDataFolder()
    {
        using var w = new World();
        Engine.PressKey(KeyCode.F12);
        Engine.Frame();
        // The file name carries the 1280 by 720 screen size, and the file must be the only match
        // in the data folder.
        string shot = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "screen_1280x720_*.png"));
        // Its first four bytes are the start of the PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));
    }

    [Fact]
    public void MusicPlaysAtTheMusicVolumeAndEffectsAtTheEffectsVolume()
    {
        using var w = new World();
        var music = MusicPlayer.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        AudioClip first = music.clip;
        Click("ShowMenu", "ShowSettings");
        Assert.True(Engine.Set("SetMusicVolume", 0.5f));
        Assert.True(Engine.Set("SetSFXVolume", 0.74f));
        // Music at slider 0.5 plays at (3.1623 - 1) / 9 = 0.2402.
        Assert.Equal((Math.Pow(10, 0.5) - 1) / 9, music.volume, 4);
        Click("HideDialog Settings");   // back to the menu with a click
        // The click's one-shot sound, the last MenuButton sound found, plays at (5.4954 - 1) / 9 =
        // 0.4995.
        Assert.Equal((Math.Pow(10, 0.74) - 1) / 9, Sounds("MenuButton").Last().volume, 4);
        Engine.Advance(first.length + 1.1f);   // the next song
        Assert.True(music.isPlaying);
        Assert.NotSame(first, music.clip);
        // The new song keeps the music volume.
        Assert.Equal((Math.Pow(10, 0.5) - 1) / 9, music.volume, 4);
    }

    [Fact]
    public void AnAdFollowsAGameUnlessNoAdsIsOwned()
    {
        using var w = new World();
        var log = Listen();
        // Wins one game by emptying the computer's hand, waits half a second and returns how many
        // interstitials have been logged so far. The count is a running total over the whole test.
        int AdsAfterAGame()
        {
            var game = Table();
            game.State = State.Started;
            game.Opponent.Hand.Clear();   // the computer has run out of cards
            game.UpdateGameState();
            Assert.Equal(State.PlayerWins, game.State);
            Engine.Advance(0.5f);
            return log.Count(l => l.StartsWith("Google Mobile Ads: interstitial shown"));
        }
        Assert.Equal(1, AdsAfterAGame());
        Assert.Equal(2, AdsAfterAGame());   // the next ad was loaded when the first closed
        // Once the no-ads item is bought, a won game adds no further ad.
        StoreInventory.CompleteMarketPurchase(NoAdsId);
        Assert.Equal(2, AdsAfterAGame());
    }

    [Fact]
    public void FacebookExampleMenusAnswer()
    {
        using var w = new World(boot: false);
        try
        {
            // The engine is reset, and the Facebook example scene alone is registered, at index 0,
            // and loaded.
            Engine.Reset();
            Engine.RegisterScene(0, "Facebook", Scenes.Facebook);
            Application.LoadLevel(0);
            Engine.Frame();
            // Listening starts after the first frame, so the scene's start-up messages are left
            // out.
            var log = Listen();
            Click("Refresh Access Token", "Log FB App Event", "Get App Link", "Fetch Deferred App Link");
            Assert.Contains(log, l => l.StartsWith("AccessTokenMenu Success: {\"access_token\":\""));
            Assert.Contains(log, l => l.StartsWith("Facebook: app event fb_mobile_achievement_unlocked logged, fb_description="));
            // Both app-link buttons answer with an empty url.
            Assert.Equal(2, log.Count(l => l.StartsWith("AppLinks Success: {\"url\":\"\"")));
            Assert.Contains("gui label \"Logged FB.AppEvent\"", Engine.ScreenText());
        }
        finally
        {
            // Scenes.Register sits in finally, so it runs even when an assertion above fails.
            Scenes.Register();
        }
    }
}
