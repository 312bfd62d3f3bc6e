using System;
using System.Collections.ObjectModel;

namespace meltetix
{
    /// <summary>
    /// Callbacks the interactor uses to hand results or errors back to the presenter.
    /// </summary>
    public interface ITransportOutputActionPresenter
    {
        /**
         * Function to parse the transport Mission and send it to the view.
         *
         * Params:
         * activeMissionDetails -> Array of transports not ended
         * archiviedMissionDetails -> Array of transport ended not confirmed
         */
        void LoadMissionSuccess(ObservableCollection<TransportViewModel> activeMissionDetails, ObservableCollection<TransportViewModel> archiviedMissionDetails);

        /**
         * Function to manage the load mission errors
         *
         * Params:
         * e -> MissionException throw
         */
        void LoadMissionError(MissionException e);

        /**
         * Function on success to confirm mission read -> Refresh data
         */
        void ConfirmMissionReadSuccess();

        /**
         * Function on failure to confirm mission read -> Error message
         * Params:
         * e -> TransportException
         */
        void ConfirmMissionReadError(TransportException e);
    }
}
