/*
 * Shows and hides the elevator panel window, using the open button's interactable flag as the
 * gate: Open does nothing while the button is disabled, and turning availability off also closes
 * the window. Awake starts both hidden and disabled, so the panel cannot open until
 * SetAvailable(true) is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CosmoLift.Elevator
{
    /// <summary>
    /// Controls the elevator panel window.
    /// </summary>
    public sealed class ElevatorPanelController : MonoBehaviour
    {
        [SerializeField]
        private GameObject panel;

        [SerializeField]
        private Button openPanelButton;

        public bool IsOpen => panel.activeSelf;

        private void Awake()
        {
            panel.SetActive(false);
            SetAvailable(false);
        }

        public void Open()
        {
            if (!openPanelButton.interactable)
            {
                return;
            }

            panel.SetActive(true);
        }

        public void Close()
        {
            panel.SetActive(false);
        }

        public void SetAvailable(bool isAvailable)
        {
            openPanelButton.interactable = isAvailable;

            if (!isAvailable)
            {
                Close();
            }
        }
    }
}
