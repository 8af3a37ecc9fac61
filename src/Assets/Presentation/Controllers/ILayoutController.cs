/*
 * Shows layout children by type and holds the topmost dialog.
 */
namespace Assets.Presentation.Controllers
{
    public interface ILayoutController
    {
        IXdkLayoutChild TopmostDialog { get; set; }

        void Show<T>() where T : class, IXdkLayoutChild;
    }
}
