namespace Assets.Model
{
    /// <summary>
    /// Progress of the download of the board's log.
    /// </summary>
    public class LogFileTransfer
    {
        public FileDownloadStatus Status { get; set; }

        public int NumberOfPackets { get; set; }

        public int CurrentPacketNumber { get; set; }

        /// <summary>
        /// The .bin file the packets are saved to.
        /// </summary>
        public string FileName { get; set; }
    }
}
