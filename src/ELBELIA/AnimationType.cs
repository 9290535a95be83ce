/*
 * Kinds of animation step, from target and delta changes to delays and actions.
 */
namespace ELBELIA
{
    public enum AnimationType
    {
        Target,
        Delta,
        Delay,
        Action,
        Active
    }
}
