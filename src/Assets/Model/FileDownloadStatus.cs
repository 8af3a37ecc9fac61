/*
 * Four download states, from Idle to Error, stored as bytes 0 to 3.
 */
namespace Assets.Model
{
    public enum FileDownloadStatus : byte
    {
        Idle, Ongoing, Finished, Error
    }
}
