using System.Collections.Generic;
using System.Linq;
using CosmoLift.Economy;

namespace CosmoLift.Needs
{
    /// <summary>
    /// Computes and commits the nightly payment for housing and the chosen needs.
    /// </summary>
    public sealed class DailyPaymentPlan
    {
        private readonly NeedState[] needs;

        public DailyPaymentPlan(NeedDefinition[] definitions, int housingCost)
        {
            needs = definitions
                .Select(definition => new NeedState(definition))
                .ToArray();

            HousingCost = housingCost;
        }

        public IReadOnlyList<NeedState> Needs => needs;
        public int HousingCost { get; }

        /// <summary>
        /// Housing plus every need chosen for payment.
        /// </summary>
        public int TotalCost => HousingCost + needs
            .Where(need => need.IsSelectedForPayment)
            .Sum(need => need.Definition.DailyCost);

        /// <summary>
        /// The first need without cells, or null.
        /// </summary>
        public NeedState FatalNeed => needs
            .FirstOrDefault(need => need.CurrentCells <= 0);

        /// <summary>
        /// Pays the night and advances every need; changes nothing when the wallet cannot pay.
        /// </summary>
        public bool TryCommitDay(Wallet wallet)
        {
            if (!wallet.TrySpend(TotalCost))
            {
                return false;
            }

            foreach (NeedState need in needs)
            {
                need.PassNight();
            }

            return true;
        }
    }
}
