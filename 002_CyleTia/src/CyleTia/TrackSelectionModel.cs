namespace CyleTia
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Model for track selection information. This enables the user to select 
    /// which track to be used for the session.
    /// </summary>
    public class TrackSelectionModel
    {
        /// <summary>
        /// Whether to show the back button.
        /// </summary>
        public bool ShowBackButton;

        /// <summary>
        /// Holds the list of different track groups. 
        /// </summary>
        private List<TrackGroup> _trackList = new List<TrackGroup>();

        /// <summary>
        /// Holds the list of different track groups. 
        /// </summary>
        public List<TrackGroup> trackList
        {
            get
            {
                return _trackList;
            }
            set
            {
                _trackList = value;
            }
        }

        /// <summary>
        /// Defaults to allowing the student to set the track.
        /// </summary>
        public bool allowStudentSet = true;

        /// <summary>
        /// The current selected track group. 
        /// </summary>
        private TrackGroup currentTrackGroup;

        /// <summary>
        /// The current selected track group. 
        /// </summary>
        public TrackGroup CurrentTrackGroup { get { return this.currentTrackGroup; } set { this.currentTrackGroup = value; } }

   }
}
