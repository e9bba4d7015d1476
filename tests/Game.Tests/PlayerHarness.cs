using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ColonialDefense;
using GamePlayer;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Starts the player as the program does, for tests that type commands into it.
    /// </summary>
    public static class PlayerHarness
    {
        /// <summary>
        /// A fresh start: Engine.Reset(), a data folder (a new one unless given, to relaunch on the
        /// same save), and the game singletons that outlive a reset cleared by reflection: those that
        /// read the data folder once (PlayerProgressTracker, LiveTracker, AppSettings, IAPManager,
        /// LeaderboardManager) and InputController's handle (an interface, which Unity-null does not
        /// cover). Destroyed MonoBehaviour singletons compare equal to null and need nothing.
        /// </summary>
        public static Player Start(string platform = "Android", string data = null)
        {
            Engine.Reset();
            foreach (var type in new[] { typeof(PlayerProgressTracker), typeof(LiveTracker), typeof(AppSettings), typeof(IAPManager), typeof(LeaderboardManager) })
            {
                type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            typeof(InputController).GetField("_input", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(MonsterManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            data = data ?? NewDataFolder();
            return new Player(PlayerOptions.Parse(new[] { "--platform", platform, "--data", data, "--seed", "3" }));
        }

        /// <summary>Survival from the menu with every tutorial page closed.</summary>
        public static void StartSurvival(Player p)
        {
            p.Execute("press Survival");
            while (p.Execute("show").Contains("TutorialClose"))
            {
                p.Execute("press TutorialClose");
            }
        }

        /// <summary>Spawns a snake at (6, 3) and wrecks the vehicle with it in the same frame.</summary>
        public static void SpawnASnakeAndWreckTheVehicle()
        {
            var vehicle = UnityEngine.Object.FindObjectOfType<Vehicle>();
            MonsterManager.Instance.SpawnMonster(MonsterPrefabs.Snake, new Vector3(6f, 3f, 0f));
            Monster spawned = MonsterManager.Instance.LivingMonsters.Last();
            for (int i = 0; i < 3; i++)
            {
                vehicle.OnTakeDamage(spawned);
            }
        }

        /// <summary>The billing stand-in's purchase record: tests that buy clear it when done.</summary>
        public static Dictionary<string, int> PurchaseCounts
        {
            get { return (Dictionary<string, int>)typeof(Unibiller).GetField("_purchaseCounts", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
        }

        public static string NewDataFolder()
        {
            return Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        }
    }
}
