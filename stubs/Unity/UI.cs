// Stand-in for the Unity engine (not Unity's code): UI, events, input, text and audio state, without a screen or a device.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's canvas, audio, UI widget, event and input types as plain state, so calling
    /// code runs without the engine.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Camera : Behaviour
    {
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>An overlay canvas has no rotation or scale: the local point is the screen point less the rect's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(
            RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Unlike Unity, the camera is ignored and the result is always true; Unity returns
            // false when the point cannot reach the rect's plane.
            localPoint = screenPoint - rect.position;
            return true;
        }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Audio as device state: what plays is recorded in <see cref="Host.PlayedAudio"/>.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool isPlaying { get; private set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public bool playOnAwake { get; set; }

        public float spatialBlend { get; set; }

        public void Play()
        {
            // Unity's isPlaying turns false once a non-looping clip ends; here it stays true until
            // Stop.
            isPlaying = clip != null;
            Host.PlayedAudio.Add(name + ": " + clip?.name);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot, float volumeScale) => Host.PlayedAudio.Add(name + ": " + oneShot.name);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveListener(UnityAction call) => calls.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Slider : MonoBehaviour
    {
        private float current;

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        public bool wholeNumbers { get; set; }

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                float previous = current;
                SetValueWithoutNotify(value);
                if (current != previous)
                {
                    onValueChanged.Invoke(current);
                }
            }
        }

        public void SetValueWithoutNotify(float input)
        {
            float clamped = Mathf.Clamp(input, minValue, maxValue);
            current = wholeNumbers ? Mathf.Round(clamped) : clamped;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.InputSystem
{
    public sealed class Keyboard
    {
        /// <summary>
        /// Unity gives null when no keyboard is present; this stub always has one.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();

        public KeyControl escapeKey { get; } = new KeyControl();
    }

    public sealed class KeyControl
    {
        public bool wasPressedThisFrame { get; internal set; }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }
}
