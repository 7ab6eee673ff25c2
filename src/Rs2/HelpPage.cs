namespace Rs2
{
    using UnityEngine;

    /// <summary>
    /// Help of one tutorial category: a prefab of pages shown one at a time, with previous and
    /// next buttons and a page counter. Closing only hides it, so the owner can show it again.
    /// </summary>
    public class HelpPage : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] pages;
        [SerializeField]
        private UILabel pageNumber;
        [SerializeField]
        private GameObject prevButton;
        [SerializeField]
        private GameObject nextButton;

        private int _currentPage;

        public Protocol.TutorialCategory category { get; private set; }

        public void initialize(Protocol.TutorialCategory category, int startPage)
        {
            this.category = category;
            setStartPage(startPage);
        }

        /// <summary>
        /// Shows startPage, counted from 0; a page outside the prefab's pages shows the nearest
        /// one.
        /// </summary>
        public void setStartPage(int startPage)
        {
            showPage(startPage);
        }

        public void gevPrevPage()
        {
            showPage(_currentPage - 1);
        }

        public void gevNextPage()
        {
            showPage(_currentPage + 1);
        }

        public void gevClose()
        {
            base.gameObject.SetActive(false);
        }

        private void showPage(int page)
        {
            int count = pages.Length;
            if (count == 0)
            {
                return;
            }

            _currentPage = Mathf.Clamp(page, 0, count - 1);
            for (int i = 0; i < count; i++)
            {
                pages[i].SetActive(i == _currentPage);
            }

            // For example, the second of five pages reads "2 / 5".
            if (pageNumber != null)
            {
                pageNumber.text = string.Format("{0} / {1}", _currentPage + 1, count);
            }
            if (prevButton != null)
            {
                prevButton.SetActive(_currentPage > 0);
            }
            if (nextButton != null)
            {
                nextButton.SetActive(_currentPage < count - 1);
            }
        }
    }
}
