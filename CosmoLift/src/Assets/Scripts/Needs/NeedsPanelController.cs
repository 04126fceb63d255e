using CosmoLift.Economy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CosmoLift.Needs
{
    /// <summary>
    /// Shows the needs on the hub and lets the player choose which to pay tonight.
    /// </summary>
    public sealed class NeedsPanelController : MonoBehaviour
    {
        [Header("Needs")]
        [SerializeField] private TMP_Text[] needTexts;
        [SerializeField] private Button[] needButtons;

        [Header("Payment")]
        [SerializeField] private TMP_Text totalText;
        [SerializeField] private TMP_Text errorText;

        private DailyPaymentPlan paymentPlan;
        private Wallet wallet;

        public void Initialize(DailyPaymentPlan plan, Wallet playerWallet)
        {
            paymentPlan = plan;
            wallet = playerWallet;

            for (int i = 0; i < needButtons.Length; i++)
            {
                NeedState need = paymentPlan.Needs[i];
                needButtons[i].onClick.AddListener(() => ToggleNeed(need));
            }

            Refresh();
        }

        public void Refresh()
        {
            for (int i = 0; i < needTexts.Length; i++)
            {
                NeedState need = paymentPlan.Needs[i];

                needTexts[i].text =
                    $"{need.Definition.DisplayName}: " +
                    $"{need.CurrentCells}/{need.Definition.CellCount}, " +
                    $"цена {need.Definition.DailyCost}" +
                    (need.IsSelectedForPayment ? ", оплатить" : string.Empty);
            }

            totalText.text =
                $"К оплате: {paymentPlan.TotalCost} " +
                $"(жильё {paymentPlan.HousingCost}), " +
                $"баланс: {wallet.Balance}";
        }

        public void ShowError(string message)
        {
            errorText.text = message;
        }

        public void ClearError()
        {
            errorText.text = string.Empty;
        }

        private void ToggleNeed(NeedState need)
        {
            need.IsSelectedForPayment = !need.IsSelectedForPayment;
            Refresh();
        }
    }
}
