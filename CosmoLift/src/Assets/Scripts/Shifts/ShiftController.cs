/*
 * Runs a timed shift loop between a visitor controller and the elevator. StartShift resets the
 * statistics and timer and shows the first visitor. Each resolved request is scored and sent to
 * the elevator as a trip, and each completed trip brings the next visitor. Update counts the time
 * down; once it expires, the shift ends at once if the elevator is idle, or else after the running
 * trip completes. EndShift then fills the results panel and raises ShiftCompleted. Settings must
 * be set, serialized or through Configure, before StartShift.
 */
using System;
using UnityEngine;
using TMPro;
using CosmoLift.Elevator;

namespace CosmoLift.Shifts
{
    /// <summary>
    /// Coordinates the short prototype loop: request, elevator, next visitor and results.
    /// </summary>
    public sealed class ShiftController : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField]
        private ShiftSettings settings;

        [SerializeField]
        private VisitorPrototypeController visitorController;

        [SerializeField]
        private ElevatorController elevatorController;

        [SerializeField]
        private ElevatorPanelController elevatorPanel;

        [Header("HUD")]
        [SerializeField]
        private TMP_Text timerText;

        [SerializeField]
        private TMP_Text currentEarningsText;

        [Header("Results")]
        [SerializeField]
        private GameObject resultsPanel;

        [SerializeField]
        private TMP_Text visitorsResultText;

        [SerializeField]
        private TMP_Text correctResultText;

        [SerializeField]
        private TMP_Text mistakesResultText;

        [SerializeField]
        private TMP_Text salaryResultText;

        [SerializeField]
        private TMP_Text penaltiesResultText;

        [SerializeField]
        private TMP_Text finalEarningsResultText;

        public event Action<ShiftStatistics> ShiftCompleted;

        /// <summary>
        /// Created fresh by each StartShift; the same instance is passed to ShiftCompleted.
        /// </summary>
        private ShiftStatistics statistics;
        private float remainingTime;
        /// <summary>
        /// shiftIsActive gates all event handling; timeExpired marks that the countdown reached
        /// zero while a trip may still be running.
        /// </summary>
        private bool shiftIsActive;
        private bool timeExpired;

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled controller from
        /// reacting to visitor or elevator events.
        /// </summary>
        private void OnEnable()
        {
            visitorController.RequestResolved += HandleRequestResolved;
            elevatorController.TripCompleted += HandleTripCompleted;
        }

        private void OnDisable()
        {
            visitorController.RequestResolved -= HandleRequestResolved;
            elevatorController.TripCompleted -= HandleTripCompleted;
        }

        private void Update()
        {
            if (!shiftIsActive || timeExpired)
            {
                return;
            }

            // Time.deltaTime is scaled, so a pause with timeScale 0 stops the countdown.
            remainingTime -= Time.deltaTime;

            if (remainingTime <= 0f)
            {
                // Clamped to zero so the timer shows 00:00 rather than a negative value; with
                // timeExpired set, later frames skip Update entirely.
                remainingTime = 0f;
                timeExpired = true;

                // Do not generate a new visitor once the work day is finished.
                // A request that is already in progress must be completed first.
                if (!elevatorController.IsBusy)
                {
                    EndShift();
                }
            }

            UpdateTimerView();
        }

        public void Configure(ShiftSettings newSettings)
        {
            settings = newSettings
                ?? throw new ArgumentNullException(nameof(newSettings));
        }

        public void StartShift()
        {
            statistics = new ShiftStatistics();
            remainingTime = settings.DurationSeconds;
            shiftIsActive = true;
            timeExpired = false;

            resultsPanel.SetActive(false);
            UpdateTimerView();
            UpdateEarningsView();

            BeginNextVisitor();
        }

        /// <summary>
        /// PrepareForVisitor returns early while the elevator is busy; HandleTripCompleted only
        /// reaches this after IsBusy has been cleared.
        /// </summary>
        private void BeginNextVisitor()
        {
            visitorController.ShowNextVisitor();
            elevatorController.PrepareForVisitor();
            elevatorPanel.SetAvailable(true);
        }

        private void HandleRequestResolved(RequestResult result)
        {
            if (!shiftIsActive)
            {
                return;
            }

            // The answer is scored when the floor is chosen, not when the trip ends: with reward
            // 10 and penalty 5, one correct and one wrong answer show earnings of 5.
            statistics.Register(
                result.IsCorrect,
                settings.RewardPerVisitor,
                settings.PenaltyPerMistake);

            UpdateEarningsView();
            // Disabling also closes the panel for the length of the trip; BeginNextVisitor enables
            // it again.
            elevatorPanel.SetAvailable(false);

            // TryStartTrip sets IsBusy before returning, so a timer expiring during this trip
            // waits for HandleTripCompleted instead of ending the shift from Update.
            if (!elevatorController.TryStartTrip(result.SelectedFloor))
            {
                Debug.LogError(
                    "Лифт не смог начать поездку.",
                    this);
            }
        }

        private void HandleTripCompleted()
        {
            if (!shiftIsActive)
            {
                return;
            }

            // Time ran out during this trip, so the shift ends here instead of showing another
            // visitor.
            if (timeExpired)
            {
                EndShift();
                return;
            }

            BeginNextVisitor();
        }

        private void EndShift()
        {
            // EndShift can be reached from Update and from HandleTripCompleted; the guard makes a
            // second call a no-op.
            if (!shiftIsActive)
            {
                return;
            }

            shiftIsActive = false;
            elevatorPanel.SetAvailable(false);
            visitorController.StopServing();

            visitorsResultText.text =
                "Посетителей: " + statistics.TotalVisitors;

            correctResultText.text =
                "Правильных ответов: " + statistics.CorrectAnswers;

            mistakesResultText.text =
                "Ошибок: " + statistics.Mistakes;

            salaryResultText.text =
                "Зарплата: " + statistics.Salary;

            penaltiesResultText.text =
                "Штрафы: " + statistics.Penalties;

            finalEarningsResultText.text =
                "Итого: " + statistics.FinalEarnings;

            resultsPanel.SetActive(true);
            ShiftCompleted?.Invoke(statistics);
        }

        private void UpdateTimerView()
        {
            // Rounding up keeps the display from reading zero while time remains: 59.2 seconds
            // becomes 60 and shows 01:00, and 0.3 seconds shows 00:01.
            int totalSeconds = Mathf.CeilToInt(remainingTime);
            int minutes = totalSeconds / 60;
            int seconds = totalSeconds % 60;

            timerText.text = minutes.ToString("00") + ":" +
                             seconds.ToString("00");
        }

        private void UpdateEarningsView()
        {
            currentEarningsText.text =
                "Заработок: " + statistics.FinalEarnings;
        }

        /// <summary>
        /// Hides the end-of-shift report.
        /// </summary>
        public void HideResults()
        {
            resultsPanel.SetActive(false);
        }
    }
}
