/*
 * Lets the user drag a window by this handle while keeping it inside a movement area. On drag
 * start, the window is raised and the offset between its local position and the pointer's point in
 * the area's space is stored. Each drag event applies that offset to the new pointer point. The
 * result is then clamped so the window's rectangle stays within the area.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CosmoLift.UI
{
    /// <summary>
    /// Moves a workspace window by dragging its title bar.
    /// </summary>
    public sealed class WindowDragHandle : MonoBehaviour,
        IBeginDragHandler,
        IDragHandler
    {
        [SerializeField]
        private WorkspaceWindow window;

        [SerializeField]
        private RectTransform movementArea;

        [SerializeField]
        private Canvas canvas;

        private Vector2 pointerOffset;

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Raises the window even if the pointer cannot be converted below.
            window.BringToFront();

            if (!TryGetPointerPosition(eventData, out Vector2 pointerPosition))
            {
                return;
            }

            Vector2 windowPosition = window.RectTransform.localPosition;
            // Keeping this offset makes the window move with the pointer rather than snapping its
            // pivot to it.
            pointerOffset = windowPosition - pointerPosition;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!TryGetPointerPosition(eventData, out Vector2 pointerPosition))
            {
                return;
            }

            Vector2 requestedPosition = pointerPosition + pointerOffset;
            window.SetLocalPosition(ClampPosition(requestedPosition));
        }

        private bool TryGetPointerPosition(
            PointerEventData eventData,
            out Vector2 localPosition)
        {
            // A Screen Space Overlay canvas needs a null camera for the conversion; other modes
            // use the canvas's world camera.
            Camera eventCamera =
                canvas.renderMode == RenderMode.ScreenSpaceOverlay
                ? null
                : canvas.worldCamera;

            return RectTransformUtility.ScreenPointToLocalPointInRectangle(
                movementArea,
                eventData.position,
                eventCamera,
                out localPosition);
        }

        private Vector2 ClampPosition(Vector2 position)
        {
            Rect area = movementArea.rect;
            RectTransform windowRect = window.RectTransform;

            // Width times pivot x is the distance from the window's left edge to its pivot;
            // likewise height times pivot y below.
            float halfWidth =
                windowRect.rect.width * windowRect.pivot.x;

            float halfHeight =
                windowRect.rect.height * windowRect.pivot.y;

            // Example: an area from -500 to 500 and a window 200 wide with pivot 0.5 give a range
            // of -400 to 400; with pivot 0 the range is -500 to 300.
            float minimumX = area.xMin + halfWidth;
            float maximumX = area.xMax - windowRect.rect.width
                + halfWidth;

            float minimumY = area.yMin + halfHeight;
            float maximumY = area.yMax - windowRect.rect.height
                + halfHeight;

            // A window larger than the area on this axis has no valid range and is placed at 0 on
            // it.
            if (minimumX > maximumX)
            {
                position.x = 0f;
            }
            else
            {
                position.x = Mathf.Clamp(
                    position.x,
                    minimumX,
                    maximumX);
            }

            if (minimumY > maximumY)
            {
                position.y = 0f;
            }
            else
            {
                position.y = Mathf.Clamp(
                    position.y,
                    minimumY,
                    maximumY);
            }

            return position;
        }
    }
}
