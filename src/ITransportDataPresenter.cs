using System.Collections.ObjectModel;
using Xamarin.Forms.Maps;

namespace meltetix
{
    /// <summary>
    /// State the transport list page binds to, filled by the interactor's results.
    /// </summary>
    public interface ITransportDataPresenter
    {
        ObservableCollection<TransportViewModel> ActiveMissionDetails { get; set; }
        ObservableCollection<TransportViewModel> ArchiviedMissionDetails { get; set; }

        /// <summary>
        /// Null while the phone's position is unknown.
        /// </summary>
        Position? CurrentPosition { get; set; }

        /// <summary>
        /// Message shown when there is no mission to show.
        /// </summary>
        string Message { get; set; }
    }
}
