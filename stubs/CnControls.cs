// Stand-in for the CN Controls on-screen joystick: the host sets an axis, the game reads it.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        /// <summary>For the host: holds the joystick's axis at that value.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    }
}
