/*
 * Contract for any object asked to refresh its status on demand.
 */
namespace Assets.Presentation.Controllers
{
    public interface IUpdateController
    {
        void UpdateStatus();
    }
}
