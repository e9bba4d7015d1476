using System;
using System.IO;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>What the command line chooses.</summary>
    public sealed class PlayerOptions
    {
        public RuntimePlatform Platform = RuntimePlatform.Android;
        public string DataDir = "data";
        /// <summary>Null: a seed from the clock (printed at start, so the run can be repeated).</summary>
        public int? Seed;

        public const string Usage = "usage: player [--platform NAME] [--data DIR] [--seed N]  (commands on standard input)";

        public static PlayerOptions Parse(string[] args)
        {
            var o = new PlayerOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--platform":
                        RuntimePlatform p;
                        if (value == null || !Enum.TryParse(value, true, out p) || int.TryParse(value, out _))
                            throw new ArgumentException("unknown platform '" + value + "' (e.g. Android, IPhonePlayer, WindowsPlayer, OSXPlayer)");
                        o.Platform = p;
                        break;
                    case "--data":
                        o.DataDir = value ?? throw new ArgumentException("--data needs a folder");
                        break;
                    case "--seed":
                        int s;
                        if (!int.TryParse(value, out s)) throw new ArgumentException("--seed needs a whole number");
                        o.Seed = s;
                        break;
                    default:
                        throw new ArgumentException("unknown option '" + args[i] + "'");
                }
                i++;
            }
            return o;
        }
    }

    /// <summary>
    /// The project settings: layer table, collision matrix, screen, platform, data folder, random
    /// seed, and the main camera every scene gets.
    /// </summary>
    public static class Settings
    {
        public const int Monster = 8, Vehicle = 9, UIBlocking = 10, Pickup = 11, Placeholder = 12;
        public const int ScreenWidth = 1280, ScreenHeight = 800;
        /// <summary>Half the visible world height: the screen shows x -8..8, y -5..5.</summary>
        public const float CameraSize = 5f;

        public static int Apply(PlayerOptions options)
        {
            Application.platform = options.Platform;
            string dir = Path.GetFullPath(options.DataDir);
            Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
            Screen.SetResolution(ScreenWidth, ScreenHeight, true);

            LayerMask.SetLayerName(Monster, "Monster");
            LayerMask.SetLayerName(Vehicle, "Vehicle");
            LayerMask.SetLayerName(UIBlocking, "UIBlocking");
            LayerMask.SetLayerName(Pickup, "Pickup");
            // Turret placeholder and laser-wall preview: they only need to know about vehicles.
            LayerMask.SetLayerName(Placeholder, "Placeholder");
            for (int layer = 0; layer < 32; layer++)
            {
                // UI blockers and pickups are found by queries only; they take part in no trigger pairs.
                Physics2D.IgnoreLayerCollision(UIBlocking, layer, true);
                Physics2D.IgnoreLayerCollision(Pickup, layer, true);
                Physics2D.IgnoreLayerCollision(Placeholder, layer, layer != Vehicle);
            }

            int seed = options.Seed ?? Environment.TickCount & 0xffff;
            UnityEngine.Random.seed = seed;
            return seed;
        }

        public static Camera CreateCamera()
        {
            var go = Ui.Node("Main Camera", null, typeof(Camera));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            var cam = go.GetComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = CameraSize;
            return cam;
        }
    }
}
