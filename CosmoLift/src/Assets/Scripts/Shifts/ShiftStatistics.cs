/*
 * Accumulates the score of one shift: each Register call counts one visitor and adds either a
 * reward or a penalty.
 */
namespace CosmoLift.Shifts
{
    /// <summary>
    /// Result of one completed shift.
    /// </summary>
    public sealed class ShiftStatistics
    {
        public int TotalVisitors { get; private set; }

        public int CorrectAnswers { get; private set; }

        public int Mistakes { get; private set; }

        public int Salary { get; private set; }

        public int Penalties { get; private set; }

        /// <summary>
        /// Can go negative: 1 correct answer at 10 and 3 mistakes at 5 give 10 - 15 = -5.
        /// </summary>
        public int FinalEarnings => Salary - Penalties;

        /// <summary>
        /// Adds a resolved request to the shift statistics.
        /// </summary>
        public void Register(
            bool isCorrect,
            int reward,
            int penalty)
        {
            TotalVisitors++;

            if (isCorrect)
            {
                CorrectAnswers++;
                Salary += reward;
                return;
            }

            Mistakes++;
            Penalties += penalty;
        }
    }
}
