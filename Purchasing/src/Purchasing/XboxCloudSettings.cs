namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Settings that can be configured for purchase validation.
    /// </summary>
    public partial class XboxCloudSettings : ScriptableObject
    {
        /// <summary>
        /// Returns whether or not Xbox Cloud for Receipt Validation is enabled.
        /// </summary>
        public bool EnablePurchaseValidation => m_EnablePurchaseValidation;

        /// <summary>
        /// Returns CloudCode module name.
        /// </summary>
        public string CloudCodeModuleName => m_CloudCodeModuleName;

        /// <summary>
        /// Returns name of function to invoke to retrieve an XBL Service Ticket.
        /// </summary>
        public string ServiceTicketFunctionName => m_ServiceTicketFunctionName;

        /// <summary>
        /// Returns name of function to invoke for validating that a purchase was made with the currently signed-in Microsoft account.
        /// </summary>
        public string ValidatePurchaseFunctionName => m_ValidatePurchaseFunctionName;
    }
}
