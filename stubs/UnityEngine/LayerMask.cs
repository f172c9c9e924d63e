// Stand-in for UnityEngine.LayerMask: a bit mask over a fixed layer table (Unity's built-ins and the layers the game names).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "NGUI", "Floor", "BackgroundFar", "BackgroundMidFar", "BackgroundMid", "Far", "Mid", "Near",
            "VeryNear", "Overlay", "CutSceneUI", "Player", "Core", "Ally", "Enemy", "Item",
        };

        int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(Names, layerName);
        }

        public static implicit operator int(LayerMask mask) { return mask._mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }
    }
}
