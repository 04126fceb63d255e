using System;

namespace CosmoLift.Needs
{
    /// <summary>
    /// Stores the remaining cells of one need during the run.
    /// </summary>
    public sealed class NeedState
    {
        public NeedDefinition Definition { get; }
        public int CurrentCells { get; private set; }

        /// <summary>
        /// Indicates whether the player chose to pay this need tonight.
        /// </summary>
        public bool IsSelectedForPayment { get; set; }

        public NeedState(NeedDefinition definition)
        {
            Definition = definition;
            CurrentCells = definition.CellCount;
        }

        /// <summary>
        /// Applies a saved cell value.
        /// </summary>
        public void RestoreCells(int cells)
        {
            CurrentCells = Math.Max(0, Math.Min(Definition.CellCount, cells));
        }

        /// <summary>
        /// Refills a paid need, takes one cell from an unpaid one and clears the choice.
        /// </summary>
        public void PassNight()
        {
            CurrentCells = IsSelectedForPayment
                ? Definition.CellCount
                : Math.Max(0, CurrentCells - 1);

            IsSelectedForPayment = false;
        }
    }
}
