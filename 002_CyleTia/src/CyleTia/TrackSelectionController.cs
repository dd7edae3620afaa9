/*
 * Owns a track selection model and its view and turns the view's submit and back events into this
 * controller's own events. open and close show or hide the view's window and track that state in a
 * flag. The back button's visibility is read from the model once, in the constructor.
 */
using UnityEngine;

namespace CyleTia
{
	public class TrackSelectionController
	{
		public TrackSelectionController ()
		{
			_model = new TrackSelectionModel ();
			_view = new TrackSelectionView (this);

			_view.OnSubmit += TrackSelectionView_OnSubmit;
			_view.OnBack += TrackSelectionView_OnBack;

			_view.backButton.Show = model.ShowBackButton;
		}

		private TrackSelectionModel _model;
		private TrackSelectionView _view;
		private bool _isOpen = false;

		public delegate void TrackSelectionControllerEvent(TrackSelectionController sender);
		/// <summary>
		/// A plain delegate field rather than an event, so outside code can assign it directly;
		/// nothing in this class invokes it.
		/// </summary>
		public TrackSelectionControllerEvent RequestOpen;
		public event TrackSelectionControllerEvent RequestSubmit;
		public event TrackSelectionControllerEvent RequestBack;

		public TrackSelectionModel model {get { return _model;} }
		public TrackSelectionView view { get { return _view;} }

		public void open(){
			_isOpen = true;
			view.TopWindow.Show = true;
		}

		public bool isOpen(){
			return _isOpen;
		}

		public void close(){
			_isOpen = false;
			view.TopWindow.Show = false;
		}

		public void TrackSelectionView_OnSubmit(TrackSelectionView view){
			// The submit button reads "Loading..." before RequestSubmit is raised.
			view.submitButton.Value = "Loading...";
			RequestSubmit(this);
		}

		void TrackSelectionView_OnBack(TrackSelectionView sender)
		{
			if(RequestBack!=null)
				RequestBack(this);
		}
	}
}
