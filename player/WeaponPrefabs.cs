/*
 * Builds every weapon-related prefab template in code and keeps them in static fields that the
 * rest of the game clones from. Build must run before CreateSpecialWeapons, CreateComboWeapons or
 * Template, since those read Templates and ComboTemplates. Inside Build, the shared effects (laser
 * trail, bomb, explosion, lightning, shot, placeholder) are created before the weapon lists,
 * because SpecialWeapons and ComboWeapons hand those same objects to many weapons. All templates
 * sit under Engine.PrefabRoot, the weapons grouped under one WeaponTemplates holder. The Create
 * methods clone each template into a scene parent, keeping its name, so the templates themselves
 * are never changed by play.
 */
using System;
using System.Collections.Generic;
using ColonialDefense;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// Weapon prefabs with blank art: the tap weapon's scorch and effect, the gem, the weapon pickup,
    /// the six special and fifteen combo weapons (children of the WeaponManager object) and the
    /// effects they place: laser trail and scorch, bombs and explosion, chain lightning and sparks,
    /// spray clouds, shields, turrets with placeholder and shot, laser wall and pillars, poison haze.
    /// </summary>
    public static class WeaponPrefabs
    {
        /// <summary>
        /// These are null until Build has run.
        /// </summary>
        public static GameObject TapScorch, TapEffect, GemPrefab, PickupPrefab;

        /// <summary>
        /// Inactive templates of the six special weapons, in the bar's order (a level's
        /// WeaponUnlocked: Template(type)), and of the fifteen combos; the scene holds clones.
        /// </summary>
        public static List<SpecialWeaponBase> Templates, ComboTemplates;

        /// <summary>
        /// Shared effect prefabs, referenced by several weapons at once; only the builders below
        /// hand them out.
        /// </summary>
        private static GameObject LaserTrail, LaserScorch, Explosion, Bomb, Lightning, Spark, Shot, Placeholder;

        public static void Build()
        {
            // Marks left by a tap; a MonsterBody removes each after its lifetime.
            TapScorch = Mark("TapScorch", 1.5f);
            // The tap effect lasts 0.3 s, against 1.5 s for the scorch.
            TapEffect = Mark("TapEffect", 0.3f);

            // Placed on Settings.Pickup, the same layer as the weapon pickup.
            GemPrefab = Ui.Prefab("Gem", Settings.Pickup, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Gem));
            GemPrefab.GetComponent<SpriteRenderer>().sprite = Ui.Art("Gem");
            GemPrefab.GetComponent<CircleCollider2D>().radius = 0.3f;
            var gem = GemPrefab.GetComponent<Gem>();
            gem.PickupDelay = 0.5f;
            // Full for 6 s, gone at 8 s.
            gem.FadeCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(6f, 1f), new Keyframe(8f, 0f));
            // The glow is a child of the gem, so it is cloned and moves with it.
            gem.Glow = Ui.Node("Glow", GemPrefab.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            gem.DropSounds = new[] { Ui.Sound("GemDrop") };

            PickupPrefab = Ui.Prefab("WeaponPickup", Settings.Pickup, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(WeaponPickup));
            PickupPrefab.GetComponent<CircleCollider2D>().radius = 0.4f;
            var pickup = PickupPrefab.GetComponent<WeaponPickup>();
            // Same order as WeaponPickup's type list: laser, lightning, turret, spray, bomb, shield.
            pickup.WeaponSprites = new[] { Ui.Art("PickupLaser"), Ui.Art("PickupLightning"), Ui.Art("PickupTurret"),
                Ui.Art("PickupSpray"), Ui.Art("PickupBomb"), Ui.Art("PickupShield") };
            // Both curves rise linearly from 0 to 1 over 0.75 s, so at 0.375 s each gives 0.5.
            pickup.ScaleCurve = AnimationCurve.Linear(0f, 0f, 0.75f, 1f);
            pickup.AlphaCurve = AnimationCurve.Linear(0f, 0f, 0.75f, 1f);
            // An empty array rather than null: the pickup has no drop sounds.
            pickup.DropSounds = new AudioClip[0];

            LaserTrail = Ui.Prefab("LaserTrail", 0, typeof(TrailRenderer), typeof(Laser));
            LaserScorch = Mark("LaserScorch", 1.5f);
            Explosion = Mark("Explosion", 0.5f);
            // A radius of 2.5 and a 1 s delay. Explosion must already exist, because it is
            // assigned on the next step.
            Bomb = BombOf<Bomb>("Bomb", 2.5f, 1f);
            Bomb.GetComponent<Bomb>().ExplodePrefab = Explosion;

            Spark = Art("LightningSpark", 0, typeof(LightningSpark));
            var spark = Spark.GetComponent<LightningSpark>();
            spark.SparkSprites = Ui.Arts("Spark", 3);
            spark.DespawnOnFinish = true;
            Lightning = Ui.Prefab("ChainLightning", 0, typeof(TrailRenderer), typeof(ChainLightning));
            var chain = Lightning.GetComponent<ChainLightning>();
            // The chain lightning gets the spark prefab built just above, so Spark must be created
            // first.
            chain.SparkPrefab = Spark;
            chain.ChainHitSound = Ui.Sound("ChainHit");

            Shot = Art("TurretShot", 0, typeof(TurretShot));
            // Sees only vehicles (Settings' matrix): red while over one.
            Placeholder = Art("TurretPlaceholder", Settings.Placeholder, typeof(CircleCollider2D), typeof(TurretPlaceholder));
            // Trigger needs the CircleCollider2D that Art added on the step before, since it
            // fetches the collider instead of adding one.
            Trigger(Placeholder, 0.5f);
            var place = Placeholder.GetComponent<TurretPlaceholder>();
            place.PlacementOkColor = Color.green;
            place.PlacementBadColor = Color.red;

            // A bare layer-0 object with no components; all twenty-one weapon templates become its
            // children.
            var holder = Ui.Prefab("WeaponTemplates", 0).transform;
            // The six specials are built before the combos, and both rely only on the shared
            // prefabs created above.
            Templates = SpecialWeapons(holder);
            ComboTemplates = ComboWeapons(holder);
        }

        public static List<SpecialWeaponBase> CreateSpecialWeapons(Transform parent)
        {
            // ConvertAll keeps the order, so the scene's list matches the bar's order.
            return Templates.ConvertAll(t => Clone(t, parent));
        }

        public static List<SpecialWeaponBase> CreateComboWeapons(Transform parent)
        {
            return ComboTemplates.ConvertAll(t => Clone(t, parent));
        }

        private static SpecialWeaponBase Clone(SpecialWeaponBase template, Transform parent)
        {
            // Instantiate copies the whole object with its children. The name is then reset to
            // drop the "(Clone)" suffix Unity appends, so clones print and match by the template's
            // name.
            var go = (GameObject)UnityEngine.Object.Instantiate(template.gameObject);
            go.name = template.name;
            go.transform.SetParent(parent, false);
            return go.GetComponent<SpecialWeaponBase>();
        }

        public static SpecialWeaponBase Template(Type type)
        {
            // Matches the exact runtime type, so a subclass does not match. Only the six specials
            // are searched, and Find returns null when nothing matches.
            return Templates.Find(w => w.GetType() == type);
        }

        /// <summary>The tap weapon, a child of the WeaponManager object (its DefaultWeapon).</summary>
        public static TapWeapon CreateTapWeapon(Transform parent)
        {
            var tap = Ui.Node("TapWeapon", parent, typeof(TapWeapon)).GetComponent<TapWeapon>();
            // The tap hits within 0.5 world units.
            tap.TapRadius = 0.5f;
            tap.TapScorch = TapScorch;
            tap.TapEffect = TapEffect;
            tap.TapGroundSounds = new[] { Ui.Sound("TapGround") };
            return tap;
        }

        /// <summary>The bar's six: Laser, Bomb, Spray, Shield, Turret, Lightning.</summary>
        private static List<SpecialWeaponBase> SpecialWeapons(Transform parent)
        {
            // The arguments are object name, display name, description, gem cost (3) and max ammo
            // (25).
            var laser = Weapon<LaserWeapon>(parent, "Laser", "Laser", "Swipe to burn through monsters.", 3, 25f);
            laser.LaserTrailPrefab = LaserTrail;
            laser.LaserScorch = LaserScorch;

            var bomb = Weapon<BombWeapon>(parent, "Bomb", "Bomb", "Tap to drop a bomb that blasts all around it.", 4, 3f);
            bomb.BombPrefab = Bomb;

            var spray = Weapon<SprayWeapon>(parent, "Spray", "Spray", "Swipe a poison cloud that slows and hurts.", 3, 8f);
            spray.SprayPrefab = SprayCloud<Spray>("SprayCloud");
            spray.SprayPrefab.GetComponent<Spray>().SprayDPS = 2f;
            spray.SpraySound = Ui.Sound("Spray");

            var shield = Weapon<ShieldWeapon>(parent, "Shield", "Shield", "A shield on the vehicle takes the next hits.", 5, 1f);
            shield.ShieldPrefab = ShieldOf<Shield>("Shield");

            var turret = Weapon<TurretWeapon>(parent, "Turret", "Turret", "Swipe to place a turret that shoots what comes near.", 4, 1f);
            // TurretOf returns the turret on the Range child. Its parent is the placed root, so
            // the weapon gets the root with the turret beneath it.
            turret.TurretPrefab = TurretOf<Turret>("Turret", false).transform.parent.gameObject;
            turret.TurretPlaceholderPrefab = Placeholder;

            var lightning = Weapon<LightningWeapon>(parent, "Lightning", "Lightning", "Tap for lightning that jumps from monster to monster.", 3, 3f);
            lightning.LightningPrefab = Lightning;

            // This order is the bar's order, which CreateSpecialWeapons and Template rely on.
            return new List<SpecialWeaponBase> { laser, bomb, spray, shield, turret, lightning };
        }

        /// <summary>The fifteen combos, one per pair of the six (ComboParts names the pair).</summary>
        private static List<SpecialWeaponBase> ComboWeapons(Transform parent)
        {
            // Combo appends each weapon as it is made, so the list follows the order of the calls
            // below.
            var list = new List<SpecialWeaponBase>();

            // The laser bomb holds 5 ammo and reuses the shared trail and bomb.
            var laserBomb = Combo<LaserBombWeapon>(parent, list, "Laser Bomb", "Swipe to lay a line of bombs.", 5f);
            laserBomb.LaserTrailPrefab = LaserTrail;
            laserBomb.BombPrefab = Bomb;

            var laserShield = Combo<LaserShieldWeapon>(parent, list, "Laser Shield", "A stronger shield on the vehicle.", 1f);
            laserShield.ShieldPrefab = ShieldOf<Shield>("LaserShield");
            laserShield.ShieldPrefab.GetComponent<Shield>().MaxHealth = 5;
            // Six colours replace the four ShieldOf set, one for each health value from 0 to the
            // new MaxHealth of 5.
            laserShield.ShieldPrefab.GetComponent<Shield>().HealthColors = new Color[6];

            var laserSpray = Combo<LaserSprayWeapon>(parent, list, "Laser Wall", "Swipe a wall of laser between two pillars.", 1f);
            // The pillar is plain art with no behaviour component.
            laserSpray.PillarPrefab = Art("LaserPillar", 0);
            laserSpray.LaserPrefab = Art("LaserWall", 0, typeof(SprayLaserWall));
            var wall = laserSpray.LaserPrefab.GetComponent<SprayLaserWall>();
            wall.PlaceOkColor = Color.green;
            wall.PlaceBadColor = Color.red;
            wall.ColorOn = Color.white;

            var laserTurret = Combo<LaserTurretWeapon>(parent, list, "Laser Turret", "Tap to place a turret with a turning beam.", 1f);
            laserTurret.TurretPrefab = Art("LaserTurret", 0, typeof(LaserTurret));
            var beam = laserTurret.TurretPrefab.GetComponent<LaserTurret>();
            beam.TopRoot = Ui.Node("Top", beam.transform, typeof(SpriteRenderer)).transform;
            // The endpoint sits 4 units along the rotating top's local x, so it turns with the
            // top.
            beam.LaserEndpoint = Ui.Node("LaserEndpoint", beam.TopRoot).At(4f, 0f);
            beam.ZapSound = Ui.Sound("Zap");
            beam.Duration = 20f;
            beam.RotationSpeed = 90f;

            var lightningLaser = Combo<LightningLaserWeapon>(parent, list, "Lightning Laser", "Swipe a laser that calls lightning.", 25f);
            lightningLaser.LaserTrailPrefab = LaserTrail;
            lightningLaser.LightningPrefab = Lightning;

            var bombShield = Combo<BombShieldWeapon>(parent, list, "Bomb Shield", "A shield that explodes when it breaks.", 1f);
            bombShield.ShieldPrefab = ShieldOf<BombShield>("BombShield");
            bombShield.ShieldPrefab.GetComponent<BombShield>().ExplodePrefab = Explosion;

            var bombTurret = Combo<BombTurretWeapon>(parent, list, "Bomb Turret", "Tap to place a turret that sends out blast rings.", 1f);
            bombTurret.TurretPrefab = Art("BombTurret", 0, typeof(BombTurret));
            var rings = bombTurret.TurretPrefab.GetComponent<BombTurret>();
            // The ring is a child sprite, and its transform is stored for scaling.
            rings.RingSprite = Ui.Node("Ring", rings.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            rings.RingSprite.sprite = Ui.Art("Ring");
            rings.RingTransform = rings.RingSprite.transform;
            // Over 0.45 s the ring grows from 0 to full size while its alpha drops from 1 to 0; at
            // 0.225 s it is half size and half transparent.
            rings.RingScale = AnimationCurve.Linear(0f, 0f, 0.45f, 1f);
            rings.RingAlpha = AnimationCurve.Linear(0f, 1f, 0.45f, 0f);
            // Dust is a mark with a 0.5 s lifetime.
            rings.DustPrefab = Mark("Dust", 0.5f);

            var electric = Combo<ElectricTurretWeapon>(parent, list, "Electric Turret", "Swipe to place a turret that throws lightning.", 1f);
            // As with the plain turret, the ElectricTurret sits on the Range child and the root
            // becomes the prefab.
            var zapper = TurretOf<ElectricTurret>("ElectricTurret", false);
            electric.TurretPrefab = zapper.transform.parent.gameObject;
            electric.TurretPlaceholderPrefab = Placeholder;
            zapper.LightningPrefab = Lightning;
            zapper.SparkSprites = Ui.Arts("Spark", 3);
            // Two spark prefabs are made under the prefab root and then moved under the zapper's
            // Range node, so they are cloned along with the turret.
            zapper.Sparks = new[] { Art("Spark", 0), Art("Spark", 0) };
            foreach (var s in zapper.Sparks)
            {
                s.transform.SetParent(zapper.transform, false);
            }

            // The two bombs go off at the origin as soon as the combo is formed: the whole screen.
            var lightningBomb = Combo<LightningBombWeapon>(parent, list, "Lightning Bomb", "Stuns every monster on the screen.", 1f);
            // A radius of 12 and a 0.5 s delay.
            lightningBomb.BombPrefab = BombOf<LightningBomb>("LightningBomb", 12f, 0.5f);
            var flash = lightningBomb.BombPrefab.GetComponent<LightningBomb>();
            flash.ExplodePrefab = Explosion;
            flash.StunLength = 4f;
            // The flash runs 0.5 s, its curve falling linearly from 1 to 0, between transparent
            // white and opaque white.
            flash.FlashEffect = new FullscreenEffect { Curve = AnimationCurve.Linear(0f, 1f, 0.5f, 0f), Color1 = new Color(1f, 1f, 1f, 0f), Color2 = Color.white, Duration = 0.5f };

            var poisonBomb = Combo<PoisonBombWeapon>(parent, list, "Poison Bomb", "Slows every monster on the screen.", 1f);
            poisonBomb.BombPrefab = BombOf<PoisonBomb>("PoisonBomb", 12f, 0.5f);
            // The haze root removes itself after 8 s.
            var haze = Ui.Prefab("PoisonHaze", 0, typeof(MainHazeExpand));
            haze.GetComponent<MainHazeExpand>().RemoveDelay = 8f;
            for (int i = 0; i < 3; i++)
            {
                // Three parts placed at x = 3i - 3, which gives -3, 0 and 3.
                var part = Ui.Node("Haze", haze.transform, typeof(SpriteRenderer), typeof(PoisonBombHaze)).At(3f * i - 3f, 0f);
                part.GetComponent<PoisonBombHaze>().HazeSprites = Ui.Arts("Haze", 2);
            }
            // The poison bomb explodes into the haze instead of the shared Explosion.
            poisonBomb.BombPrefab.GetComponent<PoisonBomb>().ExplodePrefab = haze;

            var lightningShield = Combo<LightningShieldWeapon>(parent, list, "Lightning Shield", "A shield that strikes back with lightning.", 1f);
            lightningShield.ShieldPrefab = ShieldOf<LightningShield>("LightningShield");
            lightningShield.ShieldPrefab.GetComponent<LightningShield>().LightningPrefab = Lightning;

            var lightningSpray = Combo<LightningSprayWeapon>(parent, list, "Storm Cloud", "Swipe clouds that slow monsters and strike them.", 10f);
            lightningSpray.SprayPrefab = SprayCloud<LightningSpray>("StormCloud");
            var storm = lightningSpray.SprayPrefab.GetComponent<LightningSpray>();
            storm.LightingPrefab = Lightning;
            storm.LightingSounds = new[] { Ui.Sound("Thunder") };
            lightningSpray.TimeBetweenLighting = 1f;
            lightningSpray.RainSound = Ui.Sound("Rain", 5f);
            // The 5 s rain clip replaces the 1 s clip that Weapon put on this weapon's
            // AudioSource.
            lightningSpray.GetComponent<AudioSource>().clip = lightningSpray.RainSound;

            var poisonShield = Combo<PoisonShieldWeapon>(parent, list, "Poison Shield", "A shield that holds the monsters that touch it.", 1f);
            poisonShield.ShieldPrefab = ShieldOf<PoisonShield>("PoisonShield");
            // ShieldOf adds no collider, so one is added here before Trigger makes it a 1.8-radius
            // trigger.
            poisonShield.ShieldPrefab.AddComponent<CircleCollider2D>();
            Trigger(poisonShield.ShieldPrefab, 1.8f);

            var poisonTurret = Combo<PoisonTurretWeapon>(parent, list, "Poison Turret", "Tap to place a turret that holds monsters as it shoots.", 1f);
            // The poison turret is the plain Turret with stun switched on.
            poisonTurret.TurretPrefab = TurretOf<Turret>("PoisonTurret", true).transform.parent.gameObject;

            // A turret needs no health: it sits in the vehicle's second shield place, where no hit lands.
            var turretShield = Combo<TurretShieldWeapon>(parent, list, "Turret Shield", "A turret on the vehicle shoots the nearest monsters.", 1f);
            turretShield.IsSecondaryShield = true;
            turretShield.ShieldPrefab = ShieldOf<TurretShield>("TurretShield");
            var gun = turretShield.ShieldPrefab.GetComponent<TurretShield>();
            gun.LaserShotPrefab = Shot;
            gun.LaserFireSound = Ui.Sound("TurretFire");
            // The barrel sits 1.2 units out on the gun's local x and carries its own animator for
            // the fire animation.
            var barrel = Ui.Node("Barrel", gun.transform, typeof(SpriteRenderer), typeof(SpriteAnimator)).At(1.2f, 0f);
            gun.BarrelTransform = barrel.transform;
            gun.BarrelAnimator = barrel.GetComponent<SpriteAnimator>();
            gun.FireAnimation = MonsterPrefabs.Anim(barrel, "Fire", "Fire", 2, 12f, false);
            gun.TurnSpeed = 180f;

            return list;
        }

        /// <summary>
        /// A weapon object with its AudioSource (the laser's hum, the storm's rain). Combos cool
        /// down both part slots for 15 s.
        /// </summary>
        private static T Weapon<T>(Transform parent, string name, string nice, string text, int gems, float ammo) where T : SpecialWeaponBase
        {
            // Every weapon gets an AudioSource, added before T, whose clip is a 1 s sound named
            // after the weapon.
            var w = Ui.Node(name, parent, typeof(AudioSource), typeof(T)).GetComponent<T>();
            w.NiceName = nice;
            w.Discription = text;
            w.GemCost = gems;
            w.MaxAmmo = ammo;
            // Specials cool down for 10 s; Combo raises this to 15.
            w.Cooldown = 10f;
            // Icon art names follow the object name, e.g. "LaserIcon" and "LaserIconOff".
            w.UISpriteEnabled = Ui.Art(name + "Icon");
            w.UISpriteDisabled = Ui.Art(name + "IconOff");
            w.GetComponent<AudioSource>().clip = Ui.Sound(name, 1f);
            return w;
        }

        private static T Combo<T>(Transform parent, List<SpecialWeaponBase> list, string nice, string text, float ammo) where T : SpecialWeaponBase
        {
            // The object name is the display name without spaces, so "Laser Bomb" becomes
            // "LaserBomb". Combos cost 0 gems.
            var w = Weapon<T>(parent, nice.Replace(" ", ""), nice, text, 0, ammo);
            w.Cooldown = 15f;
            list.Add(w);
            return w;
        }

        private static GameObject Mark(string name, float lifetime)
        {
            // A layer-0 sprite with a MonsterBody that holds the given lifetime.
            var go = Art(name, 0, typeof(MonsterBody));
            go.GetComponent<MonsterBody>().BodyLifetime = lifetime;
            return go;
        }

        /// <summary>A prefab with a SpriteRenderer showing blank art of its name.</summary>
        private static GameObject Art(string name, int layer, params Type[] components)
        {
            // The extra components are added after the SpriteRenderer, on the same root.
            var go = Ui.Prefab(name, layer, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = Ui.Art(name);
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        private static void Trigger(GameObject go, float radius)
        {
            // The collider must already be on the object; Trigger only configures it, so a missing
            // collider leaves circle null.
            var circle = go.GetComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = radius;
        }

        /// <summary>A bomb that blinks for delay seconds and then hurts everything within radius.</summary>
        private static GameObject BombOf<T>(string name, float radius, float delay) where T : Bomb
        {
            var go = Art(name, 0, typeof(T));
            var bomb = go.GetComponent<T>();
            bomb.Radius = radius;
            bomb.Delay = delay;
            bomb.BombLightOff = Ui.Art(name + "Off");
            bomb.BombLightOn = Ui.Art(name + "On");
            // The light curve alternates every 0.25 s: 0, 1, 0, 1 across 0.75 s.
            bomb.BombFlashAnimation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f), new Keyframe(0.75f, 1f));
            bomb.ExplodeSound = Ui.Sound("Explode");
            bomb.LayeredExplodeSound = Ui.Sound("ExplodeLayer");
            return go;
        }

        /// <summary>A cloud: trigger circle on the root, floor and air sprites as children.</summary>
        private static GameObject SprayCloud<T>(string name) where T : Spray
        {
            // A 0.8-radius trigger on the root; the sprite arrays come out as e.g.
            // SprayCloudFloor_0 and SprayCloudFloor_1.
            var go = Ui.Prefab(name, 0, typeof(CircleCollider2D), typeof(T));
            Trigger(go, 0.8f);
            var cloud = go.GetComponent<T>();
            cloud.FloorSprite = Ui.Node("Floor", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            cloud.AirSprite = Ui.Node("Air", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            cloud.SprayFloorSprites = Ui.Arts(name + "Floor", 2);
            cloud.SprayAirSprites = Ui.Arts(name + "Air", 2);
            return go;
        }

        /// <summary>Placed on the vehicle's centre; three hits, a colour per health left.</summary>
        private static GameObject ShieldOf<T>(string name) where T : Shield
        {
            var go = Art(name, 0, typeof(T));
            var shield = go.GetComponent<T>();
            // Four colours by default; LaserShield overrides both the colours and MaxHealth.
            shield.HealthColors = new Color[4];
            // The shield grows from 0 to full size over 0.5 s.
            shield.ExpandCurve = AnimationCurve.Linear(0f, 0f, 0.5f, 1f);
            shield.ShieldUpSound = Ui.Sound("ShieldUp");
            shield.ShieldDownSound = Ui.Sound("ShieldDown");
            shield.ShieldHitSounds = new[] { Ui.Sound("ShieldHit") };
            return go;
        }

        /// <summary>
        /// The placed root with the turret on a child (it removes its parent when done): a trigger
        /// circle of reach 3 and a barrel the shots leave from.
        /// </summary>
        private static T TurretOf<T>(string name, bool stun) where T : Turret
        {
            // The root has only the sprite; the turret logic lives on the Range child.
            var go = Art(name, 0);
            var range = Ui.Node(name + "Range", go.transform, typeof(CircleCollider2D), typeof(T));
            Trigger(range, 3f);
            var turret = range.GetComponent<T>();
            turret.HasStun = stun;
            turret.KillDelay = 0.5f;
            turret.LaserPrefab = Shot;
            // The barrel has no components and sits 0.5 units along the Range node's local x.
            turret.Barrel = Ui.Node("Barrel", range.transform).At(0.5f, 0f).transform;
            turret.ZapSound = Ui.Sound("Zap");
            return turret;
        }
    }
}
