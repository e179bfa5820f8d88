// Stands in for the Unity engine's LayerMask and SortingLayer lookups, over the layer names the
// engine builds in plus the project's own (the project settings are not part of the scripts).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Layer index by name: the engine's built-in layers, then the project's user layers from 8 up.
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Offscreen 3D", 8 },
        };

        /// <summary>The layer's index, or -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && s_Layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public struct SortingLayer
    {
        // Sorting layer values in their order: the engine's Default, then the project's own.
        static readonly Dictionary<string, int> s_Values = new Dictionary<string, int>
        {
            { "Default", 0 }, { "AvatarScene", 1 },
        };

        /// <summary>The sorting layer's value, or 0 (Default's) for a name no sorting layer has.</summary>
        public static int GetLayerValueFromName(string name)
        {
            int value;
            return name != null && s_Values.TryGetValue(name, out value) ? value : 0;
        }
    }
}
