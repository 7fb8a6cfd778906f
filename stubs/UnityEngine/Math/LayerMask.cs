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

        /// <summary>
        /// Unity has no such method; its layer names are set in the project, not at runtime.
        /// </summary>
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer >= 32) throw new ArgumentOutOfRangeException(nameof(layer));
            layerNames[layer] = name ?? "";
        }
    }
}
