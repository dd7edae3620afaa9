/*
 * Wraps a ContinueCaseView and turns its two button requests into controller events, so a listener
 * learns which choice was made and which controller sent it. The constructor creates the view and
 * wires its events at once. open and close show or hide the view's top window and set the flag
 * that isOpen reports.
 */
using System;

using Castle;


using CyleTia;

namespace CyleTia
{
    public class ContinueCaseController : IDisposable
    {
        public ContinueCaseView ccView;

        public delegate void ContinueControllerEvent(ContinueCaseController sender);
        public ContinueControllerEvent RequestOpen;
        public event ContinueControllerEvent RequestContinueCase;
        public event ContinueControllerEvent RequestStartOverCase;

        bool _isOpen = false;
        public ContinueCaseController()
        {
            ccView = new ContinueCaseView();
            ccView.onContinueCaseRequest += new ContinueCaseView.ContinueCaseViewEvent(send_RequestContinueCase);
            ccView.onStartOverCaseRequest += new ContinueCaseView.ContinueCaseViewEvent(send_RequestStartOverCase);
        }

        #region HandleEvents
        public void Dispose ()
        {
			if(ccView != null)
			{
				ccView.Dispose();
			}
        }

        public void open ()
        {
            _isOpen = true;
            ccView.TopWindow.Show = true;
            // Reset runs after the window is shown, so every open starts the view from its initial
            // state instead of keeping what the last visit left behind.
            ccView.Reset();
        }

        public void close ()
        {
            _isOpen = false;
            ccView.TopWindow.Show = false;
        }

        public bool isOpen ()
        {
            return _isOpen;
        }

        #endregion

        #region Send

        protected void send_RequestContinueCase(ContinueCaseView sender)
        {
            if (RequestContinueCase != null)
                RequestContinueCase(this);
        }
        protected void send_RequestStartOverCase(ContinueCaseView sender)
        {
            if (RequestStartOverCase != null)
                RequestStartOverCase(this);
        }

        #endregion
    }
}
