using System.Collections.ObjectModel;

namespace meltetix
{
    /// <summary>
    /// Fills the data queue page: one row for each queued state change, taken from the mission's
    /// row of that detail, with the queued state and time as its status text.
    /// </summary>
    public class DataQueuePresenter : IDataQueueInputActionPresenter, IDataQueueDataPresenter
    {
        private IDataQueueView _view;

        public DataQueuePresenter(IDataQueueView view)
        {
            _view = view;
            LoadQueue();
        }

        /// <summary>
        /// Queued changes of details that the mission no longer holds have no row to show and are
        /// left out. Each row is a copy, so the status text does not reach the mission's rows.
        /// </summary>
        public void LoadQueue()
        {
            var list = new ObservableCollection<TransportViewModel>();
            foreach (var queued in DataHandlerManager.Instance.GetQueueData())
            {
                var detail = DataHandlerManager.Instance.Mission?.GetDetail(queued.IdTransportDetail);
                if (detail == null)
                    continue;

                var row = detail.Clone();
                // For example "IN CODA: Letto 14/12/2026 10:43"; the state's code stands in when the
                // state table has no description for it.
                var description = SessionManager.GetStateDescription(SessionManager.Instance.GetIDState(queued.TransportDetailStateType)) ?? queued.TransportDetailStateType.ToString();
                var when = queued.Date.FormatDateTime(queued.Time);
                row.QueuedStatusText = "IN CODA: " + description + (when.HasValue ? " " + when.Value.ToString("dd/MM/yyyy HH:mm") : "");
                list.Add(row);
            }
            _view.DataQueueList = list;
        }

        /// <summary>
        /// Async void, so navigation failures are not seen by the caller.
        /// </summary>
        public async void GoBack()
        {
            await _view.CurrentPage.Navigation.PopAsync();
        }
    }
}
