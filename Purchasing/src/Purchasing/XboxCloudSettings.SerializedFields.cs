namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Serialized values of the purchase validation settings, filled from the settings asset.
    /// </summary>
    public partial class XboxCloudSettings
    {
        [SerializeField]
        private bool m_EnablePurchaseValidation;

        [SerializeField]
        private string m_CloudCodeModuleName;

        [SerializeField]
        private string m_ServiceTicketFunctionName;

        [SerializeField]
        private string m_ValidatePurchaseFunctionName;
    }
}
