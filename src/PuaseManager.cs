using UnityEngine;

namespace ColonialDefense
{
    /// <summary>
    /// Stops and restarts game time for the pause menu and the tutorial cards.
    /// </summary>
    public static class PuaseManager
    {
        public static void PauseGame()
        {
            Time.timeScale = 0f;
        }

        public static void UnPauseGame()
        {
            Time.timeScale = 1f;
        }
    }
}
