namespace CyleTia
{
    using Castle.Serialization;
    using System.Collections.Generic;

    /// <summary>
    /// A simple struct for creating and displaying track pairings.
    /// Name is for the group of any size of track pairings.
    /// TrackUID is for a singular track that can be displayed
    /// ModuleName lets the UI override the ModuleModel in Options_RuntimeLibrary.
    /// TrackPairs is the Track UID for a single track, a track combination.
    /// </summary>
    public class TrackGroup : iSerializable
    {
        /// <summary>
        /// Group name shown for selection.
        /// </summary>
        public string Name = string.Empty;
        public string Production_RubricVersionID = string.Empty;
        public string Staging_RubricVersionID = string.Empty;
        /// <summary>
        /// Defaults to visible.
        /// </summary>
        public bool Visible = true;
        /// <summary>
        /// Each pair names one track, optionally with a module override.
        /// </summary>
        public List<TrackPair> TrackPairs = new List<TrackPair>();
    }
}
