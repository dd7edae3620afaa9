/*
 * Loads the shared fonts and a layout, then wires three buttons to a continue-or-start-over
 * choice. Continue sets its own text to "Loading..." and raises onContinueCaseRequest on the
 * window manager's next frame update. Starting over takes two clicks. The first button only
 * reveals a warning and a confirm button, and the confirm button raises onStartOverCaseRequest the
 * same deferred way. Reset puts back the Continue text after a load.
 */
using Castle;

namespace CyleTia
{
    public class ContinueCaseView
    {

        protected cuiWindow topWindow;

        protected cuiButton continueButton;
        protected cuiButton startOverFirstButton;

        protected cuiButton startOverButton;
        protected cuiWindow startOverWarning;

        public delegate void ContinueCaseViewEvent(ContinueCaseView sender);
        public event ContinueCaseViewEvent onContinueCaseRequest;

        public event ContinueCaseViewEvent onStartOverCaseRequest;
        public ContinueCaseView()
        {

            dtManager.loadSourceFromResource("Fonts/SharedAssets_Fonts.xml");
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();

            reader.loadFromResource(layoutPath);
            topWindow = reader.getTopWindow(); ;


            continueButton = (cuiButton)topWindow.getWindowByName("ContinueButton");
            continueButton.onClickDelegate += ContinueCase;

            startOverFirstButton = (cuiButton)topWindow.getWindowByName("StartOverFirstButton");
            startOverFirstButton.onClickDelegate += OnStartOverFirst;

            startOverWarning = topWindow.getWindowByName("StartOverMoreInfo");
            
            startOverButton = (cuiButton)topWindow.getWindowByName("StartOverButton");
            startOverButton.onClickDelegate += StartOverCase;

        }

        public string layoutPath { get { return "BookEditor_SharedAssets/Resources/StandardLayouts/ContinueCaseView.xml"; } }

        /// <summary>
        /// First step of starting over. It swaps the first button for the warning and the real
        /// start-over button, so no event is raised until a second, deliberate click.
        /// </summary>
        private void OnStartOverFirst(cuiButton sender)
        {
            startOverFirstButton.Show = false;
            startOverWarning.Show = true;
            startOverButton.Show = true;
        }

        public virtual void Dispose()
        {
            topWindow.destroy();
        }


        /// <summary>
        /// The text changes at once, but listeners run only on a later frame through
        /// OnNextFrameUpdate. The null check happens at that time, so a handler subscribed after
        /// the click still gets the call.
        /// </summary>
        protected void ContinueCase(cuiButton sender)
        {
            sender.Text.RawValue = "Loading...";
           


            TopWindow.WindowManager.OnNextFrameUpdate += delegate
            {
                if (this.onContinueCaseRequest != null)
                {
                    this.onContinueCaseRequest(this);
                }
            };



        }


        /// <summary>
        /// Same deferral as ContinueCase, for the start-over request.
        /// </summary>
        protected void StartOverCase(cuiButton sender)
        {
            sender.Text.RawValue = "Loading...";
          

            TopWindow.WindowManager.OnNextFrameUpdate += delegate
            {
                if (this.onStartOverCaseRequest != null)
                {
                    this.onStartOverCaseRequest(this);
                }
            };
        }

        /// <summary>
        /// Only the Continue button's text is restored. A start-over button that was set to
        /// "Loading..." keeps that text.
        /// </summary>
        public void Reset()
        {
            continueButton.Text.RawValue = "Continue";
        }

        public cuiWindow TopWindow { get { return topWindow; } }
    }
}
