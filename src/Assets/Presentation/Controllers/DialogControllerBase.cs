/*
 * Base for dialogs that show and hide by toggling their Canvas and report to a shared layout
 * controller. ShowDialog and Close keep the controller's TopmostDialog in step: a dialog marked
 * ForceOnTop claims that slot when shown and gives it up on close. The device set from outside
 * decides which selection flags the sensor checks read.
 */
using System.Linq;
using Assets.Model;
using UnityEngine;

namespace Assets.Presentation.Controllers
{
    /// <summary>
    /// A dialog is shown and hidden through its Canvas, so a hidden dialog's Update keeps running.
    /// </summary>
    public abstract class DialogControllerBase : MonoBehaviour, IXdkLayoutChild
    {
        public BluetoothLeDevice BluetoothDevice { get; set; }

        public ILayoutController LayoutController { get; set; }

        public bool ForceOnTop { get; set; }

        public bool VisibleUntilExplicitlyClosed { get; set; }

        /// <summary>
        /// Reads and writes Canvas.enabled through a new GetComponent lookup on each access, so the
        /// object must carry a Canvas.
        /// </summary>
        public bool IsEnabled
        {
            get { return GetCanvasComponent().enabled; }
            set { GetCanvasComponent().enabled = value; }
        }

        public Canvas GetCanvasComponent()
        {
            return GetComponent<Canvas>();
        }

        /// <summary>
        /// Dialogs start hidden.
        /// </summary>
        public virtual void Start()
        {
            // An override that skips base.Start leaves the dialog visible from the first frame.
            IsEnabled = false;
        }

        public void ShowDialog()
        {
            IsEnabled = true;
            if (ForceOnTop)
            {
                LayoutController.TopmostDialog = this;
            }
        }

        public virtual void Close()
        {
            IsEnabled = false;
            // Clears the slot only when this dialog holds it, so closing one dialog never removes
            // another dialog's topmost claim.
            if (LayoutController.TopmostDialog == this)
            {
                LayoutController.TopmostDialog = null;
            }
        }

        /// <summary>
        /// The component on the child, at any depth, with that name.
        /// </summary>
        protected T GetComponent<T>(string childName) where T : Component
        {
            // Passing true includes inactive children; with no match the result is null, and with
            // duplicate names the first one found wins.
            return GetComponentsInChildren<T>(true).FirstOrDefault(c => c.name == childName);
        }

        public bool IsAcceleroMeterSelected()
        {
            // Any device that is not an Xdk is treated as an SCD, whose flag comes from a bit of
            // STE configuration byte 4 rather than from a settable property.
            return BluetoothDevice is Xdk ? (BluetoothDevice as Xdk).IsAcceleroMeterSelected : (BluetoothDevice as SCD).IsAcceleroMeterSelected;
        }

        public bool IsMagnetoMeterSelected()
        {
            return BluetoothDevice is Xdk ? (BluetoothDevice as Xdk).IsMagnetoMeterSelected : (BluetoothDevice as SCD).IsMagnetoMeterSelected;
        }
    }
}
