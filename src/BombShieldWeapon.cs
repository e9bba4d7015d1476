/*
 * A shield weapon that reports the bomb and shield weapon types as its combo parts, building that
 * two-element array on first access and reusing it afterwards.
 */
namespace ColonialDefense
{
    using System;
    using UnityEngine;

    public class BombShieldWeapon : ShieldWeapon, IWeaponCombo
    {
        private Type[] _comboTypes;

        public Type[] ComboParts
        {
            get
            {
                if (this._comboTypes == null)
                {
                    this._comboTypes = new Type[] { typeof(BombWeapon), typeof(ShieldWeapon) };
                }
                return this._comboTypes;
            }
        }
    }
}
