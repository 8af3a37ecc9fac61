/*
 * Shows the license dialog, enables Accept only after the text has been scrolled to its end, and
 * records acceptance in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers
{
    public class EulaController : DialogControllerBase
    {

        /// <summary>
        /// Returns without calling base.Start, so none of the base class's start-up work runs for
        /// this dialog.
        /// </summary>
        public override void Start()
        {
            return;
        }

        public void ShowEula()
        {
            this.ShowDialog();

            Scrollbar verticalScrollBar = GameObject.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
            if (verticalScrollBar != null)
            {
                // With a bottom-to-top scrollbar, 1 is the top, so the text starts at its
                // beginning.
                verticalScrollBar.value = 1f;
            }

            VisibleUntilExplicitlyClosed = true;
        }

        public void OnVerticalScrollBarValueChanged(Scrollbar scrollBar)
        {
            // Only an exact 0, the far end of the scroll range, enables Accept. Scrolling back up
            // does not disable it again.
            if (scrollBar.value == 0f)
            {
                Button acceptButton = GameObject.Find("AcceptButton").GetComponent<Button>();
                if (acceptButton != null)
                {
                    acceptButton.interactable = true;
                }
            }
        }

        public void OnAcceptButtonClick()
        {
            PlayerPrefs.SetInt("EulaResult", 1);
            this.Close();
        }
    }
}
