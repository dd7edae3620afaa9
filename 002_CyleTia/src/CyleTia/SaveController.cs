/*
 * A module controller that runs a cloud save through QuitModel's SaveRequestManager and shows its
 * progress in a QuitView, without quitting the app. open loads the view if needed, marks the save
 * as in progress, starts it and raises OnOpen. Failure to start, or a FailedSendingSave status,
 * shows the failure message. Retry starts the save again, and close cancels and hides the view.
 */
using Castle;


using CyleTia;

namespace CyleTia
{
    public class SaveController : ModuleController
    {
        public QuitView View;
        public bool saveInProgress = false;

        public QuitModel Model = new QuitModel();
        public SaveController(Castle.cuiWindowManagerMulti_Unity3DOrtho mgr)
            : base (mgr)
        {
        }

        public override void load ()
		{
            View = new QuitView(mgr);
            // Both buttons are hidden as soon as the view is created. Their handlers are still
            // attached, so they work if the view shows them again.
            View.RetryButton.Show = false;
            View.CloseButton.Show = false;

            View.RetryButton.OnReleaseDelegate += retrySave;
            View.CloseButton.OnReleaseDelegate += closeAnyway;
			send_OnLoad();
        }
		public override void Dispose ()
		{
			send_OnDispose();
		}
       
        public override void open()
        {
            if (View == null)
            {
                load();
            }
            saveInProgress = true;
            startToSave();
            send_OnOpen();
        }

        public void cancel()
        {
            saveInProgress = false;
            close();
        }

        public override void close()
        {
            if (View != null)
            {
                View.TopWindow.Show = false;
            }
			send_OnClose();
        }


        /// <summary>
        /// The InitiateCloudSave result is checked; a save that fails to start shows the failure
        /// message.
        /// </summary>
        private void startToSave()
        {
            View.gotoInProgressMessage();

            bool success = false;
            if (Model.SaveRequestManager != null)
            {
                Model.SaveRequestManager.OnStatusChange += new SaveRequestManager.StatusDelegate(suspendQuit_UntilSuccess);
                // A cloud save already on its way is waited for as well.
                success = Model.SaveRequestManager.InitiateCloudSave() ||
                    (!Model.SaveRequestManager.ReadyToCloudSave && Model.SaveRequestManager.Status >= SaveRequestManager.SaveRequestStatus.CompressingSavedData);
            }
            // Here the failure message replaces the quit that QuitController performs at the same
            // point, so the app keeps running.
            if (!success)
            {
                View.gotoFailedSaveMessage();
            }
        }

        void suspendQuit_UntilSuccess(SaveRequestManager.SaveRequestStatus status, string message)
        {
            UnityEngine.Debug.Log("suspendQuit_UntilSuccess: " + status.ToString());
            // A successful send changes nothing. The view stays on its current message, and
            // saveInProgress stays true until cancel.
            if (status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave)
            {
            }
            else if (status == SaveRequestManager.SaveRequestStatus.FailedSendingSave)
            {
                View.gotoFailedSaveMessage();
            }
        }

        public bool SaveInProgress
        {
            get { return saveInProgress; }
        }

        #region Take care of button events
        void retrySave (cuiButton sender)
        {
            startToSave();
        }

        /// <summary>
        /// Closing only cancels. The view is hidden and OnClose is raised, and no controllers are
        /// disposed and the app is not quit.
        /// </summary>
        void closeAnyway(cuiButton sender)
        {
            cancel();
        }


        #endregion

    }
}
