using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test's run of the game, as the host starts it: fresh data folders (CARAVAN_DATA,
// CARAVAN_PLAY_GAMES), the host's scenes, booted until the deck builder is open.
public sealed class World : IDisposable
{
    static bool registered;
    public readonly string Folder;

    public World(bool boot = true)
    {
        Folder = Path.Combine(Path.GetTempPath(), "caravan-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("CARAVAN_DATA", Path.Combine(Folder, "data"));
        Environment.SetEnvironmentVariable("CARAVAN_PLAY_GAMES", Path.Combine(Folder, "playgames"));
        if (boot) Boot();
    }

    // Starts the program (again) on this world's data folders.
    public void Boot()
    {
        Engine.Reset();
        if (!registered) { Scenes.Register(); registered = true; }
        Application.LoadLevel(0);
        Until(() => Controller != null && Controller.GameScreen == GameScreens.DeckBuilder && Find<DeckBuilder>() != null);
        Engine.Frame();
    }

    // Starts the program as another Play Games player (CARAVAN_PLAYER) with its own data folder: two
    // players of one match take turns in this process.
    public void SignInAs(string player)
    {
        Environment.SetEnvironmentVariable("CARAVAN_PLAYER", player);
        Environment.SetEnvironmentVariable("CARAVAN_DATA", Path.Combine(Folder, "data-" + player));
        Boot();
    }

    public void Dispose()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("CARAVAN_PLAYER", null);
        try { Directory.Delete(Folder, true); } catch (Exception) { }
    }

    public static GameController Controller => GameController.Instance;

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    // Runs frames until done holds; fails after the given simulated seconds.
    public static void Until(Func<bool> done, float seconds = 60)
    {
        for (float t = 0; !done(); t += 1f / 30)
        {
            if (t > seconds) throw new TimeoutException("the game did not get there in " + seconds + " s");
            Engine.Frame();
        }
    }

    public static void Click(params string[] names)
    {
        foreach (string name in names) Assert.True(Engine.Click(name), "nothing took a click on " + name);
    }

    // Where a thing stands on the screen, for the engine's mouse.
    public static Vector2 At(Component c)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(c.transform.position);
        return new Vector2(p.x, p.y);
    }

    // Opens the table for a single-player level through the controller (the campaign's path) and
    // waits for the deal to finish.
    public static CaravanGame Table(int level = 0)
    {
        Controller.PlayCaravanLevel(level, null, "Computer");
        CaravanGame game = null;
        Until(() => (game = Find<CaravanGame>()) != null && game.State == CaravanGame.GameState.Initial
            && game.Player.Hand.CardCount == 8 && game.Opponent.Hand.CardCount == 8);
        return game;
    }

    // Waits for the table's deal and for the cards to land.
    public static CaravanGame Dealt()
    {
        CaravanGame game = null;
        Until(() => (game = Find<CaravanGame>()) != null && game.State == CaravanGame.GameState.Initial && game.Player.Hand.CardCount == 8);
        Engine.Advance(1);
        return game;
    }

    // Signs in as a Play Games player and opens the Play dialog's multiplayer tab.
    public static void Multiplayer(World w, string player, bool firstTime)
    {
        w.SignInAs(player);
        Click("ShowMenu");
        if (firstTime) Click("ToggleGoogleLogin");
        Click("ShowPlay", "TabPressed 1");
    }

    // A quick match opened by alice and joined by bob: bob's table once dealt.
    public static CaravanGame QuickMatch(World w)
    {
        Multiplayer(w, "alice", true);
        Click("StartQuickMatch");
        Until(() => Find<CaravanGame>() != null && Find<CaravanGame>().State == CaravanGame.GameState.WaitingForPlayer);
        Assert.True(Find<CaravanGame>().WaitingForOpponent.activeSelf);
        Multiplayer(w, "bob", true);
        Click("StartQuickMatch");   // joins alice's match
        return Dealt();
    }

    // The table of level 1, past the opening.
    public static CaravanGame Started()
    {
        var game = Table(1);
        game.State = CaravanGame.GameState.Started;
        return game;
    }

    // Card codes in short: "7H", "AS", "10D", "KC", "*" (joker), "*alt"; anything with '-' is a full code.
    public static string Code(string s, string deck = "blue")
    {
        if (s.Contains('-')) return s;
        if (s.StartsWith("*")) return deck + "-joker" + (s.Length > 1 ? "-alt" : "");
        string rank = s.Substring(0, s.Length - 1);
        rank = rank == "A" ? "ace" : rank == "J" ? "jack" : rank == "Q" ? "queen" : rank == "K" ? "king" : rank;
        string suit = s.Substring(s.Length - 1) switch { "H" => "hearts", "C" => "clubs", "D" => "diamonds", _ => "spades" };
        return deck + "-" + rank + "-" + suit;
    }

    public static CaravanCard Card(CaravanPlayer owner, string s) =>
        owner.Deck.CreateCard(PlayingCard.CardDefFromCode(Code(s)));

    // Lays cards on a caravan with its own methods: "4C+KH+QS" is a 4 with a king and a queen on it.
    public static CaravanCard[] Lay(CaravanStack stack, params string[] cards)
    {
        return cards.Select(s =>
        {
            string[] parts = s.Split('+');
            var card = Card(stack.Player, parts[0]);
            stack.AddToCaravan(card, 0);
            foreach (var p in parts.Skip(1)) stack.AddToCard(card, Card(stack.Player, p), 0);
            return card;
        }).ToArray();
    }

    // Replaces a hand with these cards (the old ones go at the end of the frame).
    public static CaravanCard[] Hand(CaravanPlayer player, params string[] cards)
    {
        var list = cards.Select(s => Card(player, s)).ToList();
        player.Hand.Load(list);
        Engine.Frame();
        return list.ToArray();
    }

    public static CaravanCard ANumber(CaravanPlayer p) => p.Hand.GetCards().FirstOrDefault(c => c.Picture == PictureCards.None);

    public static string Tags(CaravanCard[] cards) => string.Join(",", cards.Select(c => c.Definition.Tag));

    // A caravan as text: its score, then each card with the cards attached to it.
    public static string Lane(CaravanStack s) => s.Score + ":" + string.Join(",",
        s.GetCards().Select(c => c.Definition.Tag + string.Concat(c.GetCards().Select(x => "+" + x.Definition.Tag))));
}
