// Stand-in for the Unity engine (UnityEngine.LayerMask): a fixed table of the project's layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers, then the one user layer the scripts name (8); any other name is -1.
        private static readonly string[] s_Layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Cutscene",
        };

        public int value;

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < s_Layers.Length; i++)
                if (s_Layers[i] == layerName) return i;
            return -1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < s_Layers.Length ? s_Layers[layer] : "";
        }

        public static implicit operator int(LayerMask mask) { return mask.value; }
    }
}
