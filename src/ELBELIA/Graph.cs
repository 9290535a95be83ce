/*
 * Curve shapes to choose from: power, square root or circle.
 */
namespace ELBELIA
{
    public enum Graph
    {
        Pow,
        Sqrt,
        Circle
    }
}
