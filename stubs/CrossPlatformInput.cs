// Stand-in for UnityStandardAssets.CrossPlatformInput: virtual axes that the host sets and the game reads.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        static CrossPlatformInputManager() { UnityEngine.Host.Cleared += Axes.Clear; }

        public static void SetAxis(string name, float value) { Axes[name] = value; }

        public static float GetAxis(string name)
        {
            float value;
            return Axes.TryGetValue(name, out value) ? value : 0f;
        }
    }
}
