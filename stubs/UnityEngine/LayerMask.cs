// Stand-in for Unity 4's UnityEngine (not the real engine): LayerMask and the project's layer table.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_Names = DefaultNames();

        // Driver: names a layer (0..31) in the project's layer table, as the project settings do.
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException("layer", "Layer index must be 0..31");
            }
            s_Names[layer] = name ?? string.Empty;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < 32; i++)
            {
                if (s_Names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        // Unknown names are skipped, as Unity does.
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null)
            {
                return 0;
            }
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        private static string[] DefaultNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < 32; i++)
            {
                names[i] = string.Empty;
            }
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }
    }
}
