using UnityEngine;

namespace ColonialDefense
{
    /// <summary>
    /// What WeaponManager hands taps and swipes to: the tap weapon or the active special weapon.
    /// </summary>
    public interface IWeaponInterface
    {
        void FireWeapon(Vector2 targetPoint);
        void OnSwipe(SwipePoint start, SwipePoint finish);
        void OnSwipeFinished(InputSwipe swipe);
    }
}
