/*
 * Drives one run from the hub through shifts to an ending. Start rebuilds RunState and
 * DailyPaymentPlan from a save or from inspector defaults. StartShift configures the current day's
 * ShiftController and visitor list, then switches to the shift screen. The ShiftCompleted event
 * adds the earnings, and ConfirmNextDay charges the day, checks for eviction, a fatal need or the
 * final day, and otherwise advances and saves. The shiftResultReceived flag orders these calls:
 * StartShift clears it, HandleShiftCompleted sets it, and ContinueAfterShift and ConfirmNextDay do
 * nothing until it is set.
 */
using CosmoLift.Audio;
using CosmoLift.Needs;
using CosmoLift.SaveSystem;
using CosmoLift.Shifts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace CosmoLift
{
    /// <summary>
    /// Synchronizes economy, shift flow, and screen changes during play.
    /// </summary>
    public sealed class GameFlowController : MonoBehaviour
    {
        [Header("Controllers")]
        [SerializeField] private ShiftController shiftController;
        [SerializeField] private NeedsPanelController needsController;
        [SerializeField] private VisitorPrototypeController visitorController;

        [Header("Screens")]
        [SerializeField] private GameObject hubRoot;
        [SerializeField] private GameObject shiftRoot;
        [SerializeField] private GameObject endingRoot;

        [Header("Settings")]
        [SerializeField] private int startingBalance = 50;
        [SerializeField] private int housingCost = 10;

        [Header("Hub UI")]
        [SerializeField] private TMP_Text dayText;
        [SerializeField] private TMP_Text balanceText;
        [SerializeField] private Button startShiftButton;
        [SerializeField] private Button nextDayButton;

        [Header("Ending UI")]
        [SerializeField] private TMP_Text endingDescriptionText;

        [Header("Needs")]
        [SerializeField] private NeedDefinition[] needDefinitions;

        [Header("Days")]
        [SerializeField] private DayDefinition[] days;

        /// <summary>
        /// Built in Start; the shift, hub and payment methods read it, so they need Start to have
        /// run first.
        /// </summary>
        private RunState runState;
        private DailyPaymentPlan paymentPlan;
        /// <summary>
        /// True between a finished shift and the next day's payment. It selects which hub button is
        /// shown and stops one shift's earnings from being applied twice.
        /// </summary>
        private bool shiftResultReceived;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps HandleShiftCompleted from running
        /// while this component is disabled.
        /// </summary>
        private void OnEnable()
        {
            shiftController.ShiftCompleted += HandleShiftCompleted;
        }

        private void OnDisable()
        {
            shiftController.ShiftCompleted -= HandleShiftCompleted;
        }

        private void Start()
        {
            bool hasSave = RunSaveService.TryLoad(out RunSaveData saveData);

            if (hasSave)
            {
                runState = new RunState(
                    saveData.currentDay,
                    saveData.balance);
            }
            else
            {
                runState = new RunState(startingBalance);
            }

            // Created after runState and before RestoreNeeds and needsController.Initialize, which
            // both take it.
            paymentPlan = new DailyPaymentPlan(
                needDefinitions,
                housingCost);

            if (hasSave)
            {
                // A saved run resumes with its need progress and, if it was saved after a shift,
                // goes straight to the payment step.
                RunSaveService.RestoreNeeds(paymentPlan, saveData);
                shiftResultReceived = saveData.waitingForPayment;
            }
            else
            {
                shiftResultReceived = false;
                // A fresh run is saved at once, before any shift is played.
                RunSaveService.Save(runState, paymentPlan);
            }

            needsController.Initialize(paymentPlan, runState.Wallet);
            // When a loaded save was waiting for payment, the hub shows the next-day button
            // instead of the start button.
            ShowHub(shiftResultReceived);

            if (shiftResultReceived)
            {
                AudioManager.Instance
                    ?.PlayMusic(AudioCue.NightAfterShift, true, 1.5f);
            }
            else
            {
                AudioManager.Instance
                    ?.StopMusic(1.5f);
            }
        }

        /// <summary>
        /// If the current day is not configured, the method returns before any screen changes, so
        /// the player stays on the hub. Otherwise it clears the result flag so the coming
        /// ShiftCompleted is accepted.
        /// </summary>
        public void StartShift()
        {
            if (!TryConfigureCurrentDay())
            {
                return;
            }

            shiftResultReceived = false;
            hubRoot.SetActive(false);
            endingRoot.SetActive(false);
            shiftRoot.SetActive(true);
            AudioManager.Instance?.PlayMusic(GetCurrentShiftMusic(), true, 1.5f);
            shiftController.HideResults();
            shiftController.StartShift();
        }

        /// <summary>
        /// Only works after a shift result. It returns to the hub in payment mode and changes
        /// neither money nor day.
        /// </summary>
        public void ContinueAfterShift()
        {
            if (!shiftResultReceived)
            {
                return;
            }

            ShowHub(true);
            AudioManager.Instance?.PlaySfx(AudioCue.Newspaper);
        }

        /// <summary>
        /// The checks run in a fixed order. A balance below the housing cost ends the run before
        /// anything is charged, and a failed TryCommitDay shows an error and leaves the flag set so
        /// payment can be retried. A fatal need found after the commit ends the run, and on the
        /// last day the run ends as survived. Only when none of these apply does the day advance,
        /// the flag clear and the run save.
        /// </summary>
        public void ConfirmNextDay()
        {
            if (!shiftResultReceived)
            {
                return;
            }

            if (runState.Wallet.Balance < paymentPlan.HousingCost)
            {
                ShowEnding("Вы не смогли оплатить жильё.\nВас выселили.");
                return;
            }

            if (!paymentPlan.TryCommitDay(runState.Wallet))
            {
                needsController.ShowError(
                    "Недостаточно денег для оплаты дня.");
                return;
            }

            NeedState fatalNeed = paymentPlan.FatalNeed;

            if (fatalNeed != null)
            {
                ShowEnding(
                    $"Вы погибли.\nПричина: {fatalNeed.Definition.DisplayName}.");
                return;
            }

            if (runState.IsLastDay)
            {
                ShowEnding(
                    $"Вы пережили семь дней.\nИтоговый баланс: {runState.Wallet.Balance}");
                return;
            }

            runState.TryAdvanceDay();
            shiftResultReceived = false;
            // Saved after advancing and clearing the flag, so the stored state is the new day's
            // hub rather than the payment step.
            RunSaveService.Save(runState, paymentPlan);
            AudioManager.Instance?.PlaySfx(AudioCue.AfterShiftStinger);
            ShowHub(false);
        }

        public void ReturnToMainMenu()
        {
            Time.timeScale = 1f;
            AudioManager.Instance?.StopMusic(1.5f);
            SceneLoader.LoadScene("MainMenu");
        }

        /// <summary>
        /// Deletes the saved run first, then reloads the active scene through the loading screen.
        /// </summary>
        public void RestartRun()
        {
            Time.timeScale = 1f;
            AudioManager.Instance?.StopMusic(1.5f);
            RunSaveService.Delete();

            SceneLoader.LoadScene(
                SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Ignores repeat completions while a result is pending, so earnings are added once per
        /// shift. The shift screen stays active until ContinueAfterShift switches to the hub.
        /// </summary>
        private void HandleShiftCompleted(ShiftStatistics statistics)
        {
            if (shiftResultReceived)
            {
                return;
            }

            shiftResultReceived = true;
            runState.ApplyShiftEarnings(statistics.FinalEarnings);
            RunSaveService.Save(runState, paymentPlan, true);
            AudioManager.Instance?.PlaySfx(AudioCue.ShiftResults);
            AudioManager.Instance?.PlayMusic(AudioCue.NightAfterShift, true, 1.5f);
        }

        /// <summary>
        /// waitingForPayment picks between the start-shift and next-day buttons. The day and
        /// balance texts and the needs panel are refreshed on every call, and any old needs error
        /// is cleared.
        /// </summary>
        private void ShowHub(bool waitingForPayment)
        {
            hubRoot.SetActive(true);
            shiftRoot.SetActive(false);
            endingRoot.SetActive(false);

            startShiftButton.gameObject.SetActive(!waitingForPayment);
            nextDayButton.gameObject.SetActive(waitingForPayment);

            // For example, on day 3 this reads 3 of 7, since LastDay is 7.
            dayText.text =
                $"День {runState.CurrentDay} " +
                $"из {RunState.LastDay}";

            balanceText.text =
                $"Баланс: {runState.Wallet.Balance}";

            needsController.ClearError();
            needsController.Refresh();
        }

        /// <summary>
        /// Deletes the save before switching to the ending screen, so every ending clears the
        /// stored run.
        /// </summary>
        private void ShowEnding(string description)
        {
            RunSaveService.Delete();
            hubRoot.SetActive(false);
            shiftRoot.SetActive(false);
            endingRoot.SetActive(true);
            AudioManager.Instance?.StopMusic(1.5f);

            endingDescriptionText.text = description;
        }

        /// <summary>
        /// Maps the current day to the array by position, not by DayNumber, so day 3 uses days[2].
        /// A missing day, missing shift settings or an empty visitor list logs an error and returns
        /// false without configuring anything. Otherwise both the shift and visitor controllers
        /// receive that day's data.
        /// </summary>
        private bool TryConfigureCurrentDay()
        {
            int dayIndex = runState.CurrentDay - 1;

            if (days == null ||
                dayIndex < 0 ||
                dayIndex >= days.Length ||
                days[dayIndex] == null)
            {
                Debug.LogError(
                    $"Не настроен день {runState.CurrentDay}.",
                    this);

                return false;
            }

            DayDefinition day = days[dayIndex];

            if (day.ShiftSettings == null)
            {
                Debug.LogError(
                    $"У дня {day.DayNumber} " +
                    "не назначены настройки смены.",
                    day);

                return false;
            }

            if (day.VisitorRequests == null || day.VisitorRequests.Count == 0)
            {
                Debug.LogError(
                    $"У дня {day.DayNumber} " +
                    "нет посетителей.",
                    day);

                return false;
            }

            shiftController.Configure(day.ShiftSettings);
            visitorController.ConfigureRequests(day.VisitorRequests);

            return true;
        }

        /// <summary>
        /// Days 1 to 7 each have their own track; any other value falls back to the first track.
        /// </summary>
        private AudioCue GetCurrentShiftMusic()
        {
            return runState.CurrentDay switch
            {
                1 => AudioCue.ElevatorTrack01,
                2 => AudioCue.ElevatorTrack02,
                3 => AudioCue.ElevatorTrack03,
                4 => AudioCue.ElevatorTrack04,
                5 => AudioCue.ElevatorTrack05,
                6 => AudioCue.ElevatorTrack06,
                7 => AudioCue.ElevatorTrack07,
                _ => AudioCue.ElevatorTrack01
            };
        }
    }
}
