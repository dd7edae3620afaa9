using System;
using Castle;

namespace CyleTia
{
    /// <summary>
    /// Ties a save request manager to a window that shows the status text plus retry and skip
    /// buttons. InitiateSaveRequest opens the window and starts the request. The manager reports
    /// progress through UpdateStatus and completion through OnFinishRequest. Completion raises
    /// RequestClose on the window manager's next frame update, and the owner is expected to close
    /// the window. Skip cancels connections and completes the same way; retry hides its button and
    /// asks the manager to try again.
    /// </summary>
    public class CloudSaveController: IDisposable
    {
        public delegate void CloudSaveControllerEvent(CloudSaveController sender);

        public CloudSaveView view;
        public SaveRequestManager requestManager;

        public event CloudSaveControllerEvent RequestClose;

        public CloudSaveControllerEvent RequestOpen;

        public CloudSaveController(cmWebConnection_SableAPI_v2 connection, string filePath)
        {
            view = new CloudSaveView();
            view.retryButton.onReleaseDelegate += OnSaveRequestRetry;
            view.skipButton.onReleaseDelegate += OnSaveRequestSkip;
            // Subscriptions are made right after the manager is created, before any request can
            // start.
            requestManager = new SaveRequestManager_Threaded(connection, filePath);
            requestManager.OnStatusChange += this.UpdateStatus;
            requestManager.OnFinished += this.OnFinishRequest;
        }

        /// <summary>
        /// If nothing is subscribed to RequestClose, nothing is queued and the window stays open.
        /// Otherwise the event is raised later, through the window manager's next frame update,
        /// instead of from inside this call.
        /// </summary>
        private void OnFinishRequest()
        {
            if (this.RequestClose != null)
            {
                this.view.TopWindow.WindowManager.OnNextFrameUpdate += delegate
                {
                    this.RequestClose(this);
                };


            }
        }
        

        private void Initialize()
        {

            
        }

        public void Dispose()
        {
            if (view != null)
                view.Dispose();
        }

        public void InitiateSaveRequest()
        {
            this.open();
            requestManager.InitiateSaveRequest();
        }

        public void UpdateStatus(SaveRequestManager.SaveRequestStatus newMessage, string status)
        {
            // The status text is shown for every status, before the retry button is set.
            this.view.SaveRequestStatus = status;

            // Only FailedGetAttempts and FailedGettingProgress show retry. FailedWritingFile and
            // every other status hide it.
            switch (newMessage)
            {
                case SaveRequestManager.SaveRequestStatus.GettingAttempts:
                    this.view.ShowRetryButton = false;
                    break;
                case SaveRequestManager.SaveRequestStatus.FailedGetAttempts:
                    this.view.ShowRetryButton = true;
                    break;
                case SaveRequestManager.SaveRequestStatus.SuccessWithAttempts:
                    this.view.ShowRetryButton = false;
                    break;
                case SaveRequestManager.SaveRequestStatus.GettingProgress:
                    this.view.ShowRetryButton = false;
                    break;
                case SaveRequestManager.SaveRequestStatus.FailedGettingProgress:
                    this.view.ShowRetryButton = true;
                    break;
                case SaveRequestManager.SaveRequestStatus.SuccessWithProgress:
                    this.view.ShowRetryButton = false;
                    break;
                case SaveRequestManager.SaveRequestStatus.SuccessWritingFile:
                    this.view.ShowRetryButton = false;
                    break;
                case SaveRequestManager.SaveRequestStatus.FailedWritingFile:
                    this.view.ShowRetryButton = false;
                    break;
                default:
                    this.view.ShowRetryButton = false;
                    break;
            }
        }

        private void OnSaveRequestSkip(cuiButton sender)
        {
            // Completion is signalled directly here, without waiting for the manager's own
            // OnFinished.
            this.requestManager.CancelConnections(sender);
            OnFinishRequest();
        }

        private void OnSaveRequestRetry(cuiButton sender)
        {
            // The retry button stays hidden until a later failure status shows it again.
            sender.Show = false;
            this.requestManager.OnRetryFailedClick(sender);
        }

        public void close()
        {
            this.view.TopWindow.Show = false;
        }

        public void open()
        {
            this.view.TopWindow.Show = true;
        }
    }
}
