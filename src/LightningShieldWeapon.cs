/*
 * A shield weapon that reports the lightning and shield weapon types as its combo parts, building
 * the array on first access and reusing it.
 */
namespace ColonialDefense
{
    using System;

    public class LightningShieldWeapon : ShieldWeapon, IWeaponCombo
    {
        private Type[] _comboTypes;

        public Type[] ComboParts
        {
            get
            {
                if (this._comboTypes == null)
                {
                    this._comboTypes = new Type[] { typeof(LightningWeapon), typeof(ShieldWeapon) };
                }
                return this._comboTypes;
            }
        }
    }
}
