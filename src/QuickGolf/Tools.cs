using UnityEngine;

namespace QuickGolf
{
    public enum DebugColors
    {
        red
    }

    public static class Tools
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// A random int in [min, max): max is exclusive.
        /// </summary>
        public static int RandomInt(int min, int max) => random.Next(min, max);

        public static bool IsOdd(int i) => i % 2 != 0;

        /// <summary>
        /// Moves the transform to world x, keeping y and z.
        /// </summary>
        public static void SetPosX(this Transform trans, float x) =>
            trans.position = new Vector3(x, trans.position.y, trans.position.z);

        /// <summary>
        /// Unity rich text, e.g. "&lt;color=red&gt;NULL&lt;/color&gt;".
        /// </summary>
        public static string StrColored(this string str, DebugColors color) => $"<color={color}>{str}</color>";
    }
}
