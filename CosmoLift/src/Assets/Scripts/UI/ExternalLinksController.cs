using UnityEngine;

namespace CosmoLift.UI
{
    /// <summary>
    /// Opens external pages from the game UI.
    /// </summary>
    public sealed class ExternalLinksController : MonoBehaviour
    {
        private const string VkCommunityUrl = "https://community.example/studio";

        /// <summary>
        /// Opens the VK community page.
        /// </summary>
        public void OpenVkCommunity()
        {
            // The address is handed to the platform's default handler. The call returns nothing,
            // so a failure is not reported here.
            Application.OpenURL(VkCommunityUrl);
        }
    }
}
