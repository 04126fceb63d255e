/*
 * Runs one elevator trip as a timed sequence of states and tells listeners when it ends.
 * PrepareForVisitor moves an idle elevator to floor selection. TryStartTrip accepts a floor only
 * in that state and starts TripRoutine. The routine closes the doors, moves and opens the doors
 * with the serialized waits between them, then returns to waiting and raises TripCompleted. IsBusy
 * stays true for the whole routine, and SetState is the single place that changes State and the
 * status label.
 */
using System.Collections;
using CosmoLift.Audio;
using TMPro;
using UnityEngine;

namespace CosmoLift.Elevator
{
    /// <summary>
    /// Controls the elevator movement prototype.
    /// </summary>
    public sealed class ElevatorController : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField]
        private TMP_Text stateText;

        [SerializeField]
        private TMP_Text floorIndicatorText;

        [Header("Timings")]
        [Min(0f)]
        [SerializeField]
        private float closingDuration = 1f;

        [Min(0f)]
        [SerializeField]
        private float movementDuration = 2f;

        [Min(0f)]
        [SerializeField]
        private float openingDuration = 1f;

        public ElevatorState State { get; private set; }

        /// <summary>
        /// True from the first step of TripRoutine until just before the elevator returns to
        /// waiting; PrepareForVisitor ignores calls while it is set.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Raised once per trip, after State is back to WaitingForVisitor and IsBusy is false.
        /// </summary>
        public event System.Action TripCompleted;

        private void Awake()
        {
            SetState(
                ElevatorState.WaitingForVisitor,
                "Ожидание посетителя");
        }

        /// <summary>
        /// Prepares the elevator for the next visitor.
        /// </summary>
        public void PrepareForVisitor()
        {
            if (IsBusy)
            {
                return;
            }

            SetState(
                ElevatorState.AwaitingFloorSelection,
                "Выберите этаж");

            AudioManager.Instance?.PlaySfx(AudioCue.VisitorEnter);
        }

        /// <summary>
        /// Starts a trip to the floor selected by the visitor.
        /// </summary>
        /// <param name="selectedFloor">
        /// Floor selected by the visitor.
        /// </param>
        /// <returns>
        /// True when the selection was accepted.
        /// </returns>
        public bool TryStartTrip(int selectedFloor)
        {
            // A second selection is rejected because StartCoroutine runs TripRoutine up to its
            // first yield before returning, so State is already ClosingDoors.
            if (State != ElevatorState.AwaitingFloorSelection)
            {
                return false;
            }

            AudioManager.Instance?.PlaySfx(AudioCue.ElevatorFloorButton);

            StartCoroutine(TripRoutine(selectedFloor));
            return true;
        }

        private IEnumerator TripRoutine(int selectedFloor)
        {
            IsBusy = true;

            SetState(
                ElevatorState.ClosingDoors,
                "Двери закрываются");

            AudioManager.Instance?.PlaySfx(AudioCue.ElevatorDoorClose);

            // WaitForSeconds uses scaled time, so setting Time.timeScale to 0 freezes the trip at
            // its current step.
            yield return new WaitForSeconds(closingDuration);

            SetState(
                ElevatorState.Moving,
                "Движение на этаж " + selectedFloor);

            floorIndicatorText.text = "—";

            yield return new WaitForSeconds(movementDuration);

            floorIndicatorText.text = selectedFloor.ToString();
            SetState(
                ElevatorState.OpeningDoors,
                "Двери открываются");

            AudioManager.Instance?.PlaySfx(AudioCue.ElevatorDoorOpen);

            yield return new WaitForSeconds(openingDuration);

            // IsBusy is cleared and the state reset before TripCompleted fires, so a handler can
            // call PrepareForVisitor at once and pass its busy check.
            IsBusy = false;

            SetState(
                ElevatorState.WaitingForVisitor,
                "Ожидание посетителя");

            TripCompleted?.Invoke();
        }

        private void SetState(ElevatorState newState, string message)
        {
            State = newState;

            // The status label is optional; State changes even when no label is assigned.
            if (stateText != null)
            {
                stateText.text = message;
            }
        }
    }
}
