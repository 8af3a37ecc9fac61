/*
 * Source of logged messages, handed out one at a time.
 */
namespace Assets.Utils
{
    public interface ILogPlayer
    {
        string TryPlayNextMessage();
    }
}
