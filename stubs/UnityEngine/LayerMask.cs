// Stand-in for UnityEngine.LayerMask (Unity is not available here). Unity's built-in layer names are known;
// the project's own layers (its settings are not here) are named by the host with EngineLoop.SetLayerName.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Serializable]
    public struct LayerMask
    {
        private static readonly string[] _names = new string[32];

        static LayerMask()
        {
            ResetNames();
            EngineLoop.Resetting += ResetNames;
        }

        /// <summary>
        /// Empties every slot and then sets Unity's built-in names, so names given by SetName are
        /// lost on each reset; Unity reads project layer names from its settings instead.
        /// </summary>
        private static void ResetNames()
        {
            for (int i = 0; i < 32; i++)
                _names[i] = "";
            _names[0] = "Default";
            _names[1] = "TransparentFX";
            _names[2] = "Ignore Raycast";
            _names[4] = "Water";
            _names[5] = "UI";
        }

        internal static void SetName(int layer, string name) => _names[layer] = name;

        [SerializeField] private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? _names[layer] : "";

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (_names[i] == layerName && layerName != "")
                    return i;
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
