namespace Assets.Model
{
    public enum ModeSelection : byte
    {
        /// <summary>
        /// A default ModeSelection is 0, which is ShortTemExperiment, not DeviceNotStarted.
        /// </summary>
        DeviceNotStarted = 255,
        //Combined short & long term
        ShortTemExperiment = 0
    }
}
