using System.Collections.Generic;
using CosmoLift.Shifts;
using UnityEngine;

namespace CosmoLift
{
    /// <summary>
    /// Defines the settings and guest set for one day of the week.
    /// </summary>
    [CreateAssetMenu(
        fileName = "Day",
        menuName = "CosmoLift/Day")]
    public sealed class DayDefinition : ScriptableObject
    {
        /// <summary>
        /// Only shown in log messages. GameFlowController picks a day by its position in the days
        /// array, not by this number.
        /// </summary>
        [SerializeField, Min(1)]
        private int dayNumber = 1;

        [SerializeField]
        private ShiftSettings shiftSettings;

        [SerializeField]
        private RequestDefinition[] visitorRequests;

        public int DayNumber => dayNumber;

        public ShiftSettings ShiftSettings => shiftSettings;

        public IReadOnlyList<RequestDefinition> VisitorRequests => visitorRequests;
    }
}
