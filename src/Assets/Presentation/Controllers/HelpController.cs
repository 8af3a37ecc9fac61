/*
 * Runs a paged help dialog. ShowHelp picks a topic from HelpData, loads the help sprites once, and
 * builds one pagination dot per page plus an active-dot clone whose sprite marks the current page,
 * then shows page 0. The Next and Previous handlers first reset the dot being left, then move
 * _currentIndex, swap the main image, highlight the new dot and show or hide the buttons. Close
 * clears the ShowHelp flag on a Model.Xdk device and destroys the dots, so ShowHelp must have run
 * before Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers
{
    public class HelpController : DialogControllerBase
    {
        /// <summary>
        /// Hidden by UpdateButtonStates on the last page. OnNextButtonClick has no bound check of
        /// its own, so hiding this button is what keeps _currentIndex in range.
        /// </summary>
        public Button _NextButton;
        public Button _PreviousButton;
        private List<Image> _helpImages;
        private List<Image> _navigationImages;
        /// <summary>
        /// Loaded once in ShowHelp and kept for later topics. Pages are found in it by matching a
        /// substring of the sprite name.
        /// </summary>
        private List<Sprite> _helpSprites;
        private HelpOption _currentHelpOption;
        /// <summary>
        /// Clone of the active-dot template. Only its sprite is used: it is copied onto whichever
        /// dot marks the current page.
        /// </summary>
        private Image _NavigationActiveImage;
        /// <summary>
        /// Horizontal spacing, in local units, between the centres of neighbouring pagination dots.
        /// </summary>
        private const int DISTANCE_BETWEEN_CENTERS = 48;
        /// <summary>
        /// Index into both HelpData[_currentHelpOption] and _navigationImages, which hold the same
        /// number of entries.
        /// </summary>
        private int _currentIndex;

        /// <summary>
        /// Each topic's list gives its page order, so View shows 13 before 11. Entries are
        /// substrings matched against sprite names, and one page can belong to two topics, as
        /// 04_Settings does.
        /// </summary>
        private Dictionary<HelpOption, List<string>> HelpData = new Dictionary<HelpOption, List<string>>
        {
            {HelpOption.Introduction, new List<string> {"01_Start_Welcome",
                               "02_Start_Search",
                               "03_Start_Scanning",
                               "04_Settings",                                                              
                               "06_MainNavigation_Disconnect",
                               "07_MainNavigation_Settings",
                               "08_MainNavigation_View",
                               "09_MainNavigation_Diagramm",
                               "10_View_Help" } },
            {HelpOption.Disconnect, new List<string> {"05_Disconnect"} },
            {HelpOption.View, new List<string> {"13_View_Streaming",
                                                "15_View_SensorIcons",
                                                "11_View_Logging",
                                                "12_View_Reset"} },
            {HelpOption.Diagram, new List<string> {"16_Diagramm_Refresh",
                                                    "17_Diagramm_EnableScrolling",
                                                    "19_Diagramm_Lens",
                                                    "18_Diagramm_Play",
                                                    "20_Diagramm_Sensors"} },
            {HelpOption.Settings, new List<string> {"04_Settings"} }
        };

        /// <summary>
        /// Overrides Start without calling the base, so nothing is built when Unity starts the
        /// component; ShowHelp does all the set-up.
        /// </summary>
        public override void Start()
        {
        }

        public void OnNextButtonClick()
        {
            // Must run before the index changes so that it resets the dot of the page being left;
            // the same order holds in OnPreviousButtonClick.
            UpdatePreviousNavigationImage();
            _currentIndex++;
            UpdateHelpImage();
            UpdateButtonStates();
        }

        public void OnPreviousButtonClick()
        {
            UpdatePreviousNavigationImage();
            _currentIndex--;
            UpdateHelpImage();
            UpdateButtonStates();
        }

        public override void Close()
        {
            if (BluetoothDevice is Model.Xdk)
            {
                (BluetoothDevice as Model.Xdk).ShowHelp = false;
            }

            DestroyImageObjects();

            base.Close();
        }

        public void ShowHelp(HelpOption helpOption)
        {
            ForceOnTop = true;

            if (BluetoothDevice is Model.Xdk)
            {
                (BluetoothDevice as Model.Xdk).ShowHelp = true;
            }

            if (_helpSprites == null)
            {
                _helpSprites = Resources.LoadAll<Sprite>("Sprites/Help_Screens").ToList();
            }

            _currentHelpOption = helpOption;
            _currentIndex = 0;

            ShowDialog();
            // The dots must exist before UpdateHelpImage indexes _navigationImages and reads
            // _NavigationActiveImage.
            GenerateNavigationSprites();

            UpdateHelpImage();
            UpdateButtonStates();

            VisibleUntilExplicitlyClosed = true;
        }

        public void OnDontShowAgainToggle(Toggle toggle)
        {
            // Convert.ToInt32 stores 1 when the toggle is checked and 0 when it is cleared.
            PlayerPrefs.SetInt("DontShowAgain", Convert.ToInt32(toggle.isOn));
        }

        private void UpdatePreviousNavigationImage()
        {
            // Every dot except the current one still carries the inactive sprite, so the first
            // such dot supplies it. With a single page there is no other dot and the current dot
            // is left as it is.
            var imageToUpdate = _navigationImages.FirstOrDefault(a => a != _navigationImages[_currentIndex]);

            if (imageToUpdate != null)
            {
                _navigationImages[_currentIndex].sprite = imageToUpdate.sprite;
            }
        }

        private void UpdateHelpImage()
        {
            DisplayDontShowAgainToggle();

            // Update Main Image
            var imageObjectTransform = transform.Find("ImageToShow");
            var imageComponent = imageObjectTransform.GetComponent<Image>();
            // Picks the first loaded sprite whose name contains the page key. If none matches,
            // FirstOrDefault yields null and the image is cleared.
            imageComponent.sprite = _helpSprites.FirstOrDefault(a => a.name.Contains(HelpData[_currentHelpOption][_currentIndex]));

            // Update Navigation Indicator
            _navigationImages[_currentIndex].sprite = _NavigationActiveImage.sprite;
        }

        private void DisplayDontShowAgainToggle()
        {
            var dontShowAgainToggle = transform.Find("DontShowAgainToggle");

            if (dontShowAgainToggle != null)
            {
                // Shown only on the first Introduction page, and hidden on every other page and
                // topic.
                dontShowAgainToggle.gameObject.SetActive(_currentHelpOption == HelpOption.Introduction && _currentIndex == 0);
            }
        }

        private void GenerateNavigationSprites()
        {
            _navigationImages = new List<Image>();

            // Instantiate NavigationImage for the other sprites
            var parent = transform.Find("NavigationAreaPanel/PaginationPanel");
            for (var i = 0; i < HelpData[_currentHelpOption].Count; i++)
            {
                var imageReference = transform.Find("NavigationAreaPanel/NavigationDotImage");
                var image = Instantiate(imageReference).GetComponent<Image>();
                image.gameObject.SetActive(true);
                image.enabled = true;

                image.transform.SetParent(parent.transform);
                // The dots are centred: 9 pages give -192..192, 4 pages -72..72.
                image.rectTransform.localPosition = new Vector2((i - (HelpData[_currentHelpOption].Count - 1) / 2f) * DISTANCE_BETWEEN_CENTERS, 0);

                _navigationImages.Add(image);
            }

            // Instantiate ActiveNavigationImage
            var imageActiveRef = transform.Find("NavigationAreaPanel/NavigationActiveDotImage");
            var imageActive = Instantiate(imageActiveRef).GetComponent<Image>();
            imageActive.gameObject.SetActive(true);
            imageActive.enabled = true;

            imageActive.transform.SetParent(parent.transform);
            _NavigationActiveImage = imageActive;
        }

        private void UpdateButtonStates()
        {
            // For Introduction's nine pages, Next hides at index 8. A one-page topic such as
            // Settings hides both buttons.
            _NextButton.gameObject.SetActive(_currentIndex < HelpData[_currentHelpOption].Count - 1);
            _PreviousButton.gameObject.SetActive(_currentIndex > 0);
        }

        private void DestroyImageObjects()
        {
            // Destroying the clones lets the next ShowHelp build a fresh row sized for its own
            // topic.
            foreach (var img in _navigationImages)
            {
                Destroy(img.gameObject);
            }

            Destroy(_NavigationActiveImage.gameObject);
        }
    }
}
