/// <summary>
/// Three looks a button can take: normal, selected or disabled.
/// </summary>
public enum ButtonState
{
    Normal,
    Selected,
    Disabled
}
