using Assets.Model;
using UnityEngine;

namespace Assets.Presentation.Controllers
{
    /// <summary>
    /// Views laid out by an ILayoutController. Each holds the device and the controller that shows
    /// it.
    /// </summary>
    public interface IXdkLayoutChild
    {
        BluetoothLeDevice BluetoothDevice { get; set; }
        Canvas GetCanvasComponent();

        ILayoutController LayoutController { get; set; }

        bool IsEnabled { get; set; }

        /// <summary>
        /// Whether the view should be displayed on top of all other views
        /// </summary>
        bool ForceOnTop { get; set; }

        /// <summary>
        /// Whether the view should remain visible unless explicitly hidden
        /// </summary>
        bool VisibleUntilExplicitlyClosed { get; set; }

        void Close();
    }
}
