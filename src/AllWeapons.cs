/*
 * Store button item with empty purchase, restore and load hooks, so it relies only on the base
 * class button and eligibility rules.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ColonialDefense
{
    public class AllWeapons : InAppPurchase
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

    }
}
