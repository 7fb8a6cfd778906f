// Stand-in for UnityEngine's LayerMask (math only).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The project's layer table; scene builders name the game's layers with SetLayerName.
        internal static string[] layerNames = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
        };

        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer >= 32) throw new ArgumentOutOfRangeException(nameof(layer));
            layerNames[layer] = name ?? "";
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] ?? "" : "";

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++)
                if (layerNames[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
