using System;

namespace CosmoLift.Economy
{
    /// <summary>
    /// Stores the player's current balance.
    /// </summary>
    public sealed class Wallet
    {
        /// <summary>
        /// Only ApplyChange and TrySpend change the balance, and no lower bound is enforced here.
        /// </summary>
        public int Balance { get; private set; }

        /// <summary>
        /// Creates a wallet.
        /// </summary>
        public Wallet(int startingBalance)
        {
            Balance = startingBalance;
        }

        /// <summary>
        /// Applies a signed balance change.
        /// </summary>
        public void ApplyChange(int amount)
        {
            // Unlike TrySpend, nothing is checked here, so a negative amount can take the balance
            // below zero.
            Balance += amount;
        }

        /// <summary>
        /// Removes money when the balance is sufficient.
        /// </summary>
        public bool TrySpend(int amount)
        {
            if (amount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(amount));
            }

            // A refused spend returns false and leaves the balance untouched. Spending exactly the
            // balance is allowed and leaves zero.
            if (Balance < amount)
            {
                return false;
            }

            Balance -= amount;
            return true;
        }
    }
}
