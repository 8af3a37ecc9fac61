/*
 * Launches the app against an Xdk board and walks the start screens: the EULA, the introduction
 * help, paged help topics, the disconnect dialog, the imprint and toasts. A second App built on
 * the first one's data folder checks which choices survive a relaunch.
 */
using System.Linq;
using Assets.Model;
using Assets.Presentation.Controllers;
using Assets.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void EulaStaysUntilAcceptedAfterScrollingAndOnlyThenTheBoardIsLookedFor()
        {
            using (var app = new App("Xdk"))
            {
                Assert.Contains("EulaText", app.Screen);
                // Before the text is scrolled, accepting is refused and the board search does not
                // start, even after 30 frames.
                Assert.Contains("AcceptButton can't be pressed now.", app.Run("EulaController.OnAcceptButtonClick", "frames 30"));
                Assert.Equal(BluetoothLeDeviceState.ShowInitialScreen, app.Device.BluetoothState);

                // Scrolling only halfway leaves the accept button disabled, and the scrollbar has
                // to reach 0 first.
                app.Run("set Scrollbar Vertical 0.5");
                Assert.False(GameObject.Find("AcceptButton").GetComponent<Button>().interactable);
                app.Run("set Scrollbar Vertical 0", "EulaController.OnAcceptButtonClick");
                Assert.False(app.Get<EulaController>().IsEnabled);
                Assert.Equal(BluetoothLeDeviceState.Connecting, app.Device.BluetoothState);

                // Built on the same data folder, the relaunched app skips the EULA and leaves the
                // initial screen, so the acceptance persists across launches.
                var relaunched = new App("Xdk", app.Data);
                Assert.DoesNotContain("EulaText", relaunched.Screen);
                Assert.NotEqual(BluetoothLeDeviceState.ShowInitialScreen, relaunched.Device.BluetoothState);
            }
        }

        [Fact]
        public void IntroductionHelpIsShownUntilDontShowAgainIsTicked()
        {
            using (var app = new App("Xdk"))
            {
                Assert.Contains("[01_Start_Welcome]", app.Screen);
                app.Run("set DontShowAgainToggle on");
                // Ticking the toggle stores 1 under DontShowAgain in PlayerPrefs, and the
                // relaunched app then starts with help disabled.
                Assert.Equal(1, PlayerPrefs.GetInt("DontShowAgain"));

                var relaunched = new App("Xdk", app.Data);
                Assert.False(relaunched.Get<HelpController>().IsEnabled);
            }
        }

        [Fact]
        public void HelpPagesStepThroughTheTopicAndCloseRemovesTheirDots()
        {
            using (var app = new App("Xdk"))
            {
                // The start-up help is closed before the View topic is opened, and that topic
                // builds five pagination dots.
                app.Run("HelpController.Close", "HelpController.ShowHelp View");
                var pagination = GameObject.Find("PaginationPanel").transform;
                Assert.Equal(5, pagination.Cast<Transform>().Count());
                var screen = app.Screen;
                Assert.Contains("[13_View_Streaming]", screen);
                // The first page offers no Previous button and, outside the introduction, no
                // DontShowAgain toggle.
                Assert.DoesNotContain("PreviousButton", screen);
                Assert.DoesNotContain("DontShowAgainToggle", screen);

                // After three Next clicks the Next button is gone and a further click is refused.
                // Previous then steps back one page.
                app.Run("HelpController.OnNextButtonClick", "HelpController.OnNextButtonClick", "HelpController.OnNextButtonClick");
                screen = app.Screen;
                Assert.Contains("[12_View_Reset]", screen);
                Assert.DoesNotContain("NextButton", screen);
                Assert.Contains("NextButton can't be pressed now.", app.Run("HelpController.OnNextButtonClick"));
                app.Run("HelpController.OnPreviousButtonClick");
                Assert.Contains("[11_View_Logging]", app.Screen);

                app.Run("HelpController.Close");
                // Closing removes every pagination dot as well as disabling the help controller.
                Assert.Empty(pagination.Cast<Transform>());
                Assert.False(app.Get<HelpController>().IsEnabled);
            }
        }

        [Fact]
        public void DisconnectDialogOpensOnlyWhileConnectedAndClosesWhenBluetoothGoesOff()
        {
            using (var app = new App("Xdk"))
            {
                var dialog = app.Get<DisconnectController>();
                // Asking for the disconnect screen before connecting has no effect.
                app.Run("DisconnectController.OnShowDisconnectScreen");
                Assert.False(dialog.IsEnabled);

                app.Connect().Run("DisconnectController.OnShowDisconnectScreen");
                Assert.True(dialog.IsEnabled);

                // Losing Bluetooth moves the device to Off and closes the open dialog.
                app.Run("bluetooth off");
                Assert.Equal(BluetoothLeDeviceState.Off, app.Device.BluetoothState);
                Assert.False(dialog.IsEnabled);
            }
        }

        [Fact]
        public void ImprintTogglesAndAppendsTheAcknowledgementsOnce()
        {
            using (var app = new App("Xdk"))
            {
                var text = GameObject.Find("ImprintText").GetComponent<Text>();
                app.Run("ImprintController.OnShowImpressum");
                Assert.True(app.Get<ImprintController>().IsEnabled);
                Assert.Contains("<size=24>Acknowledgments:</size>", text.text);
                app.Run("ImprintController.OnShowImpressum");
                Assert.False(app.Get<ImprintController>().IsEnabled);
                // Opening, closing and opening again must leave exactly one Acknowledgments
                // heading. Splitting on it and skipping the first piece counts its occurrences.
                app.Run("ImprintController.OnShowImpressum");
                Assert.Single(text.text.Split("Acknowledgments").Skip(1));
            }
        }

        [Fact]
        public void ToastIsDrawnForItsSecondsThenGone()
        {
            using (var app = new App("Xdk"))
            {
                ToastMessage.ShowToast("Saved", 3);
                // A three-second toast is expected to be still drawn after 25 frames and gone
                // after 35.
                Assert.Contains("Toast: Saved", app.Run("frames 25", "show"));
                Assert.DoesNotContain("Toast:", app.Run("frames 10", "show"));

                ToastMessage.ShowToast("Sent", 2);
                app.Run("frames 10");
                // A toast shown over an earlier one is timed from its own start, so 35 frames
                // after Sent, Mailed is still drawn.
                ToastMessage.ShowToast("Mailed", 3);
                Assert.Contains("Toast: Mailed", app.Run("frames 25", "show"));
            }
        }
    }
}
