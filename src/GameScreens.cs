// The screens of the game; each value is the build index of its scene (GameController.LoadLevel).
public enum GameScreens
{
    Splash = 0,
    DeckBuilder = 1,
    Caravan = 2
}

// The dialog shown over the current screen.
public enum Dialogs
{
    None,
    Menu,
    Settings,
    Store,
    Play,
    Error
}
