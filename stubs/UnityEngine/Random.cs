// Stand-in for Unity 4's UnityEngine (not the real engine): Random, one seedable generator shared by the game.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static int s_Seed;
        private static System.Random s_Generator = new System.Random(0);

        private Random()
        {
        }

        // Setting the seed restarts the sequence (Unity 4 API).
        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_Generator = new System.Random(value);
            }
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (float)(s_Generator.Next(0, 16777217) / 16777216.0); }
        }

        // min and max both included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min included, max excluded; max <= min gives min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return s_Generator.Next(min, max);
        }

        // A uniform point inside the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Generator.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(s_Generator.NextDouble());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }
    }
}
