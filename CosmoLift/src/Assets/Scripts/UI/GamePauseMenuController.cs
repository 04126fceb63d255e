/*
 * Pauses the workday by setting the global Time.timeScale to 0 and showing a panel. It binds
 * buttons, the Escape key and four volume sliders to the AudioManager singleton. Start resets the
 * time scale, syncs the sliders to the current volumes and attaches listeners, and OnDestroy
 * restores the time scale and detaches them. isPaused tracks the menu state, so Pause and Resume
 * have no effect when the menu is already in that state.
 */
using CosmoLift.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmoLift.UI
{
    /// <summary>
    /// Pause menu controller for the workday scene.
    /// Provides pause, resume, audio mute, volume control and return to
    /// the main menu.
    /// </summary>
    public sealed class GamePauseMenuController : MonoBehaviour
    {
        [Header("Panels")]
        [SerializeField]
        private GameObject pausePanel;

        [Header("Buttons")]
        [SerializeField]
        private Button pauseButton;

        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private Button muteButton;

        [SerializeField]
        private Button mainMenuButton;

        [Header("Volume")]
        [SerializeField]
        private Slider masterSlider;

        [SerializeField]
        private Slider musicSlider;

        [SerializeField]
        private Slider sfxSlider;

        [SerializeField]
        private Slider voiceSlider;

        [Header("Text")]
        [SerializeField]
        private TMP_Text muteButtonText;

        private bool isPaused;

        private void Start()
        {
            // Time.timeScale persists across scene loads, so the scene starts unpaused regardless
            // of what a previous scene left.
            Time.timeScale = 1f;
            pausePanel.SetActive(false);

            // Sliders are configured before their listeners are attached, and
            // SetValueWithoutNotify keeps the initial values from being written back to
            // AudioManager.
            InitializeSliders();

            pauseButton.onClick.AddListener(Pause);
            continueButton.onClick.AddListener(Resume);
            muteButton.onClick.AddListener(ToggleMute);
            mainMenuButton.onClick.AddListener(ReturnToMainMenu);

            RefreshMuteText();
        }

        private void Update()
        {
            // Keyboard.current is null when no keyboard device is present; Escape then does
            // nothing and only the buttons work.
            if (Keyboard.current == null)
            {
                return;
            }

            if (!Keyboard.current.escapeKey.wasPressedThisFrame)
            {
                return;
            }

            // Escape toggles the menu, using isPaused to choose the direction.
            if (isPaused)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }

        private void OnDestroy()
        {
            // Time.timeScale is global. The pause menu must not continue
            // affecting another scene after it is destroyed.
            Time.timeScale = 1f;

            pauseButton.onClick.RemoveListener(Pause);
            continueButton.onClick.RemoveListener(Resume);
            muteButton.onClick.RemoveListener(ToggleMute);
            mainMenuButton.onClick.RemoveListener(ReturnToMainMenu);

            masterSlider.onValueChanged.RemoveListener(ChangeMasterVolume);
            musicSlider.onValueChanged.RemoveListener(ChangeMusicVolume);
            sfxSlider.onValueChanged.RemoveListener(ChangeSfxVolume);
            voiceSlider.onValueChanged.RemoveListener(ChangeVoiceVolume);
        }

        /// <summary>
        /// Stops the current workday and shows the pause menu.
        /// </summary>
        public void Pause()
        {
            if (isPaused)
            {
                return;
            }

            isPaused = true;
            Time.timeScale = 0f;
            pausePanel.SetActive(true);
            // Moves the panel to the end of its parent's child list, so it draws over its sibling
            // UI.
            pausePanel.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Closes the pause menu and continues the workday.
        /// </summary>
        public void Resume()
        {
            if (!isPaused)
            {
                return;
            }

            isPaused = false;
            Time.timeScale = 1f;
            pausePanel.SetActive(false);
        }

        /// <summary>
        /// Stops voice and music and loads the main menu.
        /// </summary>
        public void ReturnToMainMenu()
        {
            // Time.timeScale is global, so the pause is lifted before leaving the scene.
            isPaused = false;
            Time.timeScale = 1f;

            AudioManager.Instance?.StopVoice();
            AudioManager.Instance?.StopMusic(1.5f);

            SceneLoader.LoadScene("MainMenu");
        }

        private void InitializeSliders()
        {
            AudioManager audioManager = AudioManager.Instance;

            if (audioManager == null)
            {
                // Without an AudioManager the sliders keep their current values and get no
                // listeners, so moving them changes nothing.
                Debug.LogError("AudioManager не создан.", this);
                return;
            }

            ConfigureSlider(masterSlider, audioManager.MasterVolume);
            ConfigureSlider(musicSlider, audioManager.MusicVolume);
            ConfigureSlider(sfxSlider, audioManager.SfxVolume);
            ConfigureSlider(voiceSlider, audioManager.VoiceVolume);

            masterSlider.onValueChanged.AddListener(ChangeMasterVolume);
            musicSlider.onValueChanged.AddListener(ChangeMusicVolume);
            sfxSlider.onValueChanged.AddListener(ChangeSfxVolume);
            voiceSlider.onValueChanged.AddListener(ChangeVoiceVolume);
        }

        private static void ConfigureSlider(
            Slider slider,
            float value)
        {
            // Volumes are treated as continuous fractions from 0 to 1.
            slider.minValue = 0f;
            slider.maxValue = 1f;
            slider.wholeNumbers = false;
            slider.SetValueWithoutNotify(value);
        }

        /// <summary>
        /// The handlers are static and look up AudioManager.Instance on every change, so they act
        /// on whichever instance exists at that moment.
        /// </summary>
        private static void ChangeMasterVolume(float value)
        {
            AudioManager.Instance?.SetMasterVolume(value);
        }

        private static void ChangeMusicVolume(float value)
        {
            AudioManager.Instance?.SetMusicVolume(value);
        }

        private static void ChangeSfxVolume(float value)
        {
            AudioManager.Instance?.SetSfxVolume(value);
        }

        private static void ChangeVoiceVolume(float value)
        {
            AudioManager.Instance?.SetVoiceVolume(value);
        }

        private void ToggleMute()
        {
            // The label is refreshed after toggling so it matches AudioManager.IsMuted.
            AudioManager.Instance?.ToggleMute();
            RefreshMuteText();
        }

        private void RefreshMuteText()
        {
            // The label keeps its previous text when there is no label or no AudioManager.
            if (muteButtonText == null || AudioManager.Instance == null)
            {
                return;
            }

            muteButtonText.text =
                AudioManager.Instance.IsMuted
                ? "ЗВУК: ВЫКЛ"
                : "ЗВУК: ВКЛ";
        }
    }
}
