/// <summary>
/// The screen the game shows. None is the state before the first screen (PopupWillClose tests
/// default(GameState)).
/// </summary>
public enum GameState
{
    None,
    Logo,
    Game,
    Lose,
    Pass
}
