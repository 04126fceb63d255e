using UnityEngine;

namespace CosmoLift.UI
{
    /// <summary>
    /// Closes the application from a UI Button.
    /// </summary>
    public sealed class QuitGameButton : MonoBehaviour
    {
        /// <summary>
        /// Exits the built application.
        /// </summary>
        public void QuitGame()
        {
            // Ignored in the Unity Editor's Play mode; it only closes a built player.
            Application.Quit();
        }
    }
}
