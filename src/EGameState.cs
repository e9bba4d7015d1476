/*
 * Game state values; Playing, the first, is the type's default.
 */
namespace ColonialDefense
{
    public enum EGameState
    {
        Playing,
        Losing
    }
}
