/*
 * Connects a DataQueuePage to a DataQueuePresenter. The constructor creates the presenter with
 * this object as its view, then keeps that one presenter under two interfaces: one for user
 * actions and one for data. The page binds to DataQueueList, and GoBack passes the back request on
 * to the presenter.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace meltetix
{
    public class DataQueueViewBinder : BaseViewModel, IDataQueueView
    {
        public DataQueueViewBinder(DataQueuePage page)
        {
            CurrentPage = page;
            var presenter = new DataQueuePresenter(this);
            _presenter = presenter;
            // Both fields refer to the same presenter object, each seen through a different
            // interface.
            _dataPresenter = presenter;
        }

        public DataQueuePage CurrentPage
        {
            get;
        }

        public bool IsBackVisible
        {
            get
            {
                // The back button is shown in every case.
                return true;
            }
        }

        #region IDataQueueView

        private IDataQueueInputActionPresenter _presenter;
        private IDataQueueDataPresenter _dataPresenter;

        private ObservableCollection<TransportViewModel> _dataQueueList;

        public void GoBack()
        {
            _presenter.GoBack();
        }

        public ObservableCollection<TransportViewModel> DataQueueList
        {
            get { return _dataQueueList; }
            set
            {
                _dataQueueList = value;
                // Assigning a new collection raises a change notice so bound controls read the
                // list again. Changes inside the list are reported by ObservableCollection itself.
                OnPropertyChanged("DataQueueList");
            }
        }

        #endregion
    }
}
