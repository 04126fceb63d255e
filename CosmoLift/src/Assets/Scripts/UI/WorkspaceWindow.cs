using UnityEngine;

namespace CosmoLift.UI
{
    /// <summary>
    /// A movable window of the junior's workspace.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class WorkspaceWindow : MonoBehaviour
    {
        public RectTransform RectTransform => (RectTransform)transform;

        /// <summary>
        /// Draws this window above the other windows.
        /// </summary>
        public void BringToFront()
        {
            transform.SetAsLastSibling();
        }

        public void SetLocalPosition(Vector2 position)
        {
            RectTransform.localPosition = new Vector3(
                position.x,
                position.y,
                RectTransform.localPosition.z);
        }
    }
}
