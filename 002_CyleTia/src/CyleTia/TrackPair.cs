namespace CyleTia
{
    using Castle.Serialization;

    /// <summary>
    /// A simple struct for creating and displaying track pairings.
    /// Name is for the group of any size of track pairings.
    /// TrackUID is for a singular track that can be displayed
    /// ModuleName lets the UI override the ModuleModel in Options_RuntimeLibrary.
    /// TrackPairs is the Track UID for a single track, a track combination.
    /// </summary>
    public class TrackPair : iSerializable
    {
        /// <summary>
        /// UID of a single track.
        /// </summary>
        public string TrackUID = string.Empty;
        /// <summary>
        /// Null means no module override.
        /// </summary>
        public string ModuleName = null;
    }
}
