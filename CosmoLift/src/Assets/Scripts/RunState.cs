/*
 * Tracks the current day, kept between 1 and LastDay, and the wallet for one run.
 */
using System;
using CosmoLift.Economy;

namespace CosmoLift
{
    /// <summary>
    /// Stores persistent state of the junior's current seven-day attempt.
    /// </summary>
    public sealed class RunState
    {
        public const int LastDay = 7;

        public int CurrentDay { get; private set; }
        public Wallet Wallet { get; }
        public bool IsLastDay => CurrentDay >= LastDay;

        public RunState(int startingBalance) : this(1, startingBalance)
        {
        }

        /// <summary>
        /// Clamps the inputs: day 0 becomes 1, day 9 becomes 7, and a balance of -5 becomes 0.
        /// </summary>
        public RunState(int currentDay, int balance)
        {
            CurrentDay = Math.Max(1, Math.Min(LastDay, currentDay));
            Wallet = new Wallet(Math.Max(0, balance));
        }

        public void ApplyShiftEarnings(int earnings)
        {
            Wallet.ApplyChange(earnings);
        }

        /// <summary>
        /// Once LastDay is reached, returns false and leaves the day unchanged.
        /// </summary>
        public bool TryAdvanceDay()
        {
            if (IsLastDay)
            {
                return false;
            }

            CurrentDay++;
            return true;
        }
    }
}
