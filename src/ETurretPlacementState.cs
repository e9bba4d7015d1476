/*
 * Turret placement states; None, the first, is the type's default.
 */
namespace ColonialDefense
{
    public enum ETurretPlacementState
    {
        None,
        ReadyForPlacement
    }
}
