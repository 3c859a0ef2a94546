using UnityEngine;

// The game's three scenes, in build order (GameScreens: Splash 0, DeckBuilder 1, Caravan 2).
public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene(0, "Splash", Splash);
        Engine.RegisterScene(1, "DeckBuilder", DeckBuilder);
        Engine.RegisterScene(2, "Caravan", Table);
    }
}
