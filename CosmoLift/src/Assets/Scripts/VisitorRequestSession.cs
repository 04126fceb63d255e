using System;

namespace CosmoLift
{
    /// <summary>
    /// Stores one unresolved visitor request and its target floor.
    /// </summary>
    public sealed class VisitorRequestSession
    {
        public int TargetFloor { get; }

        public bool IsResolved { get; private set; }

        public VisitorRequestSession(int targetFloor)
        {
            // Floors are numbered from 1.
            if (targetFloor < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(targetFloor));
            }

            TargetFloor = targetFloor;
        }

        /// <summary>
        /// Resolves the request with a floor selected by the player.
        /// </summary>
        public bool TryChooseFloor(
            int selectedFloor,
            out bool isCorrect
        )
        {
            isCorrect = false;

            // A session resolves only once. Later calls, and floors below 1, return false with
            // isCorrect false, and a rejected floor leaves the session open.
            if (IsResolved || selectedFloor < 1)
            {
                return false;
            }

            isCorrect = selectedFloor == TargetFloor;
            IsResolved = true;

            return true;
        }
    }
}
