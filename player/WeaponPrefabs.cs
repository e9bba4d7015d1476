using ColonialDefense;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// Weapon prefabs with blank art: the tap weapon's scorch and effect, the gem and the weapon
    /// pickup. The six special and fifteen combo weapons come later (WeaponManager.SpecialWeapons
    /// and ComboWeapons stay empty lists until then; the bar's six slots stay unassigned).
    /// </summary>
    public static class WeaponPrefabs
    {
        public static GameObject TapScorch, TapEffect, GemPrefab, PickupPrefab;

        public static void Build()
        {
            // Marks left by a tap; a MonsterBody removes each after its lifetime.
            TapScorch = Mark("TapScorch", 1.5f);
            TapEffect = Mark("TapEffect", 0.3f);

            GemPrefab = Ui.Prefab("Gem", Settings.Pickup, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Gem));
            GemPrefab.GetComponent<SpriteRenderer>().sprite = Ui.Art("Gem");
            GemPrefab.GetComponent<CircleCollider2D>().radius = 0.3f;
            var gem = GemPrefab.GetComponent<Gem>();
            gem.PickupDelay = 0.5f;
            // Full for 6 s, gone at 8 s.
            gem.FadeCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(6f, 1f), new Keyframe(8f, 0f));
            gem.Glow = Ui.Node("Glow", GemPrefab.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            gem.DropSounds = new[] { Ui.Sound("GemDrop") };

            PickupPrefab = Ui.Prefab("WeaponPickup", Settings.Pickup, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(WeaponPickup));
            PickupPrefab.GetComponent<CircleCollider2D>().radius = 0.4f;
            var pickup = PickupPrefab.GetComponent<WeaponPickup>();
            // Same order as WeaponPickup's type list: laser, lightning, turret, spray, bomb, shield.
            pickup.WeaponSprites = new[] { Ui.Art("PickupLaser"), Ui.Art("PickupLightning"), Ui.Art("PickupTurret"),
                Ui.Art("PickupSpray"), Ui.Art("PickupBomb"), Ui.Art("PickupShield") };
            pickup.ScaleCurve = AnimationCurve.Linear(0f, 0f, 0.75f, 1f);
            pickup.AlphaCurve = AnimationCurve.Linear(0f, 0f, 0.75f, 1f);
            pickup.DropSounds = new AudioClip[0];
        }

        /// <summary>The tap weapon, a child of the WeaponManager object (its DefaultWeapon).</summary>
        public static TapWeapon CreateTapWeapon(Transform parent)
        {
            var tap = Ui.Node("TapWeapon", parent, typeof(TapWeapon)).GetComponent<TapWeapon>();
            tap.TapRadius = 0.5f;
            tap.TapScorch = TapScorch;
            tap.TapEffect = TapEffect;
            tap.TapGroundSounds = new[] { Ui.Sound("TapGround") };
            return tap;
        }

        private static GameObject Mark(string name, float lifetime)
        {
            var go = Ui.Prefab(name, 0, typeof(SpriteRenderer), typeof(MonsterBody));
            go.GetComponent<SpriteRenderer>().sprite = Ui.Art(name);
            go.GetComponent<MonsterBody>().BodyLifetime = lifetime;
            return go;
        }
    }
}
