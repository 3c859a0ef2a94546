/*
 * Drives the game controller and its panels through a World. The tests cover the starter deck
 * being granted once, and the deck selection being saved per card copy under each card's code.
 * They also cover the level balance unlocking stages and levels and granting card currency, volume
 * sliders on a logarithmic scale, MD5 hex output, and how notices are laid out and timed. Each
 * test makes its own World and disposes of it at the end. Boot is called again to check what a
 * later run reads back from what was saved.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;
using static World;
using Buttons = UINotifications.NotificationButtons;

// GameController, GameStage and UINotifications: the collection, the progress, settings and notices.
public class ControllerTests
{
    [Fact]
    public void TheStarterDeckIsGrantedOnTheFirstRunOnly()
    {
        using (var w = new World())
        {
            // The first boot selects the whole starter deck: 54 cards, all from the blue deck.
            Assert.Equal(54, DeckBuilder.mSelectedCards.Count);
            Assert.All(DeckBuilder.mSelectedCards, c => Assert.StartsWith("blue-", c.Tag));
            Find<DeckBuilder>().SelectNone();
            // An empty selection is saved before booting again. The second boot must therefore
            // neither grant the deck a second time (the collection stays at 54) nor select it
            // again.
            Controller.SaveSelected();
            w.Boot();
            Assert.Equal(54, DeckBuilder.mAllCards.Count);
            Assert.Empty(DeckBuilder.mSelectedCards);
        }
        using (var w = new World(boot: false))
        {
            Engine.Reset();
            PlayerPrefs.SetInt("Played", 1);   // a run from before the starter deck
            PlayerPrefs.Save();
            w.Boot();
            Assert.Empty(DeckBuilder.mSelectedCards);
            // Booting over the old value 1 adds no selection and moves the value to 2.
            Assert.Equal(2, PlayerPrefs.GetInt("Played", 0));
        }
    }

    [Fact]
    public void TheSelectionIsSavedPerCopyAndReadBackOnTheNextRun()
    {
        using var w = new World();
        // A second seven of hearts makes 55 cards in the collection, yet after booting only one
        // copy of it is selected.
        StoreInventory.GiveItem(Code("7H"), 1);
        w.Boot();
        Assert.Equal(55, DeckBuilder.mAllCards.Count);
        Assert.Single(DeckBuilder.mSelectedCards, c => c.Tag == Code("7H"));
        var builder = Find<DeckBuilder>();
        builder.SelectAll();
        // After SelectAll, tapping the ace of spades in the top row deselects it, leaving 54 of
        // the 55 selected.
        builder.SelectCard(builder.AllCardsPos.GetComponentsInChildren<BuilderCard>().First(c => c.Definition.Tag == Code("AS")));
        builder.Play();
        Assert.Equal(Dialogs.Play, Controller.DialogShown);
        // The value saved under a card's code is its number of selected copies. The ace, saved on
        // the first run, has no key any more, so the default -1 comes back rather than 0.
        Assert.Equal(2, PlayerPrefs.GetInt(Code("7H"), 0));
        Assert.Equal(-1, PlayerPrefs.GetInt(Code("AS"), -1));
        w.Boot();
        Assert.Equal(54, DeckBuilder.mSelectedCards.Count);
        Assert.Equal(2, DeckBuilder.mSelectedCards.Count(c => c.Tag == Code("7H")));
        Assert.DoesNotContain(DeckBuilder.mSelectedCards, c => c.Tag == Code("AS"));
    }

    [Fact]
    public void EachNewStageOfTheLevelBalanceGrantsACard()
    {
        using var w = new World();
        string level = StoreProducts.SPLevel_CURRENCY.ItemId, card = StoreProducts.CARD_CURRENCY.ItemId;
        // Stages have four levels, so balances 0 to 3 stay in stage 1. Reaching 4 enters stage 2,
        // which grants one card currency and shows the new-card button and its count. Reaching 5
        // stays in stage 2 and grants nothing.
        StoreInventory.GiveItem(level, 3);
        Assert.Equal(0, StoreInventory.GetItemBalance(card));
        Assert.False(Controller.NewCardButton.gameObject.activeSelf);
        StoreInventory.GiveItem(level, 1);
        Assert.Equal(1, StoreInventory.GetItemBalance(card));
        Assert.True(Controller.NewCardButton.gameObject.activeSelf);
        Assert.Equal("1", Controller.CardCurrencyText.text);
        StoreInventory.GiveItem(level, 1);
        Assert.Equal(1, StoreInventory.GetItemBalance(card));
    }

    // A stage as text: its four play buttons, its three level locks and its stage lock (1 shown).
    static string Shown(GameStage s) => string.Concat(new Component[] { s.playOne, s.playTwo, s.playThree, s.playFour,
        s.lockedTwo, s.lockedThree, s.lockedFour, s.lockedImage }.Select(c => c.gameObject.activeSelf ? '1' : '0'));

    [Fact]
    public void StagesAndLevelsUnlockWithTheLevelBalance()
    {
        using var w = new World();
        StoreInventory.GiveItem(StoreProducts.SPLevel_CURRENCY.ItemId, 5);   // stage 2, its second level
        Controller.ShowPlay();
        Engine.Frame();
        var stages = Controller.Campaign.GetComponentsInChildren<GameStage>().OrderBy(s => s.stage).ToArray();
        Assert.Equal(10, stages.Length);
        // At balance 5, stage 1 shows all four play buttons. Stage 2 shows its first two, with
        // locks on levels three and four. Stage 3 shows only its stage lock.
        Assert.Equal(new[] { "11110000", "11000110", "00000001" }, stages.Take(3).Select(Shown));
        // The current stage is moved to the last place among the campaign's children.
        Assert.Same(stages[1].transform, Controller.Campaign.transform.Cast<Transform>().Last());
        StoreInventory.GiveItem(StoreProducts.SPLevel_CURRENCY.ItemId, 1);   // its third level
        // The shown stages follow the balance change at once, without the panel being opened
        // again.
        Assert.Equal("11100010", Shown(stages[1]));
        StoreInventory.GiveItem(StoreProducts.SPLevel_CURRENCY.ItemId, 2);   // stage 3, its first level
        // At 8, stage 2 is fully open, stage 3 opens its first level and stage 4 is still locked.
        Assert.Equal(new[] { "11110000", "10001110", "00000001" }, stages.Skip(1).Take(3).Select(Shown));
        Assert.Same(stages[2].transform, Controller.Campaign.transform.Cast<Transform>().Last());
    }

    [Fact]
    public void VolumesGoThroughTheSliderScaleBothWaysAndAreKept()
    {
        using var w = new World();
        var gc = Controller;
        gc.ShowSettings();
        // A slider position s becomes the volume (10^s - 1) / 9. So 0 stays 0 and 1 stays 1, while
        // positions in between come out lower. For s = 0.74, 10^0.74 is about 5.4954.
        Assert.True(Engine.Set(gc.MusicVolumeSlider.name, 0.74f));
        Assert.True(Engine.Set(gc.SFXVolumeSlider.name, 0f));
        Assert.Equal(0.49949, gc.MusicVolume, 0.0005);   // (10^0.74 - 1) / 9
        Assert.Equal(0, gc.SFXVolume, 0.0001);
        Assert.Equal(gc.MusicVolume, MusicPlayer.Instance.Volume, 0.0001);
        gc.HideDialog();
        w.Boot();
        gc = Controller;
        Assert.Equal(0.49949, gc.MusicVolume, 0.0005);
        gc.ShowSettings();
        // Reopening settings puts the slider back through the inverse, log10(9v + 1). With v =
        // 0.49949: 9 * 0.49949 + 1 = 5.4954, whose log10 is 0.74.
        Assert.Equal(0.74, gc.MusicVolumeSlider.value, 0.0005);
        Assert.Equal(0, gc.SFXVolumeSlider.value, 0.0001);
        Assert.Equal(gc.MusicVolume, MusicPlayer.Instance.Volume, 0.0001);
    }

    [Fact]
    public void Md5SumGivesTwoLowerCaseHexDigitsPerByte()
    {
        // Each expected value has 32 characters: two lowercase hex digits for each of the 16 bytes
        // of an MD5 digest.
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", GameController.Md5Sum(""));
        Assert.Equal("9e107d9d372bb6826bd81d3542a419d6", GameController.Md5Sum("The quick brown fox jumps over the lazy dog"));
    }

    [Fact]
    public void NoticeButtonsTakeTheRightEdgeAndIgnoreClicksWhileFadingIn()
    {
        using var w = new World();
        var n = Controller.Notifications;
        var pressed = new List<Buttons>();
        // The second notice replaces the first before it is answered. The first one's callback,
        // which would record Play, never runs.
        n.ShowNotification("first", new[] { Buttons.Close }, b => pressed.Add(Buttons.Play), 5);
        n.ShowNotification("Play again?", new[] { Buttons.Yes, Buttons.No }, pressed.Add, 5);
        Assert.Equal("Play again?", n.MessageText.text);
        Assert.Equal("0110", string.Concat(new[] { n.CloseButton, n.YesButton, n.NoButton, n.PlayButton }.Select(b => b.gameObject.activeSelf ? '1' : '0')));
        RectTransform yes = n.YesButton.GetComponent<RectTransform>(), no = n.NoButton.GetComponent<RectTransform>();
        // Each button takes 0.15 of the width from the right edge. Two buttons therefore leave the
        // message 0 to 0.7, Yes at 0.7 to 0.85 and No at 0.85 to 1.
        Assert.Equal(new[] { 0, 0.7, 0.7, 0.85, 0.85, 1 }, new[] { n.MessageArea.anchorMin.x, n.MessageArea.anchorMax.x,
            yes.anchorMin.x, yes.anchorMax.x, no.anchorMin.x, no.anchorMax.x }.Select(x => System.Math.Round(x, 4)));

        // A click during the fade-in lands on the button but calls nothing and leaves the notice
        // open. After 0.3 seconds, the No click is passed on and closes the notice.
        Assert.True(Engine.Click(n.YesButton.name));
        Assert.Empty(pressed);
        Assert.True(n.NotificationCanvas.gameObject.activeSelf);
        Engine.Advance(0.3f);
        Assert.True(Engine.Click(n.NoButton.name));
        Assert.Equal(new[] { Buttons.No }, pressed);
        Assert.False(n.NotificationCanvas.gameObject.activeSelf);

        var picture = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(.5f, .5f));
        // A notice with pictures and no buttons gives the message area 0.2 to 1 across and puts
        // the text's upper anchor at 0.3 of the height.
        n.ShowNotification(picture, picture, "news", null, pressed.Add, 1);
        Assert.Equal(new[] { 0.2, 1, 0.3 }, new[] { n.MessageArea.anchorMin.x, n.MessageArea.anchorMax.x,
            n.MessageText.rectTransform.anchorMax.y }.Select(x => System.Math.Round(x, 4)));
        Assert.True(n.MessageImage.gameObject.activeSelf);
        // With a time of 1, the notice is still open after 1.5 seconds and gone by 2.5. Closing by
        // time calls nothing, so pressed still holds its one entry.
        Engine.Advance(1.5f);
        Assert.True(n.NotificationCanvas.gameObject.activeSelf);
        Engine.Advance(1f);
        Assert.False(n.NotificationCanvas.gameObject.activeSelf);
        Assert.Single(pressed);
    }
}
