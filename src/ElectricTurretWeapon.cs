/*
 * Marks the electric turret as a combo of a lightning weapon and a turret weapon. ComboParts
 * builds that type pair on first access and then returns the cached array.
 */
using System;

namespace ColonialDefense
{
    public class ElectricTurretWeapon : TurretWeapon, IWeaponCombo
    {
        private Type[] _comboTypes;

        public Type[] ComboParts
        {
            get
            {
                if (_comboTypes == null)
                {
                    _comboTypes = new Type[] { typeof(LightningWeapon), typeof(TurretWeapon) };
                }
                return _comboTypes;
            }
        }

    }
}
