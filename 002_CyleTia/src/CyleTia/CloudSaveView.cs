using Castle;


namespace CyleTia
{
    /// <summary>
    /// Cloud-save status screen with a status message, a retry button, a skip button and the
    /// GarriRex window.
    /// </summary>
    public class CloudSaveView
    {

        protected cuiWindow topWindow;

        cuiLabel saveRequestStatusLabel = null;
        public cuiButton retryButton = null;
        cuiWindow garriRex = null;
        public cuiButton skipButton = null;
      
        public CloudSaveView()
        {

            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();

            reader.loadFromResource(layoutPath);
            topWindow = reader.getTopWindow(); ;


            saveRequestStatusLabel = topWindow.getWindowByName("StatusMessage") as cuiLabel;

            retryButton = topWindow.getWindowByName("RetryButton") as cuiButton;
            garriRex = topWindow.getWindowByName("GarriRex");

            skipButton = topWindow.getWindowByName("SkipButton") as cuiButton;


        }

        public virtual void Dispose()
        {
            topWindow.destroy();
        }
        public cuiWindow TopWindow { get { return topWindow; } }
        public string layoutPath { get { return "BookEditor_SharedAssets/Resources/StandardLayouts/CloudSavingView.xml"; } }

        public string SaveRequestStatus { set { saveRequestStatusLabel.Text.RawValue = value; } }

        /// <summary>
        /// Retry and GarriRex are mutually exclusive: showing one hides the other.
        /// </summary>
        public bool ShowRetryButton
        {
            set
            {
                retryButton.Show = value;
                garriRex.Show = !value;
              
            }
        }
    }
}
