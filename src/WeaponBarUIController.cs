/*
 * Keeps the weapon bar's slots in step with the WeaponManager. Active-weapon changes are forwarded
 * to every slot, SetupSlots fills the slots by index, and a new-weapon sound is queued and played
 * on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace ColonialDefense
{
    public class WeaponBarUIController : MonoBehaviour
    {
        public WeaponSlot[] WeaponSlots;
        public AudioClip NewWeaponSound;

        bool _playNewWeapon = false;

        void OnEnable()
        {
        }
        
        void Start()
        {
            var weaponManager = FindObjectOfType<WeaponManager>();
            weaponManager.OnActiveWeaponChanged += OnActiveWeaponsChanged;
        }

        /// <summary>
        /// Several calls before the next frame still play the sound only once.
        /// </summary>
        public void NotifyNewWeapon()
        {
            _playNewWeapon = true;
        }

        void Update()
        {
            if(_playNewWeapon)
            {
                _playNewWeapon = false;
                AudioUtilities.Play(NewWeaponSound, 1.0f);
            }
        }

        public void ForceWeaponUnlock(Type t)
        {
            foreach(var item in WeaponSlots)
            {
                // The runtime type must match exactly, so a subclass of t does not match; only the
                // first matching slot is unlocked.
                if (item.AssignedWeapon.GetType() == t)
                {
                    item.ForceUnlock();
                    return;
                }
            }
        }

        void OnActiveWeaponsChanged(Type[] weaponType)
        {
            foreach (WeaponSlot slot in WeaponSlots)
            {
                slot.OnActiveWeaponChanged(weaponType);
            }
        }

        public void SetupSlots(List<SpecialWeaponBase>  weapons)
        {
            // weapons[i] goes into WeaponSlots[i]; slots past weapons.Count are left untouched.
            for(int i = 0; i < weapons.Count; i++)
            {
                WeaponSlots[i].AssignWeapon(weapons[i], false);
            }
        }
    }
}
