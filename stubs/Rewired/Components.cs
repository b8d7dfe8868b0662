// Replacement for Rewired (not served by NuGet): the scene components Rewired.InputManager and Rewired.Integration.UnityUI.RewiredStandaloneInputModule.
using System.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>The component that starts Rewired; here ReInput starts on first use, and this only makes sure it has.</summary>
    public class InputManager : MonoBehaviour
    {
        private void Awake()
        {
            ReInput.EnsureReady();
        }
    }
}

namespace Rewired.Integration.UnityUI
{
    /// <summary>Which Rewired players drive the UI (their UIHorizontal, UIVertical, UISubmit and UICancel actions); it holds the setting only.</summary>
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        [SerializeField]
        private int[] rewiredPlayerIds = { 0 };

        public int[] RewiredPlayerIds
        {
            get => (int[])(rewiredPlayerIds ?? new int[0]).Clone();
            set => rewiredPlayerIds = value == null ? new int[0] : value.Distinct().ToArray();
        }
    }
}
