/*
 * Keeps a single persistent audio manager that creates itself after the first scene loads. It
 * plays sound through three child AudioSources, one each for music, effects and voice lines, and
 * loads clips on demand through AudioClipCatalog into a cache. Master, channel and mute settings
 * are read from PlayerPrefs on startup and saved on every change. Music changes go through a
 * coroutine that scales musicFadeMultiplier down and back up. After each scene load it also
 * attaches UIButtonClickSound to scene buttons, so clicks reach PlaySfx.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CosmoLift.Audio
{
    public sealed class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs keys for the saved settings; changing a key makes previously saved values
        /// unreachable and the defaults in Awake apply again.
        /// </summary>
        private const string MasterVolumeKey = "Audio.MasterVolume";
        private const string MusicVolumeKey = "Audio.MusicVolume";
        private const string SfxVolumeKey = "Audio.SfxVolume";
        private const string VoiceVolumeKey = "Audio.VoiceVolume";
        private const string MuteKey = "Audio.Muted";

        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy, so it is null until the first scene has
        /// loaded; callers such as UIButtonClickSound use ?. for that reason.
        /// </summary>
        public static AudioManager Instance { get; private set; }

        public float MasterVolume { get; private set; }
        public float MusicVolume { get; private set; }
        public float SfxVolume { get; private set; }
        public float VoiceVolume { get; private set; }
        public bool IsMuted { get; private set; }

        /// <summary>
        /// Only successfully loaded clips are stored, so a missing clip is looked up again and
        /// logged on every request.
        /// </summary>
        private readonly Dictionary<AudioCue, AudioClip> clipCache = new Dictionary<AudioCue, AudioClip>();
        private AudioSource musicSource;
        private AudioSource sfxSource;
        private AudioSource voiceSource;
        private Coroutine musicFadeRoutine;
        /// <summary>
        /// Fade factor from 0 to 1 multiplied onto MusicVolume, so a slider change mid-fade keeps
        /// the fade's relative level; MusicVolume 0.8 at a half-finished fade gives a source volume
        /// of 0.4.
        /// </summary>
        private float musicFadeMultiplier = 1f;
        private const float DefaultMusicFadeDuration = 1.5f;

        /// <summary>
        /// Runs once after the first scene loads; the check skips creation when a manager already
        /// exists, and Awake destroys any later duplicate.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void CreateInstance()
        {
            if (Instance != null)
            {
                return;
            }

            var managerObject = new GameObject("AudioManager");
            managerObject.AddComponent<AudioManager>();
        }

        private void Awake()
        {
            // A duplicate destroys itself before reading settings or subscribing to sceneLoaded,
            // leaving the first instance untouched.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // Kept across scene loads so the sources, cache and running music survive; the
            // sceneLoaded subscription below covers each newly loaded scene.
            DontDestroyOnLoad(gameObject);

            musicSource = CreateSource("MusicSource", true);
            sfxSource = CreateSource("SfxSource", false);
            voiceSource = CreateSource("VoiceSource", false);

            // Defaults when nothing is saved: music at 0.75, the other channels at 1, unmuted.
            // Saved values are used as read, without clamping.
            MasterVolume = PlayerPrefs.GetFloat(MasterVolumeKey, 1f);
            MusicVolume = PlayerPrefs.GetFloat(MusicVolumeKey, 0.75f);
            SfxVolume = PlayerPrefs.GetFloat(SfxVolumeKey, 1f);
            VoiceVolume = PlayerPrefs.GetFloat(VoiceVolumeKey, 1f);
            IsMuted = PlayerPrefs.GetInt(MuteKey, 0) == 1;

            ApplyVolumes();
            SceneManager.sceneLoaded += OnSceneLoaded;
            // Covers the scene that is already loaded, since sceneLoaded only fires for later
            // loads.
            StartCoroutine(InstallButtonSoundsAfterFrame());
        }

        private void OnDestroy()
        {
            // A destroyed duplicate must not clear the live Instance or remove its handler.
            if (Instance != this)
            {
                return;
            }

            SceneManager.sceneLoaded -= OnSceneLoaded;
            Instance = null;
        }

        public void SetMasterVolume(float value)
        {
            // Clamped before saving, so 1.4 is stored as 1 and -0.2 as 0; the same holds for the
            // other setters.
            MasterVolume = Mathf.Clamp01(value);
            SaveFloat(MasterVolumeKey, MasterVolume);
            ApplyVolumes();
        }

        public void SetMusicVolume(float value)
        {
            MusicVolume = Mathf.Clamp01(value);
            SaveFloat(MusicVolumeKey, MusicVolume);
            ApplyVolumes();
        }

        public void SetSfxVolume(float value)
        {
            SfxVolume = Mathf.Clamp01(value);
            SaveFloat(SfxVolumeKey, SfxVolume);
            ApplyVolumes();
        }

        public void SetVoiceVolume(float value)
        {
            VoiceVolume = Mathf.Clamp01(value);
            SaveFloat(VoiceVolumeKey, VoiceVolume);
            ApplyVolumes();
        }

        public void ToggleMute()
        {
            // Muting only zeroes the listener volume, so the saved channel volumes come back
            // unchanged on unmute.
            IsMuted = !IsMuted;
            PlayerPrefs.SetInt(MuteKey, IsMuted ? 1 : 0);
            PlayerPrefs.Save();
            ApplyVolumes();
        }

        public void PlayMusic(AudioCue cue, bool loop = true, float fadeDuration = DefaultMusicFadeDuration)
        {
            AudioClip clip = GetClip(cue);
            if (clip == null)
            {
                return;
            }

            // Requesting the track already playing does nothing instead of restarting it.
            if (musicSource.clip == clip && musicSource.isPlaying)
            {
                return;
            }

            StartMusicTransition(clip, loop, fadeDuration);
        }

        public void StopMusic(float fadeDuration = DefaultMusicFadeDuration)
        {
            // Nothing to fade when the source is idle and has no clip.
            if (!musicSource.isPlaying && musicSource.clip == null)
            {
                return;
            }

            StartMusicTransition(null, false, fadeDuration);
        }

        public void PlaySfx(AudioCue cue, float volumeScale = 1f)
        {
            AudioClip clip = GetClip(cue);
            if (clip == null)
            {
                return;
            }

            // PlayOneShot lets effects overlap; the clamped scale multiplies the source's
            // SfxVolume.
            sfxSource.PlayOneShot(clip, Mathf.Clamp01(volumeScale));
        }

        public void PlayVoice(AudioCue cue)
        {
            AudioClip clip = GetClip(cue);
            if (clip == null)
            {
                return;
            }

            // Voice is a single channel: a new line cuts off the one still playing.
            voiceSource.Stop();
            voiceSource.clip = clip;
            voiceSource.Play();
        }

        public void StopVoice()
        {
            voiceSource.Stop();
            voiceSource.clip = null;
        }

        /// <summary>
        /// Sources are children of the manager so they persist with it; spatialBlend 0 makes them
        /// 2D, ignoring listener position.
        /// </summary>
        private AudioSource CreateSource(string sourceName, bool loop)
        {
            var sourceObject = new GameObject(sourceName);
            sourceObject.transform.SetParent(transform);
            AudioSource source = sourceObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = loop;
            source.spatialBlend = 0f;
            return source;
        }

        private AudioClip GetClip(AudioCue cue)
        {
            if (clipCache.TryGetValue(cue, out AudioClip cachedClip))
            {
                return cachedClip;
            }

            string resourcePath = AudioClipCatalog.GetResourcePath(cue);
            AudioClip clip = Resources.Load<AudioClip>(resourcePath);
            if (clip == null)
            {
                // Returns null after logging; each Play method then returns without sound.
                Debug.LogError($"Audio clip was not found: {cue} at Resources/{resourcePath}");
                return null;
            }

            clipCache.Add(cue, clip);
            return clip;
        }

        private void ApplyVolumes()
        {
            // Master volume goes to the global AudioListener, scaling all three sources on top of
            // their own channel volumes.
            AudioListener.volume = IsMuted ? 0f : MasterVolume;
            musicSource.volume = MusicVolume * musicFadeMultiplier;
            sfxSource.volume = SfxVolume;
            voiceSource.volume = VoiceVolume;
        }

        private static void SaveFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            PlayerPrefs.Save();
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            StartCoroutine(InstallButtonSoundsAfterFrame());
        }

        private IEnumerator InstallButtonSoundsAfterFrame()
        {
            yield return null;

            // Inactive buttons are included so menus hidden at load also click; buttons created
            // after this scan get no sound from here.
            Button[] buttons = Object.FindObjectsByType<Button>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            for (int buttonIndex = 0; buttonIndex < buttons.Length; buttonIndex++)
            {
                Button button = buttons[buttonIndex];
                if (button.GetComponent<UIButtonClickSound>() == null)
                {
                    button.gameObject.AddComponent<UIButtonClickSound>();
                }
            }
        }

        private void StartMusicTransition(AudioClip nextClip, bool loop, float duration)
        {
            // Stops an earlier transition so two routines never drive the multiplier at once; the
            // new one starts from whatever level the stopped one reached.
            if (musicFadeRoutine != null)
            {
                StopCoroutine(musicFadeRoutine);
            }

            // Negative durations become 0, which makes both fades instant.
            musicFadeRoutine = StartCoroutine(MusicTransitionRoutine(nextClip, loop, Mathf.Max(0f, duration)));
        }

        private IEnumerator MusicTransitionRoutine(AudioClip nextClip, bool loop, float duration)
        {
            // With music playing, the duration is split in half: 1.5 seconds gives 0.75 out and
            // 0.75 in. From silence the whole 1.5 seconds is fade-in.
            bool hadPreviousMusic = musicSource.isPlaying && musicSource.clip != null;
            float fadeOutDuration = hadPreviousMusic ? duration * 0.5f : 0f;
            float fadeInDuration = hadPreviousMusic ? duration * 0.5f : duration;

            if (hadPreviousMusic)
            {
                // Fades from the current multiplier, so an interrupted fade-in continues downward
                // from its partial level.
                yield return FadeMusicVolume(musicFadeMultiplier, 0f, fadeOutDuration);
            }

            musicSource.Stop();
            musicSource.clip = nextClip;

            if (nextClip == null)
            {
                // After stopping, the multiplier returns to 1 so the music source's volume again
                // equals MusicVolume.
                musicFadeMultiplier = 1f;
                ApplyVolumes();
                musicFadeRoutine = null;
                yield break;
            }

            musicSource.loop = loop;
            // Set to 0 before Play so the new clip does not start with a burst at full volume.
            musicFadeMultiplier = 0f;
            ApplyVolumes();
            musicSource.Play();

            yield return FadeMusicVolume(0f, 1f, fadeInDuration);

            musicFadeMultiplier = 1f;
            ApplyVolumes();
            musicFadeRoutine = null;
        }

        private IEnumerator FadeMusicVolume(float startValue, float targetValue, float duration)
        {
            // A zero duration snaps straight to the target.
            if (duration <= 0f)
            {
                musicFadeMultiplier = targetValue;
                ApplyVolumes();
                yield break;
            }

            float elapsedTime = 0f;
            while (elapsedTime < duration)
            {
                // Unscaled time keeps fades running while Time.timeScale is 0.
                elapsedTime += Time.unscaledDeltaTime;
                float normalizedTime = Mathf.Clamp01(elapsedTime / duration);
                musicFadeMultiplier = Mathf.Lerp(startValue, targetValue, normalizedTime);
                ApplyVolumes();
                yield return null;
            }

            musicFadeMultiplier = targetValue;
            ApplyVolumes();
        }
    }
}
