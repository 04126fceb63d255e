/*
 * Runs the game from text commands typed at the console. Main starts the MainMenu scene through
 * Host, then passes each input line to Execute until the game asks to quit, input ends or "quit"
 * is typed. Execute splits the line into words. Run checks the numeric arguments, then clicks a
 * button, sets a slider, drags a window, presses a key or waits. Click, slider and drag are
 * followed by one extra frame of FrameLength seconds. Problems come back as message strings rather
 * than exceptions, and every non-empty line ends with PrintScreen writing what is currently
 * visible.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CosmoLift.Audio;
using CosmoLift.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CosmoLift.Player
{
    /// <summary>
    /// The console player: starts the game in MainMenu, runs frames, takes commands and prints the screen.
    /// </summary>
    public static class ConsolePlayer
    {
        /// <summary>
        /// Seconds of simulated time per frame, so 20 frames make one second; "wait 1" runs
        /// Math.Round(1 / 0.05) = 20 frames.
        /// </summary>
        public const float FrameLength = 0.05f;

        public static void Main()
        {
            Start();
            // QuitRequested is tested before reading, so a command that calls Application.Quit
            // ends the loop without waiting for another line; a null from ReadLine means input has
            // ended.
            for (string line; !Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            {
                Execute(line);
            }
        }

        public static void Start()
        {
            Scenes.Register();
            Host.Start("MainMenu");
            // One frame runs before the first print so that the Start methods of the menu's
            // behaviours have already been called.
            Host.RunFrame(FrameLength);
            PrintScreen();
        }

        /// <summary>Runs one command line, then prints the screen.</summary>
        public static void Execute(string line)
        {
            // RemoveEmptyEntries keeps repeated spaces from producing empty words, so a blank line
            // gives no words and prints nothing.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }

            string problem = Run(words);
            if (problem != null)
            {
                Host.Output.WriteLine(problem);
            }

            PrintScreen();
        }

        private static string Run(string[] words)
        {
            // Host.Find returns only active objects, so a hidden object reads as missing; for
            // "wait" the second word is the number, and the lookup simply returns null.
            GameObject target = words.Length > 1 ? Host.Find(words[1]) : null;
            // Numbers begin after the command and the object name, or right after the command for
            // "wait", which takes no name. For example, "drag ElevatorPanelTitleBar 100 20" gives
            // [100, 20], and a word that does not parse with the invariant culture becomes NaN.
            float[] numbers = words.Skip(words[0] == "wait" ? 1 : 2)
                .Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : float.NaN)
                .ToArray();
            // Any non-numeric extra word rejects the whole line before dispatch, so "click
            // PlayButton now" reports a bad number rather than the usage text.
            if (numbers.Any(float.IsNaN))
            {
                return "Неверное число.";
            }

            // The when guards check the argument count, so a known command with the wrong count
            // falls through to the usage message.
            switch (words[0])
            {
                case "click" when words.Length == 2:
                    Button button = target?.GetComponent<Button>();
                    // A hidden button is not found at all and gets the first message; a visible
                    // but non-interactable button gets the second.
                    if (button == null || !button.interactable)
                    {
                        return button == null ? $"Нет видимой кнопки {words[1]}." : $"Кнопка {words[1]} недоступна.";
                    }

                    // Listeners are invoked directly, with no pointer events involved.
                    button.onClick.Invoke();
                    break;
                case "slider" when numbers.Length == 1:
                    Slider slider = target?.GetComponent<Slider>();
                    if (slider == null)
                    {
                        return $"Нет видимого ползунка {words[1]}.";
                    }

                    slider.value = numbers[0];
                    break;
                case "drag" when numbers.Length == 2:
                    IDragHandler handle = target?.GetComponent<IDragHandler>();
                    if (handle == null)
                    {
                        return $"Нет видимого заголовка окна {words[1]}.";
                    }

                    // The begin-drag event carries the handle's current screen position, which is
                    // the sum of the local positions up the hierarchy. For ElevatorPanelTitleBar
                    // this is canvas (960, 540) plus window (500, 0), which gives (1460, 540); the
                    // drag event then carries the typed X and Y.
                    target.GetComponent<IBeginDragHandler>()?.OnBeginDrag(new PointerEventData { position = target.transform.position });
                    handle.OnDrag(new PointerEventData { position = new Vector2(numbers[0], numbers[1]) });
                    break;
                case "key" when words.Length == 2:
                    // PressKey runs its own frame and accepts only "escape", so this case returns
                    // without the extra frame.
                    return Host.PressKey(words[1], FrameLength) ? null : $"Неизвестная клавиша {words[1]}.";
                case "wait" when numbers.Length == 1:
                    // The frame count is rounded, so a wait shorter than half a frame (for example
                    // 0.02) runs no frames at all.
                    Host.Run(numbers[0], FrameLength);
                    return null;
                // Prints only; no frame runs.
                case "screen":
                    return null;
                default:
                    return "Команды: click ИМЯ, slider ИМЯ ЗНАЧЕНИЕ, key escape, drag ИМЯ X Y, wait СЕКУНДЫ, screen, quit.";
            }

            // The extra frame lets Start, Update and the coroutines react to the click, slider
            // change or drag before the screen is printed.
            Host.RunFrame(FrameLength);
            return null;
        }

        /// <summary>Prints the active scene's visible texts, buttons, sliders, images, windows and the audio state.</summary>
        public static void PrintScreen()
        {
            TextWriter output = Host.Output;
            output.WriteLine($"=== Сцена: {SceneManager.GetActiveScene().name} ===");
            foreach (GameObject root in Host.Roots)
            {
                Print(root, output);
            }

            // Windows later in their parent's child list are treated as in front, so the list is
            // sorted by sibling index in descending order, front first; inactive windows are
            // excluded.
            WorkspaceWindow[] windows = UnityEngine.Object
                .FindObjectsByType<WorkspaceWindow>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
                .OrderByDescending(window => window.transform.GetSiblingIndex())
                .ToArray();
            if (windows.Length > 0)
            {
                output.WriteLine("Окна (спереди назад): " + string.Join(", ",
                    windows.Select(window => window.name + " " + (Vector2)window.transform.localPosition)));
            }

            AudioSource music = Host.Find("MusicSource")?.GetComponent<AudioSource>();
            AudioManager audio = AudioManager.Instance;
            if (audio != null)
            {
                output.WriteLine(
                    $"Музыка: {(music.isPlaying ? music.clip.name : "нет")}, громкость {music.volume:0.00}; " +
                    $"общая громкость {AudioListener.volume:0.00}, звук {(audio.IsMuted ? "выключен" : "включён")}");
            }

            // The list is cleared after it is printed, so each screen shows only the sounds played
            // since the previous print.
            if (Host.PlayedAudio.Count > 0)
            {
                output.WriteLine("Прозвучало: " + string.Join(", ", Host.PlayedAudio));
                Host.PlayedAudio.Clear();
            }
        }

        private static void Print(GameObject gameObject, TextWriter output)
        {
            // An inactive object hides its whole subtree.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // A button prints as one line, with its label taken from the first text component in
            // itself or its children. It then returns without descending, so the label child is
            // not printed a second time.
            Button button = gameObject.GetComponent<Button>();
            if (button != null)
            {
                string label = gameObject.GetComponentInChildren<TMP_Text>()?.text;
                output.WriteLine($"[{gameObject.name}] {label}{(button.interactable ? string.Empty : " (недоступна)")}");
                return;
            }

            string text = gameObject.GetComponent<TMP_Text>()?.text;
            Slider slider = gameObject.GetComponent<Slider>();
            Image image = gameObject.GetComponent<Image>();
            // Only one line is printed per object, in priority order: non-empty text first, then
            // slider, then image; its children are visited afterwards in every case.
            if (!string.IsNullOrEmpty(text))
            {
                // Newlines become " / " so that each object stays on one output line.
                output.WriteLine($"{gameObject.name}: {text.Replace("\n", " / ")}");
            }
            else if (slider != null)
            {
                output.WriteLine($"{gameObject.name} = {slider.value.ToString("0.00", CultureInfo.InvariantCulture)}");
            }
            else if (image != null && image.enabled && image.sprite != null)
            {
                output.WriteLine($"{gameObject.name}: картинка {image.sprite.name}");
            }

            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Print(gameObject.transform.GetChild(i).gameObject, output);
            }
        }
    }
}
