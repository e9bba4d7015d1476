using System;

namespace ColonialDefense
{
    /// <summary>
    /// A combo weapon, formed by dragging one of its two part weapons onto the other.
    /// </summary>
    public interface IWeaponCombo
    {
        Type[] ComboParts { get; }
    }
}
