/// <summary>
/// Bonus kinds; cast to int, X2, X3 and X4 give 2, 3 and 4.
/// </summary>
public enum BonusType
{
    Diamond,
    Battery,
    X2,
    X3,
    X4
}
