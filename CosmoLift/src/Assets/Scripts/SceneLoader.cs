/*
 * Routes scene changes through the Loading scene. LoadScene checks the target, stores it in static
 * fields and loads Loading, and ConsumePendingScene hands the stored name back and clears the
 * request flag. Because the state is static, it is shared by all instances and kept across the
 * scene change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CosmoLift
{
    /// <summary>
    /// Opens the loading screen with a selected playable scene name.
    /// </summary>
    public sealed class SceneLoader : MonoBehaviour
    {
        private const string LoadingSceneName = "Loading";

        [SerializeField] private string targetSceneName = "Game";

        private static string pendingSceneName;
        private static bool transitionRequested;

        public void Load()
        {
            LoadScene(targetSceneName);
        }

        /// <summary>
        /// While a request is pending, later calls are ignored until ConsumePendingScene runs.
        /// Empty names, the Loading scene itself, and scenes that cannot be loaded are rejected
        /// with an error, and so is every request when Loading cannot be loaded.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (transitionRequested)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(sceneName))
            {
                Debug.LogError(
                    "Не указано название загружаемой сцены.");

                return;
            }

            if (sceneName == LoadingSceneName)
            {
                Debug.LogError(
                    "Нельзя загрузить Loading через Loading.");

                return;
            }

            if (!Application.CanStreamedLevelBeLoaded(sceneName))
            {
                Debug.LogError(
                    $"Сцена '{sceneName}' " +
                    "не добавлена в список сцен.");

                return;
            }

            if (!Application.CanStreamedLevelBeLoaded(
                    LoadingSceneName))
            {
                Debug.LogError(
                    "Сцена Loading не добавлена " +
                    "в список сцен.");

                return;
            }

            transitionRequested = true;
            pendingSceneName = sceneName;
            // Resets the time scale so the loading scene runs at normal speed even if play was
            // paused.
            Time.timeScale = 1f;

            SceneManager.LoadSceneAsync(LoadingSceneName);
        }

        /// <summary>
        /// Returns MainMenu when nothing is pending. The request flag is cleared on every call, so
        /// a new LoadScene is accepted afterwards.
        /// </summary>
        public static string ConsumePendingScene()
        {
            transitionRequested = false;

            if (string.IsNullOrWhiteSpace(pendingSceneName))
            {
                return "MainMenu";
            }

            string sceneName = pendingSceneName;
            pendingSceneName = null;

            return sceneName;
        }
    }
}
