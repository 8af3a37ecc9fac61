/*
 * Five help topics, from Introduction to Settings, with values 0 to 4.
 */
namespace Assets.Presentation.Controllers
{
    public enum HelpOption
    {
        Introduction,
        Disconnect,
        View,
        Diagram,
        Settings
    }
}
