namespace ELBELIA
{
    /// <summary>
    /// What an animation step does to its own object when it finishes.
    /// </summary>
    public enum SelfAction
    {
        None,
        Deactivate,
        Destroy
    }
}
