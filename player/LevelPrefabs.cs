/*
 * Builds, once at start, the level prefabs that both scenes read: two backgrounds, the vehicle,
 * the endless survival level with its tutorial, and six journey levels. Monster prefabs are taken
 * from MonsterPrefabs and weapon templates from WeaponPrefabs, so both must be built first. Waves
 * are child objects carrying WaveSpawn components, which the Wave helper makes from compact
 * SpawnSpec values. Journey-level waves are first made under Engine.PrefabRoot, and then Journey
 * moves them under their level.
 */
using System.Collections.Generic;
using ColonialDefense;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// Level prefabs: the survival level (waves "Wave 1".."Wave 5"), the survival tutorial pages,
    /// the backgrounds, the vehicle with its health bar, and journey levels Level1..Level6 in their
    /// plainest working form.
    /// </summary>
    public static class LevelPrefabs
    {
        /// <summary>
        /// These stay null until Build runs. GameScene and MainMenuScene read them when they build.
        /// </summary>
        public static GameObject Survival, SurvivalTutorial, Vehicle;
        public static Background[] Backgrounds;
        public static GameObject[] JourneyLevels;

        public static void Build()
        {
            // Index 0 is Desert and index 1 is Swamp, and the journey levels alternate between
            // them. The colour goes into each background's MonsterColor.
            Backgrounds = new[] { Background("Desert", new Color(1f, 0.9f, 0.8f, 1f)), Background("Swamp", new Color(0.8f, 1f, 0.8f, 1f)) };
            Vehicle = BuildVehicle();

            GameObject snake = MonsterPrefabs.Snake, roach = MonsterPrefabs.Roach;
            // The second argument of Ui.Prefab is a layer, as BuildVehicle passing
            // Settings.Vehicle shows; 0 here is the default layer.
            Survival = Ui.Prefab("Survival", 0, typeof(SurvivalLevel));
            var survival = Survival.GetComponent<SurvivalLevel>();
            survival.LevelMusic = Ui.Sound("SurvivalMusic", 120f);
            survival.LastWavesToRepeat = 2;
            // Survival waves are made directly under the survival prefab, one Wave call each for
            // waves 1..5.
            Wave(Survival, 1, 20f, Spawn(snake, 0.6f, "random"));
            Wave(Survival, 2, 20f, Spawn(roach, 0.5f, "lr"), Spawn(snake, 0.3f, "tb"));
            Wave(Survival, 3, 25f, Spawn(roach, 0.8f, "random"), Spawn(snake, 0.4f, "random"));
            Wave(Survival, 4, 25f, Spawn(roach, 1f, "lr"), Spawn(snake, 0.5f, "random"));
            Wave(Survival, 5, 25f, Spawn(roach, 1.2f, "random"), Spawn(snake, 0.6f, "random"));

            SurvivalTutorial = Ui.Prefab("SurvivalTutorial", 0, typeof(LevelTutorial));
            var tut = SurvivalTutorial.GetComponent<LevelTutorial>();
            // There are three pages, and Ui.Arts is asked for three sprites to match them.
            tut.TutorialText = new[]
            {
                "Survival: the waves never end. Monsters come from every edge.",
                "Tap monsters to kill them; every fourth tap kill drops a gem.",
                "When the vehicle is destroyed the run is over and costs a life.",
            };
            tut.TutorialArt = Ui.Arts("SurvivalTutorial", 3);
            // TutorialArt2 is an empty array rather than null.
            tut.TutorialArt2 = new Sprite[0];

            // Six short levels: snakes and roaches first (level 1 is won by tapping), the other kinds
            // later; levels 6 and on get two vehicles. Levels 1, 3 and 5 unlock a weapon.
            GameObject digger = MonsterPrefabs.Digger, leaper = MonsterPrefabs.Leaper;
            GameObject wisp = MonsterPrefabs.Wisp, friendly = MonsterPrefabs.Friendly;
            // The array is in level order, so index 0 holds Level1. MainMenuScene makes one button
            // for each entry, numbered 1..Length.
            JourneyLevels = new[]
            {
                Journey(1, Backgrounds[0], WeaponPrefabs.Template(typeof(BombWeapon)), Tutorial("Level1Tutorial",
                    "Tap the monsters before they reach the vehicle.", "Every fourth tap kill drops a gem: tap it to collect it."),
                    Wave(1, 8f, Spawn(snake, 0.5f, "random")), Wave(2, 8f, Spawn(snake, 0.6f, "lr"))),
                Journey(2, Backgrounds[1], null, null,
                    Wave(1, 8f, Spawn(roach, 0.5f, "random")), Wave(2, 10f, Spawn(roach, 0.6f, "lr"), Spawn(snake, 0.4f, "tb"))),
                Journey(3, Backgrounds[0], WeaponPrefabs.Template(typeof(SprayWeapon)),
                    Tutorial("Level3Tutorial", "Diggers burrow: underground they can't be hurt."),
                    Wave(1, 10f, Spawn(roach, 0.5f, "random")), Wave(2, 10f, Spawn(digger, 0.5f, "random"), Spawn(snake, 0.4f, "tb"))),
                Journey(4, Backgrounds[1], null, null,
                    Wave(1, 10f, Spawn(leaper, 0.5f, "lr")), Wave(2, 10f, Spawn(leaper, 0.5f, "random"), Spawn(roach, 0.5f, "tb"))),
                Journey(5, Backgrounds[0], WeaponPrefabs.Template(typeof(ShieldWeapon)), null,
                    Wave(1, 10f, Spawn(wisp, 0.2f, "random"), Spawn(friendly, 0.2f, "lr")),
                    Wave(2, 10f, Spawn(roach, 0.6f, "random"), Spawn(wisp, 0.2f, "tb"))),
                Journey(6, Backgrounds[1], null, null,
                    Wave(1, 10f, Spawn(roach, 0.6f, "random"), Spawn(digger, 0.3f, "tb")),
                    Wave(2, 12f, Spawn(leaper, 0.5f, "lr"), Spawn(wisp, 0.3f, "random"))),
            };
        }

        /// <summary>A level's tutorial: one page per text, each with its art.</summary>
        private static LevelTutorial Tutorial(string name, params string[] pages)
        {
            // The art count always equals the page count, so a tutorial with one text gets one
            // sprite.
            var tut = Ui.Prefab(name, 0, typeof(LevelTutorial)).GetComponent<LevelTutorial>();
            tut.TutorialText = pages;
            tut.TutorialArt = Ui.Arts(name, pages.Length);
            tut.TutorialArt2 = new Sprite[0];
            return tut;
        }

        private static Background Background(string name, Color monsterColor)
        {
            var b = Ui.Prefab(name, 0, typeof(Background)).GetComponent<Background>();
            b.BackgroundSprite = Ui.Art("Background" + name);
            b.MonsterColor = monsterColor;
            return b;
        }

        /// <summary>Vehicle layer, a solid circle the monsters' triggers meet, three damage stages.</summary>
        private static GameObject BuildVehicle()
        {
            // MaxHealth 3 is matched by three vehicle sprites and three health-bar stages. The
            // collider's radius of 1 sets how close monsters come before they touch the vehicle.
            var go = Ui.Prefab("Vehicle", Settings.Vehicle, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Vehicle));
            go.GetComponent<CircleCollider2D>().radius = 1f;
            var v = go.GetComponent<Vehicle>();
            v.MaxHealth = 3;
            v.HealthSprites = Ui.Arts("Vehicle", 3);
            v.ExplodeSound = Ui.Sound("VehicleExplode");
            // The wreck is a separate sprite-only prefab kept in BodyPrefab.
            v.BodyPrefab = Ui.Prefab("VehicleWreck", 0, typeof(SpriteRenderer));
            v.BodyPrefab.GetComponent<SpriteRenderer>().sprite = Ui.Art("VehicleWreck");
            // The health bar is a child drawn 1.4 units above the vehicle's centre.
            var bar = Ui.Node("HealthBar", go.transform, typeof(SpriteRenderer), typeof(VehicleHealthBar)).At(0f, 1.4f);
            v.HealthBar = bar.GetComponent<VehicleHealthBar>();
            v.HealthBar.HealthBarStages = Ui.Arts("HealthBar", 3);
            return go;
        }

        /// <summary>
        /// A spawn description that Wave turns into one WaveSpawn component.
        /// </summary>
        public struct SpawnSpec
        {
            public GameObject Monster;
            public float Rate;
            public string Edges;
        }

        public static SpawnSpec Spawn(GameObject monster, float rate, string edges)
        {
            return new SpawnSpec { Monster = monster, Rate = rate, Edges = edges };
        }

        /// <summary>A child "Wave N" with one WaveSpawn per monster; edges as the sheets write them.</summary>
        public static GameObject Wave(GameObject level, int number, float duration, params SpawnSpec[] spawns)
        {
            // A null level parents the wave under Engine.PrefabRoot, where journey waves wait
            // until Journey moves them.
            var go = Ui.Node("Wave " + number, level == null ? Engine.PrefabRoot.transform : level.transform, typeof(Wave));
            go.GetComponent<Wave>().Duration = duration;
            foreach (var s in spawns)
            {
                var spawn = go.AddComponent<WaveSpawn>();
                spawn.Monster = s.Monster;
                spawn.SpawnsPerSecond = s.Rate;
                bool all = s.Edges == "random";
                spawn.Left = all || s.Edges.Contains("l");
                spawn.Right = all || s.Edges.Contains("r");
                spawn.Top = all || s.Edges.Contains("t");
                spawn.Bottom = all || s.Edges.Contains("b");
            }
            return go;
        }

        /// <summary>
        /// Shorthand for journey waves, which have no level yet when they are built.
        /// </summary>
        private static GameObject Wave(int number, float duration, params SpawnSpec[] spawns)
        {
            return Wave(null, number, duration, spawns);
        }

        private static GameObject Journey(int number, Background background, SpecialWeaponBase weaponUnlocked, LevelTutorial tutorial,
            params GameObject[] children)
        {
            // Every level gets star tiers of 100, 300 and 600. Waves is set to an empty list, and
            // the waves are attached only as child objects.
            var go = Ui.Prefab("Level" + number, 0, typeof(Level));
            var level = go.GetComponent<Level>();
            level.LevelMusic = Ui.Sound("LevelMusic" + number, 120f);
            level.LevelBackground = background;
            level.WeaponUnlocked = weaponUnlocked;
            level.TutorialPrefab = tutorial;
            level.StarTiers = new[] { 100, 300, 600 };
            level.Waves = new List<Wave>();
            foreach (var child in children)
            {
                // With worldPositionStays false, each wave keeps its local transform under its new
                // parent.
                child.transform.SetParent(go.transform, false);
            }
            return go;
        }
    }
}
