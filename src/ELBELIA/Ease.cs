namespace ELBELIA
{
    /// <summary>
    /// Linear is first, so default(Easing) is linear.
    /// </summary>
    public enum Ease
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }
}
