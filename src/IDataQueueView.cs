using System.Collections.ObjectModel;

namespace meltetix
{
    /// <summary>
    /// What the data queue presenter uses of the data queue page's binder.
    /// </summary>
    public interface IDataQueueView
    {
        DataQueuePage CurrentPage { get; }

        /// <summary>
        /// The rows shown: the mission's rows with requests still queued.
        /// </summary>
        ObservableCollection<TransportViewModel> DataQueueList { get; set; }
    }
}
