/*
 * Plays the shared UI click effect whenever the Button on this object is clicked, adding the
 * listener on Awake and removing it on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CosmoLift.Audio
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Button))]
    public sealed class UIButtonClickSound : MonoBehaviour
    {
        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(PlayClick);
        }

        private void OnDestroy()
        {
            if (button != null)
            {
                button.onClick.RemoveListener(PlayClick);
            }
        }

        private static void PlayClick()
        {
            // Silently skipped while no AudioManager exists.
            AudioManager.Instance?.PlaySfx(AudioCue.UIButtonClick);
        }
    }
}
