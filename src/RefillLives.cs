/*
 * Store button that refills lives through LiveTracker when bought, allowed only without unlimited
 * lives and below five lives.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ColonialDefense
{
    public class RefillLives : InAppPurchase
    {
        public override void OnPurcahse()
        {
            // Hands the refill to the shared LiveTracker instance.
            LiveTracker.Instance.RefillLives();
        }

        public override void OnRestore()
        {

        }

        public override void OnLoad()
        {

        }

        protected override bool CanPurcahse()
        {
            if (IAPManager.Instance.UnlimmitedLives)
            {
                return false;
            }

            // For example, 4 lives can buy and 5 or more cannot; the base ownership rules are not
            // consulted.
            if (LiveTracker.Instance.Lives >= 5)
            {
                return false;
            }

            return true;
        }
    }
}
