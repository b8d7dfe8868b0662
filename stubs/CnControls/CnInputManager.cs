// Stand-in for the CnControls virtual-stick asset (not served by NuGet): axes read by name, set by the on-screen
// stick, which is the host's part here (RegisterVirtualAxis).
using System.Collections.Generic;

namespace CnControls
{
    public class VirtualAxis
    {
        public VirtualAxis(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public float Value { get; set; }
    }

    public static class CnInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> _axes = new Dictionary<string, VirtualAxis>();

        public static void RegisterVirtualAxis(VirtualAxis axis) => _axes[axis.Name] = axis;

        public static void UnregisterVirtualAxis(VirtualAxis axis) => _axes.Remove(axis.Name);

        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var axis) ? axis.Value : 0f;
    }
}
