/*
 * Shows one entry at a time from a serialized array of page definitions, with previous and next
 * buttons that stop at both ends. ShowPage is the single render path. It clamps the index, fills
 * the title, body, page number and illustration, and updates the buttons. It falls back to
 * placeholder text for an empty array or a null entry. Page-turn and chapter-turn sounds come from
 * the AudioManager singleton when it exists.
 */
using CosmoLift.Audio;
using CosmoLift.Handbook;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CosmoLift.UI
{
    /// <summary>
    /// Displays pages from a predefined collection.
    /// </summary>
    public sealed class HandbookController : MonoBehaviour
    {
        [Header("Content")]
        [SerializeField]
        private HandbookPageDefinition[] pages;

        [Header("Text")]
        [SerializeField]
        private TMP_Text titleText;

        [SerializeField]
        private TMP_Text bodyText;

        [SerializeField]
        private TMP_Text pageNumberText;

        [Header("Illustration")]
        [SerializeField]
        private Image illustrationImage;

        [Header("Navigation")]
        [SerializeField]
        private Button previousButton;

        [SerializeField]
        private Button nextButton;

        private int currentPageIndex;
        /// <summary>
        /// Set only after Start, so the first OnEnable, which Unity runs before Start, plays no
        /// chapter sound; each later re-enable does.
        /// </summary>
        private bool isInitialized;

        private void Start()
        {
            ShowPage(0);
            isInitialized = true;
        }

        private void OnEnable()
        {
            if (!isInitialized)
            {
                return;
            }

            AudioManager.Instance?.PlaySfx(
                AudioCue.HandbookChapterTurn);
        }

        /// <summary>
        /// Shows the previous available page.
        /// </summary>
        public void ShowPreviousPage()
        {
            ChangePage(-1);
        }

        /// <summary>
        /// Shows the next available page.
        /// </summary>
        public void ShowNextPage()
        {
            ChangePage(1);
        }

        private void ChangePage(int direction)
        {
            if (!HasPages())
            {
                return;
            }

            // Clamping keeps the step inside the array: with 3 pages, Next at index 2 stays at 2
            // and Previous at 0 stays at 0, so the check below returns without a sound.
            int newPageIndex = Mathf.Clamp(
                currentPageIndex + direction,
                0,
                pages.Length - 1);

            if (newPageIndex == currentPageIndex)
            {
                return;
            }

            AudioManager.Instance?.PlaySfx(
                AudioCue.HandbookPageTurn);

            ShowPage(newPageIndex);
        }

        private void ShowPage(int pageIndex)
        {
            if (!HasPages())
            {
                ShowEmptyState();
                return;
            }

            // Clamped again so any caller's index is safe; Start passes 0.
            currentPageIndex = Mathf.Clamp(
                pageIndex,
                0,
                pages.Length - 1);

            HandbookPageDefinition page = pages[currentPageIndex];

            // A null entry still counts toward the page total and keeps navigation working, so the
            // reader can step past it.
            if (page == null)
            {
                ShowMissingPage();
                UpdateNavigation();
                return;
            }

            titleText.text = page.Title;
            bodyText.text = page.Description;
            // Displayed numbers are 1-based: index 0 of 4 pages shows "1 / 4".
            pageNumberText.text =
                (currentPageIndex + 1) + " / " + pages.Length;

            ShowIllustration(page.Illustration);
            UpdateNavigation();
        }

        private bool HasPages()
        {
            return pages != null && pages.Length > 0;
        }

        private void ShowIllustration(Sprite illustration)
        {
            if (illustrationImage == null)
            {
                return;
            }

            illustrationImage.sprite = illustration;
            // A missing sprite hides the image object instead of showing an empty image.
            illustrationImage.gameObject.SetActive(
                illustration != null);
        }

        private void UpdateNavigation()
        {
            // With a single page, both buttons are disabled.
            previousButton.interactable = currentPageIndex > 0;
            nextButton.interactable =
                currentPageIndex < pages.Length - 1;
        }

        /// <summary>
        /// Only reached when the array is null or empty; both buttons are disabled because there is
        /// nowhere to go.
        /// </summary>
        private void ShowEmptyState()
        {
            titleText.text = "Справочник";
            bodyText.text = "Страницы справочника не назначены.";
            pageNumberText.text = "0 / 0";
            previousButton.interactable = false;
            nextButton.interactable = false;
            ShowIllustration(null);
        }

        private void ShowMissingPage()
        {
            titleText.text = "Страница не назначена";
            bodyText.text =
                "Добавьте страницу в массив Pages.";
            pageNumberText.text =
                (currentPageIndex + 1) + " / " + pages.Length;
            ShowIllustration(null);
        }
    }
}
