/*
 * Game mode values; None, the first, is the default of the type.
 */
namespace ColonialDefense
{
    public enum EGameMode
    {
        None,
        Journey,
        Survival
    }
}
