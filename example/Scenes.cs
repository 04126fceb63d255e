/*
 * Builds the three scenes in code: each builder creates GameObjects under a Canvas, adds the
 * game's components and fills their private fields by reflection through Set, as a scene asset
 * would. Register hands the builders to Host, which calls one each time that scene is activated.
 * Awake and OnEnable are held back while a builder runs and happen only after it returns.
 * BuildGame also loads day, need and handbook assets from Resources, sizes the elevator panel from
 * the requested floors and binds buttons to controller methods. The object names given here are
 * the ones the console commands use to find objects.
 */
using System.Linq;
using System.Reflection;
using CosmoLift.Elevator;
using CosmoLift.Handbook;
using CosmoLift.Items;
using CosmoLift.Needs;
using CosmoLift.Shifts;
using CosmoLift.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CosmoLift.Player
{
    /// <summary>
    /// Builds the game's scenes from the real components and wires them as the Unity scenes would.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// These names must match those passed to Host.Start or to scene loads; RegisterScene
        /// overwrites an existing entry, so registering twice only replaces the builders.
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene("MainMenu", BuildMainMenu);
            Host.RegisterScene("Loading", BuildLoading);
            Host.RegisterScene("Game", BuildGame);
        }

        private static void BuildMainMenu()
        {
            GameObject canvas = CreateCanvas();
            Text("TitleText", canvas, "CosmoLift");
            Button play = CreateButton("PlayButton", canvas, "Играть");
            // The SceneLoader lives on the button's own object; because the scene is still being
            // built, its Awake and OnEnable wait until Host propagates the finished scene.
            play.onClick.AddListener(play.gameObject.AddComponent<SceneLoader>().Load);
            Button community = CreateButton("CommunityButton", canvas, "Сообщество");
            community.onClick.AddListener(community.gameObject.AddComponent<ExternalLinksController>().OpenVkCommunity);
            Button quit = CreateButton("QuitButton", canvas, "Выход");
            quit.onClick.AddListener(quit.gameObject.AddComponent<QuitGameButton>().QuitGame);
        }

        private static void BuildLoading()
        {
            GameObject canvas = CreateCanvas();
            // Each tuple names a private field of LoadingScreenController, and the objects are
            // created inline as arguments before Set assigns them.
            Set(
                Node("LoadingScreen", canvas).AddComponent<LoadingScreenController>(),
                ("progressSlider", Node("ProgressSlider", canvas).AddComponent<Slider>()),
                ("progressText", Text("ProgressText", canvas)),
                ("statusText", Text("StatusText", canvas)));
        }

        private static void BuildGame()
        {
            // Index 0 holds day 1; with a LastDay of 3, this loads Days/Day1, Days/Day2 and
            // Days/Day3.
            DayDefinition[] days = Enumerable.Range(1, RunState.LastDay)
                .Select(day => Resources.Load<DayDefinition>($"Days/Day{day}"))
                .ToArray();
            NeedDefinition[] needs = Resources.LoadAll<NeedDefinition>("Needs");
            // The number of floor buttons is the highest target floor over every day's requests;
            // requests to floors 3, 7 and 5 give buttons Floor1Button to Floor7Button.
            int floorCount = days.SelectMany(day => day.VisitorRequests).Max(request => request.TargetFloor);

            GameObject canvas = CreateCanvas();
            GameFlowController flow = Node("GameFlow", canvas).AddComponent<GameFlowController>();

            GameObject hub = Node("Hub", canvas);
            TMP_Text dayText = Text("DayText", hub);
            TMP_Text balanceText = Text("BalanceText", hub);
            TMP_Text[] needTexts = new TMP_Text[needs.Length];
            Button[] needButtons = new Button[needs.Length];
            // needTexts and needButtons share indices with needs, so Need2Text and Need2Button
            // both belong to needs[2] in the order LoadAll returned.
            for (int i = 0; i < needs.Length; i++)
            {
                needTexts[i] = Text($"Need{i}Text", hub);
                needButtons[i] = CreateButton($"Need{i}Button", hub, "Оплатить: " + needs[i].DisplayName);
            }

            NeedsPanelController needsPanel = Set(
                Node("NeedsPanel", hub).AddComponent<NeedsPanelController>(),
                ("needTexts", needTexts),
                ("needButtons", needButtons),
                ("totalText", Text("TotalText", hub)),
                ("errorText", Text("ErrorText", hub)));
            // Binding flow's methods now is possible even though flow's fields are filled at the
            // end, because nothing is clicked until the build has finished.
            Button startShift = CreateButton("StartShiftButton", hub, "Начать смену", flow.StartShift);
            Button nextDay = CreateButton("NextDayButton", hub, "Оплатить и начать новый день", flow.ConfirmNextDay);

            GameObject shift = Node("Shift", canvas);
            TMP_Text timerText = Text("TimerText", shift);
            TMP_Text earningsText = Text("EarningsText", shift);
            VisitorPrototypeController visitor = Node("Visitor", shift).AddComponent<VisitorPrototypeController>();
            Node("VisitorImage", shift).AddComponent<Image>();
            TMP_Text visitorNameText = Text("VisitorNameText", shift);
            TMP_Text requestText = Text("RequestText", shift);
            Button continueDialogue = CreateButton("ContinueDialogueButton", shift, "Продолжить", visitor.ShowNextDialogueLine);
            // Each lambda captures its own i from Select, so the three buttons pass 0, 1 and 2.
            Button[] choiceButtons = Enumerable.Range(0, 3)
                .Select(i => CreateButton($"Choice{i}Button", shift, string.Empty, () => visitor.ChooseDialogueChoice(i)))
                .ToArray();
            TMP_Text resultText = Text("ResultText", shift);

            GameObject item = Node("VisitorItem", shift);
            GameObject itemPanel = Node("ItemPanel", item);
            VisitorItemPresenter itemPresenter = Set(
                item.AddComponent<VisitorItemPresenter>(),
                ("itemPanel", itemPanel),
                ("itemNameText", Text("ItemNameText", itemPanel)),
                ("itemDescriptionText", Text("ItemDescriptionText", itemPanel)),
                ("itemImage", Node("ItemImage", itemPanel).AddComponent<Image>()),
                ("returnButton", CreateButton("ReturnItemButton", itemPanel, "Вернуть предмет")));

            // The floor indicator starts out showing "1".
            ElevatorController elevator = Set(
                Node("Elevator", shift).AddComponent<ElevatorController>(),
                ("stateText", Text("ElevatorStateText", shift)),
                ("floorIndicatorText", Text("FloorIndicatorText", shift, "1")));
            // Its click listener is added after the elevator panel controller exists.
            Button openPanel = CreateButton("OpenPanelButton", shift, "Панель лифта");

            GameObject results = Node("ResultsPanel", shift);
            ShiftController shiftController = Set(
                Node("ShiftController", shift).AddComponent<ShiftController>(),
                ("visitorController", visitor),
                ("elevatorController", elevator),
                ("timerText", timerText),
                ("currentEarningsText", earningsText),
                ("resultsPanel", results),
                ("visitorsResultText", Text("VisitorsResultText", results)),
                ("correctResultText", Text("CorrectResultText", results)),
                ("mistakesResultText", Text("MistakesResultText", results)),
                ("salaryResultText", Text("SalaryResultText", results)),
                ("penaltiesResultText", Text("PenaltiesResultText", results)),
                ("finalEarningsResultText", Text("FinalEarningsResultText", results)));
            // This button is a child of the results panel, so it can be found and printed only
            // while that panel is active.
            CreateButton("ContinueAfterShiftButton", results, "Продолжить", flow.ContinueAfterShift);

            // The ending subtree is created inactive, so its texts and buttons stay hidden from
            // Host.Find and from the screen until something activates it.
            GameObject ending = Node("Ending", canvas, false);
            TMP_Text endingText = Text("EndingText", ending);
            CreateButton("RestartButton", ending, "Начать заново", flow.RestartRun);
            CreateButton("EndingMainMenuButton", ending, "Главное меню", flow.ReturnToMainMenu);

            // The area is 1600 by 800 and centred on the canvas; each window is placed inside it
            // and is given it as the movementArea of its drag handle.
            GameObject area = Node("WorkspaceArea", canvas);
            ((RectTransform)area.transform).sizeDelta = new Vector2(1600f, 800f);
            Canvas canvasComponent = canvas.GetComponent<Canvas>();
            // The elevator panel window sits 500 units right of the area's centre and holds the
            // Close button and all floor buttons.
            GameObject panel = CreateWindow("ElevatorPanel", area, canvasComponent, new Vector2(500f, 0f), new Vector2(300f, 600f));
            ElevatorPanelController elevatorPanel = Set(
                area.AddComponent<ElevatorPanelController>(),
                ("panel", panel),
                ("openPanelButton", openPanel));
            openPanel.onClick.AddListener(elevatorPanel.Open);
            // Each lambda passes its own floor number, from 1 to floorCount, to the visitor
            // controller.
            Button[] floorButtons = Enumerable.Range(1, floorCount)
                .Select(floor => CreateButton($"Floor{floor}Button", panel, floor.ToString(), () => visitor.ChooseFloor(floor)))
                .ToArray();
            CreateButton("ClosePanelButton", panel, "Закрыть", elevatorPanel.Close);

            GameObject handbook = CreateWindow("HandbookWindow", area, canvasComponent, new Vector2(-400f, 0f), new Vector2(600f, 500f));
            // The controller is added before Set so that its page methods can serve as listeners
            // for the buttons created inside the same Set call.
            HandbookController handbookController = handbook.AddComponent<HandbookController>();
            Set(
                handbookController,
                ("pages", Resources.LoadAll<HandbookPageDefinition>("Handbook")),
                ("titleText", Text("HandbookTitleText", handbook)),
                ("bodyText", Text("HandbookBodyText", handbook)),
                ("illustrationImage", Node("HandbookIllustration", handbook).AddComponent<Image>()),
                ("pageNumberText", Text("HandbookPageText", handbook)),
                ("previousButton", CreateButton("PreviousPageButton", handbook, "<", handbookController.ShowPreviousPage)),
                ("nextButton", CreateButton("NextPageButton", handbook, ">", handbookController.ShowNextPage)));
            CreateButton("CloseHandbookButton", handbook, "Закрыть", () => handbook.SetActive(false));
            // Because the window is deactivated before the build ends, its HandbookController gets
            // Awake and OnEnable only when OpenHandbookButton first activates it.
            handbook.SetActive(false);
            CreateButton("OpenHandbookButton", canvas, "Справочник", () => handbook.SetActive(true));

            GameObject pauseMenu = Node("PauseMenu", canvas);
            GameObject pausePanel = Node("PausePanel", pauseMenu);
            // MuteButton is given an empty label, and its label text is fetched while the panel is
            // still active, since GetComponentInChildren finds nothing under an inactive object.
            Button mute = CreateButton("MuteButton", pausePanel, string.Empty);
            Set(
                pauseMenu.AddComponent<GamePauseMenuController>(),
                ("pausePanel", pausePanel),
                ("pauseButton", CreateButton("PauseButton", pauseMenu, "Пауза")),
                ("continueButton", CreateButton("ResumeButton", pausePanel, "Продолжить")),
                ("muteButton", mute),
                ("muteButtonText", mute.GetComponentInChildren<TMP_Text>()),
                ("mainMenuButton", CreateButton("PauseMainMenuButton", pausePanel, "Главное меню")),
                ("masterSlider", Node("MasterSlider", pausePanel).AddComponent<Slider>()),
                ("musicSlider", Node("MusicSlider", pausePanel).AddComponent<Slider>()),
                ("sfxSlider", Node("SfxSlider", pausePanel).AddComponent<Slider>()),
                ("voiceSlider", Node("VoiceSlider", pausePanel).AddComponent<Slider>()));

            // The visitor is filled last and starts with an array of day 1's requests.
            Set(
                visitor,
                ("requests", days[0].VisitorRequests.ToArray()),
                ("visitorNameText", visitorNameText),
                ("requestText", requestText),
                ("resultText", resultText),
                ("floorButtons", floorButtons),
                ("visitorItemPresenter", itemPresenter),
                ("continueDialogueButton", continueDialogue),
                ("dialogueChoiceButtons", choiceButtons));
            // This is set separately because the elevator panel controller is created after the
            // shift controller.
            Set(shiftController, ("elevatorPanel", elevatorPanel));
            Set(
                flow,
                ("shiftController", shiftController),
                ("needsController", needsPanel),
                ("visitorController", visitor),
                ("hubRoot", hub),
                ("shiftRoot", shift),
                ("endingRoot", ending),
                ("dayText", dayText),
                ("balanceText", balanceText),
                ("startShiftButton", startShift),
                ("nextDayButton", nextDay),
                ("endingDescriptionText", endingText),
                ("needDefinitions", needs),
                ("days", days));
        }

        private static GameObject CreateCanvas()
        {
            // The canvas is centred at (960, 540) on a 1920 by 1080 screen; since screen position
            // sums local positions, every child is offset by this amount.
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.transform.localPosition = new Vector2(960f, 540f);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            return canvas;
        }

        private static GameObject CreateWindow(string name, GameObject area, Canvas canvas, Vector2 position, Vector2 size)
        {
            // The title bar child, named after the window plus "TitleBar", carries the drag
            // handle, and it is the name a drag command targets.
            GameObject window = Node(name, area);
            window.transform.localPosition = position;
            ((RectTransform)window.transform).sizeDelta = size;
            Set(
                Node(name + "TitleBar", window).AddComponent<WindowDragHandle>(),
                ("window", window.AddComponent<WorkspaceWindow>()),
                ("movementArea", (RectTransform)area.transform),
                ("canvas", canvas));
            return window;
        }

        private static GameObject Node(string name, GameObject parent, bool active = true)
        {
            GameObject node = new GameObject(name);
            node.transform.SetParent(parent.transform);
            // The parent is set first, so an inactive node hides everything later created beneath
            // it.
            node.SetActive(active);
            return node;
        }

        private static TMP_Text Text(string name, GameObject parent, string text = "")
        {
            TMP_Text component = Node(name, parent).AddComponent<TMP_Text>();
            // Texts default to empty, and empty texts are not printed on the screen.
            component.text = text;
            return component;
        }

        private static Button CreateButton(string name, GameObject parent, string label, UnityAction onClick = null)
        {
            Button button = Node(name, parent).AddComponent<Button>();
            // The label child is named after the button plus "Label"; buttons without onClick get
            // their listeners later or from their controllers.
            Text(name + "Label", button.gameObject, label);
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }

            return button;
        }

        /// <summary>Sets serialized fields, as a scene file does.</summary>
        public static T Set<T>(T component, params (string Field, object Value)[] fields)
        {
            foreach ((string field, object value) in fields)
            {
                // T is the component's compile-time type, and only non-public instance fields are
                // searched; a name that does not match gives null from GetField, so the call
                // throws.
                typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
            }

            return component;
        }
    }
}
