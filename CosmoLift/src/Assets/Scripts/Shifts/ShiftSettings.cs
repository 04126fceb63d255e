/*
 * Holds shift balance values as an editable asset exposed through read-only properties;
 * ShiftController reads the duration at StartShift and the reward and penalty on each resolved
 * request.
 */
using UnityEngine;

namespace CosmoLift.Shifts
{
    /// <summary>
    /// Balance values for the shift prototype.
    /// </summary>
    [CreateAssetMenu(
        fileName = "ShiftSettings",
        menuName = "CosmoLift/Shift Settings")]
    public sealed class ShiftSettings : ScriptableObject
    {
        [SerializeField]
        private float durationSeconds = 60f;

        [SerializeField]
        private int rewardPerVisitor = 10;

        [SerializeField]
        private int penaltyPerMistake = 5;

        public float DurationSeconds => durationSeconds;

        public int RewardPerVisitor => rewardPerVisitor;

        public int PenaltyPerMistake => penaltyPerMistake;
    }
}
