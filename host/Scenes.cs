using UnityEngine;

// The game's three scenes, in build order: each at its GameScreens value.
public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene((int)GameScreens.Splash, "Splash", Splash);
        Engine.RegisterScene((int)GameScreens.DeckBuilder, "DeckBuilder", DeckBuilder);
        Engine.RegisterScene((int)GameScreens.Caravan, "Caravan", Table);
    }
}
