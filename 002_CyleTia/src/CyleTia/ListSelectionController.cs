/*
 * Connects a ListSelectionModel to a ListSelectionView it creates, and turns the view's submit and
 * back actions into controller events that carry the controller as sender. open and close show or
 * hide the view's top window and set the flag that isOpen reports.
 */
using Castle;


using CyleTia;
using CyleTia.Configuration;

namespace CyleTia
{
    public class ListSelectionController
    {
        public delegate void ListSelectionControllerEvent(ListSelectionController sender);
        public event ListSelectionControllerEvent RequestBack;
        public event ListSelectionControllerEvent RequestSubmit;

        ListSelectionModel _model;
        ListSelectionView _view;
        bool _isOpen = false;

        
        /// <summary>
        /// Both arguments are optional. A null model is replaced by a default ListSelectionModel,
        /// and the configuration is handed to the view unchanged.
        /// </summary>
        public ListSelectionController(ListSelectionModel model = null, ListSelectionViewConfiguration configuration = null)
        {
            if(model != null)
            {
                _model = model;
            }
            else
            {
                _model = new ListSelectionModel();
            }

            _view = new ListSelectionView(this,configuration);
            // Title, instruction, items, submit text and back-button visibility are copied into
            // the view only once, here. Later changes to the model are not passed to the view by
            // this class.
            view.TitleLabelValue = _model.Title;
            view.InstructionLabelValue = _model.Instruction;

            view.ItemList = _model.ItemList;

            view.submitButton.Value = _model.SubmitButtonText;

            view.backButton.Show = _model.ShowBackButton;

            // The view reports only to this controller, so RequestSubmit and RequestBack are the
            // only way other code hears about the buttons.
            view.OnSubmit += new ListSelectionView.ListSelectionViewDelegate(view_SubmitButtonRelease);
            view.OnBack += new ListSelectionView.ListSelectionViewDelegate(view_BackButtonRelease);
        }

        public ListSelectionModel model
        {
            get { return _model; }
        }

        public ListSelectionView view
        {
            get { return _view; }
        }

        #region HandleEvents
        public void open ()
        {
            _isOpen = true;
            view.TopWindow.Show = true;
        }

        private void view_SubmitButtonRelease(ListSelectionView sender)
        {
            if (RequestSubmit != null)
                RequestSubmit(this);
        }
        private void view_BackButtonRelease(ListSelectionView sender)
        {
            if (RequestBack != null)
                RequestBack(this);
        }
        public bool isOpen()
        {
            return _isOpen;
        }
        public void close()
        {
            _isOpen = false;
            view.TopWindow.Show = false;
        }
        #endregion
    }
}
