/*
 * Store button for a pro upgrade with empty hooks; it refuses purchase if the player already has
 * unlimited lives or no ads.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class ProVersion : InAppPurchase
    {

        public override void OnPurcahse()
        {

        }

        public override void OnRestore()
        {

        }

        public override void OnLoad()
        {

        }

        /// <summary>
        /// Either perk blocks it; for example, owning only NoAds already makes this false.
        /// </summary>
        protected override bool CanPurcahse()
        {
            if (IAPManager.Instance.UnlimmitedLives || IAPManager.Instance.NoAds)
            {
                return false;
            }

            return base.CanPurcahse();
        }
    }
}
