using UnityEngine;

namespace QuickGolf
{
    /// <summary>
    /// What the game saves in PlayerPrefs.
    /// </summary>
    public static class PrefsCenter
    {
        /// <summary>
        /// The saved int "IsTutorialPassed" is 1 once the tutorial is passed.
        /// </summary>
        public static bool IsTutorialPassed => PlayerPrefs.GetInt("IsTutorialPassed") == 1;
    }
}
