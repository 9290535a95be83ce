/// <summary>
/// The sound effects GameController.PlayGameEffect plays.
/// </summary>
public enum GameEffect
{
    ButtonPress,
    PassLevel,
    LoseLevel,
    PopupOn,
    PopupOff,
    GemAdded,
    LampBreak,
    /// <summary>
    /// BulletController plays this when a bullet reflects off a screen side, and BulletBounceMetal
    /// when it hits a non-lamp obstacle.
    /// </summary>
    BulletBounceScreen,
    BulletBounceMetal,
    PickupGem,
    LampsSwitchOn,
    LampBlink,
    LampSwitchOff,
    BallChoice,
    ShurikenChoice,
    BombExplosion,
    BombChoice,
    PistolsChoice,
    PistolsShot
}
