/*
 * A module controller that quits the app, first waiting for a pending cloud save when there is
 * one. open loads the view if needed, marks a quit as in progress, starts a save through
 * QuitModel's SaveRequestManager, and then raises OnOpen. A status of SuccessSendingSave quits the
 * app, and FailedSendingSave shows the failure message. From there the retry button starts the
 * save again, and the close button quits without saving.
 */
using System;

using Castle;


using CyleTia;

namespace CyleTia
{
    public class QuitController : ModuleController
    {
        public QuitView View;
        public bool quitInProgress =false;
        bool readyToQuit = false;

        public QuitModel Model = new QuitModel();
        public QuitController(Castle.cuiWindowManagerMulti_Unity3DOrtho mgr)
            : base (mgr)
        {
        }

        public override void load ()
		{
            View = new QuitView(mgr);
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
            // quitInProgress is set before startToQuit, because startToQuit may end the process at
            // once.
            quitInProgress = true;
            startToQuit();
			send_OnOpen();
        }

        public void cancel()
        {
            quitInProgress = false;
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
        /// If there is no save manager, or no cloud save starts or is on its way, the app quits at
        /// once without waiting.
        /// </summary>
        private void startToQuit()
        {
            View.gotoInProgressMessage();

            bool success = false;
            if (Model.SaveRequestManager != null)
            {
                // The status handler is attached before the save starts, so a status change raised
                // during InitiateCloudSave is not missed.
                Model.SaveRequestManager.OnStatusChange += new SaveRequestManager.StatusDelegate(suspendQuit_UntilSuccess);
                // A cloud save already on its way (a sync) is waited for as well.
                success = Model.SaveRequestManager.InitiateCloudSave() ||
                    (!Model.SaveRequestManager.ReadyToCloudSave && Model.SaveRequestManager.Status >= SaveRequestManager.SaveRequestStatus.CompressingSavedData);
            }
            if (!success)
            {
                performQuit();
            }
        }

        void suspendQuit_UntilSuccess(SaveRequestManager.SaveRequestStatus status, string message)
        {
            UnityEngine.Debug.Log("suspendQuit_UntilSuccess: " + status.ToString());
            if (status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave)
            {
                performQuit();
            }
            else if (status == SaveRequestManager.SaveRequestStatus.FailedSendingSave)
            {
                View.gotoFailedSaveMessage();
            }
        }

        public bool QuitInProgress
        {
            get { return quitInProgress; }
        }

        /// <summary>
        /// Shutdown runs in this order: dispose every other controller in the model, destroy all
        /// windows, collect garbage, then kill the process. Exceptions from a controller or from
        /// the window manager are logged and do not stop the later steps.
        /// </summary>
        public void performQuit()
        {
            for (int i = 0; i < Model.Controllers.Count; i++)
            {
                try
                {
                    // This controller is skipped, so it is not disposed while still running the
                    // quit.
                    if (Model.Controllers[i] != null && Model.Controllers[i] != this)
                        Model.Controllers[i].Dispose();
                }
                catch(System.Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                }
            }
            try
            {
                mgr.destroyAllWindows();
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
            GC.Collect();
            readyToQuit = true;
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        #region Take care of button events
        void retrySave (cuiButton sender)
        {
            startToQuit();
        }
        
        void closeAnyway (cuiButton sender)
        {
            performQuit();
        }

        public bool ReadyToQuit
        {
            get { return readyToQuit; }
        }
        #endregion

    }
}
