// Stand-in for the Unity engine (not Unity's code): the player loop, scenes, time and the application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host-facing side of the stand-in: what the Unity player does around the scripts.
    /// </summary>
    public static class Host
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static bool building;
        internal static int frameCount;

        /// <summary>Where log lines, opened links and quitting are written.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>What the audio sources played, as "source: clip", until the host clears it.</summary>
        public static List<string> PlayedAudio { get; } = new List<string>();

        public static bool QuitRequested { get; internal set; }

        /// <summary>Adds a scene to the build settings with the builder that creates its objects.</summary>
        public static void RegisterScene(string sceneName, Action build) => scenes[sceneName] = build;

        /// <summary>Starts the player afresh with its first scene, as a built game starts.</summary>
        public static void Start(string firstScene)
        {
            foreach (GameObject root in GameObject.all.Where(go => go.transform.parent == null).ToArray())
            {
                root.DestroyNow();
            }

            Coroutine.running.Clear();
            loads.Clear();
            PlayedAudio.Clear();
            PlayerPrefs.Reload();
            QuitRequested = false;
            Time.timeScale = 1f;
            ActivateScene(firstScene);

            // Only methods marked AfterSceneLoad are run, and only after the first scene is built;
            // Unity also runs the other load types, which are ignored here.
            IEnumerable<MethodInfo> initializers = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetReferencedAssemblies().Any(name => name.Name == "UnityEngine"))
                .SelectMany(assembly => assembly.GetTypes())
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(method => method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType
                    == RuntimeInitializeLoadType.AfterSceneLoad);
            foreach (MethodInfo initializer in initializers)
            {
                initializer.Invoke(null, null);
            }
        }

        /// <summary>Runs frames of the given length for the given time.</summary>
        public static void Run(float seconds, float frameLength)
        {
            for (int frame = 0; frame < Math.Round(seconds / frameLength); frame++)
            {
                RunFrame(frameLength);
            }
        }

        /// <summary>Runs one frame: scene loading, Start, Update, then the coroutines.</summary>
        public static void RunFrame(float frameLength)
        {
            frameCount++;
            Time.unscaledDeltaTime = frameLength;
            Time.deltaTime = frameLength * Time.timeScale;

            if (loads.Count > 0)
            {
                AsyncOperation load = loads[0];
                // A load advances 0.3 per frame, so a scene with activation allowed switches on
                // the third frame, rather than after real loading time as in Unity.
                load.progress = Math.Min(0.9f, load.progress + 0.3f);
                if (load.progress >= 0.9f && load.allowSceneActivation)
                {
                    loads.RemoveAt(0);
                    ActivateScene(load.sceneName);
                    load.progress = 1f;
                    load.isDone = true;
                }
            }

            MonoBehaviour[] behaviours = GameObject.all.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                if (behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }

            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started))
            {
                if (behaviour.isActiveAndEnabled)
                {
                    behaviour.Call("Update");
                }
            }

            foreach (Coroutine coroutine in Coroutine.running.ToArray())
            {
                coroutine.Tick();
            }

            Coroutine.running.RemoveAll(coroutine => coroutine.done);
            Keyboard.current.escapeKey.wasPressedThisFrame = false;
        }

        /// <summary>Presses a key for one frame; false for a key that the scripts do not read.</summary>
        public static bool PressKey(string key, float frameLength)
        {
            if (key != "escape")
            {
                return false;
            }

            Keyboard.current.escapeKey.wasPressedThisFrame = true;
            RunFrame(frameLength);
            return true;
        }

        /// <summary>The first active object of that name, or null.</summary>
        public static GameObject Find(string objectName) =>
            GameObject.all.FirstOrDefault(go => go.name == objectName && go.activeInHierarchy);

        /// <summary>The objects at the top of the hierarchy, the kept ones included.</summary>
        public static GameObject[] Roots => GameObject.all.Where(go => go.transform.parent == null).ToArray();

        private static void ActivateScene(string sceneName)
        {
            foreach (GameObject root in Roots.Where(go => !go.keepOnLoad))
            {
                root.DestroyNow();
            }

            SceneManager.active = new Scene { name = sceneName };
            GameObject[] before = GameObject.all.ToArray();
            building = true;
            try
            {
                scenes[sceneName]();
            }
            finally
            {
                building = false;
            }

            foreach (GameObject root in GameObject.all.Except(before).Where(go => go.transform.parent == null).ToArray())
            {
                root.Propagate();
            }

            SceneManager.RaiseLoaded();
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal string sceneName;

        public float progress { get; internal set; }

        public bool isDone { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Application
    {
        /// <summary>A folder under the user's home; the UNITY_PERSISTENT_DATA_PATH variable overrides it.</summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "CosmoLift");

        public static bool CanStreamedLevelBeLoaded(string levelName) => levelName != null && Host.scenes.ContainsKey(levelName);

        /// <summary>
        /// The link is only written to Output, whereas Unity would open it.
        /// </summary>
        public static void OpenURL(string url) => Host.Output.WriteLine("[URL] " + url);

        /// <summary>
        /// Only a flag is set and a line written; Unity would close the application.
        /// </summary>
        public static void Quit()
        {
            Host.QuitRequested = true;
            Host.Output.WriteLine("[Quit] Приложение закрыто.");
        }
    }

    public static class Debug
    {
        /// <summary>
        /// The context is ignored, and messages go to Host.Output with a prefix rather than to
        /// Unity's log.
        /// </summary>
        public static void Log(object message, Object context = null) => Host.Output.WriteLine("[Log] " + message);

        public static void LogWarning(object message, Object context = null) => Host.Output.WriteLine("[Warning] " + message);

        public static void LogError(object message, Object context = null) => Host.Output.WriteLine("[Error] " + message);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Application.CanStreamedLevelBeLoaded(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }

            var operation = new AsyncOperation { sceneName = sceneName };
            Host.loads.Add(operation);
            return operation;
        }

        /// <summary>
        /// The event always reports Single mode, because loads here take no mode.
        /// </summary>
        internal static void RaiseLoaded() => sceneLoaded?.Invoke(active, LoadSceneMode.Single);
    }
}
