using System.Collections;
using CosmoLift.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CosmoLift.UI
{
    /// <summary>
    /// Shows the loading screen for a minimum time while the pending scene loads.
    /// </summary>
    public sealed class LoadingScreenController : MonoBehaviour
    {
        [Header("Settings")]
        [Min(0f)]
        [SerializeField]
        private float minimumDisplayTime = 1f;

        [Min(0.1f)]
        [SerializeField]
        private float progressSpeed = 1.5f;

        [Header("UI")]
        [SerializeField]
        private Slider progressSlider;

        [SerializeField]
        private TMP_Text progressText;

        [SerializeField]
        private TMP_Text statusText;

        private void Start()
        {
            StartCoroutine(LoadTargetScene());
        }

        private IEnumerator LoadTargetScene()
        {
            // Read once at start; the pending scene is consumed here.
            string sceneName = SceneLoader.ConsumePendingScene();

            statusText.text = "Загрузка...";

            // Reset in code, so the bar starts empty whatever values the scene saved.
            progressSlider.minValue = 0f;
            progressSlider.maxValue = 1f;
            progressSlider.SetValueWithoutNotify(0f);
            progressText.text = "0%";

            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);

            // A null operation means the load could not start. The routine stops and the bar stays
            // at 0%.
            if (operation == null)
            {
                statusText.text = "Не удалось начать загрузку.";
                yield break;
            }

            // Holds the loaded scene back, so the minimum display time and the bar animation can
            // finish first.
            operation.allowSceneActivation = false;

            float elapsedTime = 0f;
            float displayedProgress = 0f;

            while (!operation.isDone)
            {
                // Wall-clock elapsed time must not depend on Time.timeScale.
                elapsedTime += Time.unscaledDeltaTime;

                // Unity documents that progress stops near 0.9 until
                // activation is allowed.
                //
                // Source: https://docs.unity3d.com/2020.1/Documentation/ScriptReference/AsyncOperation-progress.html
                float targetProgress =
                    Mathf.Clamp01(operation.progress / 0.9f);

                // Move towards the current value instead of jumping, so the
                // bar remains continuous even after other startup frames.
                displayedProgress = Mathf.MoveTowards(
                    displayedProgress,
                    targetProgress,
                    progressSpeed * Time.unscaledDeltaTime);

                // Example: raw progress 0.45 maps to 0.5. At the default progressSpeed of 1.5 per
                // second the bar needs at least about 0.67 s to fill, so the 1 s minimum usually
                // decides first.
                progressSlider.SetValueWithoutNotify(displayedProgress);
                progressText.text =
                    Mathf.RoundToInt(displayedProgress * 100f) + "%";

                bool loadIsReady =
                    operation.progress >= 0.9f;

                bool minimumTimeReached =
                    elapsedTime >= minimumDisplayTime;

                // Prevent early activation while the animated value has not
                // nearly reached the end of the bar yet.
                bool animationIsReady =
                    displayedProgress >= 0.99f;

                if (loadIsReady &&
                    minimumTimeReached &&
                    animationIsReady)
                {
                    // Snaps to full, so the last step below 0.99 is never left showing as 99%.
                    progressSlider.SetValueWithoutNotify(1f);
                    progressText.text = "100%";
                    statusText.text = "Готово";

                    // This wait is unscaled, so the final state stays visible even if
                    // Time.timeScale is 0.
                    yield return new WaitForSecondsRealtime(
                        0.15f);

                    operation.allowSceneActivation = true;
                }

                yield return null;
            }
        }
    }
}
