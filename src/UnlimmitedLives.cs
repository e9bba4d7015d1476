/*
 * Store button for unlimited lives with empty hooks; it refuses purchase once the IAP manager
 * already grants unlimited lives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ColonialDefense
{
    public class UnlimmitedLives : InAppPurchase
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
        /// Checked before the base rules, so it blocks purchase even if the item is set up as
        /// consumable.
        /// </summary>
        protected override bool CanPurcahse()
        {
            if (IAPManager.Instance.UnlimmitedLives)
            {
                return false;
            }

            return base.CanPurcahse();
        }
    }
}
