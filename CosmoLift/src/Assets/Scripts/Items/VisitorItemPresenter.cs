using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CosmoLift.Items
{
    /// <summary>
    /// Shows the item a visitor offers until the junior hands it back.
    /// </summary>
    public sealed class VisitorItemPresenter : MonoBehaviour
    {
        [SerializeField] private GameObject itemPanel;
        [SerializeField] private TMP_Text itemNameText;
        [SerializeField] private TMP_Text itemDescriptionText;
        [SerializeField] private Image itemImage;
        [SerializeField] private Button returnButton;

        /// <summary>
        /// True from Show until the item is handed back.
        /// </summary>
        public bool IsWaitingForReturn { get; private set; }

        private void Awake()
        {
            returnButton.onClick.AddListener(Hide);
        }

        private void OnDestroy()
        {
            returnButton.onClick.RemoveListener(Hide);
        }

        public void Show(ItemDefinition item)
        {
            if (item == null)
            {
                Hide();
                return;
            }

            itemNameText.text = item.DisplayName;
            itemDescriptionText.text = item.Description;
            itemImage.sprite = item.Sprite;
            itemPanel.SetActive(true);
            IsWaitingForReturn = true;
        }

        /// <summary>
        /// Hides the item; the return button hands it back this way.
        /// </summary>
        public void Hide()
        {
            IsWaitingForReturn = false;
            itemPanel.SetActive(false);
        }
    }
}
