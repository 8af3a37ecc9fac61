/*
 * An ILogPlayer that plays nothing: TryPlayNextMessage always returns null.
 */
namespace Assets.Utils
{
    public class UnusedLogFilePlayer : ILogPlayer
    {
        public UnusedLogFilePlayer()
        {
        }

        public string TryPlayNextMessage()
        {
            return null;
        }
    }
}
