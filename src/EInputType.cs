/*
 * Input kinds; Mouse, the first value, is the type's default.
 */
namespace ColonialDefense
{
    public enum EInputType
    {
        Mouse,
        Touch
    }
}
