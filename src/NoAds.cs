/*
 * Store button for removing ads with empty hooks; it refuses purchase once the IAP manager reports
 * that ads are already off.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class NoAds : InAppPurchase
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
        /// Blocked while ads are off; otherwise the base ownership rules decide.
        /// </summary>
        protected override bool CanPurcahse()
        {
            if (IAPManager.Instance.NoAds)
            {
                return false;
            }

            return base.CanPurcahse();
        }
    }
}
