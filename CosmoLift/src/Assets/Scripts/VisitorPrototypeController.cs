/*
 * Runs the visitor side of a shift. ConfigureRequests loads the day's requests, and
 * ShowNextVisitor steps through them cyclically, starting a VisitorRequestSession and the dialogue
 * for each one. Dialogue moves forward through ShowNextDialogueLine or jumps through
 * ChooseDialogueChoice. The floor buttons are enabled only on a final line without choices, or at
 * once for a request that has only a legacy message. ChooseFloor resolves the session once and
 * raises RequestResolved, and StopServing clears the current visitor and the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CosmoLift.Audio;
using CosmoLift.Dialogue;
using CosmoLift.Items;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CosmoLift
{
    /// <summary>
    /// Cycles through visitor requests and resolves the junior’s answer.
    /// </summary>
    public sealed class VisitorPrototypeController : MonoBehaviour
    {
        /// <summary>
        /// Replaced by ConfigureRequests; until then, the inspector value is only what Awake
        /// validates.
        /// </summary>
        [Header("Content")]
        [SerializeField] private RequestDefinition[] requests;

        [Header("UI")]
        [SerializeField] private Image visitorImage;
        [SerializeField] private TMP_Text visitorNameText;
        [SerializeField] private TMP_Text requestText;
        [SerializeField] private TMP_Text resultText;
        [SerializeField] private Button[] floorButtons;

        [SerializeField]
        private VisitorItemPresenter visitorItemPresenter;

        [SerializeField]
        private Button continueDialogueButton;

        [SerializeField]
        private Button[] dialogueChoiceButtons;

        private VisitorRequestSession currentSession;
        private RequestDefinition currentRequest;
        /// <summary>
        /// Starts at -1 so the first ShowNextVisitor lands on index 0.
        /// </summary>
        private int currentRequestIndex = -1;
        private int currentDialogueLineIndex;
        /// <summary>
        /// Set by ValidateConfiguration; while false, ShowNextVisitor does nothing.
        /// </summary>
        private bool isConfigured;

        /// <summary>
        /// Raised from ChooseFloor at most once per visitor, because the session accepts only one
        /// valid floor.
        /// </summary>
        public event Action<RequestResult> RequestResolved;

        /// <summary>
        /// The buttons, image and item are hidden before validation. The three texts are written
        /// only after validation has confirmed they are assigned.
        /// </summary>
        private void Awake()
        {
            ResolveVisitorImage();
            SetFloorButtonsInteractable(false);
            SetVisitorImage(null);

            visitorItemPresenter?.Hide();

            continueDialogueButton?
                .gameObject
                .SetActive(false);

            HideDialogueChoices();

            isConfigured = ValidateConfiguration();

            if (!isConfigured)
            {
                // Ошибка конфигурации уже выведена в методе проверки.
                return;
            }

            visitorNameText.text = string.Empty;
            requestText.text = string.Empty;
            resultText.text = "Смена ещё не началась.";
        }

        /// <summary>
        /// If no image is assigned in the inspector, searches all Images, inactive ones included,
        /// for an object named VisitorImage. If none is found, the field stays null and
        /// ValidateConfiguration reports it.
        /// </summary>
        private void ResolveVisitorImage()
        {
            if (visitorImage != null)
            {
                return;
            }

            Image[] images = FindObjectsByType<Image>(
                FindObjectsInactive.Include,
                FindObjectsSortMode.None);

            visitorImage = images.FirstOrDefault(
                image => image != null &&
                         image.gameObject.name == "VisitorImage");
        }

        /// <summary>
        /// Throws for a null or empty list or a null entry, then copies the references into a new
        /// array. The index is reset to -1 so the next visitor is the first of the new list, any
        /// voice and visible visitor state are cleared, and the configuration is validated again.
        /// </summary>
        public void ConfigureRequests(
            IReadOnlyList<RequestDefinition> newRequests)
        {
            if (newRequests == null ||
                newRequests.Count == 0)
            {
                throw new ArgumentException(
                    "Список посетителей дня пуст.",
                    nameof(newRequests));
            }

            RequestDefinition[] loadedRequests =
                new RequestDefinition[newRequests.Count];

            for (int i = 0; i < newRequests.Count; i++)
            {
                RequestDefinition request = newRequests[i];

                if (request == null)
                {
                    throw new ArgumentException(
                        $"Запрос посетителя {i} не назначен.",
                        nameof(newRequests));
                }

                loadedRequests[i] = request;
            }

            requests = loadedRequests;
            currentRequestIndex = -1;
            currentDialogueLineIndex = 0;
            currentRequest = null;
            currentSession = null;

            AudioManager.Instance?.StopVoice();

            SetVisitorImage(null);

            visitorItemPresenter?.Hide();

            continueDialogueButton?
                .gameObject
                .SetActive(false);

            HideDialogueChoices();

            SetFloorButtonsInteractable(false);

            isConfigured = ValidateConfiguration();
        }

        /// <summary>
        /// Shows the next request and creates a fresh answer attempt.
        /// </summary>
        public void ShowNextVisitor()
        {
            if (!isConfigured)
            {
                return;
            }

            AudioManager.Instance?.StopVoice();

            // Wraps around: with 3 requests the indices run 0, 1, 2, 0, and so on.
            currentRequestIndex =
                (currentRequestIndex + 1) % requests.Length;

            currentRequest = requests[currentRequestIndex];

            // A fresh session per visitor; its constructor throws if the target floor is below 1.
            currentSession = new VisitorRequestSession(
                currentRequest.TargetFloor);

            visitorNameText.text = currentRequest.VisitorName;
            SetVisitorImage(currentRequest);

            resultText.text = "Продолжите диалог.";

            StartDialogue();
        }

        /// <summary>
        /// A request without dialogue lines shows its legacy message, can reveal the item, and
        /// enables the floor buttons immediately. Otherwise the first line is shown.
        /// </summary>
        private void StartDialogue()
        {
            currentDialogueLineIndex = 0;

            visitorItemPresenter?.Hide();

            SetFloorButtonsInteractable(false);

            if (!currentRequest.HasDialogue)
            {
                requestText.text = currentRequest.LegacyMessage;

                if (currentRequest.ShowItemWithMessage)
                {
                    RevealCurrentItem();
                }

                continueDialogueButton.gameObject.SetActive(false);

                SetFloorButtonsInteractable(true);
                resultText.text = "Выберите нужный этаж.";
                PlayDialogueVoice();

                return;
            }

            ShowCurrentDialogueLine();
        }

        /// <summary>
        /// Ignored when there is no dialogue. The method never moves past the final line, so
        /// repeated presses there change nothing.
        /// </summary>
        public void ShowNextDialogueLine()
        {
            if (currentRequest == null ||
                !currentRequest.HasDialogue)
            {
                return;
            }

            // With 4 lines, index 3 is the last one, and the method returns without advancing.
            if (currentDialogueLineIndex >=
                currentRequest.DialogueLineCount - 1)
            {
                return;
            }

            currentDialogueLineIndex++;
            ShowCurrentDialogueLine();
        }

        /// <summary>
        /// Shows the text and plays the request's voice cue again for each line. A line with
        /// choices hides the continue button and disables floors until a choice is made. Otherwise
        /// only the last line enables the floor buttons, and every earlier line shows the continue
        /// button.
        /// </summary>
        private void ShowCurrentDialogueLine()
        {
            DialogueLine line =
                currentRequest.GetDialogueLine(
                    currentDialogueLineIndex);

            requestText.text = line.Text;
            PlayDialogueVoice();

            if (line.RevealsItem)
            {
                RevealCurrentItem();
            }

            HideDialogueChoices();

            if (line.HasChoices)
            {
                ShowDialogueChoices(line);

                continueDialogueButton.gameObject.SetActive(false);
                SetFloorButtonsInteractable(false);

                resultText.text = "Выберите вариант ответа.";

                return;
            }

            // With 4 lines, only index 3 counts as the last line.
            bool isLastLine =
                currentDialogueLineIndex >=
                currentRequest.DialogueLineCount - 1;

            continueDialogueButton.gameObject.SetActive(!isLastLine);
            SetFloorButtonsInteractable(isLastLine);

            resultText.text = isLastLine
                ? "Выберите нужный этаж."
                : "Продолжите диалог.";
        }

        public void RevealCurrentItem()
        {
            if (currentRequest == null)
            {
                return;
            }

            visitorItemPresenter?.Show(
                currentRequest.OfferedItem);
        }

        /// <summary>
        /// Does nothing without an active session. A floor cannot be chosen while the item
        /// presenter is waiting for the item to be returned. The session rejects floors below 1 and
        /// any choice after the first, so the response, voice and event happen once per visitor.
        /// </summary>
        public void ChooseFloor(int selectedFloor)
        {
            if (currentSession == null)
            {
                return;
            }

            if (visitorItemPresenter != null &&
                visitorItemPresenter.IsWaitingForReturn)
            {
                resultText.text =
                    "Сначала верните предмет посетителю.";

                return;
            }

            // False means the session was already resolved or the floor is below 1, and the UI is
            // left unchanged.
            if (!currentSession.TryChooseFloor(
                    selectedFloor,
                    out bool isCorrect))
            {
                return;
            }

            resultText.text = isCorrect
                ? currentRequest.CorrectResponse
                : currentRequest.IncorrectResponse;

            PlayResolutionVoice(isCorrect);

            SetFloorButtonsInteractable(false);

            continueDialogueButton.gameObject.SetActive(false);

            var result = new RequestResult(
                selectedFloor,
                currentSession.TargetFloor,
                isCorrect);

            RequestResolved?.Invoke(result);
        }

        /// <summary>
        /// Clears the session and request, so later ChooseFloor, ShowNextDialogueLine and
        /// ChooseDialogueChoice calls return early until ShowNextVisitor runs again.
        /// </summary>
        public void StopServing()
        {
            AudioManager.Instance?.StopVoice();

            currentSession = null;
            currentRequest = null;
            currentDialogueLineIndex = 0;

            SetFloorButtonsInteractable(false);
            SetVisitorImage(null);

            visitorItemPresenter?.Hide();

            continueDialogueButton?
                .gameObject
                .SetActive(false);

            HideDialogueChoices();

            visitorNameText.text = string.Empty;
            requestText.text = string.Empty;
            resultText.text = "Смена завершена.";
        }

        /// <summary>
        /// Ignored unless the current line has choices. An out-of-range choice only logs an error.
        /// The item is revealed before the target line index is checked, so a choice with a bad
        /// NextLineIndex still reveals the item but leaves the current line in place.
        /// </summary>
        public void ChooseDialogueChoice(
            int choiceIndex)
        {
            if (currentRequest == null ||
                !currentRequest.HasDialogue)
            {
                return;
            }

            DialogueLine currentLine =
                currentRequest.GetDialogueLine(
                    currentDialogueLineIndex);

            if (!currentLine.HasChoices)
            {
                return;
            }

            if (choiceIndex < 0 ||
                choiceIndex >= currentLine.ChoiceCount)
            {
                Debug.LogError(
                    $"Варианта ответа {choiceIndex} не существует.",
                    this);

                return;
            }

            DialogueChoice selectedChoice =
                currentLine.GetChoice(choiceIndex);

            if (selectedChoice.RevealsItem)
            {
                RevealCurrentItem();
            }

            if (selectedChoice.NextLineIndex < 0 ||
                selectedChoice.NextLineIndex >=
                currentRequest.DialogueLineCount)
            {
                Debug.LogError(
                    "У варианта ответа указан неправильный " +
                    $"Next Line Index: {selectedChoice.NextLineIndex}.",
                    this);

                return;
            }

            // The jump can go backward or forward; for example, a NextLineIndex of 0 restarts the
            // dialogue.
            currentDialogueLineIndex =
                selectedChoice.NextLineIndex;

            ShowCurrentDialogueLine();
        }

        /// <summary>
        /// Disables the Image when there is no sprite, and does nothing if no Image was found.
        /// </summary>
        private void SetVisitorImage(
            RequestDefinition request)
        {
            if (visitorImage == null)
            {
                return;
            }

            Sprite sprite = request != null
                ? request.VisitorSprite
                : null;

            visitorImage.sprite = sprite;

            visitorImage.enabled =
                sprite != null;
        }

        /// <summary>
        /// Ignored for requests without voice; the same DialogueVoice cue is used for every line
        /// and for the legacy message.
        /// </summary>
        private void PlayDialogueVoice()
        {
            if (currentRequest == null ||
                !currentRequest.HasVoice)
            {
                return;
            }

            AudioManager.Instance?.PlayVoice(
                currentRequest.DialogueVoice);
        }

        /// <summary>
        /// Picks the correct or incorrect response cue to match the floor result.
        /// </summary>
        private void PlayResolutionVoice(
            bool isCorrect)
        {
            if (currentRequest == null ||
                !currentRequest.HasVoice)
            {
                return;
            }

            AudioCue voice = isCorrect
                ? currentRequest
                    .CorrectResponseVoice
                : currentRequest
                    .IncorrectResponseVoice;

            AudioManager.Instance?.PlayVoice(voice);
        }

        /// <summary>
        /// Stops at the first failed check and logs it. The floor buttons, choice buttons and item
        /// presenter are not checked here; the code that uses them skips them when they are null.
        /// </summary>
        private bool ValidateConfiguration()
        {
            if (requests == null || requests.Length == 0)
            {
                Debug.LogError(
                    "Запросы посетителей не настроены.",
                    this);

                return false;
            }

            for (int i = 0; i < requests.Length; i++)
            {
                if (requests[i] == null)
                {
                    Debug.LogError(
                        "В списке Requests есть пустой запрос.",
                        this);

                    return false;
                }
            }

            if (visitorImage == null)
            {
                Debug.LogError(
                    "Изображение посетителя не назначено.",
                    this);

                return false;
            }

            if (visitorNameText == null ||
                requestText == null ||
                resultText == null)
            {
                Debug.LogError(
                    "Текстовые поля посетителя не настроены.",
                    this);

                return false;
            }

            if (continueDialogueButton == null)
            {
                Debug.LogError(
                    "Кнопка продолжения диалога не назначена.",
                    this);

                return false;
            }

            return true;
        }

        private void SetFloorButtonsInteractable(bool interactable)
        {
            if (floorButtons == null)
            {
                return;
            }

            foreach (Button button in floorButtons)
            {
                if (button != null)
                {
                    button.interactable = interactable;
                }
            }
        }

        /// <summary>
        /// Button i shows choice i. The number shown is the smaller of the choice count and the
        /// button count: 3 choices on 2 buttons shows the first two, and 2 choices on 4 buttons
        /// hides buttons 2 and 3.
        /// </summary>
        private void ShowDialogueChoices(
            DialogueLine line)
        {
            if (dialogueChoiceButtons == null)
            {
                return;
            }

            int choiceCount = Mathf.Min(
                line.ChoiceCount,
                dialogueChoiceButtons.Length);

            for (
                int buttonIndex = 0;
                buttonIndex <
                dialogueChoiceButtons.Length;
                buttonIndex++
            )
            {
                Button button =
                    dialogueChoiceButtons[buttonIndex];

                if (button == null)
                {
                    continue;
                }

                bool shouldShow =
                    buttonIndex < choiceCount;

                button.gameObject.SetActive(
                    shouldShow);

                if (!shouldShow)
                {
                    continue;
                }

                TMP_Text buttonText =
                    button.GetComponentInChildren<
                        TMP_Text>();

                if (buttonText != null)
                {
                    buttonText.text =
                        line
                            .GetChoice(buttonIndex)
                            .Text;
                }
            }
        }

        /// <summary>
        /// Hides every choice button; runs on each new line before any choices are shown again.
        /// </summary>
        private void HideDialogueChoices()
        {
            if (dialogueChoiceButtons == null)
            {
                return;
            }

            foreach (Button button in dialogueChoiceButtons)
            {
                if (button != null)
                {
                    button.gameObject.SetActive(false);
                }
            }
        }
    }
}
